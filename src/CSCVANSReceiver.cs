/*
 * Downloads one document from a remote transfer service over WCF with HTTP Basic authentication,
 * optionally through a proxy, unpacks it when ZIP or GZIP compression was requested, and writes
 * the bytes into the receiving directory. Callers set the destination URI, credentials, document
 * identifiers and receiving directory first, then call Receive, then read ErrorCode, ErrorType,
 * ErrorDescription and TransferID. Failures inside Receive's try block are reported through those
 * error properties rather than thrown. Setting a proxy replaces WebRequest.DefaultWebProxy, which
 * is shared by the whole process.
 */
using System;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.IO;
using System.IO.Compression;
using Ionic.Zip;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{
    /// <summary>
    /// Each Receive call overwrites the error fields and TransferID, so read them before calling
    /// Receive again on the same instance.
    /// </summary>
    internal class CSCVANSReceiver
    {
        private string mReceivingDirectory;
        private string mDocumentID;
        private string mCustomerType;
        private string mCustomerID;
        private string mUsername;
        private string mPassword;
        private string mDomain;
        private Uri mDestinationURI;
        private Uri mProxyURI;
        private string mProxyUsername;
        private string mProxyPassword;
        private string mProxyDomain;
        private string mDocumentMessageType;
        private string mDocumentFormat;
        private string mDocumentFormatType;
        private string mDocumentVersion;
        private string mDocumentCompression;
        private string mClientVersion;
        /// <summary>
        /// Codes set by Receive: 0 success, 1 communication or web error, 2 receiver fault, 3
        /// sender fault, 6 other fault, 7 local I/O error, 8 timeout, 99 any other exception.
        /// </summary>
        private int mErrorCode;
        private ReceiveErrorType mErrorType;
        private string mErrorDescription;
        /// <summary>
        /// Assigned only by Receive, with a fresh GUID on every call, which is why TransferID has
        /// no setter.
        /// </summary>
        private string mTransferID;

        public string ReceivingDirectory
        {
            get { return mReceivingDirectory; }
            set { mReceivingDirectory = value; }
        }

        public string DocumentID
        {
            get { return mDocumentID; }
            set { mDocumentID = value; }
        }

        public string CustomerType
        {
            get { return mCustomerType; }
            set { mCustomerType = value; }
        }

        public string CustomerID
        {
            get { return mCustomerID; }
            set { mCustomerID = value; }
        }

        public string Username
        {
            get { return mUsername; }
            set { mUsername = value; }
        }

        public string Password
        {
            get { return mPassword; }
            set { mPassword = value; }
        }

        public string Domain
        {
            get { return mDomain; }
            set { mDomain = value; }
        }

        public Uri DestinationURI
        {
            get { return mDestinationURI; }
            set { mDestinationURI = value; }
        }

        public Uri ProxyURI
        {
            get { return mProxyURI; }
            set { mProxyURI = value; }
        }

        public string ProxyUsername
        {
            get { return mProxyUsername; }
            set { mProxyUsername = value; }
        }

        public string ProxyPassword
        {
            get { return mProxyPassword; }
            set { mProxyPassword = value; }
        }

        public string ProxyDomain
        {
            get { return mProxyDomain; }
            set { mProxyDomain = value; }
        }

        public string DocumentMessageType
        {
            get { return mDocumentMessageType; }
            set { mDocumentMessageType = value; }
        }

        public string DocumentFormat
        {
            get { return mDocumentFormat; }
            set { mDocumentFormat = value; }
        }

        public string DocumentFormatType
        {
            get { return mDocumentFormatType; }
            set { mDocumentFormatType = value; }
        }

        public string DocumentVersion 
        {            
            get { return mDocumentVersion; }
            set { mDocumentVersion = value; }
        }

        public string DocumentCompression
        {
            get { return mDocumentCompression; }
            set { mDocumentCompression = value; }
        }

        public string ClientVersion
        {
            get { return mClientVersion; }
            set { mClientVersion = value; }
        }

        public int ErrorCode 
        {
            get { return mErrorCode; }
            set { mErrorCode = value; }
        }

        public ReceiveErrorType ErrorType
        {
            get { return mErrorType; }
            set { mErrorType = value; }
        }

        public string ErrorDescription
        {
            get { return mErrorDescription; }
            set { mErrorDescription = value; }
        }

        public string TransferID
        {
            get { return mTransferID; }
        }

        /// <summary>
        /// Timeouts, receiver faults, communication, web and I/O errors are RECOVERABLE_ERROR;
        /// sender faults, other faults and unexpected exceptions are NONRECOVERABLE_ERROR.
        /// </summary>
        public enum ReceiveErrorType
        {
            SUCCESS,
            RECOVERABLE_ERROR,
            NONRECOVERABLE_ERROR
        }

        public CSCVANSReceiver()
        {

        }

        /// <summary>
        /// With the parameterless constructor DestinationURI stays null until set, and Receive then
        /// throws at client creation, outside the try block, so the exception reaches the caller
        /// instead of the error fields.
        /// </summary>
        public CSCVANSReceiver(Uri DestinationURI)
        {
            mDestinationURI = DestinationURI;
        }

        public void Receive()
        {
            // The endpoint configuration name must exist in the application's configuration;
            // OriginalString passes the address exactly as it was written.
            TransferServiceClient ClientProxy = new TransferServiceClient("BasicHttpBinding_ITransferService", mDestinationURI.OriginalString);
            OperationContextScope Scope = null;
            try
            {
                // Let's prepare the user name and password for the Basic Authentication process
                ClientProxy.ClientCredentials.UserName.UserName = mUsername;
                ClientProxy.ClientCredentials.UserName.Password = mPassword;

                if (mProxyURI != null)
                {
                    // The second argument false means local addresses are not bypassed, so they
                    // also go through the proxy.
                    WebRequest.DefaultWebProxy = new WebProxy(mProxyURI, false)
                    {
                        Credentials = new NetworkCredential(mProxyUsername, mProxyPassword, mProxyDomain)
                    };

                    // The binding picks up the proxy only through UseDefaultWebProxy; if the
                    // configured binding is not a BasicHttpBinding, the cast yields null and the
                    // resulting exception is reported as code 99.
                    var binding = ClientProxy.Endpoint.Binding as BasicHttpBinding;
                    binding.UseDefaultWebProxy = true;
                }
                
                // Base64 encode the credentials to prepare for HTTP Basic Authentication
                String EncodedCredentials = EncodeBasicAuthenticationCredentials(mUsername, mPassword);

                // Put the Encoded Credentials in the HTTP Request Header
                Scope = new OperationContextScope(ClientProxy.InnerChannel);
                HttpRequestMessageProperty HTTPRequestProperty = new HttpRequestMessageProperty();
                HTTPRequestProperty.Headers[System.Net.HttpRequestHeader.Authorization] = "Basic " + EncodedCredentials;
                OperationContext.Current.OutgoingMessageProperties.Add(HttpRequestMessageProperty.Name, HTTPRequestProperty);

                // Generate a GUID and pass that to the transfer service as the TransferID
                mTransferID = Guid.NewGuid().ToString();
                
                // Download the document
                byte[] DocumentData = ClientProxy.DownloadDocument(mCustomerType, mCustomerID, mClientVersion, mDocumentID, mTransferID, mDocumentMessageType, mDocumentFormat, mDocumentFormatType, mDocumentVersion, mDocumentCompression);
                // The comparison is exact and case-sensitive, so any other value, including NONE,
                // leaves the received bytes as they are.
                if (mDocumentCompression == "GZIP")
                {
                    DocumentData = DecompressGZIP(DocumentData, mDocumentID);
                }
                else if (mDocumentCompression == "ZIP")
                {
                    DocumentData = DecompressZIP(DocumentData, mDocumentID);
                }

                // FileMode.Create overwrites an existing file of the same name; a rejected
                // document ID throws ArgumentException from GetReceivingPath, which is reported as
                // code 99.
                using (FileStream BinaryOut = new FileStream(GetReceivingPath(mReceivingDirectory, mDocumentID), FileMode.Create, FileAccess.Write))
                {
                    BinaryOut.Write(DocumentData, 0, DocumentData.Length);
                }

                // The success values are set only after the file is written; if Close then throws,
                // a catch block overwrites them with an error.
                mErrorCode = 0;
                mErrorType = ReceiveErrorType.SUCCESS;
                mErrorDescription = mDocumentID + " document transferred.";

                ClientProxy.Close();
            }
            catch (System.TimeoutException e)
            {
                mErrorCode = 8;
                mErrorType = ReceiveErrorType.RECOVERABLE_ERROR;
                mErrorDescription = e.Message;
                ClientProxy.Abort();
            }
            catch (System.ServiceModel.FaultException e)
            {
                // A receiver fault points to a server-side problem worth retrying, while a sender
                // fault means the request itself was rejected.
                if (e.Code.IsReceiverFault)
                {
                    mErrorCode = 2;
                    mErrorType = ReceiveErrorType.RECOVERABLE_ERROR;
                }
                else if (e.Code.IsSenderFault)
                {
                    mErrorCode = 3;
                    mErrorType = ReceiveErrorType.NONRECOVERABLE_ERROR;
                }
                else
                {
                    mErrorCode = 6;
                    mErrorType = ReceiveErrorType.NONRECOVERABLE_ERROR;
                }
                mErrorDescription = e.Message;
                ClientProxy.Abort();
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                mErrorCode = 1;
                mErrorType = ReceiveErrorType.RECOVERABLE_ERROR;
                mErrorDescription = e.Message;
                ClientProxy.Abort();
            }
            catch (System.Net.WebException we)
            {
                mErrorCode = 1;
                mErrorType = ReceiveErrorType.RECOVERABLE_ERROR;
                mErrorDescription = we.Message;
                ClientProxy.Abort();
            }
            catch (System.IO.IOException ioe)
            {
                // DirectoryNotFoundException derives from IOException, so a missing receiving
                // directory lands here as a recoverable error.
                mErrorCode = 7; // Local I/O Error
                mErrorType = ReceiveErrorType.RECOVERABLE_ERROR;
                mErrorDescription = ioe.Message;
                ClientProxy.Abort();
            }
            catch (System.Exception e)
            {
                // This also takes bad GZIP data and document IDs rejected by the path check.
                mErrorCode = 99;
                mErrorType = ReceiveErrorType.NONRECOVERABLE_ERROR;
                mErrorDescription = e.Message;
                ClientProxy.Abort();
            }
            finally
            {
                // Scope stays null when the failure happens before the scope is created.
                if (Scope != null)
                {
                    Scope.Dispose();
                }
            }
        }

        /// <summary>
        /// Resolves the target path and rejects IDs that escape the directory: with directory C:\in
        /// and ID ..\x.edi, fullPath is C:\x.edi, which does not start with C:\in\, so it throws. A
        /// rooted ID replaces the directory in Path.Combine and is rejected the same way unless it
        /// lies inside.
        /// </summary>
        private static string GetReceivingPath(string directory, string documentID)
        {
            string basePath = Path.GetFullPath(Path.Combine(directory, "."));
            string fullPath = Path.GetFullPath(Path.Combine(directory, documentID));

            // Without the trailing separator, C:\inbox2\a would pass the prefix check against
            // C:\inbox.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            // The check ignores case, so paths differing only in letter case count as inside.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Document ID " + documentID + " does not resolve to a file inside the receiving directory.");
            }

            return fullPath;
        }

        /// <summary>
        /// Each character becomes exactly one byte, so for user and pass the bytes of user:pass
        /// encode to dXNlcjpwYXNz.
        /// </summary>
        private String EncodeBasicAuthenticationCredentials(String username, String password)
        {
            String ConcatenatedCredentials = username + ":" + password;

            // according to http://tools.ietf.org/html/rfc2617#section-2, non-ISO-8859-1 
            // (ASCII) credentials should be replaced by '?' prior to encoding to produce
            // a Base64 string
            byte[] CredentialsByteArray = ConcatenatedCredentials.Select(c => c > 127 ? (byte)'?' : (byte)c).ToArray();

            return Convert.ToBase64String(CredentialsByteArray);
        }

        /// <summary>
        /// Only the entry whose name equals the document ID is extracted; any other entries in the
        /// archive are ignored.
        /// </summary>
        private byte[] DecompressZIP(byte[] Data, String DocumentID)
        {
            using (MemoryStream MemoryStreamOut = new MemoryStream())
            {
                using (ZipFile ZipStreamOut = ZipFile.Read(new MemoryStream(Data)))
                {
                    ZipEntry entry = ZipStreamOut[DocumentID];
                    entry.Extract(MemoryStreamOut);
                }

                return MemoryStreamOut.ToArray();
            }
        }

        /// <summary>
        /// Reads the decompressed stream in 4096-byte chunks until Read returns 0, so output of any
        /// length is collected in MemoryStreamOut.
        /// </summary>
        private byte[] DecompressGZIP(byte[] Data, String DocumentID)
        {
            using (MemoryStream MemoryStreamIn = new MemoryStream(Data))
            {
                using (MemoryStream MemoryStreamOut = new MemoryStream())
                {
                    using (GZipStream GZipStreamOut = new GZipStream(MemoryStreamIn, CompressionMode.Decompress))
                    {
                        byte[] buffer = new byte[4096];
                        int numRead;

                        while ((numRead = GZipStreamOut.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            MemoryStreamOut.Write(buffer, 0, numRead);
                        }
                    }

                    return MemoryStreamOut.ToArray();
                }
            }
        }
    }
}
