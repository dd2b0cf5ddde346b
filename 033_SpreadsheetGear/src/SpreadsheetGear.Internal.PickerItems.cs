#pragma warning disable 644

/// <summary>⁝ Do not use in external development code</summary>
internal class ItemView : ItemViewBase
{
    internal ItemView(PickerOwner owner, ChartPanelBase panel) : base(owner, panel) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class StatusItem : StatusItemBase
{
    /// <summary>
    /// Adds no behavior beyond the base status item constructor.
    /// </summary>
    internal StatusItem(PickerOwner owner) : base(owner) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class TextItem : TextItemBase
{
    /// <summary>
    /// Adds no behavior beyond the base text item constructor.
    /// </summary>
    internal TextItem(PickerOwner owner, LayoutInfo layout) : base(owner, layout) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class ImageItem : ImageItemBase
{
    /// <summary>
    /// Adds no behavior beyond the base image item constructor.
    /// </summary>
    internal ImageItem(PickerOwner owner, RowLayoutState state) : base(owner, state) { }
}
