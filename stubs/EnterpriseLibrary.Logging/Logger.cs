// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging.Logger: Write appends each entry as
// one line to GARVANEX.log beside the service exe (the folder this assembly is loaded from).
namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    using System.IO;

    public static class Logger
    {
        private static readonly object WriteLock = new object();

        public static readonly string LogPath = Path.Combine(Path.GetDirectoryName(typeof(Logger).Assembly.Location), "GARVANEX.log");

        public static void Write(LogEntry log)
        {
            lock (WriteLock)
            {
                File.AppendAllText(LogPath, log + System.Environment.NewLine);
            }
        }
    }
}
