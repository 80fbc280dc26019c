/*
 * Installs the service with the settings from InitializeComponent and, once installation commits,
 * starts the configuration executable from the target directory.
 */
namespace Garvanex.WebEdi.Vans.Transfer.Service
{
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.ServiceProcess;
    
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
        public override void Commit(System.Collections.IDictionary savedState)
        {
            base.Commit(savedState);
            // TargetDir has to be passed in the install context; without it path is null and
            // SetCurrentDirectory throws.
            string path = Context.Parameters["TargetDir"];

            // The started tool inherits this as its working directory.
            System.IO.Directory.SetCurrentDirectory(path);
            // Disposing the Process releases its handle only; the configuration tool runs on.
            using (System.Diagnostics.Process.Start(System.IO.Path.Combine(path, "CSCVANSTransferConfig.exe")))
            {
            }
        }
    }
}
