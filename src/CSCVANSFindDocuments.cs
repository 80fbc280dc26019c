/*
 * Asks a remote transfer service, through a WCF client, which documents are waiting for a
 * customer, and keeps their file names along with an outcome. A caller sets the destination,
 * credentials, optional proxy and document filter properties, calls FindDocuments, then reads
 * FileNameList, ErrorCode, ErrorType and ErrorDescription. Exceptions raised inside the call are
 * not rethrown. Each kind becomes a numeric code plus a recoverable or nonrecoverable category.
 * Basic credentials go out through the client's credentials and also as a hand-built Authorization
 * header. Zip and gzip helpers turn compressed payloads back into plain bytes.
 */
namespace Garvanex.WebEdi.Vans.Transfer.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.IO.Compression;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Ionic.Zip;
    using Garvanex.WebEdi.Vans.Transfer.WebService;
    

    internal class CSCVANSFindDocuments
    {
        #region Private Variables

        /// <summary>
        /// Nothing here clears the list, so repeated FindDocuments calls on one instance append to
        /// the names found earlier.
        /// </summary>
        private List<string> mFileNameList = new List<string>();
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
        private string mExtension;
        private string mClientVersion;
        /// <summary>
        /// Outcome of the last call: 0 for success or no documents, 1 for a communication or web
        /// failure, 2 for a receiver fault, 3 for a sender fault, 6 for any other fault, 7 for an
        /// I/O failure, 8 for a timeout and 99 for anything else.
        /// </summary>
        private int mErrorCode;
        private FindDocumentsErrorType mErrorType;
        private string mErrorDescription;
        #endregion Private Variables

        #region Public Enum

        /// <summary>
        /// NODOCUMENTSFOUND marks a call that succeeded with an empty result, and it still carries
        /// error code 0.
        /// </summary>
        public enum FindDocumentsErrorType
        {
            SUCCESS = 0,
            RECOVERABLE_ERROR = 1,
            NONRECOVERABLE_ERROR = 2,
            NODOCUMENTSFOUND = 3
        }
        #endregion Public Enum

        #region Public Properties

        /// <summary>
        /// Returns the live list itself rather than a copy, so callers see later additions and can
        /// change its contents.
        /// </summary>
        public List<string> FileNameList
        {
            get { return mFileNameList; }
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

        public string Extension
        {
            get { return mExtension; }
            set { mExtension = value; }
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

        public FindDocumentsErrorType ErrorType
        {
            get { return mErrorType; }
            set { mErrorType = value; }
        }

        public string ErrorDescription
        {
            get { return mErrorDescription; }
            set { mErrorDescription = value; }
        }
        #endregion Public Properties

        #region Constructors

        public CSCVANSFindDocuments()
        {
            //do nothing constructor
        }

        public CSCVANSFindDocuments(Uri DestinationURI)
        {
            mDestinationURI = DestinationURI;
        }

        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// DestinationURI must be set first: it is read before the try block, so a null there
        /// throws to the caller instead of becoming an error code.
        /// </summary>
        public void FindDocuments()
        {
            // The named endpoint configuration supplies the binding, and the URI passed here
            // replaces its address.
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
                    // DefaultWebProxy is static, so this proxy stays in force for the whole
                    // process, including later calls made without a ProxyURI.
                    System.Net.WebRequest.DefaultWebProxy = proxy;
                    // The configured binding has to be a BasicHttpBinding; any other type gives
                    // null, the next line throws, and the general catch reports code 99.
                    var basicHttpBinding = client.Endpoint.Binding as BasicHttpBinding;
                    basicHttpBinding.UseDefaultWebProxy = true;
                }
                // Example: user "ab" with password "c" gives the header value "Basic YWI6Yw==".
                string encodedCredentials = this.EncodeBasicAuthenticationCredentials(this.mUsername, this.mPassword);
                // The scope makes OperationContext.Current refer to this channel, so it has to
                // exist before the header is attached and the service is called; the finally block
                // disposes it.
                scope = new OperationContextScope(client.InnerChannel);
                HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();

                requestMessage.Headers[HttpRequestHeader.Authorization] = "Basic " + encodedCredentials;
                OperationContext.Current.OutgoingMessageProperties.Add(HttpRequestMessageProperty.Name, requestMessage);
                DocumentsType documents = client.FindDocuments(this.mCustomerType, this.mCustomerID, this.mClientVersion,
                    this.mDocumentMessageType, this.mDocumentFormat, this.mDocumentFormatType, this.mDocumentVersion, this.mExtension);
                // The description uses the count the service reports, not the number of names
                // added, e.g. "3 document(s) found."
                if (documents.DocumentsFound)
                {
                    foreach (var doc in documents.Documents)
                    {
                        mFileNameList.Add(doc.FileName);
                    }
                    mErrorCode = 0;
                    mErrorType = FindDocumentsErrorType.SUCCESS;
                    mErrorDescription = documents.NumberofDocuments.ToString() + " document(s) found.";
                }
                else
                {
                    mErrorCode = 0;
                    mErrorType = FindDocumentsErrorType.NODOCUMENTSFOUND;
                    mErrorDescription = "No documents found.";
                }
                // Close sits inside the try, so a failure while closing is classified like any
                // other failure and the client is aborted.
                client.Close();
            }
            catch (TimeoutException timeoutEx)
            {
                mErrorCode = 8;
                mErrorType = FindDocumentsErrorType.RECOVERABLE_ERROR;
                mErrorDescription = timeoutEx.Message;
                
                client.Abort();
            }
            catch (FaultException faultEx)
            {
                // FaultException derives from CommunicationException, so this catch must come
                // before that one or faults would be reported as code 1; a fault that is neither a
                // receiver nor a sender fault gets code 6.
                if (faultEx.Code.IsReceiverFault)
                {
                    mErrorCode = 2;
                    mErrorType = FindDocumentsErrorType.RECOVERABLE_ERROR;
                }
                else if (faultEx.Code.IsSenderFault)
                {
                    mErrorCode = 3;
                    mErrorType = FindDocumentsErrorType.NONRECOVERABLE_ERROR;
                }
                else
                {
                    mErrorCode = 6;
                    mErrorType = FindDocumentsErrorType.NONRECOVERABLE_ERROR;
                }

                mErrorDescription = faultEx.Message;
                
                client.Abort();
            }
            catch (CommunicationException ioEx)
            {
                mErrorCode = 1;
                mErrorType = FindDocumentsErrorType.RECOVERABLE_ERROR;
                mErrorDescription = ioEx.Message;

                client.Abort();
            }
            catch (WebException webex)
            {
                mErrorCode = 1;
                mErrorType = FindDocumentsErrorType.RECOVERABLE_ERROR;
                mErrorDescription = webex.Message;

                client.Abort();
            }
            catch (IOException ioex)
            {
                //did not find a file
                mErrorCode = 7;
                mErrorType = FindDocumentsErrorType.RECOVERABLE_ERROR;
                mErrorDescription = ioex.Message;

                client.Abort();
            }
            catch (Exception ex)
            {
                // Anything not matched above, such as a null reference, ends here; every failure
                // path calls Abort rather than Close, since Close can throw on a faulted channel.
                mErrorCode = 99;
                mErrorType = FindDocumentsErrorType.NONRECOVERABLE_ERROR;
                mErrorDescription = ex.Message;

                client.Abort();
            }
            finally
            {
                // The scope is still null when the failure happened before it was created, for
                // example during proxy setup.
                if (scope != null)
                {
                    scope.Dispose();
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Joins the two values as "username:password" and returns them in Base64; each character
        /// above 127 becomes '?', so user "né" with password "x" is encoded as "n?:x".
        /// </summary>
        private string EncodeBasicAuthenticationCredentials(string username, string password)
        {

            // Get the bytes of the username and password combination
            string credentials = username + ":" + password;
            byte[] credentialBuffer = credentials.Select(c => c > 127 ? (byte)'?' : (byte)c).ToArray();

            // Encode the buffer into a Base-64 string
            return Convert.ToBase64String(credentialBuffer);
        }

        /// <summary>
        /// Opens Data as a zip archive and extracts the entry named DocumentID, which is the name
        /// CSCVANSSender.CompressZIP gives its single entry; the bytes are copied out before msOut
        /// is disposed.
        /// </summary>
        private byte[] DecompressZIP(byte[] Data, string DocumentID)
        {
            using (MemoryStream msOut = new MemoryStream())
            {
                using (ZipFile zipStream = ZipFile.Read(new MemoryStream(Data)))
                {
                    ZipEntry z = zipStream[DocumentID];
                    z.Extract(msOut);
                }
                return msOut.ToArray();
            }
        }

        private byte[] DecompressGZIP(byte[] Data, string DocumentID)
        {
            using (MemoryStream msIn = new MemoryStream(Data))
            {
                using (MemoryStream msOut = new MemoryStream())
                {
                    using (GZipStream s = new GZipStream(msIn, System.IO.Compression.CompressionMode.Decompress))
                    {
                        byte[] buffer = new byte[4096];
                        int bytes;
                        // Read may return fewer than 4096 bytes, so only the returned count is
                        // written; a return of 0 marks the end of the decompressed data.
                        while ((bytes = s.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            msOut.Write(buffer, 0, bytes);
                        }
                    }
                    return msOut.ToArray();
                }
            }
        }

        #endregion Private Methods
    }
}
