/*
 * Runs the IM host executable under mono as a child process and watches the values it writes under
 * Constants.RCIMKey in the current user's registry. One test ties the host to a sleep process and
 * expects it to exit and report UpAndRunning 0 after that process is killed; the other drives the
 * manual mode through standard input. The collection attribute keeps these tests from running
 * alongside others in that collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using actions;
using Microsoft.Win32;
using Xunit;

namespace GalsaRio.Tests.IMHost
{
    [Collection("rcim registry")]
    public class IMHostTests
    {
        private static object Value(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(Constants.RCIMKey))
            {
                // Gives null when the key does not exist yet, which the polls below treat as not
                // ready.
                return key?.GetValue(name);
            }
        }

        private static Process StartHost(string arguments) =>
            Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.IMHostExecutableName) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true
            });

        [Fact]
        public void Host_ReportsTheProviderRunningUntilTheProcessItServesEnds()
        {
            var parent = Process.Start(new ProcessStartInfo("sleep", "600") { UseShellExecute = false });
            var host = StartHost("--parentProcessId=" + parent.Id);

            // Polls for up to 15 s until the key holds the host's own process id and UpAndRunning
            // equals 2.
            Assert.True(SpinWait.SpinUntil(() => Equals(Value(Constants.ProcessId), host.Id) && Equals(Value(Constants.UpAndRunning), 2), 15000));
            parent.Kill();

            Assert.True(host.WaitForExit(15000));
            Assert.Equal(0, Value(Constants.UpAndRunning));
        }

        [Fact]
        public void ManualRun_ReportsUpAndDownFromStandardInput()
        {
            var host = StartHost("--manual=1");

            // In manual mode each line is a command: "up" reports running, "down" reports stopped,
            // and "exit" ends the process.
            host.StandardInput.WriteLine("up");
            Assert.True(SpinWait.SpinUntil(() => Equals(Value(Constants.ProcessId), host.Id) && Equals(Value(Constants.UpAndRunning), 2), 15000));
            host.StandardInput.WriteLine("down");
            host.StandardInput.WriteLine("exit");

            Assert.True(host.WaitForExit(15000));
            Assert.Equal(0, Value(Constants.UpAndRunning));
        }
    }
}
