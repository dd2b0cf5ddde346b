/*
 * Exposes a colour-picker menu whose state lives in a ColorBinder: CreateModel builds the binder
 * and keeps it in a field, and every getter and setter here forwards to it. CreateModel must run
 * before any other member, because each one dereferences the binder and would throw
 * NullReferenceException while it is null.
 */
using System.Drawing;

internal class ColorMenu : ButtonWrapperBase<ColorMenuItem>
{
    private ColorBinder binder;

    internal override BindableWrapper<ColorMenuItem> CreateModel()
    {
        // The same instance is both stored and returned, so the base class and these accessors
        // share one model.
        return this.binder = new ColorBinder();
    }

    internal ColorValue Color()
    {
        return this.binder.Color();
    }

    internal void SetColor(ColorValue color)
    {
        this.binder.SetColor(color);
    }

    internal ColorChoice Choice()
    {
        return this.binder.Choice();
    }

    internal void SetChoice(ColorChoice choice)
    {
        this.binder.SetChoice(choice);
    }

    internal bool IsAutomaticVisible()
    {
        return this.binder.IsAutomaticVisible();
    }

    internal void SetAutomaticVisible(bool visible)
    {
        this.binder.SetAutomaticVisible(visible);
    }

    internal bool IsNoneVisible()
    {
        return this.binder.IsNoneVisible();
    }

    internal void SetNoneVisible(bool visible)
    {
        this.binder.SetNoneVisible(visible);
    }

    internal ColorBinder Model()
    {
        return this.binder;
    }

    internal void Initialize(GradientModel workbook, bool inSheet)
    {
        this.binder.Initialize(workbook, inSheet);
    }
}
