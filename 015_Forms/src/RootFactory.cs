/// <summary>
/// Top-level factory that hands out a ChildFactory it owns, handler entries and explorer leaf
/// collections, each built from a base-class context.
/// </summary>
internal class RootFactory : FactoryBase
{
	internal RootFactory(IHostContext context) : base(context)
	{
	}

	internal override ChildFactoryBase CreateNestedFactory()
	{
		return new ChildFactory(base.GetHostContext(), this);
	}

	internal override EntryBase CreateHandler()
	{
		return new HandlerEntry(base.GetHandlerContext());
	}

	internal override CollectionBase CreateCollection()
	{
		return new ExplorerLeafNode(base.GetCollectionContext());
	}
}
