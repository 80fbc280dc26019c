using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class GARVANEXConfiguration {
        private CSCVANSTransferSection cSCVANSTransferSectionField;

        public CSCVANSTransferSection CSCVANSTransferSection {
            get {
                return this.cSCVANSTransferSectionField;
            }
            set {
                this.cSCVANSTransferSectionField = value;
            }
        }
    }
}
