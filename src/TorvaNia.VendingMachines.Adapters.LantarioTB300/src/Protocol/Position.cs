/*
 * Holds five numeric values reported inside a TB state entry, named X, Y, Z, L and T; TBState
 * creates one in Initialize and exposes it as TBState.Position. Each setter stores the value and
 * then calls SetChanged so the change is recorded. Serialize and Deserialize on the root reset
 * IsChanged to false afterwards.
 */
using System.Xml.Serialization;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    internal class Position : ElementBase<TbDataRoot, TBState>
    {
        #region fields

        double _X;
        double _Y;
        double _Z;
        double _L;
        double _T;

        /// <summary>
        /// Static, so one properties dictionary is shared by every Position instance. The base
        /// reads and replaces it only through the Properties override below.
        /// </summary>
        private static PropertiesDictionary _properties;

        #endregion

        #region properties

        public double X
        {
            get
            {
                return _X;
            }
            set
            {
                _X = value;
                SetChanged();
            }
        }

        public double Y
        {
            get
            {
                return _Y;
            }
            set
            {
                _Y = value;
                SetChanged();
            }
        }

        public double Z
        {
            get
            {
                return _Z;
            }
            set
            {
                _Z = value;
                SetChanged();
            }
        }

        public double L
        {
            get
            {
                return _L;
            }
            set
            {
                _L = value;
                SetChanged();
            }
        }

        public double T
        {
            get
            {
                return _T;
            }
            set
            {
                _T = value;
                SetChanged();
            }
        }

        /// <summary>
        /// Hands the base the static dictionary, so anything the base stores there is seen by all
        /// Position objects.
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
