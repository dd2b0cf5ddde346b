/// <summary>
/// Event source that exposes its subscribed and active state, a FloatVector handler that can be
/// read and replaced, and Raise to fire it.
/// </summary>
internal interface IEventSource

{

    [System.Runtime.CompilerServices.SpecialName]
    bool IsSubscribed();

    [System.Runtime.CompilerServices.SpecialName]
    bool IsActive();

    [System.Runtime.CompilerServices.SpecialName]
    FloatVector Handler();

    [System.Runtime.CompilerServices.SpecialName]
    void SetHandler(FloatVector value);
    void Raise();

}
