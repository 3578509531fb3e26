/*
 * Five integer values of a TB state entry, named Fw, Input, Output, Step and Video, held as
 * TBState.States. Each setter stores the value and calls SetChanged. No range check is applied, so
 * any int read from the message is kept as is.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class States : ElementBase<TbDataRoot, TBState>
    {
        #region fields

        int _Fw;
        int _Input;
        int _Output;
        int _Step;
        int _Video;

        /// <summary>
        /// Static, so one properties dictionary is shared by every States instance.
        /// </summary>
        private static PropertiesDictionary _properties;

        #endregion

        #region properties

        public int Fw
        {
            get
            {
                return _Fw;
            }
            set
            {
                _Fw = value;
                SetChanged();
            }
        }

        public int Input
        {
            get
            {
                return _Input;
            }
            set
            {
                _Input = value;
                SetChanged();
            }
        }

        public int Output
        {
            get
            {
                return _Output;
            }
            set
            {
                _Output = value;
                SetChanged();
            }
        }

        public int Step
        {
            get
            {
                return _Step;
            }
            set
            {
                _Step = value;
                SetChanged();
            }
        }

        public int Video
        {
            get
            {
                return _Video;
            }
            set
            {
                _Video = value;
                SetChanged();
            }
        }

        /// <summary>
        /// Hands the base the static dictionary above, so it is set once for the type rather than
        /// per object.
        /// </summary>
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
