/*
 * Keeps two dictionaries filled in step, one keyed by each side, so a value of either type can
 * look up its partner.
 */
using System.Collections.Generic;

///<summary>
///Maps values of two types onto each other in both directions.
///</summary>
internal class BiMap<TFirst, TSecond> {

    #region Instance Fields

    private Dictionary<TFirst, TSecond> firstToSecond;
    private Dictionary<TSecond, TFirst> secondToFirst;

    #endregion

    /// <summary>
    /// Pairs values by position, so firsts[i] maps to seconds[i]; seconds needs at least as many
    /// entries as firsts, and any extra entries are ignored.
    /// </summary>
    internal BiMap(TFirst[] firsts, TSecond[] seconds) {
        int count = firsts.Length;
        firstToSecond = new Dictionary<TFirst, TSecond>(count);
        secondToFirst = new Dictionary<TSecond, TFirst>(count);
        for (int i = 0; i < firsts.Length; i++) {
            this.Add(firsts[i], seconds[i]);
        }
    }

    /// <summary>
    /// A duplicate value on either side makes Dictionary.Add throw ArgumentException.
    /// </summary>
    internal void Add(TFirst first, TSecond second) {
        firstToSecond.Add(first, second);
        secondToFirst.Add(second, first);
    }

    internal bool ContainsFirst(TFirst first) {
        return firstToSecond.ContainsKey(first);
    }

    internal bool ContainsSecond(TSecond second) {
        return secondToFirst.ContainsKey(second);
    }

    internal int Count {
        get {
            return firstToSecond.Count;
        }
    }

    /// <summary>
    /// A missing key throws KeyNotFoundException, so callers check ContainsSecond first when the
    /// value may be absent.
    /// </summary>
    internal TFirst this[TSecond second] {
        get {
            return secondToFirst[second];
        }
    }

    internal TSecond this[TFirst first] {
        get {
            return firstToSecond[first];
        }
    }
}
