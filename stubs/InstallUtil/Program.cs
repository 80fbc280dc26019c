// Stand-in for installutil's part in installing the service: runs ProjectInstaller's Install and
// then its Commit, with one saved state and the TargetDir parameter.
// Usage: mono InstallUtil.exe TARGETDIR
namespace InstallUtilStandIn
{
    using System.Collections;
    using System.Configuration.Install;
    using Garvanex.WebEdi.Vans.Transfer.Service;

    public static class Program
    {
        public static void Main(string[] args)
        {
            ProjectInstaller installer = new ProjectInstaller();
            // Mono's InstallContext keeps a leading '/' in the parameter's name, so none is given.
            installer.Context = new InstallContext(null, new string[] { "TargetDir=" + args[0] });
            IDictionary savedState = new Hashtable();
            installer.Install(savedState);
            installer.Commit(savedState);
        }
    }
}
