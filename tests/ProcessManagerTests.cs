/*
 * Starts a sleeping child process, registers it with ProcessManager and checks that CancelAll ends
 * it within five seconds.
 */
using System.Diagnostics;
using Autodesk.DesignTranslator;
using Xunit;

namespace Tests;

public class ProcessManagerTests
{
    [Fact]
    public void CancelAllKillsATrackedChildProcess()
    {
        using var child = Process.Start("sleep", "60")!;
        ProcessManager.Add(child);
        ProcessManager.CancelAll();
        Assert.True(child.WaitForExit(5000));
    }
}
