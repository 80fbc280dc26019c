namespace Garvanex.WebEdi.Vans.Transfer.WebService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DocumentsType", Namespace="http://schemas.datacontract.org/2004/07/Garvanex.WebEdi.Vans.Transfer.WebService")]
    public class DocumentsType : System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private DocInfoType[] DocumentsField;
        
        private bool DocumentsFoundField;
        
        private int NumberofDocumentsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DocInfoType[] Documents {
            get {
                return this.DocumentsField;
            }
            set {
                this.DocumentsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DocumentsFound {
            get {
                return this.DocumentsFoundField;
            }
            set {
                this.DocumentsFoundField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NumberofDocuments {
            get {
                return this.NumberofDocumentsField;
            }
            set {
                this.NumberofDocumentsField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DocInfoType", Namespace="http://schemas.datacontract.org/2004/07/Garvanex.WebEdi.Vans.Transfer.WebService")]
    public class DocInfoType : System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string DocumentIDField;
        
        private System.DateTime FileCreationDateField;
        
        private string FileExtensionField;
        
        private long FileLengthField;
        
        private string FileNameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DocumentID {
            get {
                return this.DocumentIDField;
            }
            set {
                this.DocumentIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime FileCreationDate {
            get {
                return this.FileCreationDateField;
            }
            set {
                this.FileCreationDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileExtension {
            get {
                return this.FileExtensionField;
            }
            set {
                this.FileExtensionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long FileLength {
            get {
                return this.FileLengthField;
            }
            set {
                this.FileLengthField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileName {
            get {
                return this.FileNameField;
            }
            set {
                this.FileNameField = value;
            }
        }
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class TransferServiceClient : System.ServiceModel.ClientBase<ITransferService>, ITransferService {
    
    public TransferServiceClient() {
    }
    
    public TransferServiceClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public TransferServiceClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public TransferServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public TransferServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public string GetData(int value) {
        return base.Channel.GetData(value);
    }
    
    public string ValidateDocument(string DocumentID, byte[] Data, string MessageType, string Format, string FormatType, string Version, string Compression) {
        return base.Channel.ValidateDocument(DocumentID, Data, MessageType, Format, FormatType, Version, Compression);
    }
    
    public string UploadDocument(string AuthType, string AuthID, string ClientVersion, string DocumentID, string TransferID, byte[] Data, string MessageType, string Format, string FormatType, string Version, string Compression, string SenderType, string SenderID, string ReceiverType, string ReceiverID) {
        return base.Channel.UploadDocument(AuthType, AuthID, ClientVersion, DocumentID, TransferID, Data, MessageType, Format, FormatType, Version, Compression, SenderType, SenderID, ReceiverType, ReceiverID);
    }
    
    public Garvanex.WebEdi.Vans.Transfer.WebService.DocumentsType FindDocuments(string AuthType, string AuthID, string ClientVersion, string MessageType, string Format, string FormatType, string Version, string Extension) {
        return base.Channel.FindDocuments(AuthType, AuthID, ClientVersion, MessageType, Format, FormatType, Version, Extension);
    }
    
    public byte[] DownloadDocument(string AuthType, string AuthID, string ClientVersion, string DocumentID, string TransferID, string MessageType, string Format, string FormatType, string Version, string Compression) {
        return base.Channel.DownloadDocument(AuthType, AuthID, ClientVersion, DocumentID, TransferID, MessageType, Format, FormatType, Version, Compression);
    }
}
