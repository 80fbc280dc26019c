using System.ServiceModel;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum DocumentCompression
    {
        
        NONE,
        
        ZIP,
        
        GZIP,
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum DocumentMessageType
    {
        
        BIN,
        
        EDI,
        
        TXT,
        
        XML,
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(ConfigurationName="ITransferService")]
public interface ITransferService
{
    [OperationContractAttribute(Action = "http://tempuri.org/ITransferService/GetData", ReplyAction = "http://tempuri.org/ITransferService/GetDataResponse")]
    string GetData(int value);

    [OperationContractAttribute(Action = "http://tempuri.org/ITransferService/ValidateDocument", ReplyAction = "http://tempuri.org/ITransferService/ValidateDocumentResponse")]
    string ValidateDocument(string DocumentID, byte[] Data, string MessageType, string Format, string FormatType, string Version, string Compression);

    [OperationContractAttribute(Action = "http://tempuri.org/ITransferService/UploadDocument", ReplyAction = "http://tempuri.org/ITransferService/UploadDocumentResponse")]
    string UploadDocument(string AuthType, string AuthID, string ClientVersion, string DocumentID, string TransferID, byte[] Data, string MessageType, string Format, string FormatType, string Version, string Compression, string SenderType, string SenderID, string ReceiverType, string ReceiverID);

    [OperationContractAttribute(Action = "http://tempuri.org/ITransferService/FindDocuments", ReplyAction = "http://tempuri.org/ITransferService/FindDocumentsResponse")]
    Garvanex.WebEdi.Vans.Transfer.WebService.DocumentsType FindDocuments(string AuthType, string AuthID, string ClientVersion, string MessageType, string Format, string FormatType, string Version, string Extension);

    [OperationContractAttribute(Action = "http://tempuri.org/ITransferService/DownloadDocument", ReplyAction = "http://tempuri.org/ITransferService/DownloadDocumentResponse")]
    byte[] DownloadDocument(string AuthType, string AuthID, string ClientVersion, string DocumentID, string TransferID, string MessageType, string Format, string FormatType, string Version, string Compression);
}
