/// <summary>
/// Maps 16-bit keys to reference-counted FontData values, held as an array of slots in the order
/// they were added. Upsert builds that array step by step. It only ever replaces or appends the
/// last slot, and it returns the array the caller must keep from then on. EntryList wraps an array
/// to give per-slot hashing and equality, so lists can be compared by content.
/// </summary>
[System.Reflection.DefaultMemberAttribute("Item")]
internal struct SparseMap
{
	internal struct MapSlot
	{
		private FontData slotValue;
		private ushort slotKey;
		internal struct EntryList
		{
			private SparseMap.MapSlot[] entries;
			public override int GetHashCode()
			{
				return SparseMap.MapSlot.EntryList.ComputeHash(this.entries);
			}
			internal bool IsEqualTo(ref SparseMap.MapSlot.EntryList other)
			{
				return SparseMap.MapSlot.EntryList.SequenceEqual(this.entries, other.entries);
			}
			internal EntryList(SparseMap.MapSlot[] entries)
			{
				this.entries = entries;
			}
			internal EntryList(ref SparseMap.MapSlot.EntryList source)
			{
				// Copies the slots into a new array, but both arrays point at the same FontData
				// objects.
				this.entries = new SparseMap.MapSlot[source.Count];
				ArrayCopy.Copy(source.entries, this.entries, source.Count);
			}
			internal SparseMap.MapSlot this[int index]
			{
				get
				{
					return this.entries[index];
				}
			}
			internal int Count
			{
				get
				{
					return this.entries.Length;
				}
			}
			internal SparseMap.MapSlot[] Entries
			{
				get
				{
					return this.entries;
				}
			}
			internal void Clear()
			{
				this.entries = null;
			}
			internal static SparseMap.MapSlot[] Upsert(SparseMap.MapSlot[] slots, int key, FontData value)
			{
				int num = (slots != null) ? slots.Length : 0;
				// Nothing changes when the last slot already holds this exact value instance, even
				// if its key differs: Upsert(7, A) on [(3, A)] returns [(3, A)].
				if (num == 0 || (object)slots[num - 1].Value != (object)value)
				{
					FontData val = null;
					// When the key matches, the existing array is overwritten in place: Upsert(3,
					// B) on [(3, A)] stores (3, B), adds a reference to B, then releases A.
					// Upsert(5, B) instead copies into a new two-slot array.
					if (num != 0 && slots[num - 1].slotKey == key)
					{
						num--;
						val = slots[num].slotValue;
					}
					else
					{
						SparseMap.MapSlot[] array = new SparseMap.MapSlot[num + 1];
						if (slots != null)
						{
							ArrayCopy.Copy(slots, array, num);
						}
						slots = array;
					}
					slots[num] = new SparseMap.MapSlot(key, value);
					value.AddReference();
					if (val != null)
					{
						val.Release();
					}
				}
				return slots;
			}
			internal static int ComputeHash(SparseMap.MapSlot[] slots)
			{
				int num = slots.Length;
				for (int i = 0; i < slots.Length; i++)
				{
					// The hash starts from the slot count and mixes in each key and value hash in
					// order, so the same slots in a different order usually hash differently.
					num = HashCombiner.Combine(num, (int)slots[i].slotKey, slots[i].Value.GetHashCode());
				}
				return num;
			}
			internal static bool SequenceEqual(SparseMap.MapSlot[] first, SparseMap.MapSlot[] second)
			{
				if (first.Length != second.Length)
				{
					return false;
				}
				for (int i = 0; i < first.Length; i++)
				{
					if (!first[i].MatchesSlot(ref second[i]))
					{
						return false;
					}
				}
				return true;
			}
		}
		internal int Key
		{
			get
			{
				return (int)this.slotKey;
			}
			set
			{
				// Keys are truncated to 16 bits, so 65537 is stored as 1.
				this.slotKey = (ushort)value;
			}
		}
		internal FontData Value
		{
			get
			{
				return this.slotValue;
			}
			set
			{
				this.slotValue = value;
			}
		}
		internal bool MatchesSlot(ref SparseMap.MapSlot other)
		{
			// Unlike Upsert's identity check, this compares values with IsEqualTo.
			return (int)this.slotKey == (int)other.slotKey && this.slotValue.IsEqualTo(other.slotValue);
		}
		internal void Assign(int key, FontData value)
		{
			this.slotKey = (ushort)key;
			this.slotValue = value;
		}
		internal MapSlot(int key, FontData value)
		{
			this.slotKey = (ushort)key;
			this.slotValue = value;
		}
	}
}
