using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    /// <summary>
    /// Defines a protocol element that can be parsed from and serialized to XML with no parent element.
    /// Such element will only have child properties or attributes.
    /// </summary>
    internal abstract class RootElementBase : ElementBase
    {
        /// <summary>
        /// The root of this element is the element itself.
        /// </summary>
        protected RootElementBase()
        {
            // Create the root instance of element itself. This class always has root, even if it will be just itself
            SetRoot();
        }

        [XmlIgnore]
        public bool IsChanged
        {
            get
            {
                return _changed;
            }
            private set
            {
                // Changed fires only when the value flips. Many edits raise it once, and the reset
                // to false after Serialize or Deserialize raises it again.
                if (value != _changed)
                {
                    _changed = value;
                    OnChanged();
                }
            }
        }

        #region methods

        public override void Serialize(TextWriter writer, XmlWriterSettings settings = null)
        {
            // Setup the xml writer = in order to produce XML ready to be used in Lantario communication
            settings = settings
                       ?? new XmlWriterSettings
                       {
                           CheckCharacters = false,
                           Indent = true,
                       };

            // CheckCharacters is off, so values holding characters that are invalid in XML are not
            // rejected.
            using (var xmlWriter = XmlWriter.Create(writer, settings))
            {
                // Writes the XML declaration first; TbDataRoot.ToString passes settings that omit
                // it.
                xmlWriter.WriteStartDocument();
                Serialize(xmlWriter);
                // Reset after writing, so a root that has just been serialized counts as
                // unchanged.
                IsChanged = false;
            }
        }

        public override void Deserialize(TextReader reader, XmlReaderSettings settings = null)
        {
            // Setup the xml reader = in order to parse the XML that is used by Lantario root level data
            settings = settings
                       ?? new XmlReaderSettings
                       {
                           CheckCharacters = false,
                           IgnoreWhitespace = true,
                       };

            // Whitespace is ignored, so the indentation that Serialize produces is not read as
            // nodes.
            using (var xmlReader = XmlReader.Create(reader, settings))
            {
                // Skips the declaration to reach the root element before parsing.
                xmlReader.MoveToContent();
                Deserialize(xmlReader);
                IsChanged = false;
            }
        }

        /// <summary>
        /// Register all changes on this instance and children in change history
        /// </summary>
        protected override void SetChanged()
        {
            // On a root, a change only sets the flag.
            IsChanged = true;
        }

        protected virtual void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        public event EventHandler Changed;

        private bool _changed;
    }

    internal abstract class RootElementBase<T> : RootElementBase
        where T : RootElementBase
    {
        protected RootElementBase()
        {
        }

        /// <summary>
        /// Casts _root to T, which throws InvalidCastException if the root is not a T.
        /// </summary>
        [XmlIgnore]
        public T Root => (T)_root;
    }
}
