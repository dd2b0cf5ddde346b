/// <summary>
/// Window contract that covers the owner, the position and size with minimum limits, the title, and
/// the window state (minimize, maximize, restore, activate, close). It also attaches content, with
/// or without AttachSettings, and initializes the window from a view context. Each edge can be set
/// on its own, or all four can be set at once.
/// </summary>
internal interface IWindowControl

{

    [System.Runtime.CompilerServices.SpecialName]
    OwnerRef Owner();

    [System.Runtime.CompilerServices.SpecialName]
    void SetOwner(OwnerRef owner);

    [System.Runtime.CompilerServices.SpecialName]
    int Left();

    [System.Runtime.CompilerServices.SpecialName]
    int Top();

    [System.Runtime.CompilerServices.SpecialName]
    void SetLeft(int value);

    [System.Runtime.CompilerServices.SpecialName]
    int Width();

    [System.Runtime.CompilerServices.SpecialName]
    void SetTop(int value);

    [System.Runtime.CompilerServices.SpecialName]
    int Height();

    [System.Runtime.CompilerServices.SpecialName]
    int MinWidth();

    [System.Runtime.CompilerServices.SpecialName]
    void SetWidth(int value);

    [System.Runtime.CompilerServices.SpecialName]
    int MinHeight();

    [System.Runtime.CompilerServices.SpecialName]
    void SetHeight(int value);

    [System.Runtime.CompilerServices.SpecialName]
    string Title();
    void Close();

    /// <summary>
    /// Returns every geometry value in one call, including the minimum sizes and whether the window
    /// is maximized, so callers avoid reading each getter separately.
    /// </summary>
    void GetBounds(out int left, out int top, out int width, out int height, out int minWidth, out int minHeight, out bool maximized);
    void Minimize();

    void Maximize();

    void Restore();

    void Activate();

    /// <summary>
    /// Sets left, top, width and height together, in place of four separate setter calls.
    /// </summary>
    void SetBounds(int left, int top, int width, int height);
    void Show();
    void Attach(object content);
    /// <summary>
    /// Works like Attach but also passes an AttachSettings; Initialize additionally receives the
    /// IViewContext and InitArgs.
    /// </summary>
    void AttachWithSettings(object content, AttachSettings settings);

    void Initialize(IViewContext context, object content, InitArgs args);

}
