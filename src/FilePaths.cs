using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class FilePaths {
        private string inputField;
        
        private string inProcessField;
        
        private string processedField;
        
        private string errorField;
        
        private string retryField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Input {
            get {
                return this.inputField;
            }
            set {
                this.inputField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InProcess {
            get {
                return this.inProcessField;
            }
            set {
                this.inProcessField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Processed {
            get {
                return this.processedField;
            }
            set {
                this.processedField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Retry {
            get {
                return this.retryField;
            }
            set {
                this.retryField = value;
            }
        }
    }
}
