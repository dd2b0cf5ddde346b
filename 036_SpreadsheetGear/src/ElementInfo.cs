/// <summary>
/// Holds four values, a MessageButtons category, a MessageDefaultButton mode, a title and a
/// description, behind properties that read and write their backing fields with no checks.
/// </summary>
internal class ElementInfo
{
	private MessageButtons category;
	private MessageDefaultButton mode;
	private string title;
	private string description;

	internal MessageButtons Category
	{
		get
		{
			return this.category;
		}
		set
		{
			this.category = value;
		}
	}

	internal MessageDefaultButton Mode
	{
		get
		{
			return this.mode;
		}
		set
		{
			this.mode = value;
		}
	}

	internal string Title
	{
		get
		{
			return this.title;
		}
		set
		{
			this.title = value;
		}
	}

	internal string Description
	{
		get
		{
			return this.description;
		}
		set
		{
			this.description = value;
		}
	}
}
