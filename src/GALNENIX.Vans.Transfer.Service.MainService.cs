/*
 * Runs a Windows service that exchanges XML documents between per-instance folder sets and a
 * remote endpoint reached through the CSCVANS finder, receiver, sender and transform classes.
 * OnStart works out InstallDir, validates and deserializes GARVANEX.config into the static
 * myConfiguration, sweeps Retry and optionally InProcess folders back into Input, and starts an
 * inbound and an outbound timer. Each inbound tick lists and receives remote documents into
 * InProcess, then routes each file through redirection or an XSL-based transformation to
 * Processed, Retry or Error. Each outbound tick takes files from Input, redirects or transforms
 * them, and then sends them or files them as Processed. Static helpers shared by both paths expand
 * path macros, evaluate 'xpath:' settings against a file, filter by inclusion and exclusion lists,
 * and move files only after a test for exclusive access, logging each outcome through Enterprise
 * Library with a numeric event ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Text;
using System.Timers;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Logging;


namespace Garvanex.WebEdi.Vans.Transfer.Service
{
    public partial class MainService : ServiceBase
    {
        /// <summary>
        /// Created in OnStart only when at least one inbound instance is configured, so it stays
        /// null otherwise. Its handler stops it for the length of a tick and re-arms it afterwards,
        /// which keeps inbound ticks from overlapping one another.
        /// </summary>
        private System.Timers.Timer MainInboundTimer;
        /// <summary>
        /// Outbound counterpart of MainInboundTimer, created only when at least one outbound
        /// instance exists and stopped and re-armed around each tick in the same way.
        /// </summary>
        private System.Timers.Timer MainOutboundTimer;
        /// <summary>
        /// Static so the static helpers, GetMacro and the list readers among them, can expand
        /// %InstallDir% without an instance. It is set once in OnStart, before the configuration is
        /// read, and holds no trailing separator.
        /// </summary>
        public static string InstallDir;
        /// <summary>
        /// Counts inbound ticks since this process started. It is compared for exact equality with
        /// the RestartServiceInboundEvents setting and is reported in the shutdown log entry.
        /// </summary>
        private int TimedInboundEventCounter;
        private int TimedOutboundEventCounter;
        /// <summary>
        /// Deserialized from GARVANEX.config in OnStart and read by every tick and helper
        /// afterwards. It stays null if loading failed, which is why OnStart refuses to go on once
        /// Stopped is set.
        /// </summary>
        public static GARVANEXConfiguration myConfiguration;
        /// <summary>
        /// Set on any configuration failure, or when a tick finds a missing folder or cannot re-arm
        /// its timer. Once it is true, timers are not restarted and OnStop leaves out its normal
        /// shutdown log entry. Both timer threads read and write it.
        /// </summary>
        private bool Stopped;
        /// <summary>
        /// The assembly full name plus the OSType tag, handed to every CSCVANS object before its
        /// call.
        /// </summary>
        private string ClientVersion;
        private string OSType;
        /// <summary>
        /// Gets a new value each time OnStart runs, so every %GUID% expanded during one service run
        /// yields the same text, and a restart produces a different one.
        /// </summary>
        public static string sGUID;

        /// <summary>
        /// Only sets the service name through the designer code. All real setup waits for OnStart.
        /// </summary>
        public MainService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs in a fixed order: work out InstallDir, create the run GUID, validate and then
        /// deserialize the configuration, and only after that start the timers and sweep leftover
        /// files. Any exception thrown from here makes the Service Control Manager report that the
        /// service failed to start, and every configuration or startup failure ends that way.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Set the client software version string.

            if (IntPtr.Size == 8)
            {
                // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the tag reflects
                // the bitness of this process rather than that of the operating system.
                OSType = "x64";
            }
            else
            {
                OSType = "x86";
            }

            Assembly ExecutingAssembly = Assembly.GetExecutingAssembly();

            ClientVersion = ExecutingAssembly.FullName + ", OSType=" + OSType;

            InstallDir = ExecutingAssembly.Location;
            // The install folder is everything before the last "System" in the assembly path. For
            // example, C:\Svc\System\Svc.exe becomes C:\Svc\ and then C:\Svc once the trailing
            // separator is trimmed. Every %InstallDir% macro and the config path depend on this
            // value, so moving the executable out of a folder whose path contains "System" changes
            // all of them: the install folder is then the executable's own folder.
            int SystemIndex = InstallDir.LastIndexOf(@"System");
            InstallDir = SystemIndex < 0 ? Path.GetDirectoryName(InstallDir) : InstallDir.Remove(SystemIndex);
            char[] charsToTrim = { Path.DirectorySeparatorChar };
            // Path.GetDirectoryName already returns no trailing separator, so this trim only has
            // an effect on the Remove branch, where the text ends right before "System".
            if (InstallDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                InstallDir = InstallDir.TrimEnd(charsToTrim);
            }
            sGUID = Guid.NewGuid().ToString();

            // Written before the configuration is read, so this entry appears even when loading
            // fails later on.
            MakeLogEntry(100, 1, TraceEventType.Information, @"Service starting. ClientVersion: " + ClientVersion
                + " InstallDir: " + InstallDir, "Service Startup");

            // The file is read twice: once purely to validate it, then again to deserialize it.
            // Because validation comes first, schema violations surface as XmlSchemaException with
            // a line and position (event 711) before deserialization is attempted.
            try
            {
                // Validate configuration file.

                XmlReaderSettings ValidateSetting = new XmlReaderSettings();

                // No ValidationEventHandler is attached, so the first validation error throws an
                // XmlSchemaValidationException, a subclass of XmlSchemaException, and the event
                // 711 catch handles it.
                ValidateSetting.ValidationType = ValidationType.Schema;
                // ProcessSchemaLocation makes the reader load the schema named by the schema
                // location hints inside the config file itself. No schema is added in code, so
                // validation only checks what those hints point to.
                ValidateSetting.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ProcessSchemaLocation;

                // Reading every node to the end is what drives validation, and the empty loop body
                // does no other work.
                using (XmlReader Reader = XmlReader.Create(Path.Combine(InstallDir, "GARVANEX.config"), ValidateSetting))
                {
                    while (Reader.Read()) ;
                }

                // Load configuration file.

                XmlSerializer deserializer = new XmlSerializer(typeof(GARVANEXConfiguration));
                using (TextReader reader = new StreamReader(Path.Combine(InstallDir, "GARVANEX.config")))
                {
                    // XmlSerializer wraps mapping and content errors in InvalidOperationException,
                    // which the event 700 catch below handles.
                    myConfiguration = (GARVANEXConfiguration)deserializer.Deserialize(reader);
                }

                MakeLogEntry(101, 1, TraceEventType.Information, "Configuration loaded from :" + Path.Combine(InstallDir, "GARVANEX.config"), "Configuration Loaded");
            }
            catch (XmlException ex)
            {
                // Each configuration failure logs and sets Stopped instead of throwing here, so
                // all four cases fall through to the single throw at the end of OnStart.
                MakeLogEntry(710, 6, TraceEventType.Error, @"Configuration file is not well-formed. Message: " + ex.Message, "Configuration XML Error");
                Stopped = true;
            }
            catch (System.Xml.Schema.XmlSchemaException ex)
            {
                // The line number and position come from the schema exception and point into
                // GARVANEX.config.
                MakeLogEntry(711, 6, TraceEventType.Error, @"Configuration file is not schematically valid. Message: " + ex.Message
                    + "Line Number: " + ex.LineNumber + " Line Position: " + ex.LinePosition, "Configuration Schema Error");
                Stopped = true;
            }
            catch (InvalidOperationException ex)
            {
                MakeLogEntry(700, 6, TraceEventType.Error, "Configuration file is not valid. Message: " + ex.Message, "Configuration Error");
                Stopped = true;
            }
            catch (Exception ex)
            {
                MakeLogEntry(701, 6, TraceEventType.Error, "System Error Message: " + ex.Message, "General System Error");
                Stopped = true;
            }

            // Set up the timer events if no configuration errors occurred and start timer.

            if (!Stopped)
            {
                // The inbound and outbound blocks are independent. A direction with zero instances
                // only logs and leaves its timer null, but any exception during timer setup or the
                // startup sweep aborts the whole start.
                try
                {
                    // Inbound timer initialization and clean up.

                    if (myConfiguration.CSCVANSTransferSection.Inbound.InboundInstances.GetLength(0) >= 1)
                    {
                        MainInboundTimer = new System.Timers.Timer();

                        // Timer initialized with interval 2 sec.
                        // This will be overridden at the end of the timer event processing.

						MainInboundTimer.Interval = 2000;
  
                        // System.Timers.Timer raises Elapsed on a thread-pool thread, so inbound
                        // and outbound ticks can run at the same time and share the static helpers
                        // and the Stopped flag.
                        MainInboundTimer.Elapsed += new ElapsedEventHandler(OnTimedInboundEvent);
                        // AutoReset is true, but the handler stops the timer as its first step and
                        // restarts it at the end. The effective gap is therefore the configured
                        // interval, measured from the end of one tick to the start of the next.
                        MainInboundTimer.AutoReset = true;
                        MainInboundTimer.Start();

                        // Logs the configured interval in milliseconds, so 300 seconds is shown as
                        // 300000 ms, even though the first tick still comes after 2000 ms.
                        MakeLogEntry(200, 1, TraceEventType.Information, "Inbound timer started with interval: " + myConfiguration.CSCVANSTransferSection.Inbound.Schedule.Interval * 1000
                            + " ms.", "Inbound Timer Started");
                        
                        MakeLogEntry(210, 1, TraceEventType.Information, "Moving any inbound messages from retry folder(s) to input folders.", "Move Retry Messages");

                        InboundInstance[] myInboundInstances = myConfiguration.CSCVANSTransferSection.Inbound.InboundInstances;

                        // Only instances whose Transformations section exists and is enabled get
                        // their Retry folder emptied into Input here. Instances without one are
                        // skipped, even if they have a Retry folder.
                        foreach (InboundInstance Instance in myInboundInstances)
                        {
                            if (Instance.Transformations != null)
                            {
                                if (Instance.Transformations.Enable)
                                {
                                    string dirINPUT = GetMacro(Instance.FilePaths.Input);
                                    string dirRETRY = GetMacro(Instance.FilePaths.Retry);

                                    // If either folder is missing, MoveFilesTo throws, the catch
                                    // below logs event 800, and the service fails to start.
                                    MoveFilesTo(dirRETRY, dirINPUT);
                                }
                            }
                        }

                        // CleanInProcess is an application setting, not part of GARVANEX.config.
                        // When it is true, files still sitting in InProcess are put back into
                        // Input so they are processed again from the start.
                        if (Garvanex.WebEdi.Vans.Transfer.Service.Properties.Settings.Default.CleanInProcess)
                        {
                            MakeLogEntry(211, 1, TraceEventType.Information, "Moving any inbound messages from inprocess folder(s) to input folders.", "Move InProcess Messages");

                            foreach (InboundInstance Instance in myInboundInstances)
                            {
                                if (Instance.Transformations != null)
                                {
                                    if (Instance.Transformations.Enable)
                                    {
                                        string dirINPUT = GetMacro(Instance.FilePaths.Input);
                                        string dirINPROCESS = GetMacro(Instance.FilePaths.InProcess);

                                        MoveFilesTo(dirINPROCESS, dirINPUT);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        MakeLogEntry(500, 1, TraceEventType.Information, "Inbound timer not started. No inbound instances were found.", "Inbound Timer Not Started");
                    }
                }
                catch (Exception ex)
                {
                    MakeLogEntry(800, 6, TraceEventType.Error, "Inbound Timer Error Message: " + ex.Message, "Inbound Timer Error");
                    // The original exception is only logged here; the Service Control Manager sees
                    // just the generic message.
                    throw new Exception("Invalid startup parameters.");
                }

                try
                {
                    // Outbound timer initialization and clean up.

                    if (myConfiguration.CSCVANSTransferSection.Outbound.OutboundInstances.GetLength(0) >= 1)
                    {
                        MainOutboundTimer = new System.Timers.Timer();

                        // Timer initialized with interval 2 sec.
                        // This will be overridden at the end of the timer event processing.

						MainOutboundTimer.Interval = 2000;
  
                        MainOutboundTimer.Elapsed += new ElapsedEventHandler(OnTimedOutboundEvent);
                        MainOutboundTimer.AutoReset = true;
                        MainOutboundTimer.Start();

                        MakeLogEntry(300, 1, TraceEventType.Information, "Outbound timer started with interval: " + myConfiguration.CSCVANSTransferSection.Outbound.Schedule.Interval * 1000
                            + " ms.", "Outbound Timer Started");
                        
                        MakeLogEntry(310, 1, TraceEventType.Information, "Moving any outbound messages from retry folder(s) to input folders.", "Move Retry Messages");

                        OutboundInstance[] myOutboundInstances = myConfiguration.CSCVANSTransferSection.Outbound.OutboundInstances;

                        // Unlike the inbound sweep, every outbound instance gets its Retry folder
                        // (and, with CleanInProcess, its InProcess folder) emptied into Input,
                        // with no check of Transformations or Enable.
                        foreach (OutboundInstance Instance in myOutboundInstances)
                        {
                            string dirINPUT = GetMacro(Instance.FilePaths.Input);
                            string dirRETRY = GetMacro(Instance.FilePaths.Retry);

                            MoveFilesTo(dirRETRY, dirINPUT);
                        }
                        if (Garvanex.WebEdi.Vans.Transfer.Service.Properties.Settings.Default.CleanInProcess)
                        {
                            MakeLogEntry(311, 1, TraceEventType.Information, "Moving any outbound messages from inprocess folder(s) to input folders.", "Move InProcess Messages");

                            foreach (OutboundInstance Instance in myOutboundInstances)
                            {
                                string dirINPUT = GetMacro(Instance.FilePaths.Input);
                                string dirINPROCESS = GetMacro(Instance.FilePaths.InProcess);

                                MoveFilesTo(dirINPROCESS, dirINPUT);
                            }
                        }
                    }
                    else
                    {
                        MakeLogEntry(600, 1, TraceEventType.Information, "Outbound timer not started. No outbound instances were found.", "Outbound Timer Not Started");
                    }
                }
                catch (Exception ex)
                {
                    MakeLogEntry(900, 6, TraceEventType.Error, "Outbound Timer Error Message: " + ex.Message, "Outbound Timer Error");
                    throw new Exception("Invalid startup parameters.");
                }
            }
            else
            {
                // Reached when configuration loading failed. Throwing makes the start fail after
                // the specific cause has already been logged.
                throw new Exception("Invalid startup parameters.");
            }
        }

        /// <summary>
        /// Each tick stops the timer, counts the tick, runs one full inbound pass, may launch a
        /// restart, and then re-arms with the configured interval unless something set Stopped
        /// during the pass.
        /// </summary>
        private void OnTimedInboundEvent(Object source, ElapsedEventArgs e)
        {
            MainInboundTimer.Stop();
            TimedInboundEventCounter++;
            MainInboundEvent();
            // The restart fires only on the tick whose count equals the setting exactly. With 500
            // configured, the 500th tick launches the restart, and no later tick in this process
            // does, because the counter keeps climbing past 500.
            if (Garvanex.WebEdi.Vans.Transfer.Service.Properties.Settings.Default.RestartService && Garvanex.WebEdi.Vans.Transfer.Service.Properties.Settings.Default.RestartServiceInboundEvents == TimedInboundEventCounter)
            {
                RestartService();
            }
            if (!Stopped)
            {
                try
                {
                    // Schedule.Interval is in seconds, so 60 gives 60000 ms. A value that yields
                    // zero or less makes the Interval setter throw, which logs event 801 and stops
                    // the service.
                    MainInboundTimer.Interval = myConfiguration.CSCVANSTransferSection.Inbound.Schedule.Interval * 1000;
                    MainInboundTimer.Start();

                }
                catch (Exception ex)
                {
                    MakeLogEntry(801, 6, TraceEventType.Error, "Inbound Timer Error Message: " + ex.Message, "Inbound Timer Event Error");
                    Stopped = true;
                    StopService();
                }
            }
        }

        /// <summary>
        /// Mirrors OnTimedInboundEvent for the outbound timer, using the outbound counter and
        /// RestartServiceOutboundEvents.
        /// </summary>
        private void OnTimedOutboundEvent(Object source, ElapsedEventArgs e)
        {
            MainOutboundTimer.Stop();
            TimedOutboundEventCounter++;
            MainOutboundEvent();
            if (Garvanex.WebEdi.Vans.Transfer.Service.Properties.Settings.Default.RestartService && Garvanex.WebEdi.Vans.Transfer.Service.Properties.Settings.Default.RestartServiceOutboundEvents == TimedOutboundEventCounter)
            {
                RestartService();
            }
            if (!Stopped)
            {
                try
                {
                    MainOutboundTimer.Interval = myConfiguration.CSCVANSTransferSection.Outbound.Schedule.Interval * 1000;
                    MainOutboundTimer.Start();

                }
                catch (Exception ex)
                {
                    MakeLogEntry(901, 6, TraceEventType.Error, "Outbound Timer Error Message: " + ex.Message, "Outbound Timer Event Error");
                    Stopped = true;
                    StopService();
                }
            }
        }

        /// <summary>
        /// Makes one pass over every inbound instance in configuration order. For each instance it
        /// skips disabled ones, resolves the five folders, stops the service if required folders
        /// are missing, fetches and receives remote documents into InProcess unless TransformOnly
        /// is set, and then pushes every matching file through redirection and transformation.
        /// Exceptions are caught per file, per instance and for the whole pass, so one failing
        /// instance does not block the others unless a folder check breaks out of the loop.
        /// </summary>
        private void MainInboundEvent()
        {
            try
            {

                InboundInstance[] myInboundInstances = myConfiguration.CSCVANSTransferSection.Inbound.InboundInstances;
                foreach (InboundInstance Instance in myInboundInstances)
                {
                    // Check if Enable is specified and set to false.
                    if (!IsInboundEnabled(Instance))
                    {
                        continue;
                    }

                    // Setup the exchange directories.

                    string dirINPUT = GetMacro(Instance.FilePaths.Input);
                    // All five paths go through GetMacro, so they may contain %InstallDir% or
                    // %GUID%.
                    string dirINPROCESS = GetMacro(Instance.FilePaths.InProcess);
                    string dirPROCESSED = GetMacro(Instance.FilePaths.Processed);
                    string dirERROR = GetMacro(Instance.FilePaths.Error);
                    string dirRETRY = GetMacro(Instance.FilePaths.Retry);

                    // Check to see if the exchange directories exist.

                    DirectoryInfo diINPUT = new DirectoryInfo(dirINPUT);
                    DirectoryInfo diINPROCESS = new DirectoryInfo(dirINPROCESS);
                    DirectoryInfo diPROCESSED = new DirectoryInfo(dirPROCESSED);
                    DirectoryInfo diERROR = new DirectoryInfo(dirERROR);
                    DirectoryInfo diRETRY = new DirectoryInfo(dirRETRY);

                    // Before receiving from VANS, check to see if the exchange directories exist that are REQUIRED
                    // for proper operation, whether transformation is enabled or not.

                    if (!diINPROCESS.Exists || !diPROCESSED.Exists)
                    {
                        if (!diINPROCESS.Exists)
                        {
                            MakeLogEntry(807, 1, TraceEventType.Critical, "Inbound Instance: " + Instance.Name + @", InProcess Directory (" + dirINPROCESS + @") does not exist. Attempting to stop service.", "Inbound InProcess Directory Error");
                        }
                        if (!diPROCESSED.Exists)
                        {
                            MakeLogEntry(808, 1, TraceEventType.Critical, "Inbound Instance: " + Instance.Name + @", Processed Directory (" + dirPROCESSED + @") does not exist. Attempting to stop service.", "Inbound Processed Directory Error");
                        }
                        // This is a break, not a continue, so the remaining inbound instances are
                        // skipped in this pass. Because Stopped is now set, the timer is not
                        // re-armed either.
                        Stopped = true;
                        StopService();
                        break;
                    }

                    // If transformation is enabled, check to see if the exchange directories exist that are required for
                    // proper operation with transformations enabled.
                    // Discover any files in VANS
                    // Save files to input path

                    if (!diINPUT.Exists || !diRETRY.Exists || !diERROR.Exists)
                    {
                        // Input, Retry and Error are only demanded when a Transformations section
                        // exists. An instance with only Redirections, or with neither, is allowed
                        // to run without them.
                        if (Instance.Transformations != null)

                        {
                            if (!diINPUT.Exists)
                            {
                                MakeLogEntry(810, 1, TraceEventType.Critical, "Inbound Instance: " + Instance.Name + @", Input Directory (" + dirINPUT + @") does not exist. Attempting to stop service.", "Inbound Input Directory Error");
                            }
                            if (!diRETRY.Exists)
                            {
                                MakeLogEntry(811, 1, TraceEventType.Critical, "Inbound Instance: " + Instance.Name + @", Retry Directory (" + dirRETRY + @") does not exist. Attempting to stop service.", "Inbound Retry Directory Error");
                            }
                            if (!diERROR.Exists)
                            {
                                MakeLogEntry(812, 1, TraceEventType.Critical, "Inbound Instance: " + Instance.Name + @", Error Directory (" + dirERROR + @") does not exist. Attempting to stop service.", "Inbound Error Directory Error");
                            }
                            Stopped = true;
                            StopService();
                            break;
                        }
                    }

                    // After checking the exchange directories, call Receive Method in Receiver to receive VANS message.

                    try
                    {
                        // Before receiving from VANS, check to see if just transforming currently archived files and thus skipping the VANS transmission.
                        if (!IsInboundTransformOnly(Instance))
                        {
                            // Get List of Documents from VANS.
                            List<string> myDocumentsList = FindDocumentsInboundInstance(Instance);

                            foreach (string myFilename in myDocumentsList)
                            {
                                // The first receive that does not report success ends receiving
                                // for this instance in this pass, and the remaining IDs are not
                                // tried.
                                if (!ReceiveInboundInstance(Instance, myFilename, dirINPROCESS))
                                {
                                    break;
                                }
                            }
                        }

                        // With neither Transformations nor Redirections, received files go
                        // straight from InProcess to Processed in the else branch. Otherwise
                        // everything in InProcess, including what was just received, is first
                        // moved to Input and then taken back one file at a time.
                        if (Instance.Transformations != null || Instance.Redirections != null)
                        {
                            // Clean-out INPUT folder before processing any new incoming VANS receipts through transformation and redirection operations.
                            MoveFilesTo(dirINPROCESS, dirINPUT);

                            // Only files matching the Extension search pattern are processed, and
                            // other files moved into Input stay there. The MoveTo into InProcess
                            // just below sits outside the per-file try, so a locked file throws to
                            // the instance-level catch and skips the rest of this instance's files
                            // for this pass.
                            foreach (FileInfo fi in diINPUT.GetFiles(Instance.Extension.Value))
                            {
                                // Use CurrentPath var, because MoveTo() returns the final new absolute path of the file
                                // and subsequent calls to MainService methods needs to refer to the newly moved file.

                                string CurrentPath = MoveTo(fi.FullName, dirINPROCESS);

                                // Redirect files.
                                try
                                {
                                    bool isRedirected = false;

                                    if (Instance.Redirections != null)
                                    {
                                        // A redirect moves the file out and updates CurrentPath. A
                                        // redirected file is neither transformed nor moved to
                                        // Processed.
                                        isRedirected = RedirectInboundInstance(Instance, ref CurrentPath);
                                    }

                                    if (!isRedirected)
                                    {
                                        // Pass the file to the XSLT transformation engine if it was not redirected.

                                        TransformSuccessType TransformSuccess = TransformSuccessType.SUCCESS;

                                        if (Instance.Transformations != null)
                                        {
                                            // Returns SUCCESS when transformation is disabled or
                                            // no rule applies, SUCCESS_REDIRECT after the output
                                            // has been moved elsewhere, and an error value after
                                            // the file has already been moved to Retry or Error.
                                            // Only SUCCESS leads on to Processed.
                                            TransformSuccess = TransformInboundInstance(Instance, ref CurrentPath, fi, dirINPROCESS, dirRETRY, dirERROR);
                                        }
                                        // Move it to processed folder.
                                        if (TransformSuccess == TransformSuccessType.SUCCESS)
                                        {
                                            MoveTo(CurrentPath, dirPROCESSED);
                                        }
                                    }
                                }
                                catch (IOException ex)
                                {
                                    // If this move throws as well, the exception leaves this catch
                                    // and reaches the instance-level catch, which ends this
                                    // instance's pass.
                                    CurrentPath = MoveTo(CurrentPath, dirRETRY);
                                    MakeLogEntry(813, 6, TraceEventType.Error, "Inbound Instance: " + Instance.Name + @", IO Error Message: " + ex.Message, "Inbound IO Error");
                                }
                                catch (XPathException ex)
                                {
                                    CurrentPath = MoveTo(CurrentPath, dirERROR);
                                    MakeLogEntry(814, 6, TraceEventType.Error, "Inbound Instance: " + Instance.Name + @", XPATH Error Message: " + ex.Message, "Inbound XPATH Error");
                                }
                                catch (Exception ex)
                                {
                                    // Any other exception only logs, for example an XmlException
                                    // from reading a file that is not well-formed. The file stays
                                    // at CurrentPath, normally InProcess, and is swept back into
                                    // Input at the start of the next pass.
                                    MakeLogEntry(815, 6, TraceEventType.Error, "Inbound Instance: " + Instance.Name + @", System Error Message: " + ex.Message, "Inbound General Receiving Error");
                                }
                            }
                        }
                        else
                        {
                            MoveFilesTo(dirINPROCESS, dirPROCESSED);
                        }
                    }
                    catch (IOException ex)
                    {
                        MakeLogEntry(804, 6, TraceEventType.Error, "Inbound Instance: " + Instance.Name + @", IO Error Message: " + ex.Message, "Inbound IO Error");
                    }
                    catch (XPathException ex)
                    {
                        MakeLogEntry(805, 6, TraceEventType.Error, "Inbound Instance: " + Instance.Name + @", XPATH Error Message: " + ex.Message, "Inbound XPATH Error");
                    }
                    catch (XmlException ex)
                    {
                        MakeLogEntry(820, 6, TraceEventType.Error, "Inbound Instance: " + Instance.Name + @", XML Error Message: " + ex.Message, "Inbound XML Error");
                    }
                    catch (Exception ex)
                    {
                        MakeLogEntry(806, 6, TraceEventType.Error, "Inbound Instance: " + Instance.Name + @", System Error Message: " + ex.Message, "Inbound General Receiving Error");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the per-instance try, such as while reading the
                // instance array, and ends the whole pass.
                MakeLogEntry(809, 6, TraceEventType.Error, "System Error Message: " + ex.Message, "Inbound General Event Error");
            }
        }

        /// <summary>
        /// Makes one pass over every outbound instance. Unlike the inbound pass, all five folders
        /// are required, and work starts from files already in Input: each file is moved to
        /// InProcess, optionally redirected or transformed, and then either moved to Processed
        /// (when TransformOnly is set) or sent. Per-file failures decide the file's destination by
        /// exception type: IO and general errors go to Retry, XPath and XML errors go to Error.
        /// </summary>
        private void MainOutboundEvent()
        {
            try
            {
                OutboundInstance[] myOutboundInstances = myConfiguration.CSCVANSTransferSection.Outbound.OutboundInstances;
                foreach (OutboundInstance Instance in myOutboundInstances)
                {
                    // Check if Enable is specified and set to false.
                    if (!IsOutboundEnabled(Instance))
                    {
                        continue;
                    }

                    // Setup the exchange directories.
                    string dirINPUT = GetMacro(Instance.FilePaths.Input);
                    string dirINPROCESS = GetMacro(Instance.FilePaths.InProcess);
                    string dirPROCESSED = GetMacro(Instance.FilePaths.Processed);
                    string dirERROR = GetMacro(Instance.FilePaths.Error);
                    string dirRETRY = GetMacro(Instance.FilePaths.Retry);

                    // Check to see if the exchange directories exist.

                    DirectoryInfo diINPUT = new DirectoryInfo(dirINPUT);
                    DirectoryInfo diINPROCESS = new DirectoryInfo(dirINPROCESS);
                    DirectoryInfo diPROCESSED = new DirectoryInfo(dirPROCESSED);
                    DirectoryInfo diERROR = new DirectoryInfo(dirERROR);
                    DirectoryInfo diRETRY = new DirectoryInfo(dirRETRY);

                    if (!diINPUT.Exists || !diINPROCESS.Exists || !diPROCESSED.Exists || !diERROR.Exists || !diRETRY.Exists)
                    {
                        if (!diINPUT.Exists)
                        {
                            MakeLogEntry(907, 1, TraceEventType.Critical, "Outbound Instance: " + Instance.Name + @", Input Directory (" + dirINPUT + @") does not exist. Attempting to stop service.", "Outbound Input Directory Error");
                        }
                        if (!diINPROCESS.Exists)
                        {
                            MakeLogEntry(908, 1, TraceEventType.Critical, "Outbound Instance: " + Instance.Name + @", InProcess Directory (" + dirINPROCESS + @") does not exist. Attempting to stop service.", "Outbound InProcess Directory Error");
                        }
                        if (!diPROCESSED.Exists)
                        {
                            MakeLogEntry(909, 1, TraceEventType.Critical, "Outbound Instance: " + Instance.Name + @", Processed Directory (" + dirPROCESSED + @") does not exist. Attempting to stop service.", "Outbound Processed Directory Error");
                        }
                        if (!diERROR.Exists)
                        {
                            MakeLogEntry(910, 1, TraceEventType.Critical, "Outbound Instance: " + Instance.Name + @", Error Directory (" + dirERROR + @") does not exist. Attempting to stop service.", "Outbound Error Directory Error");
                        }
                        if (!diRETRY.Exists)
                        {
                            MakeLogEntry(911, 1, TraceEventType.Critical, "Outbound Instance: " + Instance.Name + @", Retry Directory (" + dirRETRY + @") does not exist. Attempting to stop service.", "Outbound Retry Directory Error");
                        }
                        Stopped = true;
                        StopService();
                        break;
                    }

                    // The Input listing is taken once per pass, and files not matching the
                    // Extension pattern stay in Input untouched. The move into InProcess below is
                    // outside the per-file try, so a file that cannot be opened exclusively throws
                    // to the outer catch (event 912) and ends the whole outbound pass, remaining
                    // instances included.
                    foreach (FileInfo fi in diINPUT.GetFiles(Instance.Extension.Value))
                    {
                        // Check for new files.

                        MakeLogEntry(301, 1, TraceEventType.Information, "TimedEvent nr: " + TimedOutboundEventCounter + ", Found file: " + fi.FullName, "Outbound File Found");
                        
                        // Use CurrentPath var, because MoveTo() returns the final new absolute path of the file
                        // and subsequent calls to MainService methods needs to refer to the newly moved file.

                        string CurrentPath = MoveTo(fi.FullName, dirINPROCESS);

                        // Check to see if the file should be redirected based upon the outbound routing criteria.
                        // Pass the file to the XSLT transformation engine if it should not be redirected.
                        // Place the transformation output stream to the INPROCESS directory.
                        // Move the file to INPROCESS folder and start sending it to VANS.

                        try
                        {
                            bool isRedirected = false;

                            if (Instance.Redirections != null)
                            {
                                // A match ends this file's processing for the pass: the file is
                                // neither transformed nor sent.
                                isRedirected = RedirectOutboundInstance(Instance, ref CurrentPath);
                            }

                            if (!isRedirected)
                            {
                                TransformSuccessType TransformSuccess = TransformSuccessType.SUCCESS;

                                if (Instance.Transformations != null)
                                {
                                    // fi still describes the original Input file. MoveTo never
                                    // renames, so fi.Name is also the current file's name and is
                                    // what %FileName% expands to.
                                    TransformSuccess = TransformOutboundInstance(Instance, ref CurrentPath, fi, dirINPROCESS, dirRETRY, dirERROR);
                                }

                                // SUCCESS_REDIRECT and both error results skip sending, because
                                // the transform method has already moved the file.
                                if (TransformSuccess == TransformSuccessType.SUCCESS)
                                {
                                    // Send stuff to VANS
                                    // Only send when transform is False.

                                    if (IsOutboundTransformOnly(Instance))
                                    {
                                        MoveTo(CurrentPath, dirPROCESSED);
                                    }
                                    else
                                    {
                                        // SendOutboundInstance moves the file to Processed, Retry
                                        // or Error according to the result, so no move follows
                                        // here.
                                        SendOutboundInstance(Instance, ref CurrentPath, fi, dirINPUT, dirINPROCESS, dirPROCESSED, dirRETRY, dirERROR);
                                    }
                                }

                            }
                        }
                        catch (IOException ex)
                        {
                            CurrentPath = MoveTo(CurrentPath, dirRETRY);
                            MakeLogEntry(904, 6, TraceEventType.Error, "Outbound Instance: " + Instance.Name + @", IO Error Message: " + ex.Message, "Outbound IO Error");
                        }
                        catch (XPathException ex)
                        {
                            // An XPath setting that matches no node throws from GetXPath, and such
                            // files go to Error rather than Retry.
                            CurrentPath = MoveTo(CurrentPath, dirERROR);
                            MakeLogEntry(905, 6, TraceEventType.Error, "Outbound Instance: " + Instance.Name + @", XPATH Error Message: " + ex.Message, "Outbound XPATH Error");
                        }
                        catch (XmlException ex)
                        {
                            CurrentPath = MoveTo(CurrentPath, dirERROR);
                            MakeLogEntry(915, 6, TraceEventType.Error, "Outbound Instance: " + Instance.Name + @", XML Error Message: " + ex.Message, "Outbound XML Error");
                        }
                        catch (Exception ex)
                        {
                            // Unexpected exceptions send the file to Retry. It waits there until a
                            // later successful send, or a service start, sweeps Retry back into
                            // Input.
                            CurrentPath = MoveTo(CurrentPath, dirRETRY);
                            MakeLogEntry(906, 6, TraceEventType.Error, "Outbound Instance: " + Instance.Name + @", System Error Message: " + ex.Message, "Outbound General Sending Error");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MakeLogEntry(912, 6, TraceEventType.Error, "System Error Message: " + ex.Message, "Outbound General Event Error");
            }
        }

        /// <summary>
        /// Only logs, and does not stop the timers. When Stopped is already true, the failure has
        /// been logged elsewhere, so the normal shutdown entry is left out.
        /// </summary>
        protected override void OnStop()
        {
            if (!Stopped)
            {
                MakeLogEntry(102, 1, TraceEventType.Information, "Service was stopping after " + TimedInboundEventCounter + " timed inbound events and "
                    + TimedOutboundEventCounter + " timed outbound events.", "Service Shutdown");
            }
        }

        /// <summary>
        /// Asks the Service Control Manager to stop this service by name from inside a timer tick,
        /// so the name must match the ServiceName set by InitializeComponent. When the service
        /// cannot accept a stop (CanStop is false), it only logs event 702 and the service stays
        /// up, although the calling timer is not re-armed because Stopped is set.
        /// </summary>
        private void StopService()
        {
            try
            {
                ServiceController myServiceController = new ServiceController("GARVANEX VANS Transfer Service");
                if (myServiceController.CanStop)
                {
                    MakeLogEntry(400, 1, TraceEventType.Warning, "Service is stopping unexpectedly.", "Unexpected Service Shutdown");
                    // ServiceController.Stop only issues the request. The stop completes
                    // afterwards, at which point OnStop runs.
                    myServiceController.Stop();
                }
                else
                {
                    MakeLogEntry(702, 1, TraceEventType.Error, "Unable to stop service with status: " + myServiceController.Status.ToString(), "Unable to Shutdown Service");
                }
            }
            catch (Exception ex)
            {
                MakeLogEntry(703, 6, TraceEventType.Error, "System Error Message: " + ex.Message, "Service Shutdown Error");
            }
        }

        /// <summary>
        /// Builds a CSCVANSFindDocuments request from the instance's settings, with each group
        /// falling back to the inbound defaults, calls FindDocuments, and returns its FileNameList
        /// on success. Every other outcome returns an empty list, so the receive loop in
        /// MainInboundEvent does nothing. NODOCUMENTSFOUND is the one outcome that is not logged.
        /// </summary>
        private List<string> FindDocumentsInboundInstance(InboundInstance Instance)
        {
            // Instantiate DocumentsList object to hold any message IDs returned by VANS client API.

            List<string> FileNameList = new List<string>();

            CSCVANSFindDocuments CSCVANSInstance = new CSCVANSFindDocuments();

            // Customer identification and security are each taken whole from either the instance
            // or the defaults, with no field-by-field merge. An instance Security that sets only a
            // Username therefore does not inherit the default Password or Domain.
            if (Instance.CustomerIdentification == null)
            {
                CSCVANSInstance.CustomerType = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultCustomerIdentification.Type);
                CSCVANSInstance.CustomerID = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultCustomerIdentification.Identification);
            }
            else
            {
                CSCVANSInstance.CustomerType = SetNull(Instance.CustomerIdentification.Type);
                CSCVANSInstance.CustomerID = SetNull(Instance.CustomerIdentification.Identification);
            }

            if (Instance.Security == null)
            {
                CSCVANSInstance.Username = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultSecurity.Username);
                CSCVANSInstance.Password = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultSecurity.Password);
                CSCVANSInstance.Domain = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultSecurity.Domain);
            }
            else
            {
                CSCVANSInstance.Username = SetNull(Instance.Security.Username);
                CSCVANSInstance.Password = SetNull(Instance.Security.Password);
                CSCVANSInstance.Domain = SetNull(Instance.Security.Domain);
            }

            // The URI falls back the same way. MakeURI turns an empty or "null" value into a null
            // Uri and throws on a malformed one.
            if (Instance.URI == null)
            {
                CSCVANSInstance.DestinationURI = MakeURI(SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultURI.Value));
            }
            else
            {
                CSCVANSInstance.DestinationURI = MakeURI(SetNull(Instance.URI.Value));
            }

            // Proxy fields are set only when an instance or default proxy exists; otherwise they
            // keep whatever value CSCVANSFindDocuments starts with. An instance proxy replaces the
            // default one as a whole.
            if (Instance.Proxy != null || myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy != null)
            {

                if (Instance.Proxy == null)
                {
                    CSCVANSInstance.ProxyURI = MakeURI(SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.URI));
                    CSCVANSInstance.ProxyUsername = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.Username);
                    CSCVANSInstance.ProxyPassword = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.Password);
                    CSCVANSInstance.ProxyDomain = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.Domain);
                }
                else
                {
                    CSCVANSInstance.ProxyURI = MakeURI(SetNull(Instance.Proxy.URI));
                    CSCVANSInstance.ProxyUsername = SetNull(Instance.Proxy.Username);
                    CSCVANSInstance.ProxyPassword = SetNull(Instance.Proxy.Password);
                    CSCVANSInstance.ProxyDomain = SetNull(Instance.Proxy.Domain);
                }
            }


            // MessageType goes through ToString without SetNull, while the other document fields
            // pass through SetNull.
            CSCVANSInstance.DocumentMessageType = Instance.Document.MessageType.ToString();
            CSCVANSInstance.DocumentFormat = SetNull(Instance.Document.Format);
            CSCVANSInstance.DocumentFormatType = SetNull(Instance.Document.FormatType);
            CSCVANSInstance.DocumentVersion = SetNull(Instance.Document.Version);

            // CompressionSpecified is the XmlSerializer flag for an optional value. When the
            // configuration omits Compression, the literal "NONE" is sent instead.
            if (Instance.Document.CompressionSpecified)
            {
                CSCVANSInstance.DocumentCompression = Instance.Document.Compression.ToString();
            }
            else
            {
                CSCVANSInstance.DocumentCompression = "NONE";
            }

            CSCVANSInstance.ClientVersion = ClientVersion;

            CSCVANSInstance.FindDocuments();

            switch (CSCVANSInstance.ErrorType)
            {
                case CSCVANSFindDocuments.FindDocumentsErrorType.SUCCESS:
                    FileNameList = CSCVANSInstance.FileNameList;
                    MakeLogEntry(202, 1, TraceEventType.Information, FileNameList.Count + @" file(s) discovered for Inbound Instance: " + Instance.Name + ". MessageID: na, Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound Files Discovered");
                    break;
                case CSCVANSFindDocuments.FindDocumentsErrorType.RECOVERABLE_ERROR:
                    MakeLogEntry(502, 1, TraceEventType.Warning, "File(s) discovered unsuccessfully with a recoverable error for Inbound Instance: " + Instance.Name + @". MessageID: na, Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound Recoverable Discovery Error");
                    break;
                case CSCVANSFindDocuments.FindDocumentsErrorType.NONRECOVERABLE_ERROR:
                    MakeLogEntry(816, 1, TraceEventType.Error, "File(s) discovered unsuccessfully for Inbound Instance: " + Instance.Name + @". MessageID: na, Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound Nonrecoverable Discovery Error");
                    break;
                case CSCVANSFindDocuments.FindDocumentsErrorType.NODOCUMENTSFOUND:
                    break;
                default:
                    MakeLogEntry(817, 1, TraceEventType.Error, "File(s) discovered unsuccessfully for Inbound Instance: " + Instance.Name + @". MessageID: na, Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound Unspecified Discovery Error");
                    break;
            }

            return FileNameList;
        }

        /// <summary>
        /// Receives one document by ID into dirINPROCESS, using the same instance-over-default
        /// settings as FindDocumentsInboundInstance, and returns true only for SUCCESS. A false
        /// result is what stops MainInboundEvent from trying further IDs in the same pass.
        /// </summary>
        private bool ReceiveInboundInstance(InboundInstance Instance, string DocumentID, string dirINPROCESS)
        {
            CSCVANSReceiver CSCVANSInstance = new CSCVANSReceiver();

            // Set Document directory (ie. the source directory from VANS to copy files)
            CSCVANSInstance.ReceivingDirectory = dirINPROCESS;

            // Set customer identification values.

            if (Instance.CustomerIdentification == null)
            {
                CSCVANSInstance.CustomerType = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultCustomerIdentification.Type);
                CSCVANSInstance.CustomerID = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultCustomerIdentification.Identification);
            }
            else
            {
                CSCVANSInstance.CustomerType = SetNull(Instance.CustomerIdentification.Type);
                CSCVANSInstance.CustomerID = SetNull(Instance.CustomerIdentification.Identification);
            }

            // Set security values.

            if (Instance.Security == null)
            {
                CSCVANSInstance.Username = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultSecurity.Username);
                CSCVANSInstance.Password = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultSecurity.Password);
                CSCVANSInstance.Domain = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultSecurity.Domain);
            }
            else
            {
                CSCVANSInstance.Username = SetNull(Instance.Security.Username);
                CSCVANSInstance.Password = SetNull(Instance.Security.Password);
                CSCVANSInstance.Domain = SetNull(Instance.Security.Domain);
            }

            // Set URI value.

            if (Instance.URI == null)
            {
                CSCVANSInstance.DestinationURI = MakeURI(SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultURI.Value));
            }
            else
            {
                CSCVANSInstance.DestinationURI = MakeURI(SetNull(Instance.URI.Value));
            }

            // Set proxy values if either default or instance proxy is not null.

            if (Instance.Proxy != null || myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy != null)
            {
                // Specifically set instance proxy if it is null, because we
                // checked above that the default proxy is not null.

                if (Instance.Proxy == null)
                {
                    CSCVANSInstance.ProxyURI = MakeURI(SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.URI));
                    CSCVANSInstance.ProxyUsername = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.Username);
                    CSCVANSInstance.ProxyPassword = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.Password);
                    CSCVANSInstance.ProxyDomain = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.Domain);
                }
                else
                {
                    CSCVANSInstance.ProxyURI = MakeURI(SetNull(Instance.Proxy.URI));
                    CSCVANSInstance.ProxyUsername = SetNull(Instance.Proxy.Username);
                    CSCVANSInstance.ProxyPassword = SetNull(Instance.Proxy.Password);
                    CSCVANSInstance.ProxyDomain = SetNull(Instance.Proxy.Domain);
                }
            }


            // The ID is a name returned by FindDocumentsInboundInstance, passed through unchanged.
            CSCVANSInstance.DocumentID = DocumentID;
            CSCVANSInstance.DocumentMessageType = Instance.Document.MessageType.ToString();
            CSCVANSInstance.DocumentFormat = SetNull(Instance.Document.Format);
            CSCVANSInstance.DocumentFormatType = SetNull(Instance.Document.FormatType);
            CSCVANSInstance.DocumentVersion = SetNull(Instance.Document.Version);

            if (Instance.Document.CompressionSpecified)
            {
                CSCVANSInstance.DocumentCompression = Instance.Document.Compression.ToString();
            }
            else
            {
                CSCVANSInstance.DocumentCompression = "NONE";
            }

            CSCVANSInstance.ClientVersion = ClientVersion;

            CSCVANSInstance.Receive();

            switch (CSCVANSInstance.ErrorType)
            {
                case CSCVANSReceiver.ReceiveErrorType.SUCCESS:
                    MakeLogEntry(201, 1, TraceEventType.Information, "File received successfully for Inbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", TransferID: " + CSCVANSInstance.TransferID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound File Received");
                    return true;
                case CSCVANSReceiver.ReceiveErrorType.RECOVERABLE_ERROR:
                    MakeLogEntry(501, 1, TraceEventType.Warning, "File received unsuccessfully with a recoverable error for Inbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound Recoverable Receive Error");
                    return false;
                 case CSCVANSReceiver.ReceiveErrorType.NONRECOVERABLE_ERROR:
                    MakeLogEntry(802, 1, TraceEventType.Error, "File received unsuccessfully for Inbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound Nonrecoverable Receive Error");
                    return false;
                default:
                    MakeLogEntry(803, 1, TraceEventType.Error, "File received unsuccessfully for Inbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound Unspecified Receive Error");
                    return false;
            }
        }

        /// <summary>
        /// Sends the file at CurrentPath and then moves it by result: to Processed on success, to
        /// Retry on a recoverable error, and to Error otherwise. CurrentPath is a ref parameter so
        /// the caller sees the final location. Customer values, routing values and the message ID
        /// may be 'xpath:' expressions evaluated against the file being sent, so they can differ
        /// per document.
        /// </summary>
        private void SendOutboundInstance(OutboundInstance Instance, ref string CurrentPath, FileInfo fi, string dirINPUT, string dirINPROCESS, string dirPROCESSED, string dirRETRY, string dirERROR)
        {
            CSCVANSSender CSCVANSInstance = new CSCVANSSender();

            // Copy file path and name to the sender.
            CSCVANSInstance.FileFullPath = CurrentPath;

            // Set customer identification values.

            if (Instance.CustomerIdentification == null)
            {
                // GetXPath reads the file at CurrentPath, so it must run before any move. An
                // expression matching nothing throws XPathException, which MainOutboundEvent turns
                // into a move to Error.
                CSCVANSInstance.CustomerType = GetXPath(SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultCustomerIdentification.Type), CurrentPath);
                CSCVANSInstance.CustomerID = GetXPath(SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultCustomerIdentification.Identification), CurrentPath);
            }
            else
            {
                CSCVANSInstance.CustomerType = GetXPath(SetNull(Instance.CustomerIdentification.Type), CurrentPath);
                CSCVANSInstance.CustomerID = GetXPath(SetNull(Instance.CustomerIdentification.Identification), CurrentPath);
            }

            // Set security values.

            if (Instance.Security == null)
            {
                // Security, URI and proxy values are plain configuration values. Only customer
                // values, routing values and the message ID get XPath evaluation.
                CSCVANSInstance.Username = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultSecurity.Username);
                CSCVANSInstance.Password = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultSecurity.Password);
                CSCVANSInstance.Domain = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultSecurity.Domain);
            }
            else
            {
                CSCVANSInstance.Username = SetNull(Instance.Security.Username);
                CSCVANSInstance.Password = SetNull(Instance.Security.Password);
                CSCVANSInstance.Domain = SetNull(Instance.Security.Domain);
            }

            // Set URI value.

            if (Instance.URI == null)
            {
                CSCVANSInstance.DestinationURI = MakeURI(SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultURI.Value));
            }
            else
            {
                CSCVANSInstance.DestinationURI = MakeURI(SetNull(Instance.URI.Value));
            }

            // Set proxy values if either default or instance proxy is not null.

            if (Instance.Proxy != null || myConfiguration.CSCVANSTransferSection.Outbound.DefaultProxy != null)
            {
                // Specifically set instance proxy if it is null, because we
                // checked above that the default proxy is not null.

                if (Instance.Proxy == null)
                {
                    CSCVANSInstance.ProxyURI = MakeURI(SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultProxy.URI));
                    CSCVANSInstance.ProxyUsername = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultProxy.Username);
                    CSCVANSInstance.ProxyPassword = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultProxy.Password);
                    CSCVANSInstance.ProxyDomain = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultProxy.Domain);
                }
                else
                {
                    CSCVANSInstance.ProxyURI = MakeURI(SetNull(Instance.Proxy.URI));
                    CSCVANSInstance.ProxyUsername = SetNull(Instance.Proxy.Username);
                    CSCVANSInstance.ProxyPassword = SetNull(Instance.Proxy.Password);
                    CSCVANSInstance.ProxyDomain = SetNull(Instance.Proxy.Domain);
                }
            }

            // Set routing values if either default or instance routing is not null.

            if (Instance.Routing != null || myConfiguration.CSCVANSTransferSection.Outbound.DefaultRouting != null)
            {
                // Specifically set instance routing if it is null, because we
                // checked above that the default routing is not null.

                if (Instance.Routing == null)
                {
                    // Routing, like the proxy, is set only when an instance or default section
                    // exists, and the instance section replaces the default as a whole.
                    CSCVANSInstance.SenderType = GetXPath(SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultRouting.SenderType), CurrentPath);
                    CSCVANSInstance.SenderID = GetXPath(SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultRouting.SenderID), CurrentPath);
                    CSCVANSInstance.ReceiverType = GetXPath(SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultRouting.ReceiverType), CurrentPath);
                    CSCVANSInstance.ReceiverID = GetXPath(SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultRouting.ReceiverID), CurrentPath);
                }
                else
                {
                    CSCVANSInstance.SenderType = GetXPath(SetNull(Instance.Routing.SenderType), CurrentPath);
                    CSCVANSInstance.SenderID = GetXPath(SetNull(Instance.Routing.SenderID), CurrentPath);
                    CSCVANSInstance.ReceiverType = GetXPath(SetNull(Instance.Routing.ReceiverType), CurrentPath);
                    CSCVANSInstance.ReceiverID = GetXPath(SetNull(Instance.Routing.ReceiverID), CurrentPath);
                }
            }

            CSCVANSInstance.DocumentMessageType = Instance.Document.MessageType.ToString();
            CSCVANSInstance.DocumentFormat = SetNull(Instance.Document.Format);
            CSCVANSInstance.DocumentFormatType = SetNull(Instance.Document.FormatType);
            CSCVANSInstance.DocumentVersion = SetNull(Instance.Document.Version);

            if (Instance.Document.CompressionSpecified)
            {
                CSCVANSInstance.DocumentCompression = Instance.Document.Compression.ToString();
            }
            else
            {
                CSCVANSInstance.DocumentCompression = "NONE";
            }

            // Macros are expanded before XPath. A MessageID of "%FileName%" for Input file
            // ORDER1.xml becomes "ORDER1.xml", while an "xpath:" value is evaluated against the
            // current file.
            CSCVANSInstance.DocumentID =  GetXPath(GetMacro(Instance.Document.MessageID, fi), CurrentPath);
            CSCVANSInstance.ClientVersion = ClientVersion;

            CSCVANSInstance.Send();

            switch (CSCVANSInstance.ErrorType)
            {
                // A success is what triggers retries. After the sent file is moved, every file in
                // Retry goes back to Input and is picked up on the next pass rather than this one,
                // because this pass took its Input listing earlier.
                case CSCVANSSender.SendErrorType.SUCCESS:
                    MakeLogEntry(302, 1, TraceEventType.Information, "File -" + fi.FullName + "- sent successfully for Outbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", TransferID: " + CSCVANSInstance.TransferID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Outbound File Sent");

                    // Move sent message to processed.

                    CurrentPath = MoveTo(CurrentPath, dirPROCESSED);

                    // Move retry messages to input directory.

                    MoveFilesTo(dirRETRY, dirINPUT);

                    // Move in-process messages to input directory, if configured to do so. 

                    if (Garvanex.WebEdi.Vans.Transfer.Service.Properties.Settings.Default.CleanInProcess)
                    {
                        // Leftovers in InProcess go back to Input as well. The file just sent has
                        // already left InProcess, so it is not among them.
                        MoveFilesTo(dirINPROCESS, dirINPUT);
                    }

                    break;
                case CSCVANSSender.SendErrorType.RECOVERABLE_ERROR:
                    MakeLogEntry(601, 1, TraceEventType.Warning, "File -" + fi.FullName + "- sent unsuccessfully with a recoverable error for Outbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Outbound Recoverable Send Error");
                    CurrentPath = MoveTo(CurrentPath, dirRETRY);
                    break;
                case CSCVANSSender.SendErrorType.NONRECOVERABLE_ERROR:
                    MakeLogEntry(902, 1, TraceEventType.Error, "File -" + fi.FullName + "- sent unsuccessfully for Outbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Outbound Nonrecoverable Send Error");
                    CurrentPath = MoveTo(CurrentPath, dirERROR);
                    break;
                default:
                    MakeLogEntry(903, 1, TraceEventType.Error, "File -" + fi.FullName + "- sent unsuccessfully for Outbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Outbound Unspecified Send Error");
                    CurrentPath = MoveTo(CurrentPath, dirERROR);
                    break;               
            }
        }

        /// <summary>
        /// Compares the namespace of the file's root element with each Redirection rule, ignoring
        /// case, and moves the file to the OutputPath of the first match. Returns false when
        /// redirection is disabled or nothing matches, leaving CurrentPath unchanged.
        /// GetRootNamespace parses the file, so a file that is not well-formed XML throws
        /// XmlException here.
        /// </summary>
        private bool RedirectInboundInstance(InboundInstance Instance, ref string CurrentPath)
        {
            if (Instance.Redirections.Enable)
            {
                string RootNamespace = GetRootNamespace(CurrentPath);

                Redirection[] myRedirections = Instance.Redirections.Redirection;

                foreach (Redirection Item in myRedirections)
                {
                    // When several rules name the same namespace, their order in the configuration
                    // decides which one wins.
                    if (String.Compare(RootNamespace, Item.RootNamespace, true) == 0)
                    {
                        CurrentPath = MoveTo(CurrentPath, GetMacro(Item.OutputPath));
                        MakeLogEntry(204, 1, TraceEventType.Information, "File -" + CurrentPath + "- redirected successfully for Inbound Instance: " + Instance.Name + @". ", "Inbound File Redirected");
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the first Transformation whose RootNamespace matches the file and whose inclusion
        /// and exclusion lists let the file through, runs it, and moves the file according to the
        /// result. A rule that matches the namespace but is filtered out does not end the search,
        /// so later rules are still tried. When no rule applies, or transformations are disabled,
        /// the file is left untouched and SUCCESS is returned, so the caller moves it to Processed.
        /// </summary>
        private TransformSuccessType TransformInboundInstance(InboundInstance Instance, ref string CurrentPath, FileInfo fi, string dirINPROCESS, string dirRETRY, string dirERROR)
        {
            // Transformations are enabled if this evaluation returns true.

            if (Instance.Transformations.Enable)
            {
                string RootNamespace = GetRootNamespace(CurrentPath);

                Transformation[] myTransformations = Instance.Transformations.Transformation;

                foreach (Transformation Item in myTransformations)
                {
                    if (String.Compare(RootNamespace, Item.RootNamespace, true) == 0)
                    {
                        // Check for inclusion list.

                        bool Included = true;

                        // An inclusion list applies only when its path is non-blank. Without one,
                        // every file counts as included.
                        if (!(String.IsNullOrEmpty(Item.InclusionListPath) || (Item.InclusionListPath.Trim() == "")))
                        {
                            // Comparing Sender (Vendor) element derived from theoretical CommTXIID element.

                            string InclusionType = GetXPath(SetNull(Item.InclusionType), CurrentPath);
                            // Type and ID may be literal values or "xpath:" expressions evaluated
                            // against the file.
                            string InclusionID = GetXPath(SetNull(Item.InclusionID), CurrentPath);

                            // For example, type "ZZ:QQ" and ID "ZZ12345" give "QQ" from
                            // StripTypeCode and "12345" from StripIDTypeCode, so the key is
                            // "QQ#12345". A list line "qq:123*" is stored as "QQ#123*" and matches
                            // it.
                            string Inclusion = StripTypeCode(InclusionType) + "#" + StripIDTypeCode(InclusionID, InclusionType);

                            // The list file is read again for every file checked, and nothing is
                            // cached between files.
                            List<string> IncludeList = GetInclusionList(Item.InclusionListPath);
                            Included = CompareListElement(Inclusion, IncludeList);
                        }

                        // Check for exclusion list.

                        bool Excluded = false;

                        // The exclusion key is built and matched the same way. An excluded file
                        // skips this rule even when it is included.
                        if (!(String.IsNullOrEmpty(Item.ExclusionListPath) || (Item.ExclusionListPath.Trim() == "")))
                        {
                            // Comparing Sender (Vendor) element derived from theoretical CommTXIID element.

                            string ExclusionType = GetXPath(SetNull(Item.ExclusionType), CurrentPath);
                            string ExclusionID = GetXPath(SetNull(Item.ExclusionID), CurrentPath);

                            string Exclusion = StripTypeCode(ExclusionType) + "#" + StripIDTypeCode(ExclusionID, ExclusionType);

                            List<string> ExcludeList = GetExclusionList(Item.ExclusionListPath);
                            Excluded = CompareListElement(Exclusion, ExcludeList);
                        }

                        // Transform the file if it is in the include list or if the include list does not specify a path, and if it is not in the exclude list.

                        if (Included && !Excluded)
                        {
                            CSCVANSTransform CSCVANSInstance = new CSCVANSTransform();

                            if (Instance.Security == null)
                            {
                                CSCVANSInstance.Username = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultSecurity.Username);
                                CSCVANSInstance.Password = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultSecurity.Password);
                                CSCVANSInstance.Domain = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultSecurity.Domain);
                            }
                            else
                            {
                                CSCVANSInstance.Username = SetNull(Instance.Security.Username);
                                CSCVANSInstance.Password = SetNull(Instance.Security.Password);
                                CSCVANSInstance.Domain = SetNull(Instance.Security.Domain);
                            }

                            // Set URI value.

                            if (Instance.URI == null)
                            {
                                CSCVANSInstance.DestinationURI = MakeURI(SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultURI.Value));
                            }
                            else
                            {
                                CSCVANSInstance.DestinationURI = MakeURI(SetNull(Instance.URI.Value));
                            }

                            // Set proxy values if either default or instance proxy is not null.

                            if (Instance.Proxy != null || myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy != null)
                            {
                                // Specifically set instance proxy if it is null, because we
                                // checked above that the default proxy is not null.

                                if (Instance.Proxy == null)
                                {
                                    CSCVANSInstance.ProxyURI = MakeURI(SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.URI));
                                    CSCVANSInstance.ProxyUsername = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.Username);
                                    CSCVANSInstance.ProxyPassword = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.Password);
                                    CSCVANSInstance.ProxyDomain = SetNull(myConfiguration.CSCVANSTransferSection.Inbound.DefaultProxy.Domain);
                                }
                                else
                                {
                                    CSCVANSInstance.ProxyURI = MakeURI(SetNull(Instance.Proxy.URI));
                                    CSCVANSInstance.ProxyUsername = SetNull(Instance.Proxy.Username);
                                    CSCVANSInstance.ProxyPassword = SetNull(Instance.Proxy.Password);
                                    CSCVANSInstance.ProxyDomain = SetNull(Instance.Proxy.Domain);
                                }
                            }

                            // FileFullPath is the file in InProcess, and the XSL path may use
                            // %InstallDir% and %GUID%.
                            CSCVANSInstance.FileFullPath = CurrentPath;
                            CSCVANSInstance.XSLPath = GetMacro(Item.XslPath);
                            CSCVANSInstance.Validate = Item.Validate;
                            CSCVANSInstance.DocumentMessageType = Instance.Document.MessageType.ToString();
                            CSCVANSInstance.DocumentFormat = SetNull(Instance.Document.Format);
                            CSCVANSInstance.DocumentFormatType = SetNull(Instance.Document.FormatType);
                            CSCVANSInstance.DocumentVersion = SetNull(Instance.Document.Version);

                            if (Instance.Document.CompressionSpecified)
                            {
                                CSCVANSInstance.DocumentCompression = Instance.Document.Compression.ToString();
                            }
                            else
                            {
                                CSCVANSInstance.DocumentCompression = "NONE";
                            }

                            // For inbound transforms the document ID is simply the file name.
                            // Outbound transforms derive it from the MessageID setting instead.
                            CSCVANSInstance.DocumentID = fi.Name;

                            CSCVANSInstance.Transform();

                            switch (CSCVANSInstance.ErrorType)
                            {

                                case CSCVANSTransform.TransformErrorType.SUCCESS:
                                    // The CopyTo call below copies the original into OriginalPath
                                    // and deletes it from CurrentPath. WriteStream then creates
                                    // CurrentPath afresh from the transform output, under the same
                                    // name.
                                    MakeLogEntry(203, 1, TraceEventType.Information, "File -" + CurrentPath + "- transformed successfully for Inbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound File Validated");

                                    // Copy original to retention
                                    CopyTo(CurrentPath, GetMacro(Instance.Transformations.OriginalPath));
                                    // Overwrite file at current path with output stream from xform.
                                    WriteStream(CSCVANSInstance.OutputStream, CurrentPath);

                                    // Redirect after successful transformation to support in-place transforms. For example, when
                                    // transform outputs are to be routed into a queue directory for subsequent processing by
                                    // an external application.

                                    if (Item.Redirection != null)
                                    {
                                        // A null Redirection writes the output and returns
                                        // SUCCESS, and a blank one also returns SUCCESS, so the
                                        // caller moves the output to Processed. A non-blank one
                                        // moves the output there and returns SUCCESS_REDIRECT,
                                        // which the caller leaves alone.
                                        if (!(String.IsNullOrEmpty(Item.Redirection) || (Item.Redirection.Trim() == "")))
                                        {
                                            CurrentPath = MoveTo(CurrentPath, GetMacro(Item.Redirection.Trim()));
                                            MakeLogEntry(204, 1, TraceEventType.Information, "File -" + CurrentPath + "- redirected successfully for Inbound Instance: " + Instance.Name + @". ", "Inbound File Redirected");
                                            return TransformSuccessType.SUCCESS_REDIRECT;
                                        }
                                        else
                                        {
                                            return TransformSuccessType.SUCCESS;
                                        }
                                    }
                                    else
                                    {
                                        // Place transform output stream to INPROCESS dir if no redirection specified.

                                        WriteStream(CSCVANSInstance.OutputStream, CurrentPath);

                                        return TransformSuccessType.SUCCESS;
                                    }

                                case CSCVANSTransform.TransformErrorType.RECOVERABLE_ERROR:
                                    MakeLogEntry(503, 1, TraceEventType.Warning, "File -" + CurrentPath + "- transformed unsuccessfully with a recoverable error for Inbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound Recoverable Transformation Error");
                                    // CurrentPath is updated so the caller's copy points into
                                    // Retry, and the caller does nothing more with an error
                                    // result.
                                    CurrentPath = MoveTo(CurrentPath, dirRETRY);
                                    return TransformSuccessType.RECOVERABLE_ERROR;

                                case CSCVANSTransform.TransformErrorType.NONRECOVERABLE_ERROR:
                                    MakeLogEntry(818, 1, TraceEventType.Error, "File -" + CurrentPath + "- transformed unsuccessfully for Inbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound Nonrecoverable Transformation Error");
                                    CurrentPath = MoveTo(CurrentPath, dirERROR);
                                    return TransformSuccessType.NONRECOVERABLE_ERROR;
                                default:
                                    MakeLogEntry(819, 1, TraceEventType.Error, "File -" + CurrentPath + "- transformed unsuccessfully for Inbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Inbound Unspecified Transformation Error");
                                    CurrentPath = MoveTo(CurrentPath, dirERROR);
                                    return TransformSuccessType.NONRECOVERABLE_ERROR;
                            }
                        }
                    }
                }

            }
            // If Transformations are not enabled then return a success condition so the 
            // file will be redirected or passed to the incomplete output folder.

            return TransformSuccessType.SUCCESS;
        }


        /// <summary>
        /// Applies the same rule as RedirectInboundInstance on the outbound side, logging event
        /// 304. A match means the file is neither transformed nor sent.
        /// </summary>
        private bool RedirectOutboundInstance(OutboundInstance Instance, ref string CurrentPath)
        {
            if (Instance.Redirections.Enable)
            {
                string RootNamespace = GetRootNamespace(CurrentPath);

                Redirection[] myRedirections = Instance.Redirections.Redirection;

                foreach (Redirection Item in myRedirections)
                {
                    if (String.Compare(RootNamespace, Item.RootNamespace, true) == 0)
                    {
                        CurrentPath = MoveTo(CurrentPath, GetMacro(Item.OutputPath));
                        MakeLogEntry(304, 1, TraceEventType.Information, "File -" + CurrentPath + "- redirected successfully for Outbound Instance: " + Instance.Name + @". ", "Outbound File Redirected");
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same selection, filtering and result handling as TransformInboundInstance, but
        /// with outbound defaults. The document ID comes from MessageID through GetMacro and
        /// GetXPath rather than from the file name. On SUCCESS the transformed content sits at
        /// CurrentPath, and MainOutboundEvent sends it unless TransformOnly is set.
        /// </summary>
        private TransformSuccessType TransformOutboundInstance(OutboundInstance Instance, ref string CurrentPath, FileInfo fi, string dirINPROCESS, string dirRETRY, string dirERROR)
        {
            // Transformations are enabled if this evaluation returns true.

            if (Instance.Transformations.Enable)
            {
                string RootNamespace = GetRootNamespace(CurrentPath);

                Transformation[] myTransformations = Instance.Transformations.Transformation;

                foreach (Transformation Item in myTransformations)
                {
                    if (String.Compare(RootNamespace, Item.RootNamespace, true) == 0)
                    {
                        // Check for inclusion list.

                        bool Included = true;

                        if (!(String.IsNullOrEmpty(Item.InclusionListPath) || (Item.InclusionListPath.Trim() == "")))
                        {
                            // Comparing Sender (Vendor) element derived from theoretical CommTXIID element.

                            string InclusionType = GetXPath(SetNull(Item.InclusionType), CurrentPath);
                            string InclusionID = GetXPath(SetNull(Item.InclusionID), CurrentPath);

                            string Inclusion = StripTypeCode(InclusionType) + "#" + StripIDTypeCode(InclusionID, InclusionType);

                            List<string> IncludeList = GetInclusionList(Item.InclusionListPath);
                            Included = CompareListElement(Inclusion, IncludeList);
                        }

                        // Check for exclusion list.

                        bool Excluded = false;

                        if (!(String.IsNullOrEmpty(Item.ExclusionListPath) || (Item.ExclusionListPath.Trim() == "")))
                        {
                            // Comparing Sender (Vendor) element derived from theoretical CommTXIID element.

                            string ExclusionType = GetXPath(SetNull(Item.ExclusionType), CurrentPath);
                            string ExclusionID = GetXPath(SetNull(Item.ExclusionID), CurrentPath);

                            string Exclusion = StripTypeCode(ExclusionType) + "#" + StripIDTypeCode(ExclusionID, ExclusionType);

                            List<string> ExcludeList = GetExclusionList(Item.ExclusionListPath);
                            Excluded = CompareListElement(Exclusion, ExcludeList);
                        }

                        // Transform the file if it is in the include list or if the include list does not specify a path, and if it is not in the exclude list.

                        if (Included && !Excluded)
                        {
                            CSCVANSTransform CSCVANSInstance = new CSCVANSTransform();

                            if (Instance.Security == null)
                            {
                                CSCVANSInstance.Username = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultSecurity.Username);
                                CSCVANSInstance.Password = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultSecurity.Password);
                                CSCVANSInstance.Domain = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultSecurity.Domain);
                            }
                            else
                            {
                                CSCVANSInstance.Username = SetNull(Instance.Security.Username);
                                CSCVANSInstance.Password = SetNull(Instance.Security.Password);
                                CSCVANSInstance.Domain = SetNull(Instance.Security.Domain);
                            }

                            // Set URI value.

                            if (Instance.URI == null)
                            {
                                CSCVANSInstance.DestinationURI = MakeURI(SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultURI.Value));
                            }
                            else
                            {
                                CSCVANSInstance.DestinationURI = MakeURI(SetNull(Instance.URI.Value));
                            }

                            // Set proxy values if either default or instance proxy is not null.

                            if (Instance.Proxy != null || myConfiguration.CSCVANSTransferSection.Outbound.DefaultProxy != null)
                            {
                                // Specifically set instance proxy if it is null, because we
                                // checked above that the default proxy is not null.

                                if (Instance.Proxy == null)
                                {
                                    CSCVANSInstance.ProxyURI = MakeURI(SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultProxy.URI));
                                    CSCVANSInstance.ProxyUsername = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultProxy.Username);
                                    CSCVANSInstance.ProxyPassword = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultProxy.Password);
                                    CSCVANSInstance.ProxyDomain = SetNull(myConfiguration.CSCVANSTransferSection.Outbound.DefaultProxy.Domain);
                                }
                                else
                                {
                                    CSCVANSInstance.ProxyURI = MakeURI(SetNull(Instance.Proxy.URI));
                                    CSCVANSInstance.ProxyUsername = SetNull(Instance.Proxy.Username);
                                    CSCVANSInstance.ProxyPassword = SetNull(Instance.Proxy.Password);
                                    CSCVANSInstance.ProxyDomain = SetNull(Instance.Proxy.Domain);
                                }
                            }

                            CSCVANSInstance.FileFullPath = CurrentPath;
                            CSCVANSInstance.XSLPath = GetMacro(Item.XslPath);
                            CSCVANSInstance.Validate = Item.Validate;
                            CSCVANSInstance.DocumentMessageType = Instance.Document.MessageType.ToString();
                            CSCVANSInstance.DocumentFormat = SetNull(Instance.Document.Format);
                            CSCVANSInstance.DocumentFormatType = SetNull(Instance.Document.FormatType);
                            CSCVANSInstance.DocumentVersion = SetNull(Instance.Document.Version);

                            if (Instance.Document.CompressionSpecified)
                            {
                                CSCVANSInstance.DocumentCompression = Instance.Document.Compression.ToString();
                            }
                            else
                            {
                                CSCVANSInstance.DocumentCompression = "NONE";
                            }

                            CSCVANSInstance.DocumentID = GetXPath(GetMacro(Instance.Document.MessageID, fi), CurrentPath);

                            CSCVANSInstance.Transform();

                            switch (CSCVANSInstance.ErrorType)
                            {

                                case CSCVANSTransform.TransformErrorType.SUCCESS:
                                    MakeLogEntry(303, 1, TraceEventType.Information, "File -" + fi.FullName + "- transformed successfully for Outbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Outbound File Validated");

                                    // Copy original to retention
                                    CopyTo(CurrentPath, GetMacro(Instance.Transformations.OriginalPath));
                                    // Overwrite file at current path with output stream from xform.
                                    WriteStream(CSCVANSInstance.OutputStream, CurrentPath);

                                    // Redirect after successful transformation to support in-place transforms. For example, when
                                    // transform outputs are to be routed into a queue directory for subsequent processing by
                                    // an external application.

                                    if (Item.Redirection != null)
                                    {
                                        if (!(String.IsNullOrEmpty(Item.Redirection) || (Item.Redirection.Trim() == "")))
                                        {
                                            CurrentPath = MoveTo(CurrentPath, GetMacro(Item.Redirection.Trim()));
                                            MakeLogEntry(304, 1, TraceEventType.Information, "File -" + CurrentPath + "- redirected successfully for Outbound Instance: " + Instance.Name + @". ", "Outbound File Redirected");
                                            return TransformSuccessType.SUCCESS_REDIRECT;
                                        }
                                        else
                                        {
                                            return TransformSuccessType.SUCCESS;
                                        }
                                    }
                                    else
                                    {
                                        // Place transform output stream to INPROCESS dir if no redirection specified.

                                        WriteStream(CSCVANSInstance.OutputStream, CurrentPath);

                                        return TransformSuccessType.SUCCESS;
                                    }

                                case CSCVANSTransform.TransformErrorType.RECOVERABLE_ERROR:
                                    // Log entries here use fi.FullName, the file's original Input
                                    // path, not its current location.
                                    MakeLogEntry(602, 1, TraceEventType.Warning, "File -" + fi.FullName + "- transformed unsuccessfully with a recoverable error for Outbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Outbound Recoverable Transformation Error");
                                    CurrentPath = MoveTo(CurrentPath, dirRETRY);
                                    return TransformSuccessType.RECOVERABLE_ERROR;

                                case CSCVANSTransform.TransformErrorType.NONRECOVERABLE_ERROR:
                                    MakeLogEntry(913, 1, TraceEventType.Error, "File -" + fi.FullName + "- transformed unsuccessfully for Outbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Outbound Nonrecoverable Transformation Error");
                                    CurrentPath = MoveTo(CurrentPath, dirERROR);
                                    return TransformSuccessType.NONRECOVERABLE_ERROR;
                                default:
                                    MakeLogEntry(914, 1, TraceEventType.Error, "File -" + fi.FullName + "- transformed unsuccessfully for Outbound Instance: " + Instance.Name + @". MessageID: " + CSCVANSInstance.DocumentID + ", Error Code: " + CSCVANSInstance.ErrorCode + ", Error Description: " + CSCVANSInstance.ErrorDescription, "Outbound Unspecified Transformation Error");
                                    CurrentPath = MoveTo(CurrentPath, dirERROR);
                                    return TransformSuccessType.NONRECOVERABLE_ERROR;
                            }
                        }
                    }
                }

            }

            // If Transformations are not enabled then return a success condition so the 
            // file will be moved to SENDING output folder to send to VANS.

            return TransformSuccessType.SUCCESS;
        }

        /// <summary>
        /// Builds one Enterprise Library LogEntry from the caller's event ID, priority and
        /// severity, and writes it through the static Logger. Every entry goes to the "General"
        /// category, and any severity other than Information also goes to "Attention". Listeners
        /// bound to that category therefore receive warnings, errors and critical entries but no
        /// informational ones.
        /// </summary>
        public static void MakeLogEntry(int EventId, int Priority, TraceEventType Severity, string Message, string Title)
        {
            LogEntry myLogEntry = new LogEntry();
            myLogEntry.EventId = EventId;
            myLogEntry.Priority = Priority;
            myLogEntry.Severity = Severity;

            if (Severity != TraceEventType.Information)
            {
                myLogEntry.Categories.Add("General");
                myLogEntry.Categories.Add("Attention");
            }
            else
            {
                myLogEntry.Categories.Add("General");
            }
            myLogEntry.Message = Message;
            myLogEntry.Title = Title;

            myLogEntry.MachineName = System.Environment.MachineName;

            // Write the log entry.
            Logger.Write(myLogEntry);
        }

        /// <summary>
        /// Reads one TYPE:ID entry per non-blank line. The last colon becomes '#' and the line is
        /// uppercased, so "zz:abc:12" is stored as "ZZ:ABC#12". A line without a colon keeps no '#'
        /// and so matches nothing.
        /// </summary>
        public static List<string> GetExclusionList(string ExclusionListPath)
        {
            // The path goes through GetMacro first, so it may use %InstallDir% or %GUID%. A
            // missing file makes the StreamReader throw FileNotFoundException, an IOException, so
            // the calling tick moves the file being checked to Retry.
            ExclusionListPath = MainService.GetMacro(ExclusionListPath);

            List<string> ReturnList = new List<string>();

            using (StreamReader sr = new StreamReader(ExclusionListPath))
            {
                while (sr.Peek() >= 0)
                {
                    string StringIn = sr.ReadLine();

                    if (StringIn.Trim() != "")
                    {
                        // Trimming happens after the colon is swapped, so surrounding spaces on a
                        // line are dropped. Spaces around the colon stay, however, so "QQ : 12"
                        // becomes "QQ # 12", and its type part "QQ " does not equal "QQ".
                        int ColonIndex = StringIn.LastIndexOf(':');
                        StringBuilder Line = new StringBuilder(StringIn);
                        if (ColonIndex >= 0)
                        {
                            Line[ColonIndex] = '#';
                        }
                        StringIn = Line.ToString();

                        ReturnList.Add(StringIn.Trim().ToUpper());
                    }
                }
            }

            return ReturnList;
        }

        /// <summary>
        /// Applies exactly the same line rules as GetExclusionList: blank lines are skipped, the
        /// last colon becomes '#', and the whole line is trimmed and uppercased.
        /// </summary>
        public static List<string> GetInclusionList(string InclusionListPath)
        {
            InclusionListPath = MainService.GetMacro(InclusionListPath);

            List<string> ReturnList = new List<string>();

            using (StreamReader sr = new StreamReader(InclusionListPath))
            {
                while (sr.Peek() >= 0)
                {
                    string StringIn = sr.ReadLine();

                    if (StringIn.Trim() != "")
                    {
                        int ColonIndex = StringIn.LastIndexOf(':');
                        StringBuilder Line = new StringBuilder(StringIn);
                        if (ColonIndex >= 0)
                        {
                            Line[ColonIndex] = '#';
                        }
                        StringIn = Line.ToString();

                        ReturnList.Add(StringIn.Trim().ToUpper());
                    }
                }
            }

            return ReturnList;
        }

        /// <summary>
        /// Splits the candidate and each list entry at the first '#' into a type part and an ID
        /// part. It returns true on the first entry whose two parts both match, where the entry
        /// side may carry '*' wildcards. Both sides are uppercased first, which makes the wildcard
        /// branches of MatchWildStrings effectively case-insensitive.
        /// </summary>
        public static bool CompareListElement(string CompareElement, List<string> ElementList)
        {
            // A split count of 2 keeps any later '#' inside the ID part, so "QQ#12#3" gives "QQ"
            // and "12#3".
            string[] SplitCompareElement = CompareElement.ToUpper().Split(new char[] { '#' }, 2);

            // If delimiter '#' is not found, then return false.

            if (SplitCompareElement.Count() != 2)
            {
                return false;
            }

            foreach (string StringIn in ElementList)
            {
                string[] SplitElementList = StringIn.ToUpper().Split(new char[] { '#' }, 2);

                // If delimiter '#' is not found, then simply move to the next element in the list.

                if (SplitElementList.Count() != 2)
                {
                    continue;
                }

                if (MatchWildStrings(SplitCompareElement[0], SplitElementList[0]) && MatchWildStrings(SplitCompareElement[1], SplitElementList[1]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Supports four entry forms: "*" alone, "*TEXT*" (contains), "*TEXT" (ends with) and
        /// "TEXT*" (starts with). An entry without '*' must equal the element, ignoring case. A
        /// star only in the middle, as in "AB*CD", fits none of the forms and matches nothing. For
        /// "12345", the entries "*23*", "*45" and "12*" match, while "99*" does not.
        /// </summary>
        public static bool MatchWildStrings(string Element, string WildElement)
        {
            if (WildElement.Contains("*"))
            {
                //if element equals "*", then return true (since any SenderID is included.

                if (WildElement.Length == 1)
                {
                    return true;
                }

                // if the element equals "*TEXT*", then search for the first occurance of 'TEXT' and return true if it exists.

                if (WildElement.StartsWith("*") && WildElement.EndsWith("*") && WildElement.Length > 2)
                {
                    // Substring(1, Length - 2) strips both stars, so "*BC*" searches for "BC"
                    // anywhere in the element.
                    if (Element.IndexOf(WildElement.Substring(1, WildElement.Count() - 2)) >= 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // If the element equals "*TEXT", then search for last occurance of 'TEXT' and return true if it is at the end of the Element.

                if (WildElement.StartsWith("*"))
                {
                    if (Element.EndsWith(WildElement.Substring(1, WildElement.Count() - 1)))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // If the element equals "TEXT*", then search for first occurance of 'TEXT' and return true if it starts at the beginning of the Element.

                if (WildElement.EndsWith("*"))
                {
                    if (Element.StartsWith(WildElement.Substring(0, WildElement.Count() - 1)))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else if (String.Compare(Element, WildElement, true) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// MoveToContent skips the XML declaration, comments and whitespace and stops on the root
        /// element. Looking up the root's own prefix then gives its namespace URI, so &lt;p:Order
        /// xmlns:p="urn:a"&gt; yields "urn:a". Only the start of the file up to the root tag is
        /// read here.
        /// </summary>
        public static string GetRootNamespace(string CurrentPath)
        {
            using (XmlReader Reader = XmlReader.Create(CurrentPath))
            {
                Reader.MoveToContent();

                return Reader.LookupNamespace(Reader.Prefix);
            }
        }

        /// <summary>
        /// Treats the literal text "null" in the configuration as an absent value. The match is
        /// exact and case-sensitive, so "NULL" or " null" pass through unchanged.
        /// </summary>
        public static string SetNull(string InstanceValue)
        {
            if (InstanceValue == "null")
            {
                return null;
            }

            return InstanceValue;
        }

        /// <summary>
        /// Replaces %InstallDir% and %GUID% one marker kind per loop turn until neither remains,
        /// and returns null unchanged. For example, "%InstallDir%\Out\%GUID%" takes one turn for
        /// InstallDir, one for GUID, and a third turn that finds nothing and ends the loop. Replace
        /// swaps every occurrence of a marker at once, so repeated markers cost no extra turns.
        /// </summary>
        public static string GetMacro(string InstanceValue)
        {           
            if (InstanceValue != null)
            {
                // Run through replacements until no more markers can be found
                // i.e. constructions like %GUID% and %InstallDir%
                bool Marker = false;

                do
                {
                    if (InstanceValue.Contains(@"%InstallDir%"))
                    {
                        InstanceValue = InstanceValue.Replace(@"%InstallDir%", InstallDir);
                    }
                    else if (InstanceValue.Contains(@"%GUID%"))
                    {
                        InstanceValue = InstanceValue.Replace(@"%GUID%", sGUID);
                    }
                    else
                    {
                        Marker = true;
                    }
                }
                while (!Marker);

            }

            return InstanceValue;
        }

        /// <summary>
        /// Runs the same loop with a third marker, %FileName%, replaced by the name and extension
        /// of the given file. Only this overload knows %FileName%, so a value expanded with the
        /// one-argument version keeps that marker literally.
        /// </summary>
        public static string GetMacro(string InstanceValue, FileInfo InstanceFileInfo)
        {
            if (InstanceValue != null)
            {
                // Run through replacements until no more markers can be found
                // i.e. constructions like %GUID% and %InstallDir%
                bool Marker = false;

                do
                {
                    if (InstanceValue.Contains(@"%InstallDir%"))
                    {
                        InstanceValue = InstanceValue.Replace(@"%InstallDir%", InstallDir);
                    }
                    else if (InstanceValue.Contains(@"%GUID%"))
                    {
                        InstanceValue = InstanceValue.Replace(@"%GUID%", sGUID);
                    }
                    else if (InstanceValue.Contains(@"%FileName%"))
                    {
                        InstanceValue = InstanceValue.Replace(@"%FileName%", InstanceFileInfo.Name);
                    }
                    else
                    {
                        Marker = true;
                    }
                }
                while (!Marker);

            }

            return InstanceValue;
        }

        /// <summary>
        /// TransformOnly counts only when the configuration supplies it, as shown by
        /// TransformOnlySpecified. When it is absent the result is false, so by default inbound
        /// instances receive from the remote side before processing.
        /// </summary>
        public static bool IsInboundTransformOnly(InboundInstance Instance)
        {
            if(Instance.TransformOnlySpecified)
            {
                if(Instance.TransformOnly)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same rule for outbound: when TransformOnly is absent, files are sent after processing.
        /// </summary>
        public static bool IsOutboundTransformOnly(OutboundInstance Instance)
        {
            if (Instance.TransformOnlySpecified)
            {
                if (Instance.TransformOnly)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The default is the opposite of TransformOnly's: an instance with no Enable value is
        /// enabled, and only an explicit false turns it off.
        /// </summary>
        public static bool IsInboundEnabled(InboundInstance Instance)
        {
            if (Instance.EnableSpecified)
            {
                if (Instance.Enable)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Same default for outbound instances: a missing Enable value means enabled.
        /// </summary>
        public static bool IsOutboundEnabled(OutboundInstance Instance)
        {
            if (Instance.EnableSpecified)
            {
                if (Instance.Enable)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Drops everything up to and including the first colon. "ZZ:QQ" becomes "QQ", "A:B:C"
        /// becomes "B:C", and a value without a colon is returned unchanged.
        /// </summary>
        public string StripTypeCode(string Type)
        {
            int TypeIndex = Type.IndexOf(":");

            if(TypeIndex >= 0 && Type != "")
            {
                Type = Type.Remove(0, TypeIndex + 1);
            }

            return Type;
        }

        /// <summary>
        /// Removes the type's code, the part before its first colon, from the front of the ID when
        /// the ID starts with it, ignoring case. With type "ZZ:QQ", "zz12345" becomes "12345" while
        /// "12ZZ45" is kept. A type without a colon leaves the ID unchanged.
        /// </summary>
        public string StripIDTypeCode(string ID, string Type)
        {
            if(Type.Contains(":"))
            {
                string Type_code = Type.Substring(0, Type.IndexOf(":"));

                if (ID.IndexOf(Type_code, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    ID = ID.Remove(0, Type_code.Length);
                }
            }

            return ID;
        }

        /// <summary>
        /// Values not starting with "xpath:", null included, are returned unchanged, and the prefix
        /// check is case-sensitive. Otherwise the whole file is loaded and the rest of the value is
        /// evaluated. A node set yields the string value of its first node, and an empty node set
        /// throws XPathException. A number, string or boolean result yields its ToString text, so
        /// "xpath:count(//Line)" on a file with three Line elements gives "3".
        /// </summary>
        public static string GetXPath(string InstanceValue, string FilePath)
        {
            if (InstanceValue != null && InstanceValue.StartsWith("xpath:"))
            {
                XPathDocument doc;
                using (XmlReader DocumentReader = XmlReader.Create(FilePath))
                {
                    doc = new XPathDocument(DocumentReader);
                }
                // No XmlNamespaceManager is passed to Evaluate, so the expression cannot use
                // prefixes. An element in a namespace is reachable only through tests such as
                // local-name().
                XPathNavigator nav = doc.CreateNavigator();

                // Evaluate the result which is stored in an object variable because the result can be a node set or these built-in XPath variable types - string, number or Boolean.
                object XPathResult = nav.Evaluate(InstanceValue.Replace("xpath:", ""));

                // if the value from the xpath expression is a XPathNode containing a collection of candidate nodes, then take the first node which should contain the required text
                if (XPathResult is XPathNodeIterator)
                {
                    // type cast the XPathNodeIterator for accessing the position element and MoveNext() methods 
                    XPathNodeIterator Nodes = XPathResult as XPathNodeIterator;

                    // if there are any nodes in the collection, take the first node value
                    if (Nodes.Count > 0)
                    {
                        // Count walks a clone of the iterator, so MoveNext still starts from the
                        // first node. The loop takes that node and breaks.
                        while (Nodes.MoveNext())
                        {
                            InstanceValue = Nodes.Current.Value;
                            break;
                        }
                    }
                    else
                    {
                        throw new XPathException(@"XPath expression (" + InstanceValue.Replace("xpath:", "") + ") did not return any nodes or values.");
                    }
                }
                else
                {
                    // Otherwise just get the string representation of the other built-in variables such as number, string, or Boolean types.

                    InstanceValue = XPathResult.ToString();
                }
            }

            return InstanceValue;
        }

        /// <summary>
        /// Moves the file into Destination by copying and then deleting it, keeping the file name
        /// and overwriting any file of that name already there. It returns the new full path, which
        /// callers keep in CurrentPath. ExclusiveAccess runs first, so a file another process holds
        /// open throws before anything is copied. Every failure is logged as event 704 and
        /// rethrown, so the callers' catches still see the original exception type.
        /// </summary>
        public static string MoveTo(string FilePath, string Destination)
        {
            try
            {
                FileInfo FileInfoIn = new FileInfo(FilePath);
                DirectoryInfo DirectoryInfoOut = new DirectoryInfo(Destination);

                // The path is joined by hand, so Destination C:\Data\Out and file A.xml give
                // C:\Data\Out\A.xml.
                string sNewFile = DirectoryInfoOut.FullName + Path.DirectorySeparatorChar + FileInfoIn.Name;
                ExclusiveAccess(FilePath);

                FileInfoIn.CopyTo(sNewFile, true);
                FileInfoIn.Delete();

                return sNewFile;
            }
            catch (Exception ex)
            {
                MakeLogEntry(704, 6, TraceEventType.Error, "Failed to move file from: " + FilePath + @", to: " + Destination + @" with error: " + ex.Message, "Move File Error");

                throw ex;
            }
        }

        /// <summary>
        /// Copies the file into Destination under the same name, overwriting any file there, and
        /// then deletes the source, so FilePath no longer exists afterwards. The transform methods
        /// then write their output back to that same path. Failures log event 708 and rethrow.
        /// </summary>
        public static void CopyTo(string FilePath, string Destination)
        {
            try
            {
                FileInfo FileInfoIn = new FileInfo(FilePath);
                DirectoryInfo DirectoryInfoOut = new DirectoryInfo(Destination);

                string sNewFile = DirectoryInfoOut.FullName + Path.DirectorySeparatorChar + FileInfoIn.Name;
                ExclusiveAccess(FilePath);

                FileInfoIn.CopyTo(sNewFile, true);
                FileInfoIn.Delete();
            }
            catch (Exception ex)
            {
                MakeLogEntry(708, 6, TraceEventType.Error, "Failed to copy file from: " + FilePath + @", to: " + Destination + @" with error: " + ex.Message, "Copy File Error");

                throw ex;
            }
        }

        /// <summary>
        /// MemoryStream.WriteTo writes the stream's whole buffer regardless of its Position, and
        /// FileMode.Create replaces any existing file at Destination. Failures log event 709 and
        /// rethrow.
        /// </summary>
        public static void WriteStream(System.IO.MemoryStream OutputStream, string Destination)
        {
            try
            {
                using (FileStream FileOutputStream = new FileStream(Destination, FileMode.Create)) 
                {
                    OutputStream.WriteTo(FileOutputStream);
                }
            }
            catch (Exception ex)
            {
                MakeLogEntry(709, 6, TraceEventType.Error, "Failed to write file: " + Destination + @" with error: " + ex.Message, "Write File Error");

                throw ex;
            }
        }

        /// <summary>
        /// Tests for exclusive access by opening the file for appending with FileShare.None and
        /// closing it at once. If another process holds the file open, the open throws an
        /// IOException, which is logged as event 705 and rethrown, so MoveTo and CopyTo do not copy
        /// such a file.
        /// </summary>
        public static void ExclusiveAccess(string FilePath)
        {
            try
            {
                FileInfo FileInfoIn = new FileInfo(FilePath);
                FileInfoIn.Open(FileMode.Append, FileAccess.Write, FileShare.None).Close();
            }
            catch (Exception ex)
            {
                MakeLogEntry(705, 6, TraceEventType.Error, "Failed to get exclusive access to file: " + FilePath + @" with error: " + ex.Message, "Exclusive File Access Error");

                throw ex;
            }
        }

        /// <summary>
        /// Moves every file in SourceDir to DestinationDir through MoveTo, whatever its extension
        /// and without looking into subfolders. It stops at the first failure: files already moved
        /// stay moved and the rest stay where they were. The error is logged as event 706, on top
        /// of any 704 entry from MoveTo, and rethrown. A missing SourceDir makes GetFiles throw
        /// DirectoryNotFoundException.
        /// </summary>
        public static void MoveFilesTo(string SourceDir, string DestinationDir)
        {
            try
            {
                DirectoryInfo DirectoryInfoIn = new DirectoryInfo(SourceDir);
                DirectoryInfo DirectoryInfoOut = new DirectoryInfo(DestinationDir);

                foreach (FileInfo fi in DirectoryInfoIn.GetFiles())
                {
                    MoveTo(fi.FullName, DirectoryInfoOut.FullName);
                }
            }
            catch (Exception ex)
            {
                MakeLogEntry(706, 6, TraceEventType.Error, "Failed to move files from: " + SourceDir + @", to: " + DestinationDir + @" with error: " + ex.Message, "Move Files Error");

                throw ex;
            }
        }

        public static Uri MakeURI(string myURL)
        {
            try
            {
                if (myURL != null && myURL.Trim() != "")
                {
                    return new Uri(myURL);
                }
                else
                {
                    return null;
                }
            }
            catch (UriFormatException ex)
            {
                MakeLogEntry(707, 6, TraceEventType.Error, "Illegally formatted URI with value -" + myURL + "-: " + ex.Message, "Bad URI Format");
                throw ex;
            }
            catch (ArgumentNullException)
            {
                return null;
            }
        }

        /// <summary>
        /// Starts a hidden cmd.exe that runs "net stop" for this service and then, because of
        /// "&amp;&amp;", runs "net start" only if the stop succeeded. The child process is not
        /// waited for. Stopping the service runs OnStop here, and the start brings up a fresh
        /// service run with zeroed counters and a new %GUID% value.
        /// </summary>
        private void RestartService()
        {
            Process p = new Process();
            ProcessStartInfo s = new ProcessStartInfo();

            s.CreateNoWindow = true;
            s.FileName = @"cmd.exe";
            s.Arguments = @"/C net stop ""GARVANEX VANS Transfer Service"" && net start ""GARVANEX VANS Transfer Service""";
            s.LoadUserProfile = false;
            s.UseShellExecute = false;
            s.WindowStyle = ProcessWindowStyle.Hidden;

            p.StartInfo = s;

            p.Start();
        }

        /// <summary>
        /// The result of a transform step as seen by the tick methods. Only SUCCESS lets processing
        /// continue, either to Processed or to sending. SUCCESS_REDIRECT and the two error values
        /// mean the transform method has already moved the file.
        /// </summary>
        private enum TransformSuccessType
        {
            SUCCESS = 0,
            SUCCESS_REDIRECT = 1,
            NONRECOVERABLE_ERROR = 2,
            RECOVERABLE_ERROR = 3
        }
    }
}
