/*
 * These tests cover two ways the service starts another program. In the first, ProjectInstaller's
 * Install and then Commit run with TargetDir set, and the configuration tool is expected to start
 * in that folder, which the test checks through the report the tool writes there. In the second,
 * the service is expected to run "net stop" and then "net start" once the configured number of
 * outbound events is reached. A shell script named net, placed first on PATH, records those calls.
 * Both tests change process-wide state (current directory, PATH, Settings.Default) and put it back
 * in finally.
 */
namespace Garvanex.WebEdi.Vans.Transfer.Service.Tests
{
    using System;
    using System.Collections;
    using System.Configuration.Install;
    using System.IO;
    using Xunit;

    public class InstallRestartTests
    {
        [Fact]
        public void CommitStartsTheConfigurationToolInTargetDir()
        {
            // Guid format "N" gives 32 hex digits with no hyphens, so each run gets a fresh folder
            // under Home.
            string target = Path.Combine(ServiceRun.Home, "install-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(target);
            // TargetDir gets its own copy of the tool, next to the GARVANEX.config written below,
            // which should make the report say "is there".
            File.Copy(Path.Combine(ServiceRun.Home, "..", "CSCVANSTransferConfig.exe"), Path.Combine(target, "CSCVANSTransferConfig.exe"));
            File.WriteAllText(Path.Combine(target, "GARVANEX.config"), "<GARVANEXConfiguration />");
            // Commit may leave the process in another working directory, so it is put back in
            // finally and later tests still resolve relative paths as before.
            string current = Environment.CurrentDirectory;
            try
            {
                ProjectInstaller installer = new ProjectInstaller();
                installer.Context = new InstallContext(null, new[] { "TargetDir=" + target });
                IDictionary savedState = new Hashtable();
                // Install and Commit share one savedState and run in the order installutil uses.
                installer.Install(savedState);
                installer.Commit(savedState);

                string report = Path.Combine(target, "CSCVANSTransferConfig.log");
                // The tool is a process of its own and may write its report after Commit returns,
                // so WaitFor polls for up to 30 s.
                Assert.True(ServiceRun.WaitFor(() => File.Exists(report) && File.ReadAllText(report).Contains("is there")));
                // The trailing ';' ends the path, so a folder named target plus more characters
                // would not pass.
                Assert.Contains("started in " + target + ";", File.ReadAllText(report));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
        }

        [Fact]
        public void TheNthOutboundEventRunsTheRestartCommand()
        {
            // cmd.exe is the stand-in from stubs/bin; net is a recorder ahead of it on PATH.
            string bin = Path.Combine(ServiceRun.Home, "bin-" + Guid.NewGuid().ToString("N"));
            string record = Path.Combine(bin, "net.txt");
            Directory.CreateDirectory(bin);
            // "$@" appends all arguments as one line, so "net stop GARVANEX VANS Transfer Service"
            // is recorded as "stop GARVANEX VANS Transfer Service".
            File.WriteAllText(Path.Combine(bin, "net"), "#!/bin/sh\necho \"$@\" >> " + record + "\n");
            // WaitForExit makes sure the script is executable before the service can call it.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "net")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Path.GetFullPath(Path.Combine(ServiceRun.Home, "..", "..", "stubs", "bin")) + ":" + path);
            // These are in-memory settings: with the count at 2, the restart is expected once two
            // outbound events have happened.
            Properties.Settings.Default["RestartService"] = true;
            Properties.Settings.Default["RestartServiceOutboundEvents"] = 2;
            try
            {
                using (ServiceRun run = new ServiceRun())
                {
                    run.Configure("", run.Instance("Out", ""));
                    run.Start();

                    Assert.True(ServiceRun.WaitFor(() => File.Exists(record) && File.ReadAllLines(record).Length == 2));
                    Assert.Equal(new[] { "stop GARVANEX VANS Transfer Service", "start GARVANEX VANS Transfer Service" }, File.ReadAllLines(record));
                    // 2.5 s spans more 1 s ticks; the line count staying at 2 shows the restart
                    // ran once and not again on later events.
                    System.Threading.Thread.Sleep(2500);
                    Assert.Equal(2, File.ReadAllLines(record).Length);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                // Reload drops the in-memory settings so later tests see the saved values.
                Properties.Settings.Default.Reload();
            }
        }
    }
}
