#pragma warning disable 644

using System.Windows.Forms;

/// <summary>⁝ Do not use in external development code</summary>
internal class ContextItem : ContextItemBase
{
    /// <summary>
    /// Forwards view and panel unchanged to the base context item.
    /// </summary>
    internal ContextItem(WorkbookViewBase view, ChartPanelBase panel) : base(view, panel) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class ContextPanel : ContextBase
{
    /// <summary>
    /// Only the view is passed; the base panel takes no layout.
    /// </summary>
    internal ContextPanel(WorkbookViewBase view) : base(view) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class ContextGroup : ContextGroupBase
{
    /// <summary>
    /// Layout is forwarded unchanged to the base group.
    /// </summary>
    internal ContextGroup(WorkbookViewBase view, LayoutInfo layout) : base(view, layout) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class ContextCommand : ContextCommandBase
{
    internal ContextCommand(WorkbookViewBase view, LayoutInfo layout) : base(view, layout) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class ContextSpacer : SpacerBase
{
    internal ContextSpacer(WorkbookViewBase view) : base(view) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class ContextToolbar : ToolbarBase
{
    /// <summary>
    /// Row layout state is forwarded unchanged to the base toolbar.
    /// </summary>
    internal ContextToolbar(WorkbookViewBase view, RowLayoutState state) : base(view, state) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class ContextFlyout : FlyoutBase
{
    internal ContextFlyout(WorkbookViewBase view, RowLayoutState state) : base(view, state) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class ContextMenuBar : MenuBarBase
{
    internal ContextMenuBar(WorkbookViewBase view, RowLayoutState state) : base(view, state) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class ContextTabs : RowResizeBase
{
    internal ContextTabs(WorkbookViewBase view, RowLayoutState state) : base(view, state) { }
}

/// <summary>⁝ Do not use in external development code</summary>
internal class ContextStrip : StripBase
{
    internal ContextStrip(WorkbookViewBase view, RowLayoutState state) : base(view, state) { }
}
