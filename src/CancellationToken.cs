/*
 * Provides cooperative pause and cancel signals for asynchronous work. PauseTokenSource holds a
 * TaskCompletionSource while paused; its tokens hand out that task, so awaiters wait until a
 * resume completes it, and get an already completed task when not paused. PauseOrCancelTokenSource
 * pairs a pause source with a CancellationTokenSource, and PauseOrCancelToken lets a worker check
 * both at its own checkpoints.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public class PauseTokenSource
{
    /// <summary>
    /// Shared finished task returned whenever there is nothing to wait for, so no new task is
    /// allocated.
    /// </summary>
    internal static readonly Task s_completedTask = Task.FromResult(true);

    /// <summary>
    /// Null means running; non-null means paused, and its Task is what waiters await.
    /// </summary>
    volatile TaskCompletionSource<bool> m_paused;
    public bool IsPaused
    {
        get { return m_paused != null; }
        set
        {
            if (value)
            {
                // Installs a new source only when none is set, so pausing twice keeps the first
                // one and its existing waiters.
                Interlocked.CompareExchange(ref m_paused, new TaskCompletionSource<bool>(), null);
            }
            else
            {
                // Retries when another thread swapped the field between the read and the exchange;
                // only the thread that wins the exchange completes the task, so SetResult runs
                // once per pause.
                while (true)
                {
                    var tcs = m_paused;
                    if (tcs == null) return;
                    if (Interlocked.CompareExchange(ref m_paused, null, tcs) == tcs)
                    {
                        tcs.SetResult(true);
                        break;
                    }
                }
            }
        }
    }

    public PauseToken Token { get { return new PauseToken(this); } }

    internal Task WaitWhilePausedAsync()
    {
        var cur = m_paused;
        return cur != null ? cur.Task : s_completedTask;
    }
}

public struct PauseToken
{
    readonly PauseTokenSource m_source;
    internal PauseToken(PauseTokenSource source) { m_source = source; }

    /// <summary>
    /// A default token with no source is never paused.
    /// </summary>
    public bool IsPaused { get { return m_source != null && m_source.IsPaused; } }

    public Task WaitWhilePausedAsync()
    {
        return IsPaused ?
            m_source.WaitWhilePausedAsync() :
            PauseTokenSource.s_completedTask;
    }
}

public class PauseOrCancelTokenSource : IDisposable
{
    private PauseTokenSource pts = new PauseTokenSource();
    private CancellationTokenSource cts = new CancellationTokenSource();
    public PauseOrCancelToken Token { get { return new PauseOrCancelToken(pts, cts); } }
    public void Pause()
    {
        pts.IsPaused = true;
    }
    public void Resume()
    {
        pts.IsPaused = false;
    }
    public bool IsPaused()
    {
        return pts.IsPaused;
    }
    public void Cancel()
    {
        cts.Cancel();
    }
    public bool IsDisposed
    {
        get
        {
            return cts == null;
        }
    }
    public void Dispose()
    {
        if (cts != null)
        {
            cts.Dispose();
            cts = null;
        }
    }
}

public class PauseOrCancelToken
{
    private PauseToken pt;
    private CancellationToken ct;
    public PauseOrCancelToken(PauseTokenSource pts, CancellationTokenSource cts)
    {
        pt = pts.Token;
        ct = cts.Token;
    }
    public CancellationToken CancellationToken
    {
        get
        {
            return ct;
        }
    }
    public async Task PauseIfRequested()
    {
        await pt.WaitWhilePausedAsync();
    }
    public void CancelIfRequested()
    {
        ct.ThrowIfCancellationRequested();
    }
    /// <summary>
    /// Cancellation is checked only before the wait, so a cancel requested while paused is seen at
    /// the next call after resuming.
    /// </summary>
    public async Task PauseOrCancel()
    {
        ct.ThrowIfCancellationRequested();
        await pt.WaitWhilePausedAsync();
    }
}
