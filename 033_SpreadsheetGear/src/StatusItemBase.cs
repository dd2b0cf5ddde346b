/// <summary>
/// Handles navigation keys for a status item. F2, F3, F6, F9 and F12 go to the chart-explorer check
/// and Page Up/Down to paging, and the key's handled flag takes whatever those return. Tab and
/// Enter keep the handled flag set at the start, and any other key is reported unhandled. Key-up is
/// ignored, and every key-down is marked handled.
/// </summary>
internal abstract class StatusItemBase : ChartRenderer
{
    #region Constructors

    internal StatusItemBase(PickerOwner owner) : base(owner)
    {
    }

    #endregion
    #region Methods

    internal override async ActionResult ProcessNavigationKeyAsync(Context context, KeyInfo keyInfo)
    {
        keyInfo.SetHandled(true);
        switch (keyInfo.GetKey())
        {
            case Key.F2:
            case Key.F3:
            case Key.F6:
            case Key.F9:
            case Key.F12:
                keyInfo.SetHandled(await ActionHelper.Configure<bool>(this.TryShowChartExplorerAsync(context, keyInfo)));
                break;
            case Key.PageUp:
            case Key.PageDown:
                keyInfo.SetHandled(await ActionHelper.Configure<bool>(this.TryPageAsync(context, keyInfo)));
                break;
            case Key.Tab:
            case Key.Enter:
                break;
            default:
                keyInfo.SetHandled(false);
                break;
        }
    }

    internal override ActionResult HandleKeyUp(Context context, KeyUpArgs args)
    {
        return ActionHelper.Completed;
    }

    internal override ActionResult HandleKeyDown(Context context, KeyInfo keyInfo)
    {
        keyInfo.SetHandled(true);
        return ActionHelper.Completed;
    }

    #endregion
}
