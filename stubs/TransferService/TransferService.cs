// Stand-in for the VANS transfer web service: each customer's mailbox is a folder under the
// mailbox root, holding the documents that wait for that customer under their DocumentID.
namespace TransferServiceStandIn
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.ServiceModel;
    using System.Xml;
    using Garvanex.WebEdi.Vans.Transfer.WebService;
    using Ionic.Zip;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class TransferService : ITransferService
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
                    throw new FaultException("Document " + DocumentID + " is not well-formed XML: " + ex.Message);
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
                throw new FaultException("Document " + DocumentID + " is not in the mailbox of " + AuthID + ".");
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

        private string Mailbox(string CustomerID)
        {
            return Path.Combine(mMailboxRoot, CustomerID);
        }
    }
}
