/*
 * A standalone element that wraps a list of child items of type T under its own container name,
 * with typed Root and Parent accessors. Reading creates a new T for each child whose name matches
 * the item name and passes other children to the normal property lookup. Writing emits the
 * container, its mapped properties, then every item. Each IList change attaches incoming items to
 * this list's root and marks the tree changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class ElementList<T, TRoot, TParent> : ElementBase, IList<T> where T : ElementBase, new() where TRoot : RootElementBase where TParent : ElementBase
    {
        #region Static fields
        #region Private
        private static readonly string _defaultListElementName;

        /// <summary>
        /// There is one cache per closed generic type, since static fields of a generic class are
        /// not shared across type arguments.
        /// </summary>
        private static PropertiesDictionary _properties;
        #endregion
        #endregion


        #region Static constructors

        static ElementList()
        {
            _defaultListElementName = typeof(T).Name.ToLowerInvariant();
        }

        #endregion


        #region Instance fields
        #region Private
        private readonly List<T> _list = new List<T>();

        private readonly string _elementListName;
        private readonly string _listElementName;
        #endregion
        #endregion


        #region Instance properties
        #region Public
        [XmlIgnore]
        public TRoot Root => (TRoot)_root;

        [XmlIgnore]
        public TParent Parent => (TParent)_parent;
        #endregion

        #region Protected
        protected override PropertiesDictionary Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
        #endregion
        #endregion


        #region Instance constructors

        /// <summary>
        /// Items are named after T in lower case; with "params" and T = Param, it reads
        /// &lt;params&gt;&lt;param name="a"&gt;b&lt;/param&gt;&lt;/params&gt;.
        /// </summary>
        public ElementList(string elementListName) : this(elementListName, null) { }

        protected ElementList(string elementListName, string listElementName)
        {
            // A null container name falls back to the lowercased runtime type name from the
            // property map.
            _elementListName = elementListName ?? GetProperties().DefaultElementName;
            _listElementName = listElementName ?? _defaultListElementName;
        }

        #endregion


        #region Instance methods
        #region Protected
        protected override string GetElementName() { return _elementListName; }

        protected override void DeserializeElement(XmlReader reader)
        {
            if (String.Equals(reader.Name, _listElementName, StringComparison.OrdinalIgnoreCase))
            {
                var item = new T();
                // Attached and added before reading, so sub-elements created in Initialize are
                // ready and a failed read still leaves the item in the list.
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

            // This class's own public properties all carry XmlIgnore, so its map is empty and an
            // empty list writes nothing. A subclass that maps properties is written even when
            // empty.
            if (_list.Count > 0 || properties.Count > 0)
            {
                writer.WriteStartElement(GetElementName());

                SerializeElement(writer, properties.Values.OrderBy(x => !x.IsAttribute));

                // Items use their own element names; the item name only matters when reading.
                foreach (var item in _list)
                    SerializeElementItem(item, writer);

                writer.WriteEndElement();
            }
        }
        #endregion


        #region Public


        #region IList interface
        [XmlIgnore]
        public T this[int index]
        {
            get { return _list[index]; }
            set
            {
                // Stored before being attached, so the new item gets this list as parent; the
                // replaced item keeps its old links.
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
            // List<T> reports false here.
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
            // Marks the tree changed even when nothing was removed.
            bool result = _list.Remove(item);
            SetChanged();
            return result;
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
            SetChanged();
        }
        #endregion


        #region Extra interface

        public T Find(Predicate<T> match)
        {
            return _list.Find(match);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion
        #endregion
        #endregion
    }
}
