/*
 * Runs an XSLT stylesheet over an input file into memory and, when asked, sends the result to a
 * remote transfer service's ValidateDocument call for checking. A caller sets the settings
 * properties, calls Transform, then reads ErrorCode, ErrorType, ErrorDescription and OutputStream.
 * When validating, a service client is built per call with the caller's credentials, an optional
 * proxy and an explicit Basic authorization header. Each exception type is mapped to a numeric
 * code and a recoverable or nonrecoverable type by the one private helper, which also aborts the
 * client if it was created.
 */
namespace Garvanex.WebEdi.Vans.Transfer.Service
{
    using System;
    using System.IO;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Xml.Xsl;

    /// <summary>
    /// Holds the settings for one transformation and, after Transform returns, its outcome in
    /// ErrorCode, ErrorType and ErrorDescription, with the transformed document in OutputStream.
    /// Transform reports failures through these fields and never rethrows them.
    /// </summary>
    internal class CSCVANSTransform
    {
        #region Public Enum

        /// <summary>
        /// Timeouts, receiver faults, communication, web and IO errors count as recoverable; sender
        /// faults, other faults and any other exception count as nonrecoverable.
        /// </summary>
        public enum TransformErrorType
        {
            SUCCESS = 0,
            RECOVERABLE_ERROR = 1,
            NONRECOVERABLE_ERROR = 2
        }
        #endregion Public Enum

        #region Private Variables

        private string mFileFullPath;
        private string mXSLPath;
        private bool mValidate;
        private string mDocumentID;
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
        private int mErrorCode;
        private TransformErrorType mErrorType;
        private string mErrorDescription;
        /// <summary>
        /// Replaced with a new stream on each Transform call; if loading the stylesheet throws, it
        /// keeps what the previous call left, or null on the first call.
        /// </summary>
        private MemoryStream mOutputStream;

        #endregion Private Variables

        #region Public Properties

        public string FileFullPath
        {
            get { return mFileFullPath; }
            set { mFileFullPath = value; }
        }

        public string XSLPath
        {
            get { return mXSLPath; }
            set { mXSLPath = value; }
        }

        public bool Validate
        {
            get { return mValidate; }
            set { mValidate = value; }
        }

        public string DocumentID
        {
            get { return mDocumentID; }
            set { mDocumentID = value; }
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

        public int ErrorCode
        {
            get { return mErrorCode; }
            set { mErrorCode = value; }
        }

        public TransformErrorType ErrorType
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
        /// After a transform the stream's Position sits at the end of the written data, so a reader
        /// must rewind it before reading.
        /// </summary>
        public MemoryStream OutputStream
        {
            get { return mOutputStream; }
        }

        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Runs the XSLT at XSLPath on the file at FileFullPath into OutputStream. With Validate,
        /// the output, compressed as DocumentCompression says, then goes to the VANS
        /// ValidateDocument call, whose answer becomes ErrorDescription.
        /// </summary>
        public void Transform()
        {
            // Declared outside the try so every catch can hand it to Fail; it stays null when
            // Validate is false or when a failure comes before the client is built.
            TransferServiceClient client = null;

            try
            {
                XslCompiledTransform xslt = new XslCompiledTransform();
                xslt.Load(mXSLPath);
                mOutputStream = new MemoryStream();
                xslt.Transform(mFileFullPath, null, mOutputStream);
                // Kept as the result text only when Validate is false; a validation run replaces
                // it with the service's answer.
                mErrorDescription = "Transformed with " + mXSLPath + ".";

                if (mValidate)
                {
                    // Looks up the named endpoint configuration and overrides its address;
                    // DestinationURI must be set when validating, or the null access falls to the
                    // general handler as code 99.
                    client = new TransferServiceClient("BasicHttpBinding_ITransferService", mDestinationURI.OriginalString);
                    client.ClientCredentials.UserName.UserName = this.mUsername;
                    client.ClientCredentials.UserName.Password = this.mPassword;
                    if (mProxyURI != null)
                    {
                        WebProxy proxy = new WebProxy(mProxyURI, false);
                        proxy.Credentials = new NetworkCredential(mProxyUsername, mProxyPassword, mProxyDomain);
                        // This default is process-wide, so it stays in force after this call and
                        // applies to other requests in the process that use the default proxy.
                        System.Net.WebRequest.DefaultWebProxy = proxy;
                        var basicHttpBinding = client.Endpoint.Binding as BasicHttpBinding;
                        // The endpoint's binding must be a BasicHttpBinding; otherwise the cast
                        // yields null and this assignment throws, ending as code 99.
                        basicHttpBinding.UseDefaultWebProxy = true;
                    }
                    string encodedCredentials = CSCVANSSender.EncodeBasicAuthenticationCredentials(this.mUsername, this.mPassword);
                    // Inside this scope OperationContext.Current belongs to this client's channel,
                    // so the header added below travels with the ValidateDocument call, which must
                    // stay inside the scope.
                    using (new OperationContextScope(client.InnerChannel))
                    {
                        HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();

                        requestMessage.Headers[HttpRequestHeader.Authorization] = "Basic " + encodedCredentials;
                        OperationContext.Current.OutgoingMessageProperties.Add(HttpRequestMessageProperty.Name, requestMessage);

                        // ToArray copies the whole buffer regardless of Position, so the
                        // end-of-stream position left by the transform does not matter here.
                        byte[] data = mOutputStream.ToArray();
                        // The match is exact and case-sensitive; any other value, null included,
                        // sends the bytes uncompressed while still passing the value on to the
                        // service.
                        if (mDocumentCompression == "GZIP")
                        {
                            data = CSCVANSSender.CompressGZIP(data, mDocumentID);
                        }
                        else if (mDocumentCompression == "ZIP")
                        {
                            data = CSCVANSSender.CompressZIP(data, mDocumentID);
                        }
                        mErrorDescription = client.ValidateDocument(this.mDocumentID, data, this.mDocumentMessageType,
                            this.mDocumentFormat, this.mDocumentFormatType, this.mDocumentVersion, this.mDocumentCompression);
                    }
                    // Close happens only on this success path; on any exception Fail aborts the
                    // client instead.
                    client.Close();
                }

                // Reached only when nothing threw, and clears any code or type left by an earlier
                // call on the same instance.
                mErrorCode = 0;
                mErrorType = TransformErrorType.SUCCESS;
            }
            catch (TimeoutException timeoutEx)
            {
                // Code 8 for a call that ran past its timeout.
                Fail(8, TransformErrorType.RECOVERABLE_ERROR, timeoutEx, client);
            }
            catch (FaultException faultEx)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the one below or faults would be reported as code 1; receiver faults give
                // 2, sender faults 3, any other fault code 6.
                if (faultEx.Code.IsReceiverFault)
                {
                    Fail(2, TransformErrorType.RECOVERABLE_ERROR, faultEx, client);
                }
                else if (faultEx.Code.IsSenderFault)
                {
                    Fail(3, TransformErrorType.NONRECOVERABLE_ERROR, faultEx, client);
                }
                else
                {
                    Fail(6, TransformErrorType.NONRECOVERABLE_ERROR, faultEx, client);
                }
            }
            catch (CommunicationException ioEx)
            {
                Fail(1, TransformErrorType.RECOVERABLE_ERROR, ioEx, client);
            }
            catch (WebException webex)
            {
                // WebException is not a CommunicationException, so it needs its own handler; it
                // shares code 1 with channel errors.
                Fail(1, TransformErrorType.RECOVERABLE_ERROR, webex, client);
            }
            catch (IOException ioex)
            {
                // Code 7 for IOException and its subclasses.
                Fail(7, TransformErrorType.RECOVERABLE_ERROR, ioex, client);
            }
            catch (Exception ex)
            {
                // XSLT load and run failures land here.
                Fail(99, TransformErrorType.NONRECOVERABLE_ERROR, ex, client);
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Abort closes the channel at once without the graceful handshake that Close uses, which a
        /// faulted channel would refuse.
        /// </summary>
        private void Fail(int ErrorCode, TransformErrorType ErrorType, Exception ex, TransferServiceClient client)
        {
            mErrorCode = ErrorCode;
            mErrorType = ErrorType;
            // The exception message replaces any earlier description, such as the transform text
            // set before validation.
            mErrorDescription = ex.Message;

            if (client != null)
            {
                client.Abort();
            }
        }

        #endregion Private Methods
    }
}
