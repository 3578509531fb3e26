/*
 * Drives a drawer cabinet over a serial port. It opens drawers, and it polls drawer states either
 * for a whole cabinet address or for a single position. The constructor opens the port, loads the
 * drawer list and wires the receive handler and the 500 ms poll timer. Each startRead call resets
 * the results and starts the timer, which resends a query frame until a reply arrives or 21 sends
 * have gone out. The receive handler unpacks the reply bits into PositionStateList, and that timer
 * doubles as the "awaiting reply" flag. Errors accumulate in nowState, where the first message
 * containing "Error" is kept until the next start or open call clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Timers;

namespace NORBETRA_L_05
{
    public class NORBETRA_L_05
    {
        //当前读取状态
        public string NowState
        {
            get { return nowState; }
        }
        public SerialPort mySerial = new SerialPort();
        byte[] receviedData;
        private Timer readTimer = new Timer();                  //读取定时器
        /// <summary>
        /// Once this holds a message containing "Error", later errors do not overwrite it, so
        /// callers see the first failure.
        /// </summary>
        private string nowState = string.Empty;                //判断是否存在错误
        private List<NORBETRA_L_05_Object> DrawerList = new List<NORBETRA_L_05_Object>();      //所有抽屉信息
        /// <summary>
        /// Maps a position number to its reported bit; it is replaced on every startRead, and the
        /// Add calls in ReadHandle rely on that fresh, empty dictionary.
        /// </summary>
        public Dictionary<string, bool> PositionStateList = new Dictionary<string, bool>();
        private NORBETRA_L_05_Object myObject = new NORBETRA_L_05_Object(); //操作单个抽屉对象
        /// <summary>
        /// True for a whole-address poll and false for a single-position poll; ReadHandle branches
        /// on it.
        /// </summary>
        private bool readState;                       //读取状态
        private string nowPositionNo = string.Empty;           //操作单个抽屉货位编号
        private int ReadAddress = 0;                //操作单个抽屉地址
        private int readCount = 0;                  //读取次数
        /// <summary>
        /// Keyed from 1 to 50, with key n holding bit n of the reply taken least-significant bit
        /// first across the bytes.
        /// </summary>
        private Dictionary<int, bool> myBool = new Dictionary<int, bool>();
        //初始化货柜(串口config，DispenserName)
        public NORBETRA_L_05(int COMNumber, string MachineName)
        {
            nowState = string.Empty;
            mySerial = new SerialPort();
            //初始化串口
            try
            {
                OpenSerial("COM" + COMNumber.ToString());
            }
            catch (Exception ex)
            {
                if (!nowState.Contains("Error")) nowState = string.Format("Error_{0}！", ex.ToString());
            }
            // Subscribing after OpenSerial matters because OpenSerial replaces mySerial with a new
            // instance; a handler attached earlier would sit on the discarded port.
            mySerial.DataReceived += new SerialDataReceivedEventHandler(mySerial_DataReceived);
            readTimer = new Timer();
            readTimer.Elapsed += new System.Timers.ElapsedEventHandler(ReadTimer_Elapsed);
            readTimer.Interval = 500;
            //获得所有柜子及抽屉信息          
            NORBETRA_L_05_Class myclass = new NORBETRA_L_05_Class(MachineName);
            DrawerList = myclass.allPositionInformation();

        }
        //开始盘点
        public void startRead(int Address)
        {
            // Only addresses 1 and 2 are accepted, matching the 50-entries-per-address indexing in
            // ReadHandle.
            if (Address == 1 || Address == 2)
            {
                nowState = string.Empty;
                readState = true;
                readCount = 0;
                ReadAddress = Address;
                PositionStateList = new Dictionary<string, bool>();
                readTimer.Enabled = true;
            }
            else
            {
                if (!nowState.Contains("Error")) nowState = "Error_Data entry format error！";
            }
        }
        public void startRead(string PositionNo)
        {
            nowState = string.Empty;
            myObject = new NORBETRA_L_05_Object();
            // Takes the first drawer whose PositionNo matches; with no match, myObject stays a
            // fresh object and its Address decides validity below.
            foreach (NORBETRA_L_05_Object obj in DrawerList)
            {
                if (obj.PositionNo == PositionNo)
                {
                    myObject = obj;
                    break;
                }
            }
            readState = false;
            readCount = 0;
            PositionStateList = new Dictionary<string, bool>();
            nowPositionNo = PositionNo;
            ReadAddress = myObject.Address;
            // A ReadAddress of 0 is treated as an unknown position, and no poll starts.
            if (ReadAddress != 0) readTimer.Enabled = true;
            else
                if (!nowState.Contains("Error")) nowState = "Error_PositionNo invalid！";
        }

        public void OpenDrawer(string PositionNo)
        {
            nowState = string.Empty;
            NORBETRA_L_05_Object myobj = new NORBETRA_L_05_Object();
            foreach (NORBETRA_L_05_Object obj in DrawerList)
            {
                if (obj.PositionNo == PositionNo)
                {
                    myobj = obj;
                    break;
                }
            }
            // Sends only when the matched object has a non-empty position number, so an unmatched
            // PositionNo sends nothing and sets no error.
            if (myobj != null && myobj.PositionNo != null && myobj.PositionNo != string.Empty) sendMotor(myobj.SendOpenByte);
        }

        //打开整个柜子
        public void OpenAllDrawer(int Address)
        {
            byte[] sendbyte;
            sendbyte = new byte[] { 0xaa, 0x55, 0, 0xf7, 0x7f, 0x00, 0 };
            // byte.Parse throws for addresses outside 0–255; that exception is not caught here.
            sendbyte[2] = byte.Parse(Address.ToString());
            sendMotor(sendbyte);
        }

        //读取动作        
        private void ReadTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // readCount is counted before the check, so the timer sends 21 frames (about 10.5 s)
            // before it stops and reports a timeout.
            readCount++;
            byte[] sendbyte;
            sendbyte = new byte[] { 0xaa, 0x55, 0, 0xf8, 0x8F, 0x00, 0 };
            sendbyte[2] = (byte)ReadAddress;
            sendMotor(sendbyte);
            if (readCount > 20)
            {
                readTimer.Enabled = false;
                if (!nowState.Contains("Error")) nowState = "Error_Motor communication timeout！";
            }
        }

        //检查串口是否开启
        private void OpenSerial(string ComName)
        {
            if (mySerial.IsOpen == false)
            {
                try
                {
                    // A new SerialPort replaces the existing instance here, so anything subscribed
                    // to the old one is left behind.
                    mySerial = new System.IO.Ports.SerialPort();
                    mySerial.PortName = ComName;
                    mySerial.BaudRate = 9600;
                    mySerial.DataBits = 8;
                    mySerial.StopBits = StopBits.One;
                    mySerial.Encoding = System.Text.Encoding.UTF8;
                    mySerial.ReadTimeout = 500;
                    mySerial.NewLine = "\r\n";
                    mySerial.Open();
                    nowState = "ok";
                }
                catch (Exception)
                {
                    if (!nowState.Contains("Error")) nowState = "Error_Serial open error ！";
                }
            }
        }

        //关闭串口
        public void CloseSerial()
        {
            if (mySerial.IsOpen == true) mySerial.Close();
            else
                if (!nowState.Contains("Error")) nowState = "Error_Serial port is not open, do not need to close！";
        }

        //发送指令
        private void sendMotor(byte[] sendbyte)
        {
            if (sendbyte != null)
            {
                if (mySerial.IsOpen)
                {
                    // Stale input is dropped before the query so that the next DataReceived holds
                    // the reply to this frame.
                    mySerial.DiscardInBuffer();
                    mySerial.Write(sendbyte, 0, sendbyte.Length);
                }
                else
                {
                    if (!nowState.Contains("Error")) nowState = "Error_Open drawer send error!";
                }
            }
        }

        //接受数据
        public void mySerial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // The 50 ms pause lets more of the reply arrive; a read of 3 bytes or fewer is ignored
            // and waits for a later event.
            System.Threading.Thread.Sleep(50);
            if (!mySerial.IsOpen) return;
            int AllnumBytes = 0;
            AllnumBytes = mySerial.BytesToRead;
            if (AllnumBytes > 3)
            {
                receviedData = new byte[AllnumBytes];
                mySerial.Read(receviedData, 0, AllnumBytes);
                ReadHandle(receviedData);
            }
            else return;
        }

        //处理数据
        private void ReadHandle(byte[] recevedByte)
        {
            // A disabled timer means no poll is pending, so replies that arrive unrequested or
            // after a timeout are dropped; disabling it also stops further resends.
            bool reading = readTimer.Enabled;
            readTimer.Enabled = false;
            if (!reading) return;
            if (recevedByte.Length > 0)
            {
                myBool = new Dictionary<int, bool>();
                foreach (byte b in recevedByte)
                {
                    // Example: byte 5 becomes "00000101", and i=0 reads index 7, so key 1 is true,
                    // key 2 false and key 3 true.
                    string bString = Convert.ToString(int.Parse(b.ToString()), 2).PadLeft(8, '0');  //10进64==8进100==2进01000000
                    string[] bArray = new string[8];//位数组
                    for (int i = 0; i < 8; i++)
                    {
                        // Bits beyond the 50th are discarded; a 7-byte reply yields 56 bits but
                        // only 50 entries.
                        if (myBool.Count < 50)
                        {
                            string strString = bString.Substring(8 - i - 1, 1);
                            myBool.Add(myBool.Count + 1, Convert.ToBoolean(int.Parse(strString)));
                        }
                    }
                }
            }
            //处理读取后的出来状态
            foreach (KeyValuePair<int, bool> kvp in myBool)
            {
                if (!readState)
                {
                    // Index (ReadAddress−1)*50 + key−1 maps address 2, key 3 to DrawerList[52];
                    // only the matching drawer's bit is stored.
                    if (DrawerList[(ReadAddress - 1) * 50 + kvp.Key - 1].PositionNo == myObject.PositionNo)
                    {
                        PositionStateList.Add(myObject.PositionNo, kvp.Value);
                        break;
                    }
                }
                else if (readState)
                {
                    // For address 2, the loop stops before key 50, so it records 49 entries.
                    if (ReadAddress == 2 && kvp.Key == 50)
                    {
                        break;
                    }
                    PositionStateList.Add(DrawerList[(ReadAddress - 1) * 50 + kvp.Key - 1].PositionNo, kvp.Value);
                }
            }
        }
    }
}
