using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

/// <summary>
/// A named custom field value of an item.
/// </summary>
[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true, Namespace = "http://eldatix/torvania/CommonTypes")]
public class ItemCustomFieldsTypeCustomField
{
    [XmlAttribute]
    public string name { get; set; }

    [XmlText]
    public string Value { get; set; }
}

/// <summary>
/// The custom fields of an item.
/// </summary>
[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace = "http://eldatix/torvania/CommonTypes")]
[XmlRoot("ItemCustomFields", Namespace = "http://eldatix/torvania/CommonTypes", IsNullable = false)]
public class ItemCustomFieldsType
{
    [XmlElement("CustomField")]
    public ItemCustomFieldsTypeCustomField[] CustomField { get; set; }
}
