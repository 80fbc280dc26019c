using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Transformations {
        
        private Transformation[] transformationField;
        
        private bool enableField;

        private string originalPathField;
        
        [System.Xml.Serialization.XmlElementAttribute("Transformation")]
        public Transformation[] Transformation {
            get {
                return this.transformationField;
            }
            set {
                this.transformationField = value;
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string OriginalPath {
            get {
                return this.originalPathField;
            }
            set {
                this.originalPathField = value;
            }
        }
    }

}
