using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class CSCVANSTransferSection {
        private Inbound inboundField;
        
        private Outbound outboundField;

        public Inbound Inbound {
            get {
                return this.inboundField;
            }
            set {
                this.inboundField = value;
            }
        }

        public Outbound Outbound {
            get {
                return this.outboundField;
            }
            set {
                this.outboundField = value;
            }
        }
    }
}
