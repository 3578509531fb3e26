/*
 * Gives a Content element a list of child items of type T, which are read from and written to XML
 * together with the element's own mapped properties. When reading, each child element whose name
 * matches the list item name becomes a new T. That item is attached to this element's root and
 * parent before it is filled. Other children go to the normal property lookup. When writing, the
 * mapped properties come first, attributes ahead of elements, and then each item in list order.
 * Every IList change attaches incoming items and marks the owning tree changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal abstract class ContentList<T> : Content, IList<T> where T : ElementBase, new()
    {
        /// <summary>
        /// This is the item element name used when the constructor gets null. It is T's type name
        /// in lower case, computed once for each closed generic type.
        /// </summary>
        private static readonly string _defaultListElementName;

        private readonly List<T> _list = new List<T>();

        private readonly string _listElementName;

        static ContentList()
        {
            _defaultListElementName = typeof(T).Name.ToLowerInvariant();
        }

        protected ContentList(string listElementName)
        {
            // Null falls back to the lowercased name of T. The match on read ignores case, so an
            // item name of "TB" also accepts <tb>.
            _listElementName = listElementName ?? _defaultListElementName;
        }


        // Overrides
        protected override void DeserializeElement(XmlReader reader)
        {
            if (String.Equals(reader.Name, _listElementName, StringComparison.OrdinalIgnoreCase))
            {
                var item = new T();
                // The item is attached and added before it reads its content. This way,
                // sub-elements created by its Initialize exist for the read, and a failing read
                // still leaves the partly filled item in the list.
                InitializeElementItem(item);
                _list.Add(item);
                DeserializeElementItem(item, reader);
            }
            else
                base.DeserializeElement(reader);
        }
        protected override void Serialize(XmlWriter writer)
        {
            var properties = GetProperties();

            if (properties.TextProperty != null)
                throw new InvalidOperationException("Element list cannot have text property!");

            // Nothing is written when the list is empty and the type maps no properties. Items are
            // written under their own element names, not under the list item name, which matters
            // only when reading.
            if (_list.Count > 0 || properties.Count > 0)
            {
                writer.WriteStartElement(GetElementName());

                SerializeElement(writer, properties.Values.OrderBy(x => !x.IsAttribute));

                foreach (var item in _list)
                    SerializeElementItem(item, writer);

                writer.WriteEndElement();
            }
        }


        // IList interface

        [XmlIgnore]
        public T this[int index]
        {
            get { return _list[index]; }
            set
            {
                // The new item is attached after it replaces the old one, so it gets this list as
                // parent. The replaced item keeps its old root and parent links.
                _list[index] = value;

                InitializeElementItem(value);
                SetChanged();
            }
        }

        [XmlIgnore]
        public int Count
        {
            get { return _list.Count; }
        }

        [XmlIgnore]
        public bool IsReadOnly
        {
            get { return ((IList)_list).IsReadOnly; }
        }
       
        public void Add(T item)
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

        public bool Contains(T item)
        {
            return _list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            return _list.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            InitializeElementItem(item);
            _list.Insert(index, item);
            SetChanged();
        }

        public bool Remove(T item)
        {
            // The tree is marked changed even when the item was absent and false is returned.
            bool result = _list.Remove(item);
            SetChanged();
            return result;
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
            SetChanged();
        }


        // Extra interface

        public T Find(Predicate<T> match)
        {
            return _list.Find(match);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
