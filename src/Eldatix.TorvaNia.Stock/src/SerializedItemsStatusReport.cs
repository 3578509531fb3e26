using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

/// <summary>
/// Status report of serialized items.
/// </summary>
[Serializable]
[GeneratedCode("xsd", "4.6.1055.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true, Namespace = "http://eldatix/torvania/Stock/SerializedItemsStatusReport")]
[XmlRoot(Namespace = "http://eldatix/torvania/Stock/SerializedItemsStatusReport", IsNullable = false)]
public class SerializedItemsStatusReport
{
    public int CustomerId { get; set; }

    public string CustomerShortName { get; set; }

    [XmlElement("SerializedItemsStatuses")]
    public SerializedItemStatus[] SerializedItemsStatuses { get; set; }
}

/// <summary>
/// Status of a serialized item and its instances.
/// </summary>
[Serializable]
[GeneratedCode("xsd", "4.6.1055.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace = "http://eldatix/torvania/Stock/SerializedItemsStatusReport")]
public class SerializedItemStatus
{
    public string Id { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public string VendorId { get; set; }

    public string VendorName { get; set; }

    public string VendorOrderCode { get; set; }

    public string ManufacturerId { get; set; }

    public string ManufacturerName { get; set; }

    public bool IsAssembly { get; set; }

    [XmlElement("Instances")]
    public SerializedInstance[] Instances { get; set; }

    public ItemCustomFieldsType ItemCustomFields { get; set; }
}

/// <summary>
/// A single serialized item instance.
/// </summary>
[Serializable]
[GeneratedCode("xsd", "4.6.1055.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace = "http://eldatix/torvania/Stock/SerializedItemsStatusReport")]
public class SerializedInstance
{
    public string SerialNumber { get; set; }

    public string InstanceStatus { get; set; }

    public string StockId { get; set; }

    public string StockName { get; set; }

    public string DeviceId { get; set; }

    public string DeviceName { get; set; }

    public string StorageDeviceName { get; set; }

    public string AvailabilityState { get; set; }

    public string StockLocationId { get; set; }

    public string StockLocationName { get; set; }

    [XmlElement(IsNullable = true)]
    public DateTime? LoanTimeEnds { get; set; }

    public ServiceInformation ServiceInformation { get; set; }
}

/// <summary>
/// Service state of a serialized item instance.
/// </summary>
[Serializable]
[GeneratedCode("xsd", "4.6.1055.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(Namespace = "http://eldatix/torvania/Stock/SerializedItemsStatusReport")]
public class ServiceInformation
{
    [XmlElement(IsNullable = true)]
    public DateTime? ServiceTriggerDate { get; set; }

    [XmlElement(IsNullable = true)]
    public int? TimePickedRemaining { get; set; }

    [XmlElement(IsNullable = true)]
    public int? NumberOfPicksRemaining { get; set; }

    [XmlElement(IsNullable = true)]
    public DateTime? LastService { get; set; }

    public bool InActiveServiceOrder { get; set; }
}
