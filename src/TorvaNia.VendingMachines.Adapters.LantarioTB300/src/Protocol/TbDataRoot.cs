/*
 * Root element of every TB message: a root XML element with a Type child and one Content child
 * whose class varies. The static factories create a content object together with its root, so
 * outgoing messages are built from the content side. ToString gives compact XML text. When
 * reading, DeserializeProperty looks at Type.Value as soon as the content property comes up. It
 * creates the matching response class before the base reads into it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class TbDataRoot : RootElementBase<TbDataRoot>
    {
        #region creation

        /// <summary>
        /// Returns the CommandContent, not the root. The root's Type text is set to the type
        /// argument, which is command unless another value is given.
        /// </summary>
        public static CommandContent Command(string type = "command")
        {
            var contentContent = Create<CommandContent>();
            contentContent.Root.Type.Value = type;
            return contentContent;
        }

        /// <summary>
        /// Unlike Command, returns the root itself, with Type set to state and a StateContent as
        /// its content.
        /// </summary>
        public static TbDataRoot State()
        {
            // State is a special response
            var stateContent = Create<StateContent>().Root;
            stateContent.Type.Value = "state";
            return stateContent;
        }

        /// <summary>
        /// Builds a new root and assigns the content to it, which runs InitializeElementItem. It
        /// then returns the content, and the root stays reachable through content.Root.
        /// </summary>
        public static T Create<T>() where T : Content, new()
        {
            var content = new T();
            var instance = new TbDataRoot();
            instance.Content = content;
            return content;
        }

        #endregion

        #region methods

        protected override string GetElementName()
        {
            return "root";
        }

        /// <summary>
        /// Gives every root a Type child, so Type.Value can be read and written right after
        /// construction.
        /// </summary>
        protected override void Initialize()
        {
            Type = new Type();
        }

        #endregion

        #region fields

        Type _Type;
        Content _Content;

        /// <summary>
        /// Static, so one properties dictionary is shared by every TbDataRoot instance.
        /// </summary>
        private static PropertiesDictionary _properties;

        #endregion

        #region property

        public Type Type
        {
            get
            {
                return _Type;
            }
            private set
            {
                _Type = value;
                InitializeElementItem(_Type);
            }
        }

        public Content Content
        {
            get
            {
                return _Content;
            }
            // Protected, so content is set only from inside this class: by Create and by
            // DeserializeProperty.
            protected set
            {
                _Content = value;
                InitializeElementItem(_Content);
            }
        }

        /// <summary>
        /// Returns the content cast to T, or null when no content is set or it is of another class.
        /// </summary>
        public T Get<T>() where T : Content
        {
            return _Content as T;
        }

        protected override void DeserializeProperty(XmlReader reader, PropertyInfo property)
        {
            // If the root type is answer/report/reader/layout/state then initialize the content property accordingly
            // so we can know what kind of element is coming next. This is done to be able to read the otherwise undefined
            // content type, which has been modelled as a specialized class.
            if (string.Equals(property.Name, "content", StringComparison.OrdinalIgnoreCase)
                && Content == null && !string.IsNullOrWhiteSpace(Type.Value))
            {
                // Type text that matches no case, such as command, leaves Content null. Type must
                // already have been read, so it has to come before content in the XML.
                switch (Type.Value)
                {
                    case Protocol.Type.Answer:
                        Content = new AnswerResponseContent();
                        break;
                    case Protocol.Type.Report:
                        Content = new DispenseResponseContent();
                        break;
                    case Protocol.Type.Reader:
                        Content = new ReaderResponseContent();
                        break;
                    case Protocol.Type.Layout:
                        Content = new LayoutResponseContent();
                        break;
                    case Protocol.Type.State:
                        Content = new StateResponseContent();
                        break;
                }

            }

            // Always called, so the base reads the content property whether or not a class was
            // just chosen for it.
            base.DeserializeProperty(reader, property);
        }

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

        /// <summary>
        /// Goes through Serialize, which resets IsChanged to false and raises Changed if it was
        /// true. Calling ToString for logging therefore clears the change flag.
        /// </summary>
        public override string ToString()
        {
            using (var sw = new StringWriter())
            {
                // No XML declaration and no indentation, so the result is a single line of XML.
                Serialize(sw, new XmlWriterSettings { OmitXmlDeclaration = true, CheckCharacters = false, Indent = false });
                return sw.ToString();
            }
        }

        #endregion
    }
}
