/// <summary>
/// Holds four flags, a label, and two untyped objects (tag and value), each behind a property that
/// reads or writes its field directly. Create fills every field except value in one call. Nothing
/// validates input, so null labels or tags are stored as given.
/// </summary>
internal class ItemState
{
	private bool visible;
	private bool enabled;
	private bool editable;
	private bool required;
	private string label;
	private object tag;
	private object value;

	internal bool Visible
	{
		get
		{
			return this.visible;
		}
		set
		{
			this.visible = value;
		}
	}

	internal bool Enabled
	{
		get
		{
			return this.enabled;
		}
		set
		{
			this.enabled = value;
		}
	}

	internal bool Editable
	{
		get
		{
			return this.editable;
		}
		set
		{
			this.editable = value;
		}
	}

	internal bool Required
	{
		get
		{
			return this.required;
		}
		set
		{
			this.required = value;
		}
	}

	internal string Label
	{
		get
		{
			return this.label;
		}
		set
		{
			this.label = value;
		}
	}

	internal object Tag
	{
		get
		{
			return this.tag;
		}
		set
		{
			this.tag = value;
		}
	}

	internal object Value
	{
		get
		{
			return this.value;
		}
		set
		{
			this.value = value;
		}
	}

	/// <summary>
	/// Value is not a parameter, so Value stays at its default until set separately. The four bool
	/// arguments are positional (editable, enabled, visible, required), so swapping two still
	/// compiles.
	/// </summary>
	internal static ItemState Create(object tag, string label, bool editable, bool enabled, bool visible, bool required)
	{
		ItemState state = new ItemState();
		state.Tag = tag;
		state.Label = label;
		state.Editable = editable;
		state.Enabled = enabled;
		state.Visible = visible;
		state.Required = required;
		return state;
	}
}
