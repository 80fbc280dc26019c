using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Redirections {
        private Redirection[] redirectionField;
        
        private bool enableField;

        [System.Xml.Serialization.XmlElementAttribute("Redirection")]
        public Redirection[] Redirection {
            get {
                return this.redirectionField;
            }
            set {
                this.redirectionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
    }
}
