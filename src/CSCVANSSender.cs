/*
 * Uploads one local file to the remote transfer service over WCF, compressing it first if asked,
 * and records how the attempt ended. A caller sets the file path, document ID, customer, sender
 * and receiver identities, document fields, credentials and optional proxy, then calls Send.
 * Afterwards it reads ErrorCode, ErrorType, ErrorDescription and TransferID. Send authenticates
 * through the client credentials plus an explicit Basic Authorization header inside an
 * OperationContextScope. It maps exceptions raised in the call to codes instead of rethrowing
 * them. The credential encoder and both compressors are internal static, so other classes can use
 * them without an instance.
 */
namespace Garvanex.WebEdi.Vans.Transfer.Service
{
    using System;
    using System.Linq;
    using System.IO;
    using System.IO.Compression;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Ionic.Zip;
    using Garvanex.WebEdi.Vans.Transfer.WebService;

    internal class CSCVANSSender
    {
        #region Public Enum

        /// <summary>
        /// Timeouts, receiver faults, and communication, web and file I/O failures are
        /// RECOVERABLE_ERROR; sender faults, unclassified faults and unexpected exceptions are
        /// NONRECOVERABLE_ERROR.
        /// </summary>
        public enum SendErrorType
        {
            SUCCESS = 0,
            RECOVERABLE_ERROR = 1,
            NONRECOVERABLE_ERROR = 2
        }
        #endregion Public Enum

        #region Private Variables

        /// <summary>
        /// StreamFile reads the whole file from this path during Send.
        /// </summary>
        private string mFileFullPath;
        /// <summary>
        /// Sent as the document ID; with ZIP compression it also becomes the name of the archive's
        /// only entry.
        /// </summary>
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
        private string mSenderType;
        private string mSenderID;
        private string mReceiverType;
        private string mReceiverID;
        private string mDocumentMessageType;
        private string mDocumentFormat;
        private string mDocumentFormatType;
        private string mDocumentVersion;
        /// <summary>
        /// Only the exact strings "GZIP" and "ZIP" trigger compression, and the value is passed to
        /// the service unchanged either way.
        /// </summary>
        private string mDocumentCompression;
        private string mClientVersion;
        /// <summary>
        /// 0 after a successful upload, otherwise 1, 2, 3, 6, 7, 8 or 99, depending on which catch
        /// handled the failure.
        /// </summary>
        private int mErrorCode;
        private SendErrorType mErrorType;
        private string mErrorDescription;
        private string mTransferID;

        #endregion Private Variables

        #region Public Properties

        public string FileFullPath
        {
            get { return mFileFullPath; }
            set { mFileFullPath = value; }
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

        public string SenderType
        {
            get { return mSenderType; }
            set { mSenderType = value; }
        }

        public string SenderID
        {
            get { return mSenderID; }
            set { mSenderID = value; }
        }

        public string ReceiverType
        {
            get { return mReceiverType; }
            set { mReceiverType = value; }
        }

        public string ReceiverID
        {
            get { return mReceiverID; }
            set { mReceiverID = value; }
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

        public SendErrorType ErrorType
        {
            get { return mErrorType; }
            set { mErrorType = value; }
        }

        public string ErrorDescription
        {
            get { return mErrorDescription; }
            set { mErrorDescription = value; }
        }

        /// <summary>
        /// Read-only. It holds the ID from the most recent Send and stays null until a Send gets
        /// far enough to assign it.
        /// </summary>
        public string TransferID
        {
            get { return mTransferID; }
        }

        #endregion Public Properties

        #region Constructors

        public CSCVANSSender()
        {
            //do nothing constructor
        }

        public CSCVANSSender(Uri DestinationURI)
        {
            mDestinationURI = DestinationURI;
        }

        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// DestinationURI must be non-null, because it is read before the try block and a failure
        /// there is not turned into an error code.
        /// </summary>
        public void Send()
        {
            TransferServiceClient client = new TransferServiceClient("BasicHttpBinding_ITransferService", mDestinationURI.OriginalString);
            OperationContextScope scope = null;

            try
            {
                client.ClientCredentials.UserName.UserName = this.mUsername;
                client.ClientCredentials.UserName.Password = this.mPassword;
                if (mProxyURI != null)
                {
                    WebProxy proxy = new WebProxy(mProxyURI, false);
                    proxy.Credentials = new NetworkCredential(mProxyUsername, mProxyPassword, mProxyDomain);
                    // This is a process-wide static setting, so the proxy remains in effect after
                    // the call returns.
                    System.Net.WebRequest.DefaultWebProxy = proxy;
                    // With a binding that is not a BasicHttpBinding the cast yields null, the next
                    // line throws, and the general catch reports code 99.
                    var basicHttpBinding = client.Endpoint.Binding as BasicHttpBinding;
                    basicHttpBinding.UseDefaultWebProxy = true;
                }
                // Example: user "a" with password "b" gives "a:b", which is sent as "Basic YTpi".
                string encodedCredentials = EncodeBasicAuthenticationCredentials(this.mUsername, this.mPassword);
                // OperationContext.Current refers to this channel only while the scope is open, so
                // the header and the upload below must both happen inside it.
                scope = new OperationContextScope(client.InnerChannel);
                HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();

                requestMessage.Headers[HttpRequestHeader.Authorization] = "Basic " + encodedCredentials;
                OperationContext.Current.OutgoingMessageProperties.Add(HttpRequestMessageProperty.Name, requestMessage);

                // A new ID is made on each call, so calling Send again as a retry uses a different
                // TransferID. It is assigned before the file is read, so it is set even when
                // reading fails.
                mTransferID = Guid.NewGuid().ToString();

                // A missing file or directory raises an IOException subtype and ends as code 7; an
                // empty file gives a zero-length array that is still compressed and uploaded.
                byte[] data = StreamFile(mFileFullPath);
                // The comparison is case-sensitive, so "gzip" or a null value leaves the data
                // uncompressed.
                if(mDocumentCompression == "GZIP")
                {
                    data = CompressGZIP(data, mDocumentID);
                }
                else if (mDocumentCompression == "ZIP")
                {
                    data = CompressZIP(data, mDocumentID);
                }
                // On success the service's reply string becomes ErrorDescription, while ErrorCode
                // is always 0 whatever the reply says.
                string ErrorDescription = client.UploadDocument(
                    this.mCustomerType,
                    this.mCustomerID,
                    this.mClientVersion,
                    this.mDocumentID,
                    this.mTransferID,
                    data,
                    this.mDocumentMessageType,
                    this.mDocumentFormat,
                    this.mDocumentFormatType,
                    this.mDocumentVersion,
                    this.mDocumentCompression,
                    this.mSenderType,
                    this.mSenderID,
                    this.mReceiverType,
                    this.mReceiverID
                );
                mErrorCode = 0;
                mErrorType = SendErrorType.SUCCESS;
                mErrorDescription = ErrorDescription;

                // If Close throws, the catches below classify the failure and abort the client.
                client.Close();
            }
            catch (TimeoutException timeoutEx)
            {
                mErrorCode = 8;
                mErrorType = SendErrorType.RECOVERABLE_ERROR;
                mErrorDescription = timeoutEx.Message;

                client.Abort();
            }
            catch (FaultException faultEx)
            {
                // This catch precedes the CommunicationException one because FaultException
                // derives from it: receiver faults are 2 and recoverable, sender faults are 3, and
                // any other fault is 6.
                if (faultEx.Code.IsReceiverFault)
                {
                    mErrorCode = 2;
                    mErrorType = SendErrorType.RECOVERABLE_ERROR;
                }
                else if (faultEx.Code.IsSenderFault)
                {
                    mErrorCode = 3;
                    mErrorType = SendErrorType.NONRECOVERABLE_ERROR;
                }
                else
                {
                    mErrorCode = 6;
                    mErrorType = SendErrorType.NONRECOVERABLE_ERROR;
                }

                mErrorDescription = faultEx.Message;

                client.Abort();
            }
            catch (CommunicationException ioEx)
            {
                mErrorCode = 1;
                mErrorType = SendErrorType.RECOVERABLE_ERROR;
                mErrorDescription = ioEx.Message;

                client.Abort();
            }
            catch (WebException webex)
            {
                mErrorCode = 1;
                mErrorType = SendErrorType.RECOVERABLE_ERROR;

                mErrorDescription = webex.Message;

                client.Abort();
            }
            catch (IOException ioex)
            {
                //did not find a file
                mErrorCode = 7;
                mErrorType = SendErrorType.RECOVERABLE_ERROR;
                mErrorDescription = ioex.Message;

                client.Abort();
            }
            catch (Exception ex)
            {
                // For example, an UnauthorizedAccessException when opening the file is not an
                // IOException, so it lands here with code 99.
                mErrorCode = 99;
                mErrorType = SendErrorType.NONRECOVERABLE_ERROR;

                mErrorDescription = ex.Message;
                client.Abort();
            }
            finally
            {
                // The scope is null when the failure came before it was created.
                if (scope != null)
                {
                    scope.Dispose();
                }
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Open the file as a stream and get data as byte array.
        /// </summary>
        /// <param name="filename">path to file.</param>
        private byte[] StreamFile(string filename)
        {
            // FileMode.Open throws FileNotFoundException when the path does not exist, and the
            // caller reports that as code 7.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                // The buffer is sized to the whole file, so the entire file is held in memory
                // before any compression.
                byte[] data = new byte[fs.Length];
                fs.Read(data, 0, Convert.ToInt32(fs.Length));

                return data;
            }
        }

        /// <summary>
        /// Returns Base64 of "username:password" with each character above 127 replaced by '?', so
        /// a password "pä" is encoded as "p?"; a null part concatenates as an empty string.
        /// </summary>
        internal static string EncodeBasicAuthenticationCredentials(string username, string password)
        {

            // Get the bytes of the username and password combination
            string credentials = username + ":" + password;
            byte[] credentialBuffer = credentials.Select(c => c > 127 ? (byte)'?' : (byte)c).ToArray();

            // Encode the buffer into a Base-64 string
            return Convert.ToBase64String(credentialBuffer);
        }

        /// <summary>
        /// Builds an archive with one entry named DocumentID, which DecompressZIP looks up by that
        /// name; the archive is saved and disposed before its bytes are copied out.
        /// </summary>
        internal static byte[] CompressZIP(byte[] Data, string DocumentID)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipFile ZippedStream = new ZipFile())
                {
                    ZippedStream.AddEntry(DocumentID, Data);
                    ZippedStream.Save(ms);
                }
                return ms.ToArray();
            }
        }

        internal static byte[] CompressGZIP(byte[] Data, string DocumentID)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Disposing the GZipStream writes the final block and the gzip footer, so ToArray
                // has to come after it; ToArray still works on the MemoryStream that this dispose
                // closes.
                using (GZipStream s = new GZipStream(ms, System.IO.Compression.CompressionMode.Compress))
                {
                    s.Write(Data, 0, Data.Length);
                }
                return ms.ToArray();
            }
        }

        #endregion Private Methods
    }
}
