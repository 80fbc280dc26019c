using System.Xml.Serialization;

namespace Garvanex.WebEdi.Vans.Transfer.Service
{

    /// <summary>
    /// The section-wide value that an instance's own CustomerIdentification element replaces as a whole.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class DefaultCustomerIdentification : CustomerIdentification {
    }
}
