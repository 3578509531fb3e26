using System;

using Galrito.CompactTalk.Framework.OrderManagement;

namespace Galrito.CompactTalk.Framework.Configuration
{
    // Use this to mark a service that it is compatible with an action 
    // (i.e. there's an action that makes sense to execute on this service, provided there's an order)
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class SupportedActionAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple is true, so a service lists each supported action with its own attribute.
        /// </summary>
        string m_Action = "";

        // Attribute constructor
        public SupportedActionAttribute(string action)
        {
            m_Action = action;
        }

        // Get the action
        public string Action { get { return m_Action; } }
    }

    // Use this to restrict access to services and/or actions between systems
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class RequiredLicenseKeyAttribute : Attribute
    {
        /// <summary>
        /// Only one instance is allowed per class, so any several keys must share this one string.
        /// </summary>
        string m_Key = "";

        // Attribute constructor
        public RequiredLicenseKeyAttribute(string key)
        {
            m_Key = key;
        }

        // Get the key(s)
        public string Key { get { return m_Key; } }
    }

    // Use this to restrict connectivity between systems
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CompatibleDeviceTypeAttribute : Attribute
    {
        /// <summary>
        /// Repeatable, with one attribute per compatible device type name.
        /// </summary>
        string m_TypeName = "";

        // Attribute constructor
        public CompatibleDeviceTypeAttribute(string typeName)
        {
            m_TypeName = typeName;
        }

        // Get the type name
        public string TypeName { get { return m_TypeName; } }
    }

    // Use this to restrict connectivity for certain device types
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CompatibleDriverTypeAttribute : Attribute
    {
        /// <summary>
        /// Single-use, unlike CompatibleDeviceTypeAttribute: a class names at most one driver type.
        /// </summary>
        string m_TypeName = "";

        // Attribute constructor
        public CompatibleDriverTypeAttribute(string typeName)
        {
            m_TypeName = typeName;
        }

        // Get the type name
        public string TypeName { get { return m_TypeName; } }
    }

    // Use this to define default sequence steps to run for a service.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DefaultSequenceStepAttribute : Attribute
    {
        /// <summary>
        /// Each instance binds one order status and one flank to one action name. Repeat the
        /// attribute for further steps.
        /// </summary>
        OrderManagement.OrderStatus m_Status;
        SequenceStepFlank m_Flank;
        string m_Action;

        // Attribute constructor
        public DefaultSequenceStepAttribute(OrderManagement.OrderStatus status, SequenceStepFlank flank, string action)
        {
            m_Status = status;
            m_Flank = flank;
            m_Action = action;
        }

        // Get the sequence step's OrderStatus to trigger on
        public OrderManagement.OrderStatus Status { get { return m_Status; } }

        // Get the sequence step's SequenceStepFlank to trigger on
        public SequenceStepFlank Flank { get { return m_Flank; } }
        
        // Get the sequence step action's name
        public string Action { get { return m_Action; } }
    }

    // Use this to define which extra devices a service has
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DefaultAccessoryAttribute : Attribute
    {
        /// <summary>
        /// Repeatable, with one attribute per accessory type the service gets by default.
        /// </summary>
        string m_TypeName = "";

        // Attribute constructor
        public DefaultAccessoryAttribute(string typeName)
        {
            m_TypeName = typeName;
        }

        // Get the accessory type name
        public string TypeName { get { return m_TypeName; } }
    }

    // Use this to mark that a service supports alternative serial numbers
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class HasAlternativeSerialNumberAttribute : Attribute
    {
        // Attribute constructor
        public HasAlternativeSerialNumberAttribute()
        {
        }
    }
}
