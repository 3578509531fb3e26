/*
 * Drives a serial drawer controller. It sends 7-byte commands that open one drawer or every drawer
 * on a board address, and it polls a board for drawer states. Either startRead overload resets the
 * results and enables a 500 ms timer, and each tick resends a status query until a reply arrives
 * or 21 ticks pass. The DataReceived handler reads the reply, and ReadHandle turns its bits into
 * states keyed by position through DrawerList into PositionStateList. Errors are reported as text
 * in NowState, and the error setters leave an existing error message in place.
 */
namespace NORBETRA_L_05
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Text;
    using System.Timers;

    public class NORBETRA_L_05_02
    {
        /// <summary>
        /// Holds the last raw reply read by mySerial_DataReceived.
        /// </summary>
        private byte[] receviedData;
        /// <summary>
        /// True when a whole address is being read, false when only the position in myObject is
        /// wanted.
        /// </summary>
        private bool readState;

        public string NowState
        {
            get
            {
                return this.nowState;
            }
        }

        public SerialPort mySerial = new SerialPort();
        private Timer readTimer = new Timer();
        private string nowState = string.Empty;
        /// <summary>
        /// Position layout indexed as (address - 1) * 50 + bit - 1, filled from
        /// NORBETRA_L_05_02_Class in the constructor.
        /// </summary>
        private List<NORBETRA_L_05_02_Object> DrawerList = new List<NORBETRA_L_05_02_Object>();
        /// <summary>
        /// Results of the current read; a new dictionary is assigned by each startRead call and
        /// filled asynchronously by ReadHandle.
        /// </summary>
        public Dictionary<string, bool> PositionStateList = new Dictionary<string, bool>();
        private NORBETRA_L_05_02_Object myObject = new NORBETRA_L_05_02_Object();
        private string nowPositionNo = string.Empty;
        private int ReadAddress = 0;
        /// <summary>
        /// Number of query ticks since the current read started, used for the timeout.
        /// </summary>
        private int readCount = 0;
        /// <summary>
        /// Decoded reply bits, keyed 1 to at most 50, with true meaning the raw bit was 0.
        /// </summary>
        private Dictionary<int, bool> myBool = new Dictionary<int, bool>();

        public NORBETRA_L_05_02(int COMNumber, string MachineName)
        {
            this.nowState = string.Empty;
            this.mySerial = new SerialPort();
            try
            {
                this.OpenSerial("COM" + COMNumber.ToString());
            }
            catch (Exception exception)
            {
                if (!this.nowState.Contains("Error"))
                {
                    this.nowState = string.Format("Error_{0}！", exception.ToString());
                }
            }
            // Subscribed after OpenSerial because OpenSerial assigns a new SerialPort to mySerial,
            // so a handler attached earlier would sit on the discarded instance.
            this.mySerial.DataReceived += new SerialDataReceivedEventHandler(this.mySerial_DataReceived);
            SerialDataReceivedWatch.Start(this.mySerial, this.mySerial_DataReceived);
            this.readTimer = new Timer();
            this.readTimer.Elapsed += new ElapsedEventHandler(this.ReadTimer_Elapsed);
            // With the limit of 20 in ReadTimer_Elapsed, a read gives up after about 21 ticks,
            // roughly 10.5 s.
            this.readTimer.Interval = 500.0;
            NORBETRA_L_05_02_Class layout = new NORBETRA_L_05_02_Class(MachineName);
            this.DrawerList = layout.allPositionInformation();
        }

        private void ReadHandle(byte[] recevedByte)
        {
            // The timer is stopped first so no further queries go out. A reply that arrives while
            // no read is active, such as one after an open command, is dropped.
            bool reading = this.readTimer.Enabled;
            this.readTimer.Enabled = false;
            if (!reading) return;
            if (recevedByte.Length != 0)
            {
                this.myBool = new Dictionary<int, bool>();
                foreach (byte received in recevedByte)
                {
                    // Each byte becomes an 8-character binary string, and its bits are taken LSB
                    // first. For example, 0x05 gives "00000101", so bit 1 is false, bit 2 is true
                    // and bit 3 is false.
                    string bits = Convert.ToString(int.Parse(received.ToString()), 2).PadLeft(8, '0');
                    for (int i = 0; i < 8; i++)
                    {
                        string s;
                        // Caps the decoded bits at 50 per address; bits of any further bytes are
                        // not recorded.
                        if (this.myBool.Count < 50)
                        {
                            s = bits.Substring((8 - i) - 1, 1);
                            this.myBool.Add(this.myBool.Count + 1, !Convert.ToBoolean(int.Parse(s)));
                        }
                    }
                }
            }
            foreach (KeyValuePair<int, bool> pair in this.myBool)
            {
                if (!this.readState)
                {
                    // Maps a bit to its layout entry; for example, address 2, bit 3 gives index (2
                    // - 1) * 50 + 3 - 1 = 52.
                    if (this.DrawerList[(((this.ReadAddress - 1) * 50) + pair.Key) - 1].PositionNo == this.myObject.PositionNo)
                    {
                        this.PositionStateList.Add(this.myObject.PositionNo, pair.Value);
                        break;
                    }
                }
                else if (this.readState)
                {
                    // On address 2 the scan stops before bit 50, so that address reports at most
                    // 49 positions.
                    if ((this.ReadAddress == 2) && (pair.Key == 50))
                    {
                        return;
                    }
                    // Dictionary.Add throws on a repeated key, so PositionNo values within one
                    // address block must be unique.
                    this.PositionStateList.Add(this.DrawerList[(((this.ReadAddress - 1) * 50) + pair.Key) - 1].PositionNo, pair.Value);
                }
            }
        }

        public void mySerial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // The pause lets the rest of a frame arrive before BytesToRead is sampled; replies of
            // 3 bytes or fewer are not read here.
            System.Threading.Thread.Sleep(50);
            if (this.mySerial.IsOpen)
            {
                int bytesToRead = 0;
                bytesToRead = this.mySerial.BytesToRead;
                if (bytesToRead > 3)
                {
                    this.receviedData = new byte[bytesToRead];
                    this.mySerial.Read(this.receviedData, 0, bytesToRead);
                    this.ReadHandle(this.receviedData);
                }
            }
        }

        private void ReadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.readCount++;
            // The status query frame is 0xAA 0x55, the board address, 0xF8 0x8F and two zero
            // bytes.
            byte[] sendbyte = new byte[] { 170, 0x55, (byte) this.ReadAddress, 0xf8, 0x8f, 0, 0 };
            this.sendMotor(sendbyte);
            // The query is still sent on the 21st tick; only after that tick does the timer stop
            // and report the timeout.
            if (this.readCount > 20)
            {
                this.readTimer.Enabled = false;
                if (!this.nowState.Contains("Error"))
                {
                    this.nowState = "Error_Motor communication timeout！";
                }
            }
        }

        private void OpenSerial(string ComName)
        {
            // Does nothing when the current port is already open, so the port settings are only
            // applied when a closed port is replaced.
            if (!this.mySerial.IsOpen)
            {
                try
                {
                    this.mySerial = new SerialPort();
                    this.mySerial.PortName = ComName;
                    this.mySerial.BaudRate = 9600;
                    this.mySerial.DataBits = 8;
                    this.mySerial.StopBits = StopBits.One;
                    this.mySerial.Encoding = Encoding.UTF8;
                    this.mySerial.ReadTimeout = 500;
                    this.mySerial.NewLine = "\r\n";
                    this.mySerial.Open();
                    this.nowState = "ok";
                }
                catch (Exception)
                {
                    if (!this.nowState.Contains("Error"))
                    {
                        this.nowState = "Error_Serial open error ！";
                    }
                }
            }
        }

        public void CloseSerial()
        {
            if (this.mySerial.IsOpen)
            {
                this.mySerial.Close();
            }
            else if (!this.nowState.Contains("Error"))
            {
                this.nowState = "Error_Serial port is not open, do not need to close！";
            }
        }

        private void sendMotor(byte[] sendbyte)
        {
            if (sendbyte != null)
            {
                if (this.mySerial.IsOpen)
                {
                    // Clears pending input so the next DataReceived reads only bytes that arrive
                    // after this command.
                    this.mySerial.DiscardInBuffer();
                    this.mySerial.Write(sendbyte, 0, sendbyte.Length);
                }
                else if (!this.nowState.Contains("Error"))
                {
                    this.nowState = "Error_Open drawer send error!";
                }
            }
        }

        public void OpenAllDrawer(int Address)
        {
            // The open-all command uses 0xF7 0x7F after the address; byte.Parse throws
            // OverflowException for an address outside 0 to 255.
            byte[] sendbyte = new byte[] { 170, 0x55, byte.Parse(Address.ToString()), 0xf7, 0x7f, 0, 0 };
            this.sendMotor(sendbyte);
        }

        public void OpenDrawer(string PositionNo)
        {
            this.nowState = string.Empty;
            NORBETRA_L_05_02_Object drawer = new NORBETRA_L_05_02_Object();
            foreach (NORBETRA_L_05_02_Object candidate in this.DrawerList)
            {
                if (candidate.PositionNo == PositionNo)
                {
                    drawer = candidate;
                    break;
                }
            }
            // An unknown PositionNo sends nothing and sets no error, so NowState stays empty.
            if ((drawer != null) && ((drawer.PositionNo != null) && (drawer.PositionNo != string.Empty)))
            {
                this.sendMotor(drawer.SendOpenByte);
            }
        }

        public void startRead(int Address)
        {
            // Only addresses 1 and 2 are accepted, which matches the two 50-entry blocks of
            // DrawerList.
            if ((Address == 1) || (Address == 2))
            {
                this.nowState = string.Empty;
                this.readState = true;
                this.readCount = 0;
                this.ReadAddress = Address;
                this.PositionStateList = new Dictionary<string, bool>();
                this.readTimer.Enabled = true;
            }
            else if (!this.nowState.Contains("Error"))
            {
                this.nowState = "Error_Data entry format error！";
            }
        }

        public void startRead(string PositionNo)
        {
            this.nowState = string.Empty;
            this.myObject = new NORBETRA_L_05_02_Object();
            foreach (NORBETRA_L_05_02_Object drawer in this.DrawerList)
            {
                if (drawer.PositionNo == PositionNo)
                {
                    this.myObject = drawer;
                    break;
                }
            }
            this.readState = false;
            this.readCount = 0;
            this.PositionStateList = new Dictionary<string, bool>();
            this.nowPositionNo = PositionNo;
            // The read address comes from the matched drawer; with no match, myObject stays the
            // freshly created object, and polling starts only when its Address is nonzero.
            this.ReadAddress = this.myObject.Address;
            if (this.ReadAddress != 0)
            {
                this.readTimer.Enabled = true;
            }
            else if (!this.nowState.Contains("Error"))
            {
                this.nowState = "Error_PositionNo invalid！";
            }
        }
    }
}
