/*
 * Plain data holder for one position entry: a label string and two address/port integer pairs,
 * each a private field with a direct get and set.
 */
namespace LORRIFEN
{
    class LORRIFEN_Object
    {
        /// <summary>
        /// The label has no initializer, so it is null until set. The four integers start at 0, a
        /// value that no entry built by LORRIFEN_Class keeps.
        /// </summary>
        private string positionNo;
        private int addressOne = 0;
        private int portOne = 0;
        private int addressTwo = 0;
        private int portTwo = 0;

        public string PositionNo
        {
            get { return this.positionNo; }
            set { this.positionNo = value; }
        }

        public int AddressOne
        {
            get { return this.addressOne; }
            set { this.addressOne = value; }
        }

        public int PortOne
        {
            get { return this.portOne; }
            set { this.portOne = value; }
        }

        public int AddressTwo
        {
            get { return this.addressTwo; }
            set { this.addressTwo = value; }
        }

        public int PortTwo
        {
            get { return this.portTwo; }
            set { this.portTwo = value; }
        }
    }
}
