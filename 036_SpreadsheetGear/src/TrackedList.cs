/*
 * A List that attaches elements with dfe and releases them with dff, with one list per element
 * kind, all sharing a CalculationJob.
 */
using System.Collections.Generic;

class TrackedList<T0, T1> : System.Collections.Generic.List<T0>
		where T0 : ITrackable<T0, T1>, IAttachable<T0>, IReleasable, IIdentified
		where T1 : ITrackable<T0, T1>.ITrackableEntry {
		private CalculationJob job;

		internal TrackedList(CalculationJob job)
		{
			this.job = job;
		}

		/// <summary>
		/// Hides List's indexer, so calls made through a List&lt;T0&gt; reference skip these steps.
		/// </summary>
		internal new T0 this[int index]
		{
			get
			{
				if (index >= Count) {
					// Called only for indexes at or past Count; negative indexes skip it.
					this.job.ᜣ();
				}
				return base[index];
			}
			set
			{
				// The new value is attached before the old one is released.
				value.dfe();
				base[index].dff();
				base[index] = value;
			}
		}

		internal void AddAttached(T0 item)
		{
			base.Add(item);
			item.dfe();
		}

		/// <summary>
		/// Unlike AddAttached, this does not call dfe.
		/// </summary>
		internal void AddRaw(T0 item)
		{
			base.Add(item);
		}

		internal void ReleaseAll()
		{
				int num = this.Count;
				int num2 = 0;
				while (num2 < num) {
					this[num2].dff();
					num2++;
				}
		}

/// <summary>
/// Casts each element to ElementBase, so any other T0 fails at the cast; each element gets dff, and
/// only those with nonzero ᝡ and null ᜥ reach the visitor.
/// </summary>
internal void CollectUnbound(AlaOwner.AlaVisitor visitor)
        {
            int count = this.Count;
            int num = 0;
            while (num < count) 
			{
                ElementBase element = (ElementBase)(object)this[num];
                element.dff();
                if ((element.ᝡ() != 0) && (element.ᜥ() == null)) 
				{
                    visitor.ᜀ(element);
                }
                num++;
            }
        }

}
