namespace Garvanex.WebEdi.Vans.Transfer.Service
{
    using System.ServiceProcess;
    /// <summary>
    /// Runs MainService as a Windows service. It has to be started by the service control manager,
    /// not from a console.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new MainService()
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
