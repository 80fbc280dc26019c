using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Routing {
        private string senderTypeField;
        
        private string senderIDField;
        
        private string receiverTypeField;
        
        private string receiverIDField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SenderType {
            get {
                return this.senderTypeField;
            }
            set {
                this.senderTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SenderID {
            get {
                return this.senderIDField;
            }
            set {
                this.senderIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ReceiverType {
            get {
                return this.receiverTypeField;
            }
            set {
                this.receiverTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ReceiverID {
            get {
                return this.receiverIDField;
            }
            set {
                this.receiverIDField = value;
            }
        }
    }
}
