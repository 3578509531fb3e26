/*
 * Drives a serial-attached device with a door, position ports and an up/down motor over one
 * SerialPort at 9600 baud. Public commands build fixed or looked-up byte frames, append a checksum
 * and write them. Door movement and status polling are spread over System.Timers.Timer ticks that
 * resend frames and stop themselves. Replies arrive in mySerial_DataReceived, which sorts them by
 * length and leading bytes into DoorState, NowMotorState and NowPositionState for callers to poll.
 * Most failures are recorded as text in NowState rather than thrown, and only the first one is
 * kept.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Timers;

namespace LORRIFEN
{
    public class LORRIFEN
    {
        //作用：属性，当前状态信息
        private string nowState;
        /// <summary>
        /// Starts empty; every writer checks for "Error" before assigning, so the first error
        /// message sticks and later ones are dropped, and nothing in this class clears it.
        /// </summary>
        public string NowState { get { return nowState; } }

        //作用：属性，当前位置状态
        private bool nowPositionState;
        /// <summary>
        /// False from the start of PositionAction until a two-byte 0x32 0x32 reply arrives, so
        /// callers poll it to learn that a position move has finished.
        /// </summary>
        public bool NowPositionState { get { return nowPositionState; } }

        //作用：属性，开关门状态
        private int doorState;
        /// <summary>
        /// 0 while unknown, as set by ReadDoor, OpenDoor and CloseDoor; becomes 1 or 2 only from a
        /// door status reply, 1 when the fifth reply byte is zero.
        /// </summary>
        public int DoorState { get { return doorState; } }

        //作用：属性，上下移动动作完成状态
        private int nowMotorState;
        /// <summary>
        /// Reset to 0 by ReadMotor; replies 0x01 0x01 through 0x01 0x04 set it to 1 to 4, and any
        /// other second byte leaves it unchanged.
        /// </summary>
        public int NowMotorState { get { return nowMotorState; } }

        //作用：上下轴的脉冲数
        private int nowImpluse = 0;
        
        #region 事件处理

        //作用：串口对象
        public SerialPort mySerial = new SerialPort();

        //作用：表示一串数据集合的来源
        private List<LORRIFEN_Object> myObjectList = new List<LORRIFEN_Object>();

        //作用：表示一个数据的来源
        private LORRIFEN_Object myObject = new LORRIFEN_Object();

        //作用：表示机种
        private string machineName = string.Empty;

        #region 计时器
        //作用：读取门的时间控制器
        private System.Timers.Timer readTDoorTimer = new System.Timers.Timer();

        //作用：读取马达动作时间控制器
        private System.Timers.Timer readMotorTimer = new System.Timers.Timer();

        //作用：控制门的开关的时间控制器
        private System.Timers.Timer DoorOpenStep = new System.Timers.Timer();

        //作用：控制门的开关的时间控制器
        private System.Timers.Timer DoorCloseStep = new System.Timers.Timer();

        //作用：上下运动超时计时器
        private System.Timers.Timer WaitMotorTimer = new System.Timers.Timer();

        #endregion

        #endregion

        #region 定义

        //作用：计数器，门回读超时用
        private int readCount = 0;

        //作用：写的动作指令
        private static byte[] closeOneByte = new byte[] { 0x55, 0x02, 0x13, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// These seven-byte frames go through sendOneSum or sendTwoSum, which add a one-byte
        /// checksum to make eight bytes.
        /// </summary>
        private static byte[] closeTwoByte = new byte[] { 0x55, 0x03, 0x13, 0x00, 0x00, 0x00, 0x00 };
        private static byte[] readDoorByte = new byte[] { 0x55, 0x03, 0x10, 0x00, 0x00, 0x00, 0x00 };
        private static byte[] openDoorByte = new byte[] { 0x55, 0x03, 0x12, 0x00, 0x00, 0x00, 0x06 };
        private static byte[] closeDoorByte = new byte[] { 0x55, 0x03, 0x12, 0x00, 0x00, 0x00, 0x05 };

        /// <summary>
        /// These frames go through sendDoubleSum, which appends a two-byte sum instead.
        /// </summary>
        private static byte[] readMotorByte = new byte[] { 0x01, 0x30, 0x00 };
        private static byte[] closeMotorByte = new byte[] { 0x01, 0x29, 0x01, 0x20 };

        /// <summary>
        /// Shared by DoorOpenStep_Elapsed and DoorCloseStep_Elapsed; each tick reads it and then
        /// adds one.
        /// </summary>
        private int DoorStepIndex = 0;

        #endregion



        #region 方法程序

        /// <summary>
        /// 描述:【NORBETRA-L/01】构造函数.
        /// </summary>
        public LORRIFEN(int COMNumber, string MachineName)
        {
            machineName = MachineName;
            nowState = string.Empty;

            // OpenSerial catches its own errors and records them in NowState, so a missing port
            // still leaves the object built, with the port closed; later sends then find IsOpen
            // false.
            try
            {
                //打开串口
                this.OpenSerial("COM" + COMNumber.ToString());
            }
            catch (Exception e)
            {
                if (!nowState.Contains("Error")) nowState = String.Format("Error_{0}！", e.ToString());
            }



            #region 控制软件时间控制对象处理

            //创建串口通信数据接受事件
            mySerial.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(mySerial_DataReceived);
            SerialDataReceivedWatch.Start(mySerial, mySerial_DataReceived);

            //创建定时器用于读取门的开关状态
            this.readTDoorTimer = new System.Timers.Timer();
            // Each timer is created disabled and, with the default AutoReset, fires repeatedly
            // once enabled until a handler or another method sets Enabled false.
            readTDoorTimer.Elapsed += new ElapsedEventHandler(ReadDoorTimer_Elapsed);
            readTDoorTimer.Interval = 1000;

            //创建定时器用于读取马达状态
            this.readMotorTimer = new System.Timers.Timer();
            readMotorTimer.Elapsed += new ElapsedEventHandler(ReadMotorTimer_Elapsed);
            readMotorTimer.Interval = 500;

            //创建定时器用于门的状态处理（开门）
            this.DoorOpenStep = new System.Timers.Timer();
            DoorOpenStep.Elapsed += new ElapsedEventHandler(DoorOpenStep_Elapsed);
            DoorOpenStep.Interval = 1000;

            //创建定时器用于门的状态处理（关门）
            this.DoorCloseStep = new System.Timers.Timer();
            DoorCloseStep.Elapsed += new ElapsedEventHandler(DoorCloseStep_Elapsed);
            DoorCloseStep.Interval = 1000;

            //创建定时器用于判断Y方向运动是否超时
            this.WaitMotorTimer = new System.Timers.Timer();
            // Its handler disables it on the first tick, so once enabled it fires only once, after
            // 5 s.
            WaitMotorTimer.Elapsed += new ElapsedEventHandler(WaitMotorTimer_Elapsed);
            WaitMotorTimer.Interval = 5000;

            #endregion

            LORRIFEN_Class classTest = new LORRIFEN_Class(machineName);
            // The position table is loaded once here for the machine name; PositionAction searches
            // only this list and never reloads it.
            this.myObjectList = classTest.allPositionInformation();
        }
        

        #region 动作命令方法

        /// <summary>
        /// 描述:读取门的状态.
        ///      1代表门关.
        ///      2代表门开.
        /// </summary>
        public void ReadDoor()
        {
            // readCount is shared with the motor poll, so both ReadDoor and ReadMotor reset it;
            // enabling the timer sends nothing now, and the first query goes out after 1000 ms.
            readCount = 0;
            doorState = 0;
            readTDoorTimer.Enabled = true;
        }

        /// <summary>
        /// 描述:读取马达的状态.
        ///      1代表motor正动作
        ///      2代表motor未动作
        /// </summary> 
        public void ReadMotor()
        {
            readCount = 0;
            nowMotorState = 0;
            readMotorTimer.Enabled = true;
        }

        /// <summary>
        /// 描述:结束读取马达的状态.
        /// </summary> 
        public void EndReadMotor()
        {
            readCount = 0;
            readMotorTimer.Enabled = false;
        }

        /// <summary>
        /// 描述:开门.
        /// </summary>
        public void OpenDoor()
        {
            // Sends closeTwoByte at once; then ticks 1 and 2 (about 1 s and 2 s) send
            // openDoorByte, ticks 3 to 5 only count, and tick 6 stops the timer and sends
            // closeTwoByte again.
            DoorStepIndex = 1;
            doorState = 0;
            this.sendOneSum(closeTwoByte);
            DoorOpenStep.Enabled = true;
        }

        /// <summary>
        /// 描述:关门.
        /// </summary>
        public void CloseDoor()
        {

            // Same timing as OpenDoor, with closeDoorByte sent on the first two ticks.
            DoorStepIndex = 1;
            doorState = 0;
            this.sendOneSum(closeTwoByte);
            DoorCloseStep.Enabled = true;
        }

        /// <summary>
        /// 描述:电机归零.
        /// </summary>
        public void GoOrigin()
        {
            // 80000 is encoded by gotoPosition as the bytes 0x00 0x01 0x38 0x80.
            gotoPosition(80000);
        }

        /// <summary>
        /// 描述:马达上下运动.
        /// </summary>
        public void MotorUpDown(int impulse)
        {
            // A zero count is ignored and sends nothing.
            if (impulse != 0) { gotoPosition(impulse); }
        }

        /// <summary>
        /// 描述：根据DataBase传入的数据控制Port.
        /// </summary>
        /// <param name="PositionNo">备注</param>
        public void PositionAction(string PositionNo)
        {
            nowPositionState = false;

            this.myObject = new LORRIFEN_Object();

            // The first entry whose PositionNo equals the argument wins; later duplicates are
            // never used.
            for (int i = 0; i < this.myObjectList.Count; i++)
            {
                if (this.myObjectList[i].PositionNo == PositionNo)
                {
                    this.myObject = this.myObjectList[i];
                    break;
                }
            }

            // When no entry matches, myObject stays a fresh object, this check skips sending, and
            // NowPositionState stays false.
            if (this.myObject.PositionNo != null && this.myObject.PositionNo != string.Empty)
            {
                // byte.Parse of the ToString text requires each address and port value to be a
                // whole number from 0 to 255; otherwise it throws out of this method.
                byte[] writeByteOne = new byte[] { 
                    0x55, byte.Parse(this.myObject.AddressOne.ToString()), 
                    0x12, 
                    0x00, 0x00, 0x00, 
                    byte.Parse(this.myObject.PortOne.ToString()) };

                byte[] writeByteTwo = new byte[] { 
                    0x55, byte.Parse(this.myObject.AddressTwo.ToString()), 
                    0x12, 
                    0x00, 0x00, 0x00, 
                    byte.Parse(this.myObject.PortTwo.ToString()) };

                // Both frames go out in one sixteen-byte write, repeated once after 100 ms.
                this.sendTwoSum(writeByteOne, writeByteTwo);
            }

           
        }

        /// <summary>
        /// 描述：急停.
        /// </summary>
        public void MotorJerk()
        {
            // The stop frame is sent before the timers are disabled; they stay off until ReadDoor,
            // ReadMotor, OpenDoor or CloseDoor enables one again.
            this.sendDoubleSum(closeMotorByte);

            //暂停所有的动作
            readTDoorTimer.Enabled = false;
            readMotorTimer.Enabled = false;
            DoorOpenStep.Enabled = false;
            DoorCloseStep.Enabled = false;
            WaitMotorTimer.Enabled = false;

        }

        #endregion

        #region 计时器控制

        /// <summary>
        /// 描述:读取门状态定时处理函数.
        /// </summary>
        private void ReadDoorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Values 0 through 10 each send one query, so eleven queries go out about a second
            // apart, and the twelfth tick stops the timer with a timeout error.
            if (readCount <= 10)
            {
                readCount++;
                this.sendOneSum(readDoorByte);
            }
            else
            {
                readTDoorTimer.Enabled = false;

                if (!nowState.Contains("Error")) nowState = "Error_Read door status timeout!";
            }

            // Stops polling once a reply has set doorState, even if this tick has just sent
            // another query.
            if (doorState == 1 || doorState == 2)
            {
                readTDoorTimer.Enabled = false;
            }
        }

        /// <summary>
        /// 描述:读取马达状态定时处理函数.
        /// </summary>
        private void ReadMotorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Unlike the door poll, this keeps querying every 500 ms until EndReadMotor,
            // MotorJerk, CloseSerial or a closed port in sendDoubleSum disables it.
            readCount++;
            this.sendDoubleSum(readMotorByte);
        }
                
        /// <summary>
        /// 描述:开门步骤控制定时处理函数.
        /// </summary>
        private void DoorOpenStep_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (DoorStepIndex == 1 || DoorStepIndex == 2)
            {
                this.sendOneSum(openDoorByte);

            }
            else if (DoorStepIndex == 6)
            {
                DoorOpenStep.Enabled = false;
                this.sendOneSum(closeTwoByte);
            }
            

            // The index grows on every tick, including the quiet ticks 3 to 5, so the stop at 6
            // comes about six seconds after enabling.
            DoorStepIndex++;
            
        }

        /// <summary>
        /// 描述:关闭门步骤控制定时处理函数.
        /// </summary>
        private void DoorCloseStep_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (DoorStepIndex == 1 || DoorStepIndex == 2)
            {
                this.sendOneSum(closeDoorByte);

            }
            else if (DoorStepIndex == 6)
            {
                DoorCloseStep.Enabled = false;
                this.sendOneSum(closeTwoByte);
            }


            DoorStepIndex++;
        }

        /// <summary>
        /// 描述:判断Y方向运动是否超时.
        /// </summary>
        private void WaitMotorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Disabling first makes this a one-shot; closeOneByte and closeTwoByte then go out
            // together in one framed write, and a timeout error is recorded.
            WaitMotorTimer.Enabled = false;
            this.sendTwoSum(closeOneByte, closeTwoByte);

            if (!nowState.Contains("Error")) nowState = "Error_Position Motor Run timeout.";
        }

        #endregion

        #region 串口操作

        /// <summary>
        /// 描述:打开串口.
        /// </summary>
        private void OpenSerial(string ComName)
        {
            // Opens only when the current port is closed; a new SerialPort replaces the field, so
            // parity and handshake keep their defaults while the listed settings are applied.
            if (!mySerial.IsOpen)
            {
                try
                {
                    mySerial = new SerialPort();
                    mySerial.PortName = ComName;
                    mySerial.BaudRate = 9600;
                    mySerial.DataBits = 8;
                    mySerial.StopBits = StopBits.One;
                    mySerial.Encoding = Encoding.UTF8;
                    mySerial.ReadTimeout = 500;
                    // Encoding and NewLine affect only text reads and writes, and this class reads
                    // and writes raw bytes.
                    mySerial.NewLine = "\r\n";

                    mySerial.Open();
                }
                catch (Exception)
                {
                    if (!nowState.Contains("Error")) nowState = "Error_Serial open error ！";
                }
            }
        }

        /// <summary>
        /// 描述:关闭串口.
        /// </summary>
        public void CloseSerial()
        {
            //关闭所有的计时器
            readTDoorTimer.Enabled = false;
            // Timers are disabled before Close so that no later tick tries to write and records
            // "Serial port is close" in NowState.
            readMotorTimer.Enabled = false;
            DoorOpenStep.Enabled = false;
            DoorCloseStep.Enabled = false;
            WaitMotorTimer.Enabled = false;

            mySerial.Close();
        }

        /// <summary>
        /// 描述:发送指令（计算sum值后发送指令，两次发送相同的指令）.
        /// </summary>
        private void sendOneSum(byte[] sendbyte)
        {
            if (mySerial.IsOpen)
            {
                // The checksum is the byte sum modulo 256; readDoorByte gives 0x55+0x03+0x10 =
                // 104, so 0x68 is appended.
                byte[] baCommand = new byte[(sendbyte.Length) + 1];
                int nSum = 0;
                for (int i = 0; i < sendbyte.Length; i++)
                {
                    baCommand[i] = sendbyte[i];
                    nSum = nSum + baCommand[i];
                }
                baCommand[sendbyte.Length] = (byte)(nSum % 256);

                // Only eight bytes are sent, so the input must be exactly seven bytes long, as
                // every frame passed here is.
                byte[] sendByte = new byte[]{
                    baCommand[0],baCommand[1],baCommand[2],baCommand[3],
                    baCommand[4],baCommand[5],baCommand[6],baCommand[7],
                };

                // The input buffer is cleared before each of two identical writes 100 ms apart,
                // dropping any unread bytes, and the caller is blocked for that 100 ms.
                mySerial.DiscardInBuffer();
                mySerial.Write(sendByte, 0, sendByte.Length);

                Thread.Sleep(100);
                mySerial.DiscardInBuffer();
                mySerial.Write(sendByte, 0, sendByte.Length);
            }
            else
            {
                if (!nowState.Contains("Error")) nowState = "Error_Serial port is close!";
            }
        }

        private void sendTwoSum(byte[] aaa, byte[] bbb)
        {
            if (mySerial.IsOpen)
            {
                // Each frame gets its own modulo-256 checksum, computed the same way as in
                // sendOneSum.
                byte[] baOne = new byte[(aaa.Length) + 1];
                int nSumOne = 0;
                for (int i = 0; i < aaa.Length; i++)
                {
                    baOne[i] = aaa[i];
                    nSumOne = nSumOne + baOne[i];

                }
                baOne[aaa.Length] = (byte)(nSumOne % 256);

                byte[] baTwo = new byte[(bbb.Length) + 1];
                int nSumTwo = 0;
                for (int i = 0; i < bbb.Length; i++)
                {
                    baTwo[i] = bbb[i];
                    nSumTwo = nSumTwo + bbb[i];

                }
                baTwo[bbb.Length] = (byte)(nSumTwo % 256);

                byte[] sendByte = new byte[]{
                    baOne[0],baOne[1],baOne[2],baOne[3],
                    baOne[4],baOne[5],baOne[6],baOne[7],
                    baTwo[0],baTwo[1],baTwo[2],baTwo[3],
                    baTwo[4],baTwo[5],baTwo[6],baTwo[7]
                };

                mySerial.DiscardInBuffer();
                mySerial.Write(sendByte, 0, sendByte.Length);

                Thread.Sleep(100);
                mySerial.DiscardInBuffer();
                mySerial.Write(sendByte, 0, sendByte.Length);
            }
            else
            {
                if (!nowState.Contains("Error")) nowState = "Error_Serial port is close!";
            }

        }

        /// <summary>
        /// 主机的脉冲发送控制命令
        /// </summary>
        /// <param name="impulse">脉冲数</param>
        private void gotoPosition(long impulse)
        {
            if (impulse < 0)
            {
                // Negative counts become 32-bit two's complement: -1 turns into 4294967295, sent
                // as 0xFF 0xFF 0xFF 0xFF.
                impulse = 4294967296 - Math.Abs(impulse);
            }

            byte[] sendByte = new byte[7];
            sendByte[0] = 0x01;
            sendByte[1] = 0x27;
            sendByte[2] = 0x04;

            // Big-endian split: 80000 gives 0x00, then 0x01 (80000/65536), 0x38 (312 % 256) and
            // 0x80 (80000 % 256).
            sendByte[3] = (byte)(impulse / (256 * 256 * 256));
            sendByte[4] = (byte)((impulse / (256 * 256)) % 256);
            sendByte[5] = (byte)((impulse / 256) % 256);
            sendByte[6] = (byte)(impulse % 256);

            Thread.Sleep(100);
            this.sendDoubleSum(sendByte);
        }

        /// <summary>
        /// 描述:马达发送命令.
        /// </summary>
        private void sendDoubleSum(byte[] sendbyte)
        {
            if (mySerial.IsOpen)
            {
                // Two sum bytes are appended, high then low: readMotorByte sums to 0x31, so 0x00
                // 0x31 is added, and the 80000 move sums to 229, so 0x00 0xE5 is added.
                byte[] baCommand = new byte[(sendbyte.Length) + 2];
                int nSum = 0;
                for (int i = 0; i < sendbyte.Length; i++)
                {
                    baCommand[i] = sendbyte[i];
                    nSum = nSum + sendbyte[i];
                }
                baCommand[sendbyte.Length] = (byte)(nSum / 256);
                baCommand[sendbyte.Length + 1] = (byte)(nSum % 256);

                mySerial.DiscardInBuffer();
                // Written once, not twice as the seven-byte frames are.
                mySerial.Write(baCommand, 0, baCommand.Length);
            }
            else
            {
                // A closed port also stops the motor poll, so it does not keep failing every 500
                // ms.
                readMotorTimer.Enabled = false;

                if (!nowState.Contains("Error")) nowState = "Error_Serial port is close!";

            }
        }

        #endregion

        #region 串口数据接受处理

        /// <summary>
        /// 描述:串口数据接受.
        /// </summary>
        public void mySerial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Waits 100 ms so a whole reply can arrive before BytesToRead is taken; everything
            // buffered by then is read and matched as one reply.
            Thread.Sleep(100); 

            if (!mySerial.IsOpen) return;
            int nLength = 0;
            nLength = mySerial.BytesToRead;
            //接受到数据长度字节
            if (nLength > 0)
            {
                byte[] baBytes = new byte[nLength];
                mySerial.Read(baBytes, 0, nLength);

                //判断门状态的数据处理
                if (baBytes.Length >= 8 && baBytes[1] == 0x03 && baBytes[2] == 0x10)
                {
                    // A reply at least eight bytes long with the same second and third bytes as
                    // readDoorByte is a door status, and its fifth byte decides the state.
                    readTDoorTimer.Enabled = false;
                    if (baBytes[4] == 0)
                        doorState = 1;
                    else if (baBytes[4] != 0)
                        doorState = 2;
                }
                //动作完成处理数据
                else if (baBytes.Length == 2 && baBytes[0] == 0x32 && baBytes[1] == 0x32)
                {
                    // Two bytes 0x32 0x32 mark a finished move: the move timeout is cancelled and
                    // NowPositionState is set.
                    WaitMotorTimer.Enabled = false;
                    nowPositionState = true;
                }

                //Motor返回指令
                else if (baBytes.Length == 2 && baBytes[0] == 0x01)
                {
                    if (baBytes[1] == 0x01)
                        nowMotorState = 1;
                    else if (baBytes[1] == 0x02)
                        nowMotorState = 2;
                    else if (baBytes[1] == 0x03)
                        nowMotorState = 3;
                    else if (baBytes[1] == 0x04)
                        nowMotorState = 4;
                }
            }
        }

        #endregion
        

        #endregion
    }
    
}
