/*
 * xUnit tests that run the transfer service through a disposable ServiceRun harness to check
 * redirection, XSL transformation, validation, inclusion and exclusion lists, and transform-only
 * mode for the In and Out directions. Each test builds configuration XML, calls Configure, places
 * input files in the mailbox or a direction's Input folder, and only then calls Start. It then
 * waits for files to appear in direction folders and checks their contents and the numeric codes
 * in the run's log.
 */
namespace Garvanex.WebEdi.Vans.Transfer.Service.Tests
{
    using System.IO;
    using Xunit;

    public class TransformTests
    {
        /// <summary>
        /// Order and Invoice take the sender as {0}; tests compare whole file text against them, so
        /// a transformation passes only if its output matches the Invoice text exactly.
        /// </summary>
        private const string Order = "<Order xmlns=\"urn:order\"><Sender>{0}</Sender></Order>";
        private const string Invoice = "<Invoice xmlns=\"urn:invoice\"><Sender>{0}</Sender></Invoice>";
        private const string Data = "%InstallDir%/System/data/";

        /// <summary>
        /// OriginalPath points at the run's Original folder for the direction, which is where the
        /// untransformed copy of a file is expected to appear.
        /// </summary>
        private static string Transformations(ServiceRun run, string Direction, string Items)
        {
            return "<Transformations Enable=\"true\" OriginalPath=\"%InstallDir%/run-" + run.Customer + "/" + Direction + "/Original\">" + Items + "</Transformations>";
        }

        /// <summary>
        /// Waits through ServiceRun.WaitFor until the file exists. If it never appears, the
        /// assertion fails and reports the path and the log; otherwise the file text is returned
        /// for comparison.
        /// </summary>
        private static string Exists(ServiceRun run, string Direction, string Folder, string Name)
        {
            string path = Path.Combine(run.Dir(Direction, Folder), Name);
            Assert.True(ServiceRun.WaitFor(() => File.Exists(path)), path + " " + run.Log);
            return File.ReadAllText(path);
        }

        [Fact]
        public void RedirectionMovesMatchingFilesToTheFirstMatchingRuleWithoutSendingThem()
        {
            using (ServiceRun run = new ServiceRun())
            {
                // Both rules target the order namespace, and the first one differs only in case.
                // The test expects files in Redirected, so the namespace must match without regard
                // to case, and the first matching rule wins.
                string redirections = "<Redirections Enable=\"true\">"
                    + "<Redirection Name=\"first\" RootNamespace=\"URN:ORDER\" OutputPath=\"%InstallDir%/run-{0}/{1}/Redirected\" />"
                    + "<Redirection Name=\"second\" RootNamespace=\"urn:order\" OutputPath=\"%InstallDir%/run-{0}/{1}/Original\" /></Redirections>";
                run.Configure(run.Instance("In", "", string.Format(redirections, run.Customer, "In")), run.Instance("Out", "", string.Format(redirections, run.Customer, "Out")));
                File.WriteAllText(Path.Combine(run.Mailbox, "in.xml"), string.Format(Order, "IN"));
                // other.xml has no namespace, so no rule applies to it and it is expected in
                // Processed instead.
                File.WriteAllText(Path.Combine(run.Mailbox, "other.xml"), "<Other />");
                run.Drop("Out", "Input", "out.xml", string.Format(Order, "OUT"));
                run.Start();

                Exists(run, "In", "Redirected", "in.xml");
                Exists(run, "In", "Processed", "other.xml");
                Exists(run, "Out", "Redirected", "out.xml");
                // The test requires codes 204 and 304 and forbids 302, which the transform-only
                // test also forbids.
                Assert.True(run.Logged(204) && run.Logged(304), run.Log);
                Assert.False(run.Logged(302), run.Log);
                // An empty mailbox means in.xml and other.xml were picked up, and no outbound file
                // was delivered there.
                Assert.Empty(ServiceRun.Files(run.Mailbox));
            }
        }

        [Fact]
        public void TransformationValidatesAndSendsTheOutputUnlessTheListsExcludeTheFile()
        {
            using (ServiceRun run = new ServiceRun())
            {
                // Reads the Sender element regardless of namespace. The same expression feeds both
                // the inclusion ID and the exclusion ID.
                string sender = "xpath:string(/*/*[local-name()='Sender'])";
                run.Configure("", run.Instance("Out", "", Transformations(run, "Out",
                    "<Transformation Name=\"invoice\" RootNamespace=\"urn:order\" XslPath=\"" + Data + "order-to-invoice.xsl\" Validate=\"true\""
                    + " InclusionListPath=\"" + Data + "include.txt\" InclusionType=\"ZZ\" InclusionID=\"" + sender + "\""
                    + " ExclusionListPath=\"" + Data + "exclude.txt\" ExclusionType=\"ZZ\" ExclusionID=\"" + sender + "\" />")),
                    ServiceRun.DeadUri);
                run.Drop("Out", "Input", "acme.xml", string.Format(Order, "ACME"));
                // The test expects this order to skip transformation and reach Processed
                // unchanged, which depends on the contents of include.txt and exclude.txt.
                run.Drop("Out", "Input", "bad.xml", string.Format(Order, "BADCO"));
                run.Start();

                Assert.Equal(string.Format(Invoice, "ACME"), Exists(run, "Out", "Processed", "acme.xml"));
                Assert.Equal(string.Format(Order, "ACME"), Exists(run, "Out", "Original", "acme.xml"));
                Assert.Equal(string.Format(Order, "BADCO"), Exists(run, "Out", "Processed", "bad.xml"));
                // The mailbox receives the transformed invoice, while the original order stays in
                // Original.
                Assert.Equal(string.Format(Invoice, "ACME"), File.ReadAllText(Path.Combine(run.Mailbox, "acme.xml")));
                Assert.Contains("is valid XML", run.Log);
                Assert.True(run.Logged(303), run.Log);
            }
        }

        [Fact]
        public void InboundTransformationValidatesWithTheInboundDefaults()
        {
            using (ServiceRun run = new ServiceRun())
            {
                // The default proxy is captured here so the end of the test can check that inbound
                // processing leaves the same object in place.
                System.Net.IWebProxy before = System.Net.WebRequest.DefaultWebProxy;
                run.Configure(run.Instance("In", "", Transformations(run, "In",
                    "<Transformation RootNamespace=\"urn:order\" XslPath=\"" + Data + "order-to-invoice.xsl\" Validate=\"true\" />")), "");
                // An outbound default proxy, which the inbound side must not set as the default
                // web proxy. Mono never proxies the VANS stand-in on 127.0.0.1.
                string config = Path.Combine(ServiceRun.Home, "GARVANEX.config");
                // The configuration is edited after Configure has written it and before Start
                // reads it; doing this in any other order would lose the DefaultProxy element.
                File.WriteAllText(config, File.ReadAllText(config).Replace("<DefaultRouting", "<DefaultProxy URI=\"" + ServiceRun.DeadUri + "\" /><DefaultRouting"));
                File.WriteAllText(Path.Combine(run.Mailbox, "in.xml"), string.Format(Order, "IN"));
                run.Start();

                Assert.Equal(string.Format(Invoice, "IN"), Exists(run, "In", "Processed", "in.xml"));
                Assert.Contains("is valid XML", run.Log);
                Assert.Same(before, System.Net.WebRequest.DefaultWebProxy);
            }
        }

        [Fact]
        public void RefusedValidationAndFailingXsltSendTheFileToError()
        {
            using (ServiceRun run = new ServiceRun())
            {
                // Each rule matches one input by namespace. The test expects the validated
                // text.xsl output to be rejected with code 3 and broken.xsl to fail with code 99,
                // and both inputs to end up in Error.
                run.Configure("", run.Instance("Out", "", Transformations(run, "Out",
                    "<Transformation RootNamespace=\"urn:text\" XslPath=\"" + Data + "text.xsl\" Validate=\"true\" />"
                    + "<Transformation RootNamespace=\"urn:broken\" XslPath=\"" + Data + "broken.xsl\" />")));
                run.Drop("Out", "Input", "text.xml", "<Doc xmlns=\"urn:text\" />");
                run.Drop("Out", "Input", "broken.xml", "<Doc xmlns=\"urn:broken\" />");
                run.Start();

                Exists(run, "Out", "Error", "text.xml");
                Exists(run, "Out", "Error", "broken.xml");
                Assert.Contains("Error Code: 3, Error Description: Document text.xml is not well-formed XML", run.Log);
                Assert.Contains("Error Code: 99,", run.Log);
                // Neither failed file may be sent to the mailbox.
                Assert.Empty(ServiceRun.Files(run.Mailbox));
            }
        }

        [Fact]
        public void TransformOnlyTransformsWithoutTransfer()
        {
            using (ServiceRun run = new ServiceRun())
            {
                string only = "TransformOnly=\"true\"";
                // A dead URI is set so that any transfer attempt would fail and log something,
                // which the warning and 302 checks below would catch.
                string dead = "<URI>" + ServiceRun.DeadUri + "</URI>";
                string item = "<Transformation RootNamespace=\"urn:order\" XslPath=\"" + Data + "order-to-invoice.xsl\" />";
                // The TransformOnly attribute is passed as an extra Instance argument for both
                // directions.
                run.Configure(run.Instance("In", "", dead + Transformations(run, "In", item), only), run.Instance("Out", "", dead + Transformations(run, "Out", item), only));
                run.Drop("In", "Input", "in.xml", string.Format(Order, "IN"));
                run.Drop("Out", "Input", "out.xml", string.Format(Order, "OUT"));
                run.Start();

                Assert.Equal(string.Format(Invoice, "IN"), Exists(run, "In", "Processed", "in.xml"));
                Assert.Equal(string.Format(Invoice, "OUT"), Exists(run, "Out", "Processed", "out.xml"));
                Assert.True(run.Logged(203) && run.Logged(303), run.Log);
                Assert.DoesNotContain("Severity: Warning", run.Log);
                Assert.False(run.Logged(302), run.Log);
            }
        }
    }
}
