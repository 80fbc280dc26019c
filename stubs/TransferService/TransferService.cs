// Stand-in for the VANS transfer web service: each customer's mailbox is a folder under the
// mailbox root, holding the documents that wait for that customer under their DocumentID.
namespace TransferServiceStandIn
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Xml;
    using Garvanex.WebEdi.Vans.Transfer.WebService;
    using Ionic.Zip;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class TransferService : ITransferService, IServiceBehavior, IErrorHandler
    {
        private readonly string mMailboxRoot;

        public TransferService(string MailboxRoot)
        {
            mMailboxRoot = Path.GetFullPath(MailboxRoot);
        }

        public string GetData(int value)
        {
            return "You entered: " + value;
        }

        public string ValidateDocument(string DocumentID, byte[] Data, string MessageType, string Format, string FormatType, string Version, string Compression)
        {
            byte[] document = Decompress(Data, Compression, DocumentID);
            if (MessageType == "XML")
            {
                try
                {
                    new XmlDocument().Load(new MemoryStream(document));
                }
                catch (XmlException ex)
                {
                    throw Refuse("Document " + DocumentID + " is not well-formed XML: " + ex.Message);
                }
            }
            return "Document " + DocumentID + " is valid " + MessageType + ".";
        }

        public string UploadDocument(string AuthType, string AuthID, string ClientVersion, string DocumentID, string TransferID, byte[] Data, string MessageType, string Format, string FormatType, string Version, string Compression, string SenderType, string SenderID, string ReceiverType, string ReceiverID)
        {
            string mailbox = Mailbox(String.IsNullOrEmpty(ReceiverID) ? AuthID : ReceiverID);
            Directory.CreateDirectory(mailbox);
            File.WriteAllBytes(Path.Combine(mailbox, DocumentID), Decompress(Data, Compression, DocumentID));
            return "Document " + DocumentID + " stored with TransferID " + TransferID + " in mailbox " + Path.GetFileName(mailbox) + ".";
        }

        public DocumentsType FindDocuments(string AuthType, string AuthID, string ClientVersion, string MessageType, string Format, string FormatType, string Version, string Extension)
        {
            string mailbox = Mailbox(AuthID);
            FileInfo[] files = Directory.Exists(mailbox) ? new DirectoryInfo(mailbox).GetFiles(String.IsNullOrEmpty(Extension) ? "*" : Extension) : new FileInfo[0];
            return new DocumentsType()
            {
                DocumentsFound = files.Length > 0,
                NumberofDocuments = files.Length,
                Documents = files.Select(f => new DocInfoType() { DocumentID = f.Name, FileName = f.Name, FileExtension = f.Extension, FileLength = f.Length, FileCreationDate = f.CreationTime }).ToArray()
            };
        }

        public byte[] DownloadDocument(string AuthType, string AuthID, string ClientVersion, string DocumentID, string TransferID, string MessageType, string Format, string FormatType, string Version, string Compression)
        {
            string path = Path.Combine(Mailbox(AuthID), DocumentID);
            if (!File.Exists(path))
            {
                throw Refuse("Document " + DocumentID + " is not in the mailbox of " + AuthID + ".");
            }
            byte[] document = File.ReadAllBytes(path);
            File.Delete(path);

            using (MemoryStream ms = new MemoryStream())
            {
                if (Compression == "GZIP")
                {
                    using (GZipStream gzip = new GZipStream(ms, CompressionMode.Compress))
                    {
                        gzip.Write(document, 0, document.Length);
                    }
                    return ms.ToArray();
                }
                if (Compression == "ZIP")
                {
                    using (ZipFile zip = new ZipFile())
                    {
                        zip.AddEntry(DocumentID, document);
                        zip.Save(ms);
                    }
                    return ms.ToArray();
                }
                return document;
            }
        }

        private static byte[] Decompress(byte[] Data, string Compression, string DocumentID)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                if (Compression == "GZIP")
                {
                    using (GZipStream gzip = new GZipStream(new MemoryStream(Data), CompressionMode.Decompress))
                    {
                        gzip.CopyTo(ms);
                    }
                    return ms.ToArray();
                }
                if (Compression == "ZIP")
                {
                    using (ZipFile zip = ZipFile.Read(new MemoryStream(Data)))
                    {
                        zip[DocumentID].Extract(ms);
                    }
                    return ms.ToArray();
                }
                return Data;
            }
        }

        /// <summary>
        /// A fault that blames the request, the sender's fault.
        /// </summary>
        private static FaultException Refuse(string Reason)
        {
            return new FaultException(new FaultReason(Reason), FaultCode.CreateSenderFaultCode(null));
        }

        /// <summary>
        /// Mono's dispatcher answers any exception with an internal fault; this hands a
        /// FaultException on with its own code and reason instead, as WCF does.
        /// </summary>
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            FaultException faultException = error as FaultException;
            if (faultException != null)
            {
                fault = Message.CreateMessage(version, faultException.CreateMessageFault(), faultException.Action);
            }
        }

        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        private string Mailbox(string CustomerID)
        {
            return Path.Combine(mMailboxRoot, CustomerID);
        }
    }
}
