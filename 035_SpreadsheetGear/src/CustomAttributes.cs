/*
 * Supplies minimal awaiting and async-builder pieces that run work synchronously, plus cached
 * environment values and two empty marker types. A non-generic task is never inspected: its
 * awaiter is the shared completed instance, so any continuation runs at once on the calling
 * thread. The builder keeps no state, and Start advances a state machine with a single MoveNext
 * call.
 */
using System;

internal static class TaskExtensions
{
    [System.Diagnostics.DebuggerStepThrough()]
    internal static CompletedAwaiter ToAwaiter(this System.Threading.Tasks.Task task)
    {
        // The task argument is ignored, so its faults or pending work are not observed here.
        return CompletedAwaiter.Completed;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    internal static IValueAwaiter<TResult> ToAwaiter<TResult>(this System.Threading.Tasks.Task<TResult> task)
    {
        return new IValueAwaiter<TResult>(task);
    }
}

internal class CompletedAwaiter : ICompletionNotifier
{
    [System.Diagnostics.DebuggerStepThrough()]
    protected CompletedAwaiter()
    {
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal bool IsCompleted()
    {
        return true;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    internal void GetResult()
    {
    }

    [System.Diagnostics.DebuggerStepThrough()]
    void ICompletionNotifier.OnCompleted(Action continuation)
    {
        // A null continuation is skipped rather than invoked.
        if (continuation != null)
        {
            continuation();
        }
    }

    internal static readonly CompletedAwaiter Completed = new CompletedAwaiter();
}

internal struct AsyncMethodBuilder
{
    [System.Diagnostics.DebuggerStepThrough()]
    internal static AsyncMethodBuilder Create()
    {
        // The default value is complete because the struct declares no fields.
        return default(AsyncMethodBuilder);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    internal void SetResult()
    {
    }

    [System.Diagnostics.DebuggerStepThrough()]
    internal void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IStateMachine
    {
        // Only one step runs, and nothing here schedules a later step.
        stateMachine.MoveNext();
    }
}

internal static class EnvironmentInfo
{
    internal static readonly int ProcessorCount;
    internal static readonly string NewLine;
    internal static readonly string OsVersion;
    internal static readonly string PlatformName;
    internal static readonly string RuntimeVersion;

    /// <summary>
    /// Values are read once, when the type is first used, and stay fixed afterwards.
    /// </summary>
    static EnvironmentInfo()
    {
        ProcessorCount = System.Environment.ProcessorCount;
        NewLine = Environment.NewLine;
        OsVersion = Environment.OSVersion.ToString();
        // This field is set from a literal, while the others come from the runtime.
        PlatformName = "pcdos";
        RuntimeVersion = Environment.Version.ToString();
    }
}

internal class PlaceholderMarker
{
    public PlaceholderMarker() { }
}

internal class SentinelMarker
{
    public SentinelMarker() { }
}
