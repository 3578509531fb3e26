/*
 * A readers element of a TB state entry that holds Reader items whose tags vary. For that reason
 * it replaces the base XML handling with its own. Serialize writes one child element per reader,
 * named by that reader's Name. DeserializeElement rebuilds one Reader from the element it is
 * positioned on. It also implements IList<Reader> over the protected _list. Every mutating member
 * calls SetChanged, and the members that put an item in (indexer set, Add, Insert) also call
 * InitializeElementItem on it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class Readers : ElementBase<TbDataRoot, TBState>, IList<Reader>
    {
        #region methods

        /// <summary>
        /// Writes the readers element, then one element per reader in list order. Each gets a key
        /// attribute only when Key has a value, and text only when Value is non-empty. For example,
        /// Name r1, Key true and Value A give an element r1 with key="True" and text A. Name r2
        /// with no key and empty Value gives an empty r2 element.
        /// </summary>
        protected override void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement(GetElementName());
            foreach (var reader in _list)
            {
                writer.WriteStartElement(reader.Name);
                if (reader.Key != null)
                {
                    writer.WriteAttributeString("key", reader.Key.Value.ToString());
                }

                if (!String.IsNullOrEmpty(reader.Value))
                {
                    writer.WriteValue(reader.Value);
                }

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        protected override void DeserializeElement(XmlReader reader)
        {
            // Attributes are copied first because ReadElementContentAsString moves the reader past
            // the whole element, attributes included.
            var attributes = new Dictionary<string, string>();
            if (reader.HasAttributes)
            {
                for (var i = 0; i < reader.AttributeCount; i++)
                {
                    reader.MoveToAttribute(i);
                    attributes.Add(reader.Name, reader.Value);
                }

                // Returns from the last attribute to the element node, which
                // ReadElementContentAsString requires as its starting position.
                reader.MoveToElement();
            }

            // Create the instance of reader from results and add it to reader collection
            var readerItem = new Reader { Name = reader.Name, Value = reader.ReadElementContentAsString() };

            // Read optional values from attributes
            if (attributes.ContainsKey("key"))
            {
                // Convert.ToBoolean accepts True or false in any letter case. Any other text, such
                // as 1, throws FormatException.
                readerItem.Key = Convert.ToBoolean(attributes["key"], Culture);
            }

            // Items read here are added straight to _list.
            _list.Add(readerItem);
        }

        protected override void Deserialize(XmlReader reader)
        {
            base.Deserialize(reader);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the readers found on specified TB
        /// </summary>
        /// <returns>Returns the list of available readers or empty list if no reader found</returns>
        [XmlIgnore]
        public Reader this[int index]
        {
            get
            {
                return _list[index];
            }
            // The new item is stored first, then initialized, then the list is marked changed.
            set
            {
                _list[index] = value;
                InitializeElementItem(value);
                SetChanged();
            }
        }

        [XmlIgnore]
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// Asks the non-generic IList view of List&lt;T&gt;, which reports false.
        /// </summary>
        [XmlIgnore]
        public bool IsReadOnly
        {
            get
            {
                return ((System.Collections.IList)_list).IsReadOnly;
            }
        }

        public void Add(Reader item)
        {
            InitializeElementItem(item);
            _list.Add(item);
            SetChanged();
        }

        public void Clear()
        {
            _list.Clear();
            SetChanged();
        }

        public bool Contains(Reader item)
        {
            return _list.Contains(item);
        }

        public void CopyTo(Reader[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<Reader> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public int IndexOf(Reader item)
        {
            return _list.IndexOf(item);
        }

        public void Insert(int index, Reader item)
        {
            InitializeElementItem(item);
            _list.Insert(index, item);
            SetChanged();
        }

        /// <summary>
        /// SetChanged runs even when the item was not found and nothing was removed.
        /// </summary>
        public bool Remove(Reader item)
        {
            var removed = _list.Remove(item);
            SetChanged();
            return removed;
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
            SetChanged();
        }

        /// <summary>
        /// Not part of IList. It returns the first matching reader, or null if none matches.
        /// </summary>
        public Reader Find(Predicate<Reader> match)
        {
            return _list.Find(match);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Static, so one properties dictionary is shared by every Readers instance.
        /// </summary>
        private static PropertiesDictionary _properties;

        protected override PropertiesDictionary Properties
        {
            get
            {
                return _properties;
            }

            set
            {
                _properties = value;
            }
        }

        #endregion

        /// <summary>
        /// Backing list behind every IList member and behind Serialize. It is protected, so derived
        /// classes can reach it directly.
        /// </summary>
        protected List<Reader> _list = new List<Reader>();
    }
}
