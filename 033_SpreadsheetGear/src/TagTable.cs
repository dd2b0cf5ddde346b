/*
 * Holds ordered lists of (id, layout) pairs that are compared by content: the hash mixes the
 * length with each id and target hash, and equality checks pairs in order with Matches. AddEntry
 * is the only mutator; it counts a reference on each target it adds and releases the one it
 * overwrites, so callers must keep the array it returns.
 */
using System;

[System.Reflection.DefaultMember("Item")]
internal struct TagTable
{
	internal struct TagRef
	{
		/// <summary>
		/// Stored as ushort, so the constructor, Set and the Id setter keep only the low 16 bits,
		/// e.g. 65537 becomes 1.
		/// </summary>
		private ushort id;

		private ChartLayout target;

		internal TagRef(int id, ChartLayout target)
		{
			this.id = (ushort)id;
			this.target = target;
		}

		internal ChartLayout Target
		{
			get
			{
				return target;
			}
			set
			{
				target = value;
			}
		}

		internal int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = (ushort)value;
			}
		}

		internal bool Matches(ref TagTable.TagRef other)
		{
			// Targets are compared with IsSameAs, not by reference.
			return id == other.id && target.IsSameAs(other.target);
		}

		internal void Set(int id, ChartLayout target)
		{
			this.id = (ushort)id;
			this.target = target;
		}

		internal struct TagList
		{
			private TagTable.TagRef[] items;

			public override int GetHashCode()
			{
				return ComputeHash(items);
			}

			internal static int ComputeHash(TagTable.TagRef[] entries)
			{
				// Seeding with the length makes an empty array hash to 0.
				int hash = entries.Length;
				for (int i = 0; i < entries.Length; i++)
				{
					hash = HashOps.Combine(hash, (int)entries[i].id, entries[i].Target.GetHashCode());
				}
				return hash;
			}

			internal static bool SequenceEquals(TagTable.TagRef[] first, TagTable.TagRef[] second)
			{
				if (first.Length != second.Length)
				{
					return false;
				}
				for (int i = 0; i < first.Length; i++)
				{
					if (!first[i].Matches(ref second[i]))
					{
						return false;
					}
				}
				return true;
			}

			internal bool Equals(ref TagTable.TagRef.TagList other)
			{
				return SequenceEquals(items, other.items);
			}

			internal TagList(TagTable.TagRef[] items)
			{
				this.items = items;
			}

			internal TagList(ref TagTable.TagRef.TagList other)
			{
				// A fresh array is allocated, so the copy does not share storage with the source
				// list.
				items = new TagTable.TagRef[other.Count];
				ArrayHelper.Copy(other.items, items, other.Count);
			}

			internal TagTable.TagRef this[int index]
			{
				get
				{
					return items[index];
				}
			}

			internal int Count
			{
				get
				{
					return items.Length;
				}
			}

			internal TagTable.TagRef[] Items
			{
				get
				{
					return items;
				}
			}

			internal void Clear()
			{
				items = null;
			}

			internal static TagTable.TagRef[] AddEntry(TagTable.TagRef[] entries, int id, ChartLayout target)
			{
				int count = entries != null ? entries.Length : 0;
				// When the last entry already holds this exact target object, the array is
				// returned unchanged and no reference is added.
				if (count == 0 || (object)entries[count - 1].Target != (object)target)
				{
					ChartLayout replaced = null;
					// A matching id in the last entry is overwritten in place; its old target is
					// released only after the new one gains a reference.
					if (count != 0 && entries[count - 1].id == id)
					{
						count--;
						replaced = entries[count].target;
					}
					else
					{
						// Otherwise the array grows by one, e.g. 2 entries become 3 with the new
						// pair at index 2.
						TagTable.TagRef[] grown = new TagTable.TagRef[count + 1];
						if (entries != null)
						{
							ArrayHelper.Copy(entries, grown, count);
						}
						entries = grown;
					}
					entries[count] = new TagTable.TagRef(id, target);
					target.AddReference();
					if (replaced != null)
					{
						replaced.ReleaseReference();
					}
				}
				return entries;
			}
		}
	}
}
