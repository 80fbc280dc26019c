// Stand-in for the VANS transfer web service: runs TransferService under WCF's ServiceHost with
// basicHttpBinding until the process is ended.
// Usage: mono TransferService.exe [address] [mailbox root]
namespace TransferServiceStandIn
{
    using System;
    using System.ServiceModel;
    using System.Threading;

    public static class Program
    {
        public static ServiceHost Open(string Address, string MailboxRoot)
        {
            TransferService service = new TransferService(MailboxRoot);
            ServiceHost host = new ServiceHost(service, new Uri(Address));
            host.Description.Behaviors.Add(service);
            host.AddServiceEndpoint(typeof(ITransferService), new BasicHttpBinding() { MaxReceivedMessageSize = int.MaxValue }, "");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:8731/TransferService";
            string root = args.Length > 1 ? args[1] : "mailboxes";
            Open(address, root);
            Console.WriteLine("VANS transfer service stand-in listening on " + address + ", mailboxes in " + root);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
