using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Inbound {
        
        private Schedule scheduleField;
        
        private DefaultCustomerIdentification defaultCustomerIdentificationField;
        
        private DefaultSecurity defaultSecurityField;
        
        private DefaultURI defaultURIField;
        
        private DefaultProxy defaultProxyField;
        
        private InboundInstance[] inboundInstancesField;
        
        public Schedule Schedule {
            get {
                return this.scheduleField;
            }
            set {
                this.scheduleField = value;
            }
        }
        
        public DefaultCustomerIdentification DefaultCustomerIdentification {
            get {
                return this.defaultCustomerIdentificationField;
            }
            set {
                this.defaultCustomerIdentificationField = value;
            }
        }
        
        public DefaultSecurity DefaultSecurity {
            get {
                return this.defaultSecurityField;
            }
            set {
                this.defaultSecurityField = value;
            }
        }
        
        public DefaultURI DefaultURI {
            get {
                return this.defaultURIField;
            }
            set {
                this.defaultURIField = value;
            }
        }
        
        public DefaultProxy DefaultProxy {
            get {
                return this.defaultProxyField;
            }
            set {
                this.defaultProxyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("InboundInstance", IsNullable=false)]
        public InboundInstance[] InboundInstances {
            get {
                return this.inboundInstancesField;
            }
            set {
                this.inboundInstancesField = value;
            }
        }
    }
}
