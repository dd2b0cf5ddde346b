/*
 * Event source that adds paused and raised state, plus deferred invocation of a delegate with an
 * argument array.
 */
using System;



internal interface IDelegateEvents : IEventSource

{

    [System.Runtime.CompilerServices.SpecialName]
    bool IsPaused();

    [System.Runtime.CompilerServices.SpecialName]
    bool IsRaised();

    void BeginInvoke(Delegate method, object[] args);

}
