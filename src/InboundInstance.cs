using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class InboundInstance {
        
        private FilePaths filePathsField;
        
        private Extension extensionField;
        
        private Document documentField;

        private CustomerIdentification customerIdentificationField;

        private Security securityField;

        private URI uRIField;

        private Proxy proxyField;

        private Redirections redirectionsField;
        
        private Transformations transformationsField;

        private string nameField;

        private bool transformOnlyField;
        
        private bool transformOnlyFieldSpecified;
        
        private bool enableField;
        
        private bool enableFieldSpecified;
        
        public FilePaths FilePaths {
            get {
                return this.filePathsField;
            }
            set {
                this.filePathsField = value;
            }
        }
        
        public Extension Extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        public Document Document {
            get {
                return this.documentField;
            }
            set {
                this.documentField = value;
            }
        }
        
        public CustomerIdentification CustomerIdentification {
            get {
                return this.customerIdentificationField;
            }
            set {
                this.customerIdentificationField = value;
            }
        }
        
        public Security Security {
            get {
                return this.securityField;
            }
            set {
                this.securityField = value;
            }
        }
        
        public URI URI {
            get {
                return this.uRIField;
            }
            set {
                this.uRIField = value;
            }
        }
        
        public Proxy Proxy {
            get {
                return this.proxyField;
            }
            set {
                this.proxyField = value;
            }
        }
        
        public Redirections Redirections {
            get {
                return this.redirectionsField;
            }
            set {
                this.redirectionsField = value;
            }
        }
        
        public Transformations Transformations {
            get {
                return this.transformationsField;
            }
            set {
                this.transformationsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool TransformOnly {
            get {
                return this.transformOnlyField;
            }
            set {
                this.transformOnlyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransformOnlySpecified {
            get {
                return this.transformOnlyFieldSpecified;
            }
            set {
                this.transformOnlyFieldSpecified = value;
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
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableSpecified {
            get {
                return this.enableFieldSpecified;
            }
            set {
                this.enableFieldSpecified = value;
            }
        }
    }
}
