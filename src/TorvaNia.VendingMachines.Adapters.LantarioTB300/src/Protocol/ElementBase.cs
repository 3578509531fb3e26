/*
 * Provides a reflection-driven XML mapping for a tree of protocol elements. Each class caches a
 * dictionary of its public properties, keyed case-insensitively by XML name, and uses it to read
 * and write attributes, text and child elements. Children that are themselves ElementBase
 * instances are read in place and written recursively. Every element holds a root and a parent,
 * set by InitializeElementItem or SetRoot before Initialize runs, so SetChanged reaches the root
 * and error messages can show the element path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal abstract class ElementBase
    {
        #region Static fields
        #region Public
        /// <summary>
        /// Shared by every element for all value conversions; changing it changes how numbers and
        /// dates are read and written everywhere.
        /// </summary>
        public static CultureInfo Culture = CultureInfo.InvariantCulture;
        #endregion
        #endregion


        #region Instance fields
        #region Protected
        /// <summary>
        /// Set together with _parent by InitializeElementItem or SetRoot. It stays null on an
        /// element that was never attached, which makes SetChanged do nothing there.
        /// </summary>
        protected RootElementBase _root;
        protected ElementBase _parent;

        private string _elementName;
        #endregion
        #endregion


        #region Instance constructors
        protected ElementBase() : this(null) { }
        /// <summary>
        /// Reads the property cache during construction. The cache is a static field of each
        /// concrete class shown, so it is usable before that class's own constructor body runs.
        /// Null falls back to the lowercased runtime type name.
        /// </summary>
        protected ElementBase(string elementName)
        {
            _elementName = elementName ?? GetProperties().DefaultElementName;
        }
        #endregion


        #region Instance Properties
        #region Protected
        protected abstract PropertiesDictionary Properties { get; set; }
        #endregion
        #endregion


        #region Instance methods
        #region Public methods

        /// <summary>
        /// An attached node hands the call to its root so the whole tree is written. On the root
        /// itself this body does nothing, and an element with no root fails on the null reference.
        /// </summary>
        public virtual void Serialize(TextWriter writer, XmlWriterSettings settings = null)
        {
            if (_root != this)
                _root.Serialize(writer, settings);
        }

        public virtual void Deserialize(TextReader reader, XmlReaderSettings settings = null)
        {
            if (_root != this)
                _root.Deserialize(reader, settings);
        }

        #endregion


        #region Protected methods
        protected virtual void Initialize() { }

        /// <summary>
        /// Root and parent must be set before Initialize, because Initialize may create
        /// sub-elements that copy this element's root in turn.
        /// </summary>
        protected void InitializeElementItem(ElementBase element)
        {
            element._root = _root;
            element._parent = this;

            element.Initialize();
        }

        /// <summary>
        /// This wrapper and the next one are needed because a derived class may call protected
        /// members only through references of its own type. ContentList and ElementList reach their
        /// items' XmlReader and XmlWriter overloads through them.
        /// </summary>
        protected void DeserializeElementItem(ElementBase element, XmlReader reader)
        {
            element.Deserialize(reader);
        }

        protected void SerializeElementItem(ElementBase element, XmlWriter writer)
        {
            element.Serialize(writer);
        }

        /// <summary>
        /// Makes this element the root of its tree; the cast fails unless the element derives from
        /// RootElementBase.
        /// </summary>
        protected void SetRoot()
        {
            _root = (RootElementBase)this;
            _parent = null;

            Initialize();
        }

        protected virtual string GetElementName()
        {
            return _elementName;
        }

        /// <summary>
        /// Reads one child element into a property. IConvertible types, including string and with
        /// Nullable unwrapped, take the element's text through Convert.ChangeType. ElementBase
        /// properties read into their existing instance. Anything else is skipped.
        /// </summary>
        protected virtual void DeserializeProperty(XmlReader reader, PropertyInfo property)
        {
            try
            {
                System.Type type = Nullable.GetUnderlyingType(property.Property.PropertyType) ?? property.Property.PropertyType;

                if (typeof(IConvertible).IsAssignableFrom(type))
                {
                    string value = reader.ReadElementContentAsString();

                    // Blank text leaves non-string properties untouched, so <depth></depth> keeps
                    // a nullable Depth null, while strings accept even an empty value.
                    if (!String.IsNullOrWhiteSpace(value) || type == typeof(string))
                    {
                        try
                        {
                            property.Property.SetValue(this, Convert.ChangeType(value, type, Culture));
                        }
                        catch (FormatException ex)
                        {
                            // Rethrown with the offending text appended so the outer message shows
                            // it.
                            throw new FormatException($"{ex.Message} (Value = \"{value}\")", ex);
                        }
                    }
                }
                else if (typeof(ElementBase).IsAssignableFrom(property.Property.PropertyType))
                {
                    // The sub-element must already exist. A null value or a different element name
                    // makes the reader skip the whole element.
                    var subElement = property.Property.GetValue(this) as ElementBase;

                    if (String.Equals(reader.Name, subElement?.GetElementName(), StringComparison.OrdinalIgnoreCase))
                        subElement.Deserialize(reader);
                    else
                        reader.Skip();
                }
                else
                    reader.Skip();
            }
            catch (Exception ex) when (!(ex is ElementException))
            {
                // The filter lets an ElementException from a nested element pass unchanged, so
                // only the innermost failure is wrapped. Its message names the type, the property
                // and a path such as /position/dimensions/axisx.
                throw new ElementException($"Deserialization of property {GetType().Name}.{property.Property.Name} ({GetElementHierarchicalName()}/{property.Name}) failed.", ex);
            }
        }

        protected virtual void DeserializeAttribute(XmlReader reader)
        {
            // Lookup is by name only and ignores case, so an attribute sets whichever mapped
            // property has that name. Blank values are skipped for non-strings, and conversion
            // errors are not wrapped in ElementException.
            if (GetProperties().ContainsKey(reader.Name))
            {
                PropertyInfo property = this.Properties[reader.Name];
                System.Type type = Nullable.GetUnderlyingType(property.Property.PropertyType) ?? property.Property.PropertyType;

                if (typeof(IConvertible).IsAssignableFrom(type))
                    if (!String.IsNullOrWhiteSpace(reader.Value) || type == typeof(string))
                        property.Property.SetValue(this, Convert.ChangeType(reader.Value, type, Culture));
            }
        }

        protected virtual void DeserializeElement(XmlReader reader)
        {
            // Unmapped child elements are skipped whole, so unknown XML is tolerated.
            if (GetProperties().ContainsKey(reader.Name))
                DeserializeProperty(reader, this.Properties[reader.Name]);
            else
                reader.Skip();
        }


        /// <summary>
        /// Expects the reader on this element's start tag. Attributes are read first, then either
        /// the text property or the child elements. An empty element is skipped after its
        /// attributes, so &lt;position state="2"/&gt; still sets State.
        /// </summary>
        protected virtual void Deserialize(XmlReader reader)
        {
            if (reader.HasAttributes)
            {
                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    reader.MoveToAttribute(i);
                    DeserializeAttribute(reader);
                }

                reader.MoveToElement();
            }

            if (!reader.IsEmptyElement)
            {
                PropertyInfo textProperty = GetProperties().TextProperty;

                if (textProperty == null)
                {
                    // The name is kept so this element's own end tag can be told apart from nested
                    // ones.
                    string name = reader.Name;

                    reader.Read();

                    while (!reader.EOF)
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                DeserializeElement(reader);

                                // DeserializeElement has already moved the reader past the child
                                // or onto its end tag, so the Read below must not run again.
                                continue;

                            case XmlNodeType.EndElement:
                                // Returns at the first end tag with this element's name and leaves
                                // the reader there for the caller's loop to step past. End tags of
                                // other names fall through to the Read.
                                if (reader.Name == name)
                                    return;

                                break;
                        }

                        reader.Read();
                    }
                }
                else
                    DeserializeProperty(reader, textProperty);
            }
            else
                reader.Skip();
        }


        /// <summary>
        /// Attributes and text are written only when their string form is non-empty, so null
        /// strings vanish while an int 0 is written as "0".
        /// </summary>
        protected virtual void SerializeProperty(XmlWriter writer, PropertyInfo property, object value)
        {
            if (property.IsAttribute)
            {
                string sValue = Convert.ToString(value, Culture);

                if (!String.IsNullOrEmpty(sValue))
                    writer.WriteAttributeString(property.Name, sValue);
            }
            else if (property.IsText)
            {
                string sValue = Convert.ToString(value, Culture);

                if (!String.IsNullOrEmpty(sValue))
                    writer.WriteString(sValue);
            }
            else
            {
                if (value is DateTime)
                {
                    var dValue = (DateTime)value;
                    // Local times are converted to UTC; other kinds are written unchanged, always
                    // with milliseconds and a literal Z.
                    writer.WriteElementString(property.Name, (dValue.Kind == DateTimeKind.Local ? dValue.ToUniversalTime() : dValue).ToString("yyyy-MM-ddTHH:mm:ss.fffZ", Culture));
                }
                else
                {
                    // Null values, and values that are neither IConvertible nor ElementBase, write
                    // nothing. A null string property writes no element, while an empty string
                    // writes an empty element.
                    if (value is IConvertible)
                        writer.WriteElementString(property.Name, Convert.ToString(value, Culture));
                    else
                        (value as ElementBase)?.Serialize(writer);
                }
            }
        }

        protected virtual void SerializeElement(XmlWriter writer, IEnumerable<PropertyInfo> properties)
        {
            foreach (var property in properties)
            {
                object value = property.Property.GetValue(this);
                SerializeProperty(writer, property, value);
            }
        }

        protected virtual void Serialize(XmlWriter writer)
        {
            var properties = GetProperties();

            if (properties.TextProperty == null)
            {
                writer.WriteStartElement(GetElementName());
                // Attributes go first because XmlWriter needs them before any child content;
                // OrderBy is stable, so the rest keep their relative order.
                SerializeElement(writer, properties.Values.OrderBy(x => !x.IsAttribute));
                writer.WriteEndElement();
            }
            else
            {
                object value = properties.TextProperty.Property.GetValue(this);

                // With a text property, only attributes and text are written, and only if the type
                // maps an attribute or the text is non-null. A Module with a null Value is
                // therefore omitted, while an Error is always written.
                if (properties.HasAttributes || value != null)
                {
                    writer.WriteStartElement(GetElementName());
                    SerializeElement(writer, properties.Values.Where(x => x.IsAttribute || x.IsText).OrderBy(x => !x.IsAttribute));
                    writer.WriteEndElement();
                }
            }
        }


        protected PropertiesDictionary GetProperties()
        {
            // Builds the map from the runtime type on first use and stores it through Properties,
            // so the class's cache fills once.
            return Properties ?? (Properties = new PropertiesDictionary(GetType()));
        }


        protected virtual void SetChanged()
        {
            // Hands the change to the root; elements not yet attached have no root and record
            // nothing.
            _root?.SetChanged();
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Prepends each ancestor's name; for example, an element "dimensions" under a parentless
        /// "position" gives /position/dimensions.
        /// </summary>
        private string GetElementHierarchicalName()
        {
            string name = "/" + GetElementName();
            ElementBase parent = _parent;
            while (parent != null)
            {
                name = "/" + parent.GetElementName() + name;
                parent = parent._parent;
            }
            return name;
        }

        #endregion
        #endregion


        #region Helpers
        #region Classes
        #region PropertyInfo
        /// <summary>
        /// Describes one mapped property: its reflection handle, the XML serialization attributes
        /// declared on it, and the resulting kind and name.
        /// </summary>
        protected class PropertyInfo
        {
            #region Constructors

            public PropertyInfo(System.Reflection.PropertyInfo propertyInfo)
            {
                Property = propertyInfo;

                XmlAttribute = propertyInfo.GetCustomAttribute<XmlAttributeAttribute>(false);
                XmlElement = propertyInfo.GetCustomAttribute<XmlElementAttribute>(false);
                XmlText = propertyInfo.GetCustomAttribute<XmlTextAttribute>(false);

                // The three flags are exclusive. A property with none of the markers, or with more
                // than one, has all three false and is read and written as a child element.
                IsAttribute = XmlAttribute != null && XmlElement == null && XmlText == null;
                IsElement = XmlElement != null && XmlAttribute == null && XmlText == null;
                IsText = XmlText != null && XmlAttribute == null && XmlElement == null;
            }

            #endregion


            #region Properties

            public System.Reflection.PropertyInfo Property { get; }

            public XmlAttributeAttribute XmlAttribute { get; }

            public XmlElementAttribute XmlElement { get; }

            public XmlTextAttribute XmlText { get; }

            public bool IsAttribute { get; }

            public bool IsElement { get; }

            public bool IsText { get; }


            /// <summary>
            /// An explicit element or attribute name wins; otherwise the property name is
            /// lowercased. For example, QtyMax marked qty_max gives "qty_max" and Corrx gives
            /// "corrx".
            /// </summary>
            public string Name
            {
                get
                {
                    if (IsElement && !String.IsNullOrWhiteSpace(XmlElement.ElementName))
                        return XmlElement.ElementName;
                    else if (IsAttribute && !String.IsNullOrWhiteSpace(XmlAttribute.AttributeName))
                        return XmlAttribute.AttributeName;
                    else
                        return Property.Name.ToLowerInvariant();
                }
            }

            #endregion
        }
        #endregion


        #region PropertiesDictionary
        protected class PropertiesDictionary : Dictionary<string, PropertyInfo>
        {
            #region Constructors

            /// <summary>
            /// Keys ignore case, so lookups by reader.Name match "DISPENSE_ID" as well as
            /// "dispense_id". A null type leaves the map empty with no default name.
            /// </summary>
            public PropertiesDictionary(System.Type type) : base(StringComparer.OrdinalIgnoreCase)
            {
                if (type != null)
                {
                    this.DefaultElementName = type.Name.ToLowerInvariant();

                    foreach (var propertyInfo in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (propertyInfo.GetCustomAttribute<XmlIgnoreAttribute>() == null)
                        {
                            var property = new PropertyInfo(propertyInfo);

                            // Public instance properties without XmlIgnore are mapped. Two that
                            // share a name, ignoring case, make Add throw. Only the first text
                            // property found is kept.
                            Add(property.Name, property);

                            if (property.IsAttribute)
                                HasAttributes = true;

                            if (TextProperty == null && property.IsText)
                                TextProperty = property;
                        }
                    }
                }
            }

            #endregion


            #region Properties
            
            public bool HasAttributes { get; }

            public PropertyInfo TextProperty { get; }

            public string DefaultElementName { get; }

            #endregion
        }
        #endregion
        #endregion
        #endregion
    }


    /// <summary>
    /// Adds typed Root and Parent accessors whose casts throw if the tree holds other types. Both
    /// carry XmlIgnore so they stay out of the property map.
    /// </summary>
    internal abstract class ElementBase<TRoot, TParent> : ElementBase where TRoot : RootElementBase where TParent : ElementBase
    {
        protected ElementBase() { }
        protected ElementBase(string elementName) : base(elementName){}


        #region Public properties

        [XmlIgnore]
        public TRoot Root => (TRoot) _root;

        [XmlIgnore]
        public TParent Parent => (TParent) _parent;

        #endregion        
    }
}
