using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Transformation {
        
        private string nameField;
        
        private string rootNamespaceField;
        
        private string xslPathField;
        
        private bool validateField;

        private string exclusionListPathField;
        
        private string exclusionTypeField;
        
        private string exclusionIDField;
        
        private string inclusionListPathField;
        
        private string inclusionTypeField;
        
        private string inclusionIDField;

        private string redirectionField;
        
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
        public string RootNamespace {
            get {
                return this.rootNamespaceField;
            }
            set {
                this.rootNamespaceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string XslPath {
            get {
                return this.xslPathField;
            }
            set {
                this.xslPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Validate {
            get {
                return this.validateField;
            }
            set {
                this.validateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ExclusionListPath {
            get {
                return this.exclusionListPathField;
            }
            set {
                this.exclusionListPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ExclusionType {
            get {
                return this.exclusionTypeField;
            }
            set {
                this.exclusionTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ExclusionID {
            get {
                return this.exclusionIDField;
            }
            set {
                this.exclusionIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InclusionListPath {
            get {
                return this.inclusionListPathField;
            }
            set {
                this.inclusionListPathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InclusionType {
            get {
                return this.inclusionTypeField;
            }
            set {
                this.inclusionTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string InclusionID {
            get {
                return this.inclusionIDField;
            }
            set {
                this.inclusionIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Redirection {
            get {
                return this.redirectionField;
            }
            set {
                this.redirectionField = value;
            }
        }
    }

}
