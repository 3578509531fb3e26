/*
 * The type element under a message root. Its text Value decides how TbDataRoot reads the content,
 * and an optional layout_change attribute is kept as a string. The constants list the type texts
 * used in code.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class Type : ElementBase<TbDataRoot, TbDataRoot>
    {
        #region fields

        /// <summary>
        /// TbDataRoot's switch compares against these with exact, case-sensitive matching. For
        /// example, Answer would not be recognised as answer.
        /// </summary>
        public const string Command = "command";
        public const string Answer = "answer";
        public const string Reader = "reader";
        public const string Layout = "layout";
        public const string State = "state";
        public const string Report = "report";

        string _LayoutChange;
        string _Value;

        private static PropertiesDictionary _properties;

        #endregion

        #region properties

        /// <summary>
        /// Kept as raw attribute text. No parsing is applied here.
        /// </summary>
        [XmlAttribute(AttributeName = "layout_change")]
        public string LayoutChange
        {
            get
            {
                return _LayoutChange;
            }
            set
            {
                _LayoutChange = value;
                SetChanged();
            }
        }

        [XmlText]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
                SetChanged();
            }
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

        #endregion
    }
}
