/*
 * A test harness that derives from MainService. Each instance makes a fresh customer ID, a
 * Root/{In,Out}/{Input,...} folder tree under Home, and a mailbox for that customer, and it
 * remembers where GARVANEX.log ended so Log shows only this run's entries. Configure writes the
 * single GARVANEX.config in Home, Start and Stop call OnStart and OnStop directly, and Dispose
 * halts the service's timers through reflection. The transfer service host, reached through the
 * extern alias vans, is opened when the class is first used and stays open for the process,
 * serving every run's mailbox under Mailboxes. Runs share Home, the config and the log, so they
 * must not overlap.
 */
extern alias vans;

namespace Garvanex.WebEdi.Vans.Transfer.Service.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.Threading;
    using Microsoft.Practices.EnterpriseLibrary.Logging;

    /// <summary>
    /// MainService as the service control manager runs it, on a GARVANEX.config of the test's
    /// own, with its exchange folders under a folder of the run's own in the install folder
    /// (build/tests), against the VANS transfer service stand-in on 127.0.0.1.
    /// </summary>
    internal sealed class ServiceRun : MainService, IDisposable
    {
        public const string VansUri = "http://127.0.0.1:8732/TransferService";
        public const string DeadUri = "http://127.0.0.1:8739/TransferService";
        /// <summary>
        /// Home is the folder above the test assembly's folder; the config, run folders, mailboxes
        /// and test data all sit under it.
        /// </summary>
        public static readonly string Home = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ServiceRun).Assembly.Location), ".."));
        public static readonly string Mailboxes = Path.Combine(Home, "mailboxes");
        /// <summary>
        /// The static initializer opens the host before any run uses VansUri; nothing here closes
        /// it.
        /// </summary>
        private static readonly ServiceHost Vans = vans::TransferServiceStandIn.Program.Open(VansUri, Mailboxes);

        public readonly string Root;
        public readonly string Customer;
        private readonly long LogMark;

        public ServiceRun()
        {
            // "C" plus 8 hex digits, for example "C1a2b3c4d". Because it is unique per run, each
            // run gets its own mailbox and run folder, and Instance builds instance names from it.
            Customer = "C" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Root = Path.Combine(Home, "run-" + Customer);
            // Every exchange folder exists up front; a test deletes one of them to make a folder
            // go missing.
            foreach (string direction in new[] { "In", "Out" })
            {
                foreach (string folder in new[] { "Input", "InProcess", "Processed", "Error", "Retry", "Original", "Redirected" })
                {
                    Directory.CreateDirectory(Path.Combine(Root, direction, folder));
                }
            }
            // The mailbox exists from the start, so tests can put documents in it and
            // FindDocuments sees a folder.
            Directory.CreateDirectory(Mailbox);
            // Log starts reading at this byte offset; it is 0 when the log file does not exist
            // yet.
            LogMark = File.Exists(Logger.LogPath) ? new FileInfo(Logger.LogPath).Length : 0;
        }

        public string Mailbox
        {
            get { return Path.Combine(Mailboxes, Customer); }
        }

        /// <summary>
        /// An instance whose folders lie under Root/In or Root/Out, its files *.xml.
        /// </summary>
        public string Instance(string Direction, string Document, string Inside = "", string Attributes = "")
        {
            string element = Direction == "In" ? "InboundInstance" : "OutboundInstance";
            // These folders match Root only when the service expands %InstallDir% to Home.
            string dir = "%InstallDir%/run-" + Customer + "/" + Direction;
            // Attributes and Inside are inserted as given: for example, "Compression=\"GZIP\""
            // goes on the Document element, and Inside adds child elements such as URI or Routing
            // after it.
            return "<" + element + " Name=\"" + Direction + Customer + "\" " + Attributes + ">"
                + "<FilePaths Input=\"" + dir + "/Input\" InProcess=\"" + dir + "/InProcess\" Processed=\"" + dir + "/Processed\" Error=\"" + dir + "/Error\" Retry=\"" + dir + "/Retry\" />"
                + "<Extension>*.xml</Extension><Document MessageType=\"XML\" MessageID=\"%FileName%\" " + Document + " />" + Inside + "</" + element + ">";
        }

        /// <summary>
        /// Writes GARVANEX.config: both sections log in as Customer at the VANS stand-in (inbound at
        /// InboundUri), and the outbound one routes to Customer's mailbox unless an instance says
        /// otherwise. Both tick first after 2 s, then every Interval seconds.
        /// </summary>
        public void Configure(string InboundInstances, string OutboundInstances, string InboundUri = VansUri, int Interval = 1)
        {
            string defaults = "<Schedule Interval=\"" + Interval + "\" /><DefaultCustomerIdentification Type=\"ZZ\" Identification=\"" + Customer + "\" />"
                + "<DefaultSecurity Username=\"" + Customer + "\" Password=\"secret\" Domain=\"null\" /><DefaultURI>" + VansUri + "</DefaultURI>";
            // Only the inbound copy of the defaults has VansUri replaced by InboundUri, and the
            // outbound section alone gets DefaultRouting to Customer's mailbox.
            WriteConfig("<?xml version=\"1.0\"?><GARVANEXConfiguration xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"System/GARVANEX.xsd\">"
                + "<CSCVANSTransferSection><Inbound>" + defaults.Replace(VansUri, InboundUri) + "<InboundInstances>" + InboundInstances + "</InboundInstances></Inbound>"
                + "<Outbound>" + defaults + "<DefaultRouting SenderType=\"ZZ\" SenderID=\"SENDER\" ReceiverType=\"ZZ\" ReceiverID=\"" + Customer + "\" />"
                + "<OutboundInstances>" + OutboundInstances + "</OutboundInstances></Outbound></CSCVANSTransferSection></GARVANEXConfiguration>");
        }

        public static void WriteConfig(string Text)
        {
            // Each call overwrites the one config file in Home that every run uses.
            File.WriteAllText(Path.Combine(Home, "GARVANEX.config"), Text);
        }

        public void Start()
        {
            // Exceptions from OnStart reach the caller; BrokenConfigurationIsRefused depends on
            // that.
            OnStart(new string[0]);
        }

        /// <summary>
        /// This hides the inherited Stop, so tests run OnStop directly.
        /// </summary>
        public new void Stop()
        {
            OnStop();
        }

        public string Dir(string Direction, string Folder)
        {
            return Path.Combine(Root, Direction, Folder);
        }

        public void Drop(string Direction, string Folder, string Name, string Xml)
        {
            File.WriteAllText(Path.Combine(Dir(Direction, Folder), Name), Xml);
        }

        /// <summary>
        /// The log entries written since this run began.
        /// </summary>
        public string Log
        {
            get
            {
                // FileShare.ReadWrite lets the file be read while the logger may be appending to
                // it.
                using (FileStream fs = new FileStream(Logger.LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(LogMark, SeekOrigin.Begin);
                    return new StreamReader(fs).ReadToEnd();
                }
            }
        }

        public bool Logged(int EventId)
        {
            // The trailing comma keeps Logged(10) from matching "EventId: 101,".
            return Log.Contains("EventId: " + EventId + ",");
        }

        public static bool WaitFor(Func<bool> Condition, int Seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(Seconds);
            // Checks the condition, then sleeps 200 ms between tries, and returns false once the
            // deadline passes while it is still false (30 s by default).
            while (!Condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(200);
            }
            return true;
        }

        public static string[] Files(string Folder)
        {
            // Returns file names only, sorted, so tests can compare them with a fixed array.
            return Directory.GetFiles(Folder).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        }

        /// <summary>
        /// The service process would end here; the test process goes on, so the timers stop.
        /// </summary>
        public new void Dispose()
        {
            // The field names must match MainService's private fields: after a rename, GetField
            // returns null and this line throws NullReferenceException.
            typeof(MainService).GetField("Stopped", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, true);
            foreach (string timer in new[] { "MainInboundTimer", "MainOutboundTimer" })
            {
                System.Timers.Timer t = (System.Timers.Timer)typeof(MainService).GetField(timer, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this);
                // A timer can still be null when OnStart failed before making it.
                if (t != null)
                {
                    t.Stop();
                }
            }
            // Leaves a tick that is already running time to finish before the next test.
            Thread.Sleep(300);
        }
    }
}
