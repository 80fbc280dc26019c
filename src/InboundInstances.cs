using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class InboundInstances {
        
        private InboundInstance[] inboundInstanceField;
        
        [System.Xml.Serialization.XmlElementAttribute("InboundInstance")]
        public InboundInstance[] InboundInstance {
            get {
                return this.inboundInstanceField;
            }
            set {
                this.inboundInstanceField = value;
            }
        }
    }
}
