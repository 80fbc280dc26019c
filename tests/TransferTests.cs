/*
 * These are end-to-end tests through the locally hosted transfer service. Files in Out/Input are
 * uploaded to a receiver's mailbox folder under Mailboxes, and documents waiting in a mailbox are
 * downloaded into In/Processed and leave the mailbox, with NONE, GZIP and ZIP compression. Further
 * tests cover a send to an address with no host yet, which parks the file in Retry, receivers read
 * by XPath, and a failed download that ends that tick's receiving. The client classes are also
 * called directly to check that each call puts OperationContext.Current back.
 */
extern alias vans;

namespace Garvanex.WebEdi.Vans.Transfer.Service.Tests
{
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using Xunit;

    public class TransferTests
    {
        /// <summary>
        /// The urn:order namespace is why the XPath routing below matches on local-name().
        /// </summary>
        private const string Order = "<Order xmlns=\"urn:order\"><Receiver>{0}</Receiver></Order>";

        [Theory]
        [InlineData("NONE")]
        [InlineData("GZIP")]
        [InlineData("ZIP")]
        public void SendUploadsTheFileToTheReceiversMailbox(string Compression)
        {
            using (ServiceRun run = new ServiceRun())
            {
                // The service unpacks GZIP or ZIP uploads and stores any other value, such as
                // NONE, as sent, so the mailbox should hold the original text in every case.
                run.Configure("", run.Instance("Out", "Compression=\"" + Compression + "\""));
                run.Drop("Out", "Input", "order.xml", string.Format(Order, "R1"));
                run.Start();

                Assert.True(ServiceRun.WaitFor(() => File.Exists(Path.Combine(run.Dir("Out", "Processed"), "order.xml"))), run.Log);
                Assert.True(run.Logged(302), run.Log);
                // No Routing is set, so DefaultRouting sends the file to Customer's mailbox and
                // the R1 in the document plays no part.
                Assert.Equal(string.Format(Order, "R1"), File.ReadAllText(Path.Combine(run.Mailbox, "order.xml")));
            }
        }

        [Theory]
        [InlineData("NONE")]
        [InlineData("GZIP")]
        [InlineData("ZIP")]
        public void ReceiveDownloadsWaitingDocumentsIntoProcessed(string Compression)
        {
            using (ServiceRun run = new ServiceRun())
            {
                // DownloadDocument compresses in the requested form, so "<Invoice />" below shows
                // the service unpacked it again.
                run.Configure(run.Instance("In", "Compression=\"" + Compression + "\""), "");
                // The document is written before Start, so the first tick finds it.
                File.WriteAllText(Path.Combine(run.Mailbox, "invoice.xml"), "<Invoice />");
                run.Start();

                Assert.True(ServiceRun.WaitFor(() => File.Exists(Path.Combine(run.Dir("In", "Processed"), "invoice.xml"))), run.Log);
                Assert.Equal("<Invoice />", File.ReadAllText(Path.Combine(run.Dir("In", "Processed"), "invoice.xml")));
                Assert.True(run.Logged(202) && run.Logged(201), run.Log);
                // The service deletes a document from the mailbox when it is downloaded.
                Assert.Empty(ServiceRun.Files(run.Mailbox));

                // The next tick finds nothing waiting and logs nothing for it.
                System.Threading.Thread.Sleep(2500);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Log, "EventId: 202,"));
                Assert.DoesNotContain("Severity: Error", run.Log);
                Assert.DoesNotContain("Severity: Warning", run.Log);
            }
        }

        [Fact]
        public void RecoverableSendFailureParksInRetryUntilTheNextSuccessfulSend()
        {
            using (ServiceRun run = new ServiceRun())
            {
                // Nothing listens on 8733 yet, so the first send fails and is expected to be
                // logged as 601 with Error Code 1.
                const string LateUri = "http://127.0.0.1:8733/TransferService";
                // The URI element overrides DefaultURI for this instance only.
                run.Configure("", run.Instance("Out", "", "<URI>" + LateUri + "</URI>"));
                run.Drop("Out", "Input", "first.xml", string.Format(Order, "R1"));
                run.Start();

                Assert.True(ServiceRun.WaitFor(() => File.Exists(Path.Combine(run.Dir("Out", "Retry"), "first.xml"))), run.Log);
                // Single throws unless exactly one 601 line is present.
                Assert.Contains("Error Code: 1,", run.Log.Split('\n').Single(l => l.Contains("EventId: 601,")));

                // Once this host is open, the second file's successful send is expected to carry
                // first.xml out of Retry as well, so both reach Processed and the mailbox.
                ServiceHost late = vans::TransferServiceStandIn.Program.Open(LateUri, ServiceRun.Mailboxes);
                try
                {
                    run.Drop("Out", "Input", "second.xml", string.Format(Order, "R1"));
                    Assert.True(ServiceRun.WaitFor(() => ServiceRun.Files(run.Dir("Out", "Processed")).Length == 2), run.Log);
                    Assert.Equal(new[] { "first.xml", "second.xml" }, ServiceRun.Files(run.Mailbox));
                }
                finally
                {
                    // Closing the host frees port 8733 for later runs.
                    late.Close();
                }
            }
        }

        [Fact]
        public void XPathRoutingTakesTheReceiverFromTheFileOrSendsItToError()
        {
            using (ServiceRun run = new ServiceRun())
            {
                string other = run.Customer + "X";
                // The receiver comes from each file. local-name() is needed because the elements
                // are in the urn:order namespace.
                run.Configure("", run.Instance("Out", "", "<Routing SenderType=\"ZZ\" SenderID=\"SENDER\" ReceiverType=\"ZZ\" ReceiverID=\"xpath:/*/*[local-name()='Receiver']\" />"));
                run.Drop("Out", "Input", "routed.xml", string.Format(Order, other));
                // This file has no Receiver element, so the XPath selects nothing; it is expected
                // to be logged as 905 and moved to Error.
                run.Drop("Out", "Input", "unrouted.xml", "<Order xmlns=\"urn:order\" />");
                run.Start();

                Assert.True(ServiceRun.WaitFor(() => File.Exists(Path.Combine(run.Dir("Out", "Error"), "unrouted.xml"))), run.Log);
                Assert.True(run.Logged(905), run.Log);
                // UploadDocument creates the other customer's mailbox folder when it stores the
                // file there.
                Assert.True(ServiceRun.WaitFor(() => File.Exists(Path.Combine(ServiceRun.Mailboxes, other, "routed.xml"))), run.Log);
            }
        }

        [Fact]
        public void ReceivingStopsAtTheFirstDocumentThatFails()
        {
            using (ServiceRun run = new ServiceRun())
            {
                // One tick only: the next comes a minute later.
                run.Configure(run.Instance("In", ""), "", Interval: 60);
                foreach (string name in new[] { "a.xml", "b.xml" })
                {
                    File.WriteAllText(Path.Combine(run.Mailbox, name), "<Doc />");
                    // A folder of the document's name in InProcess makes its download fail there.
                    Directory.CreateDirectory(Path.Combine(run.Dir("In", "InProcess"), name));
                }
                run.Start();

                // Either failure event is accepted.
                Assert.True(ServiceRun.WaitFor(() => run.Logged(802) || run.Logged(501)), run.Log);
                // A download deletes its document from the mailbox, so one left means the second
                // download was never tried.
                Assert.Single(ServiceRun.Files(run.Mailbox));
                // No 201, the event the successful receive test expects, appears here.
                Assert.False(run.Logged(201), run.Log);
            }
        }

        [Fact]
        public void EachCallEndsItsOperationContextScope()
        {
            using (ServiceRun run = new ServiceRun())
            {
                System.Uri vans = new System.Uri(ServiceRun.VansUri);
                OperationContext before = OperationContext.Current;
                run.Drop("Out", "Input", "order.xml", string.Format(Order, "R1"));
                CSCVANSSender sender = new CSCVANSSender(vans) { FileFullPath = Path.Combine(run.Dir("Out", "Input"), "order.xml"), DocumentID = "order.xml", ReceiverID = run.Customer };
                sender.Send();
                // Assert.Same shows that any scope the call opened was closed, leaving the ambient
                // context as it was.
                Assert.Same(before, OperationContext.Current);

                CSCVANSFindDocuments finder = new CSCVANSFindDocuments(vans) { CustomerID = run.Customer, Extension = "*.xml" };
                finder.FindDocuments();
                Assert.Same(before, OperationContext.Current);

                // The second download fails: the document has gone from the mailbox.
                foreach (int code in new[] { 0, 3 })
                {
                    // The first download succeeds with code 0. The service then deletes the
                    // document, so the second call faults and is expected to give ErrorCode 3.
                    CSCVANSReceiver receiver = new CSCVANSReceiver(vans) { ReceivingDirectory = run.Dir("In", "Input"), DocumentID = "order.xml", CustomerID = run.Customer };
                    receiver.Receive();
                    Assert.Equal(code, receiver.ErrorCode);
                    Assert.Same(before, OperationContext.Current);
                }

                // This transforms the order.xml the first Receive put in In/Input, using
                // order-to-invoice.xsl from Home/System/data.
                CSCVANSTransform transform = new CSCVANSTransform() { FileFullPath = Path.Combine(run.Dir("In", "Input"), "order.xml"), XSLPath = Path.Combine(ServiceRun.Home, "System", "data", "order-to-invoice.xsl"), Validate = true, DestinationURI = vans, DocumentID = "order.xml", DocumentMessageType = "XML" };
                transform.Transform();
                Assert.Equal(0, transform.ErrorCode);
                Assert.Same(before, OperationContext.Current);
            }
        }
    }
}
