/*
 * Checks that after IsNotRunning returns true on this thread, the same call from another thread
 * returns false.
 */
using System.Threading;
using Xunit;

namespace ObsaTra.Tests;

public class SingleAppInstanceCheckerTests
{
    [Fact]
    public void SecondOwnerIsRefused()
    {
        Assert.True(SingleAppInstanceChecker.IsNotRunning());

        bool secondIsNotRunning = true;
        var second = new Thread(() => secondIsNotRunning = SingleAppInstanceChecker.IsNotRunning());
        second.Start();
        second.Join();

        Assert.False(secondIsNotRunning);
    }
}
