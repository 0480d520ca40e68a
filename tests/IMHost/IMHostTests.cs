using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using actions;
using GalsaRio.IM.Host;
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
                return key?.GetValue(name);
            }
        }

        [Fact]
        public void ProviderStatus_IsWrittenWhereOfficeReadsIt()
        {
            IMProviderStatus.RCIMUpRunning(4242);
            Assert.Equal(new object[] { 2, 4242 }, new[] { Value(Constants.UpAndRunning), Value(Constants.ProcessId) });

            IMProviderStatus.RCIMNotStarted();
            Assert.Equal(0, Value(Constants.UpAndRunning));
        }

        [Fact]
        public void ComServer_RunsUntilTheKeepAliveLockIsReleasedOrItIsStopped()
        {
            var server = ExeCOMServer.Instance;
            var ready = 0;
            server.ComRegisteryReady += (s, e) => ready++;

            var run = Task.Run(() => server.Run());
            Assert.True(SpinWait.SpinUntil(() => ready == 1, 5000));
            Assert.Equal(2, server.Lock());
            Assert.Equal(1, server.Unlock());
            Assert.False(run.Wait(200));
            server.Unlock();
            Assert.True(run.Wait(5000));

            run = Task.Run(() => server.Run());
            Assert.True(SpinWait.SpinUntil(() => ready == 2, 5000));
            server.Stop();
            Assert.True(run.Wait(5000));
        }

        [Fact]
        public void ManualRun_ReportsUpAndDownFromStandardInput()
        {
            var host = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.IMHostExecutableName) + "\" --manual 1")
            {
                UseShellExecute = false,
                RedirectStandardInput = true
            });

            host.StandardInput.WriteLine("up");
            Assert.True(SpinWait.SpinUntil(() => Equals(Value(Constants.ProcessId), host.Id) && Equals(Value(Constants.UpAndRunning), 2), 15000));
            host.StandardInput.WriteLine("down");
            host.StandardInput.WriteLine("exit");

            Assert.True(host.WaitForExit(15000));
            Assert.Equal(0, Value(Constants.UpAndRunning));
        }
    }
}
