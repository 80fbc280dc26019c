using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Document {
        private DocumentMessageType messageTypeField;
        
        private string formatField;
        
        private string formatTypeField;
        
        private string versionField;
        
        private DocumentCompression compressionField;
        
        private bool compressionFieldSpecified;
        
        private string messageIDField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DocumentMessageType MessageType {
            get {
                return this.messageTypeField;
            }
            set {
                this.messageTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Format {
            get {
                return this.formatField;
            }
            set {
                this.formatField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FormatType {
            get {
                return this.formatTypeField;
            }
            set {
                this.formatTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DocumentCompression Compression {
            get {
                return this.compressionField;
            }
            set {
                this.compressionField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompressionSpecified {
            get {
                return this.compressionFieldSpecified;
            }
            set {
                this.compressionFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MessageID {
            get {
                return this.messageIDField;
            }
            set {
                this.messageIDField = value;
            }
        }
    }
}
