/// <summary>
/// Creates nested entries and, for group items only, group entries, each built from a base-class
/// context with this factory as owner.
/// </summary>
internal class ChildFactory : ChildFactoryBase
{
	internal ChildFactory(IHostContext context, ModelOwner owner) : base(context, owner)
	{
	}

	internal override EntryNode CreateEntry()
	{
		return new NestedEntry(base.GetEntryContext(), this);
	}

	internal override EntryBase CreateItem(ItemKind kind)
	{
		if (kind == ItemKind.Group)
			return new GroupEntry(base.GetGroupContext(), this);
		return null;
	}
}
