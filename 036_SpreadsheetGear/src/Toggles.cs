/*
 * Declares abstract contracts for objects with on/off state, some also giving tokens, snapshots or
 * readiness checks. Derived classes supply every behavior; the only stored state is ToggleFlag's
 * read-only marker.
 */
using System.Runtime.CompilerServices;

internal abstract class ToggleController
{
    /// <summary>
    /// SpecialName marks a method as having a name with special meaning to tools, as property
    /// accessors have.
    /// </summary>
    [SpecialName]
    internal abstract Token Primary();
    [SpecialName]
    internal abstract Token Secondary();
    [SpecialName]
    internal abstract bool IsEnabled();
    [SpecialName]
    internal abstract void SetPrimaryFlag(bool value);
    [SpecialName]
    internal abstract bool IsReady();
    [SpecialName]
    internal abstract Snapshot Context();
    /// <summary>
    /// Flush is the only member here without SpecialName.
    /// </summary>
    internal abstract void Flush();
}

internal abstract class ToggleFlag
{
    /// <summary>
    /// Only the constructor assigns this, so it stays fixed for the object's lifetime.
    /// </summary>
    internal readonly bool IsReadOnly;
    [SpecialName]
    internal abstract Token Primary();
    [SpecialName]
    internal abstract bool IsOpen();
    [SpecialName]
    internal abstract void SetOpen(bool value);
    [SpecialName]
    internal abstract bool IsClosed();
    [SpecialName]
    internal abstract Snapshot Snapshot();

    internal ToggleFlag(bool isReadOnly)
    {
        IsReadOnly = isReadOnly;
    }
}

internal abstract class ToggleSwitch
{
    [SpecialName]
    internal abstract bool Enabled();
    /// <summary>
    /// This overload takes the value to write, while the parameterless one reads it, like a getter
    /// and setter pair.
    /// </summary>
    [SpecialName]
    internal abstract void Enabled(bool value);
}

internal abstract class ToggleWithSnapshot
{
    [SpecialName]
    internal abstract bool Enabled();
    [SpecialName]
    internal abstract void Enabled(bool value);
    [SpecialName]
    internal abstract Snapshot Snapshot();
    internal abstract void Reset();
}

internal abstract class ToggleBase
{
    [SpecialName]
    internal abstract bool Enabled();
    [SpecialName]
    internal abstract void Enabled(bool value);
}
