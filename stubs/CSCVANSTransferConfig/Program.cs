// Stand-in for CSCVANSTransferConfig.exe, the configuration tool (another program) that
// ProjectInstaller.Commit starts: it says which folder it started in and whether GARVANEX.config
// is there, on the console and in CSCVANSTransferConfig.log in that folder.
namespace CSCVANSTransferConfigStandIn
{
    using System;
    using System.IO;

    public static class Program
    {
        public static void Main()
        {
            string report = "CSCVANSTransferConfig started in " + Environment.CurrentDirectory + "; GARVANEX.config "
                + (File.Exists("GARVANEX.config") ? "is there." : "is missing.");
            Console.WriteLine(report);
            File.AppendAllText("CSCVANSTransferConfig.log", report + Environment.NewLine);
        }
    }
}
