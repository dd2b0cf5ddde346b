/// <summary>
/// Reference-counted intern table: a chained hash table that lets equal entries share one stored
/// instance. Acquire returns the stored entry equal to its argument, inserting the argument if none
/// exists, and raises that entry's count. Release lowers the count and unlinks the entry when it
/// reaches zero. Init must run before any other call, and the bucket array doubles once the entry
/// count reaches its length.
/// </summary>
internal struct InternTable {
    /// <summary>
    /// Being a struct, count, mask and the bucket reference live in the value itself, so calls must
    /// go through the stored instance and not a copy.
    /// </summary>
    private int count;
    private InternTable.InternEntry[] buckets;
    private int mask;
    internal void Init() {
        buckets = new InternTable.InternEntry[64];
        mask = 63;
    }
    internal InternTable.InternEntry Find(InternTable.InternEntry key) {
        // The bucket count stays a power of two, so masking the hash picks a bucket; for example,
        // hash 130 with mask 63 gives bucket 2.
        int index = key.GetHashCode() & mask;
        for (InternTable.InternEntry entry = buckets[index]; entry != null; entry = entry.Next) {
            if (entry.Equals(key)) {
                return entry;
            }
        }
        return null;
    }
    internal InternTable.InternEntry Acquire(InternTable.InternEntry entry) {
        // A nonzero count means this object is already stored, so only its count rises. Otherwise
        // an equal stored entry, if one exists, is returned in place of the argument.
        if (entry.RefCount == 0) {
            int index = entry.GetHashCode() & mask;
            InternTable.InternEntry current = buckets[index];
            while (true) {
                if (current == null) {
                    entry.Next = buckets[index];
                    buckets[index] = entry;
                    count++;
                    // The table grows when the entry count equals the bucket count, so the 64th
                    // insert doubles it to 128 buckets.
                    if (count != buckets.Length) {
                        break;
                    }
                    this.Grow();
                    break;
                }
                if (current.Equals(entry)) {
                    entry = current;
                    break;
                }
                current = current.Next;
            }
        }
        entry.RefCount++;
        return entry;
    }
    /// <summary>
    /// Each Acquire is matched by one Release on the entry Acquire returned; the chain walk expects
    /// that entry to be present.
    /// </summary>
    internal void Release(InternTable.InternEntry entry) {
        entry.RefCount--;
        if (entry.RefCount == 0) {
            count--;
            int index = entry.GetHashCode() & mask;
            InternTable.InternEntry current = buckets[index];
            if (current == entry) {
                buckets[index] = entry.Next;
                return;
            }
            while (true) {
                if (current.Next == entry) {
                    current.Next = entry.Next;
                    return;
                }
                current = current.Next;
            }
        }
    }
    private void Grow() {
        InternTable.InternEntry[] oldBuckets = buckets;
        InternTable.InternEntry[] newBuckets = buckets = new InternTable.InternEntry[buckets.Length * 2];
        // The mask keeps pace with the doubled size; for example, 63 becomes 127.
        mask = mask << 1 | 1;
        for (int i = 0; i < oldBuckets.Length; i++) {
            InternTable.InternEntry following;
            for (InternTable.InternEntry entry = oldBuckets[i]; entry != null; entry = following) {
                following = entry.Next;
                // Each entry is relinked at the head of its new chain.
                int index = entry.GetHashCode() & mask;
                entry.Next = newBuckets[index];
                newBuckets[index] = entry;
            }
        }
    }
    internal class InternEntry {
        internal InternTable.InternEntry Next;
        internal int RefCount;
    }
}
