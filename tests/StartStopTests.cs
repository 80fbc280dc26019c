/*
 * These tests cover starting and stopping the service. A valid config with CleanInProcess on is
 * expected to log its start events during OnStart and move files parked in Out/Retry and
 * Out/InProcess back to Out/Input, and to log 102 on stop. Malformed or wrongly typed configs make
 * Start throw and log 710 or 711. A missing exchange folder is expected to log 909 once and then
 * ask the service to stop.
 */
namespace Garvanex.WebEdi.Vans.Transfer.Service.Tests
{
    using System;
    using System.IO;
    using Xunit;

    public class StartStopTests
    {
        [Fact]
        public void ValidConfigurationStartsBothTimersAndReturnsParkedFilesToInput()
        {
            // Set in memory only; Reload in finally drops it.
            Properties.Settings.Default["CleanInProcess"] = true;
            try
            {
                using (ServiceRun run = new ServiceRun())
                {
                    run.Configure(run.Instance("In", ""), run.Instance("Out", ""));
                    run.Drop("Out", "Retry", "retry.txt", "");
                    run.Drop("Out", "InProcess", "inprocess.txt", "");
                    run.Start();

                    // There is no WaitFor here, so these events must be logged before OnStart
                    // returns.
                    Assert.True(run.Logged(100) && run.Logged(101) && run.Logged(200) && run.Logged(300), run.Log);
                    Assert.Equal(new[] { "inprocess.txt", "retry.txt" }, ServiceRun.Files(run.Dir("Out", "Input")));
                    run.Stop();
                    Assert.True(run.Logged(102), run.Log);
                }
            }
            finally
            {
                Properties.Settings.Default.Reload();
            }
        }

        [Theory]
        [InlineData("<GARVANEXConfiguration><CSCVANSTransferSection></GARVANEXConfiguration>", 710)]
        [InlineData("<GARVANEXConfiguration xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"System/GARVANEX.xsd\"><CSCVANSTransferSection><Inbound><Schedule Interval=\"soon\" /><InboundInstances /></Inbound><Outbound><Schedule Interval=\"1\" /><OutboundInstances /></Outbound></CSCVANSTransferSection></GARVANEXConfiguration>", 711)]
        public void BrokenConfigurationIsRefused(string Config, int EventId)
        {
            using (ServiceRun run = new ServiceRun())
            {
                ServiceRun.WriteConfig(Config);

                // xUnit's Throws<Exception> requires exactly System.Exception, not a subclass.
                Assert.Throws<Exception>(() => run.Start());
                Assert.True(run.Logged(EventId), run.Log);
                // No 200 shows that start stopped before reaching that event.
                Assert.False(run.Logged(200), run.Log);
            }
        }

        [Fact]
        public void MissingExchangeFolderHaltsTheTimersAndAsksToStop()
        {
            using (ServiceRun run = new ServiceRun())
            {
                run.Configure("", run.Instance("Out", ""));
                Directory.Delete(run.Dir("Out", "Processed"));
                run.Start();

                // Mono's ServiceController cannot stop a service: StopService logs 703.
                Assert.True(ServiceRun.WaitFor(() => run.Logged(909) && run.Logged(703)), run.Log);
                // 2.5 s covers more 1 s ticks; a single 909 shows the timers halted after the
                // first failure.
                System.Threading.Thread.Sleep(2500);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Log, "EventId: 909,"));
                run.Stop();
                Assert.False(run.Logged(102), run.Log);
            }
        }
    }
}
