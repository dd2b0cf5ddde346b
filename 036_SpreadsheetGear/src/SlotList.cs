using System;

///<summary>
///Stores items in numbered slots and reuses the slots of released items.
///</summary>
internal class SlotList<T> {

    #region Instance Fields

    /// <summary>
    /// Each free slot's entry holds the index of the next free slot, and the last one holds -1.
    /// Entries of occupied slots are not used.
    /// </summary>
    private T[] items;
    private int[] nextFree;
    /// <summary>
    /// -1 means no slot is free, so the next Acquire grows the storage.
    /// </summary>
    private int freeHead;

    #endregion

    #region Static Fields

    private static T[] s_EmptyItems = new T[0];
    private static int[] s_EmptyNextFree = new int[0];

    #endregion

    internal SlotList() {
        freeHead = -1;
        items = s_EmptyItems;
        nextFree = s_EmptyNextFree;
    }

    /// <summary>
    /// Growth replaces this array, so a reference taken earlier can miss later slots.
    /// </summary>
    internal T[] Items {
        get {
            return items;
        }
    }

    internal T this[int index] {
        get {
            return items[index];
        }
        set {
            lock (this) {
                items[index] = value;
            }
        }
    }

    ///<summary>
    ///Puts the item into a free slot, growing the storage when none is left, and returns the slot's index.
    ///</summary>
    internal int Acquire(T item) {
        lock (this) {
            int slot = freeHead;
            if (slot >= 0) {
                freeHead = nextFree[slot];
            } else {
                // The first new slot is handed out at once, and the rest are chained as free. From
                // empty: length 3, slot 0, free chain 1→2. From 3: length 9, slot 3, free chain
                // 4..8.
                slot = nextFree.Length;
                int newLength = slot * 2 + 3;
                T[] newItems = new T[newLength];
                int[] newNextFree = new int[newLength];
                Array.Copy(nextFree, newNextFree, slot);
                Array.Copy(items, newItems, slot);
                int i = slot + 1;
                freeHead = i;
                for (; i + 1 < newLength; i++) {
                    newNextFree[i] = i + 1;
                }
                newNextFree[i] = -1;
                nextFree = newNextFree;
                items = newItems;
            }
            items[slot] = item;
            return slot;
        }
    }

    ///<summary>
    ///Clears the slot and makes it available again.
    ///</summary>
    internal void Release(int index) {
        // This does not take the lock, so callers must serialize access themselves. The index must
        // be a currently occupied slot.
        items[index] = default(T);
        nextFree[index] = freeHead;
        freeHead = index;
    }

    ///<summary>
    ///Clears the slot and makes it available again while holding the list's lock.
    ///</summary>
    internal void ReleaseSync(int index) {
        lock (this) {
            items[index] = default(T);
            nextFree[index] = freeHead;
            freeHead = index;
        }
    }
}
