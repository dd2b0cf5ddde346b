/*
 * A constant whose numeric Value selects one of a set of integer-keyed named options, so the
 * choice can be read or set by its description.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sysatro.Dorvoza.ModLib
{
    public class TOptConstant : TConstant
    {
        Dictionary<int, string> options = new Dictionary<int, string>();
        /// <summary>
        /// Descriptions in the dictionary's enumeration order, without their keys.
        /// </summary>
        public List<string> Options { get { return (options.Values).ToList<string>(); } }
        public string Option
        {
            get
            {
                if (options.Count > 0)
                {
                    // Value is truncated to an int key, so 2.7 picks key 2. Reading with an
                    // unknown key resets Value to the first stored key as a side effect.
                    if (!options.ContainsKey((int)Value))
                        Value = options.First().Key;
                    return options[(int)Value];
                }
                else
                    return "";
            }
            set
            {
                // Descriptions are matched case-insensitively, and an unknown name leaves Value
                // unchanged. SingleOrDefault throws if two descriptions match.
                KeyValuePair<int, string> kvp = options.SingleOrDefault(option => option.Value.ToUpper() == value.ToUpper());
                if (!kvp.Equals(default(KeyValuePair<int, string>))) Value = kvp.Key;
            }
        }
        public TOptConstant() { }
        public TOptConstant(bool readOnly = false) : base(readOnly) { }
        public TOptConstant(TUnit unit, double value, bool readOnly = false) : base(unit, value, readOnly) { }
        public TOptConstant(string extname, ExtLocation extloc, bool extfix = true, bool? extint = null) : base(extname, extloc, extfix, extint) { }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key; removing a missing key is ignored.
        /// </summary>
        public void AddOption(int key, string description) { options.Add(key, description); }
        public void DelOption(int key) { options.Remove(key); }
    }
}
