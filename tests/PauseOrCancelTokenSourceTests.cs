/*
 * Checks that PauseOrCancel on a paused token keeps waiting until Resume, even after Cancel, and
 * that the cancel then surfaces on the next call.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace ObsaTra.Tests;

public class PauseOrCancelTokenSourceTests
{
    [Fact]
    public async Task PauseHoldsUntilResumeAndCancelThrowsOnlyOnTheNextCall()
    {
        var source = new PauseOrCancelTokenSource();
        var token = source.Token;

        source.Pause();
        var wait = token.PauseOrCancel();
        await Task.Delay(50);
        Assert.False(wait.IsCompleted);

        // A cancel while paused does not end the wait; only Resume does.
        source.Cancel();
        await Task.Delay(50);
        Assert.False(wait.IsCompleted);

        source.Resume();
        // The timeout bounds the wait, so a resume that never arrives fails the test instead of
        // hanging it.
        await wait.WaitAsync(TimeSpan.FromSeconds(5));
        await Assert.ThrowsAsync<OperationCanceledException>(() => token.PauseOrCancel());
    }
}
