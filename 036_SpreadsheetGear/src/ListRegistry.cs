internal partial class ListRegistry
{
	internal TrackedList<ek.EmOwner, ek.EmOwner.EmItem> EmItems;

	internal TrackedList<AfsOwner, AfsOwner.AfsItem> AfsItems;

	internal TrackedList<AheOwner, AheOwner.AheItem> AheItems;

	internal TrackedList<ur.WzOwner, ur.WzOwner.XaItem> XaItems;

	internal TrackedList<ur.AeeOwner, ur.AeeOwner.AefItem> AefItems;

	internal TrackedList<AlaOwner, AlaOwner.AlaVisitor> AlaItems;

	internal TrackedList<AgkOwner, AgkOwner.AgkItem> AgkItems;

	internal TrackedList<ur.XnOwner, ur.XnOwner.XnItem> XnItems;

	/// <summary>
	/// Kept so that FlushAll can reach the model's ᜠ and ᜎ members.
	/// </summary>
	private GradientModel model;

	/// <summary>
	/// Every list is built with the same CalculationJob, taken from the model's eie, so all of them
	/// report through one job.
	/// </summary>
	internal ListRegistry(GradientModel model)
	{
	    this.model = model;
	    CalculationJob job = model.eie;
	    this.EmItems = new TrackedList<ek.EmOwner, ek.EmOwner.EmItem>(job);
	    this.AfsItems = new TrackedList<AfsOwner, AfsOwner.AfsItem>(job);
	    this.AheItems = new TrackedList<AheOwner, AheOwner.AheItem>(job);
	    this.ᜃ = new TrackedList<ur.AdjOwner, ur.AdjOwner.AdjItem>(job);
	    this.XaItems = new TrackedList<ur.WzOwner, ur.WzOwner.XaItem>(job);
	    this.AefItems = new TrackedList<ur.AeeOwner, ur.AeeOwner.AefItem>(job);
	    this.ᜆ = new TrackedList<AhoOwner, AhoOwner.AhoItem>(job);
	    this.AlaItems = new TrackedList<AlaOwner, AlaOwner.AlaVisitor>(job);
	    // ᜈ and ᜉ have the same type arguments but are separate lists, and FlushAll treats them
	    // differently.
	    this.ᜈ = new TrackedList<ElementBase, ElementBase.ElementItem>(job);
	    this.ᜉ = new TrackedList<ElementBase, ElementBase.ElementItem>(job);
	    this.AgkItems = new TrackedList<AgkOwner, AgkOwner.AgkItem>(job);
	    this.XnItems = new TrackedList<ur.XnOwner, ur.XnOwner.XnItem>(job);
	}

	/// <summary>
	/// Releases every list in a fixed order. Most lists go through ReleaseAll, which calls dff on
	/// each element, but two of them are handled another way.
	/// </summary>
	internal void FlushAll()
	{
	    this.EmItems.ReleaseAll();
	    this.AfsItems.ReleaseAll();
	    this.AheItems.ReleaseAll();
	    // ᜃ is not released here but handed whole to the ᜀ method of the object returned by the
	    // model's ᜠ.
	    this.model.ᜠ().ᜀ(this.ᜃ);
	    this.XaItems.ReleaseAll();
	    this.AefItems.ReleaseAll();
	    this.ᜆ.ReleaseAll();
	    this.AlaItems.ReleaseAll();
	    this.ᜈ.ReleaseAll();
	    this.AgkItems.ReleaseAll();
	    // ᜉ elements are also released with dff, and some of them are then passed to the visitor
	    // that the model's ᜎ returns.
	    this.ᜉ.CollectUnbound(this.model.ᜎ());
	    this.XnItems.ReleaseAll();
	}
}
