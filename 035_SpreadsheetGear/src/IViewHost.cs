/// <summary>
/// View host that shows, hides, clears, displays a frame, or renders a frame with a layout and
/// texts.
/// </summary>
internal interface IViewHost

{

    void Show();

    void Display(Frame frame);

    void Hide();

    void Clear();

    void Render(Frame frame, Layout layout, string title, string text, int first, int second, int third, bool flag);

}
