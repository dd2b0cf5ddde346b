	/// <summary>
	/// Adds nothing to its base class and only passes the owner through to the base constructor.
	/// </summary>
	internal class ExplorerNodeBase : __neec3542752978f9ed482b336
	{
		internal ExplorerNodeBase(__nf0093e964d84d8c3439408e4 owner) : base(owner)
		{
		}
	}
