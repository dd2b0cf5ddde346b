	/// <summary>
	/// An ExplorerNodeBase whose IsVisible override always returns false, whatever its state.
	/// </summary>
	internal class ExplorerLeafNode : ExplorerNodeBase
	{
		internal ExplorerLeafNode(__nf0093e964d84d8c3439408e4 owner) : base(owner)
		{
		}

		internal override bool IsVisible()
		{
			return false;
		}
	}
