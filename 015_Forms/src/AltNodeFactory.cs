	/// <summary>
	/// Overrides three factory methods to return an ExplorerNodeBase, an ExplorerView and a
	/// HandlerEntry, each built from a value that a different base-class accessor returns.
	/// </summary>
	internal class AltNodeFactory : __n751bbac5556fdc1cdc5e32bb
	{
		internal AltNodeFactory(IHostContext context) : base(context)
		{
		}

		internal override CollectionBase CreateShapeNode()
		{
			return new ExplorerNodeBase(this.__nd38e921210abd29492747e57());
		}

		internal override រ CreateDataNode()
		{
			return new ExplorerView(this.__nf3641ade59f69797afa199e8());
		}

		internal override ឪ CreateHeaderNode()
		{
			return new HandlerEntry(this.__n6e4ec565f555e68241d385dc());
		}
	}
