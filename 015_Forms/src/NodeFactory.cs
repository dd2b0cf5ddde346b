	/// <summary>
	/// Supplies the concrete objects that WorkbookHost asks for: a ChildFactory cursor, an ee row
	/// node, and a child node whose type depends on kind. Kinds ᜀ, ᜃ and ᜁ map to ei, ej and ek,
	/// each built from ᜊ() and this factory. Kinds ᜂ, ᜄ and any other value return null, so callers
	/// of CreateChildNode must handle a null node.
	/// </summary>
	internal class NodeFactory : WorkbookHost
	{
		internal NodeFactory(IHostContext context, ថ owner) : base(context, owner)
		{
		}

		internal override ChildFactoryBase CreateCursor() => new ChildFactory(this.__ndaa8f60f065c43639695d66b(), this);

		internal override រ CreateRowNode() => new ee(this.ᜉ(), this);

		internal override ឪ CreateChildNode(__n7e7bb5f7aae529af381c3197 kind)
		{
			switch (kind)
			{
			case __n7e7bb5f7aae529af381c3197.ᜀ:
				return new ei(this.ᜊ(), this);
			case __n7e7bb5f7aae529af381c3197.ᜃ:
				return new ej(this.ᜊ(), this);
			case __n7e7bb5f7aae529af381c3197.ᜁ:
				return new ek(this.ᜊ(), this);
			case __n7e7bb5f7aae529af381c3197.ᜂ:
			case __n7e7bb5f7aae529af381c3197.ᜄ:
				return null;
			default:
				return null;
			}
		}
	}
