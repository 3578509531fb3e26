/*
 * Drives a serial-port device with fixed seven-byte command frames and tracks its replies in three
 * read-only properties. The public calls ReadDoor, PositionAction and OpenGetToolDoor send
 * commands or start System.Timers timers, whose callbacks send further commands.
 * mySerial_DataReceived parses replies, stops the matching timer and sets DoorState or
 * NowPositionState. Every outgoing frame gets a sum-mod-256 checksum byte and is written twice.
 * Errors go into NowState, and once it holds a message containing "Error", later error messages do
 * not replace it.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using System.Timers;

namespace NORBETRA_L_03
{
    public class NORBETRA_L_03
    {
        private byte[] receviedData;
        /// <summary>
        /// Templates are seven bytes; sendOneSum appends the eighth, checksum byte. Byte 2 of
        /// readDoorByte, 0x10, is also what mySerial_DataReceived looks for in byte 2 of a door
        /// reply.
        /// </summary>
        private static byte[] closeAllByte = new byte[7] { 0x55, 0x01, 0x13, 0x00, 0x00, 0x00, 0x00 };
        private static byte[] readDoorByte = new byte[7] { 0x55, 0x01, 0x10, 0x00, 0x00, 0x00, 0x00 };
        private static byte[] openDoorByte = new byte[7] { 0x55, 0x01, 0x12, 0x00, 0x00, 0x00, 0x10 };
        private static byte[] closeDoorByte = new byte[7] { 0x55, 0x01, 0x11, 0x00, 0x00, 0x00, 0x10 };

        /// <summary>
        /// Empty until OpenSerial sets "ok". Every error path writes only when the current text has
        /// no "Error", so the first error stays visible for the life of the instance.
        /// </summary>
        private string nowState;
        public string NowState
        {
            get { return nowState; }
        }

        private bool nowPositionState;
        public bool NowPositionState
        {
            get { return nowPositionState; }
        }

        /// <summary>
        /// 0 after ReadDoor, 1 when a door reply has byte 3 equal to 0, and 2 for any other byte 3.
        /// </summary>
        private int doorState;
        public int DoorState
        {
            get { return doorState; }
        }

        /// <summary>
        /// Public and reassigned by OpenSerial, so a handler attached to this initial instance
        /// would not follow the replacement.
        /// </summary>
        public SerialPort mySerial = new System.IO.Ports.SerialPort();

        private string machineName = string.Empty;

        private List<NORBETRA_L_03_Object> myObjectList = new List<NORBETRA_L_03_Object>();

        private NORBETRA_L_03_Object myObject = new NORBETRA_L_03_Object();

        private System.Timers.Timer readTimer = new System.Timers.Timer();//读仓门状态定时器
        private System.Timers.Timer OpenDoor = new System.Timers.Timer();//开关门定时器
        private System.Timers.Timer WaitMotorTimer = new System.Timers.Timer();//机械手运动定时器      
        /// <summary>
        /// Number of read-door frames sent since the last ReadDoor.
        /// </summary>
        private int readCount = 0;
        /// <summary>
        /// Switches OpenDoor_Tick between the open step and the close step.
        /// </summary>
        private bool canCloseDoor = false;

        public NORBETRA_L_03(int COMNumber,string MachineName)
        {
            machineName = MachineName;
            nowState = string.Empty;

            try
            {
                OpenSerial("COM" + COMNumber.ToString());
            }
            catch (Exception er)
            {
                if (!nowState.Contains("Error"))
                    nowState = string.Format("Error_{0}！", er.ToString());
            }

            // Comes after OpenSerial because OpenSerial swaps in a new SerialPort; a handler
            // attached before the swap would stay on the discarded object.
            mySerial.DataReceived += new SerialDataReceivedEventHandler(mySerial_DataReceived);
            SerialDataReceivedWatch.Start(mySerial, mySerial_DataReceived);

            // AutoReset defaults to true, so this timer keeps firing every 500 ms until
            // ReadTimer_Elapsed or a door reply disables it.
            this.readTimer = new System.Timers.Timer();
            this.readTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.ReadTimer_Elapsed);
            this.readTimer.Interval = 500;

            //打开仓门计时器
            this.OpenDoor.Interval = 1000;
            // The first tick comes after 1000 ms; OpenDoor_Tick then shortens the interval to 500
            // ms.
            this.OpenDoor.Elapsed += new System.Timers.ElapsedEventHandler(this.OpenDoor_Tick);           

            //机械手行走定时器
            this.WaitMotorTimer = new System.Timers.Timer();        
            this.WaitMotorTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.WaitMotorTimer_Elapsed);
            // Six seconds for the motion to finish before WaitMotorTimer_Elapsed reports a
            // timeout.
            this.WaitMotorTimer.Interval = 6000;

            NORBETRA_L_03_Class myNORBETRA_L_03_Class = new NORBETRA_L_03_Class(machineName);
            myObjectList = myNORBETRA_L_03_Class.allPositionInformation();
        }

        /// <summary>
        /// Starts polling. Ticks with readCount 0 through 10 each send readDoorByte, so at most 11
        /// requests go out. The twelfth tick, about 6 s after the start, gives up with a timeout
        /// error.
        /// </summary>
        public void ReadDoor()
        {
            doorState = 0;
            readCount = 0;
            this.readTimer.Enabled = true;                       
        }

        public void PositionAction(string PositionNo)
        {
            //寻找位置信息类
            myObject = new NORBETRA_L_03_Object();

            foreach (NORBETRA_L_03_Object tempObject in myObjectList)
            {
                if (tempObject.PositionNo == PositionNo)
                {
                    myObject = tempObject;
                    break;
                }
            }

            nowPositionState = false;

            byte[] sendByte1 = new byte[7] { 0x55, 0x01, 0x12, 0x00, 0x00, 0x00, 0x00 };
            // Worked example for PortOne 1: the frame is 55 01 12 00 00 00 01 and its checksum is
            // (0x55+0x01+0x12+0x01) % 256 = 0x69. The PortTwo 11 frame sums to 0x73.
            sendByte1[6] = byte.Parse(myObject.PortOne.ToString());
            byte[] sendByte2 = new byte[7] { 0x55, 0x01, 0x12, 0x00, 0x00, 0x00, 0x00 };
            sendByte2[6] = byte.Parse(myObject.PortTwo.ToString());

            sendTwoSum(sendByte1, sendByte2);           

            // The two-byte 0x32 0x32 reply clears this timer; without that reply it fires once,
            // after 6 s.
            this.WaitMotorTimer.Enabled = true;
        }

        /// <summary>
        /// One second after the call the open frame goes out, 500 ms later the close frame, and
        /// then the timer stops. The shortened 500 ms interval is kept, so later calls wait 500 ms
        /// before opening.
        /// </summary>
        public void OpenGetToolDoor()
        {
            canCloseDoor = false;
            this.OpenDoor.Enabled = true;
        }

        private void ReadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // readCount > 10 is first true on the twelfth tick; a door reply arriving earlier
            // disables this timer first.
            if (readCount > 10)
            {
                this.readTimer.Enabled = false;
                if (!nowState.Contains("Error"))
                    nowState = "Error_Read the door state timeout!";
            }
            else
            {
                readCount++;
                sendOneSum(readDoorByte);
            }               
        }

        private void OpenDoor_Tick(object sender, EventArgs e)
        {
            // canCloseDoor is reset only by OpenGetToolDoor, so each call yields one open frame
            // followed by one close frame.
            if (!canCloseDoor)
            {
                sendOneSum(openDoorByte);
                this.OpenDoor.Interval = 500;
                canCloseDoor = true;
            }
            else if (canCloseDoor)
            {
                sendOneSum(closeDoorByte);
                this.OpenDoor.Enabled = false;
            }          
        }

        private void WaitMotorTimer_Elapsed(object sender, EventArgs e)
        {
            // Disabled first because AutoReset would otherwise repeat the stop command every 6 s.
            this.WaitMotorTimer.Enabled = false;
            sendOneSum(closeAllByte);
            if (!nowState.Contains("Error"))
                nowState = "Error_Position Motor Run timeout.";
        }     

        // ************************发送命令************************

        private void sendOneSum(byte[] sendbyte)//纯粹的校验和  
        {
            // Expects exactly seven bytes, since FrameHeaders copies indexes 0 to 7 of the
            // eight-byte array. Example: closeAllByte sums to 0x55+0x01+0x13 = 0x69. The frame is
            // written twice, 100 ms apart, with pending input discarded before each write, and the
            // sleep blocks the calling timer thread.
            if (mySerial.IsOpen)
            {
                //校验和     
                byte[] aaa = new byte[sendbyte.Length + 1];
                int bbb = 0;
                for (int i = 0; i < sendbyte.Length; i++)
                {
                    aaa[i] = sendbyte[i];
                    bbb += aaa[i];
                }
                // % 256 keeps only the low byte; for example, a sum of 300 gives 44.
                aaa[sendbyte.Length] = (byte)(bbb % 256);

                byte[] FrameHeaders = {          
                    aaa[0],aaa[1],aaa[2],aaa[3],aaa[4],aaa[5],aaa[6],aaa[7],
                   };
                //发送命令
                mySerial.DiscardInBuffer();
                mySerial.Write(FrameHeaders, 0, FrameHeaders.Length);
                Thread.Sleep(100);
                mySerial.DiscardInBuffer();
                mySerial.Write(FrameHeaders, 0, FrameHeaders.Length);
            }
            else
            {
                if (!nowState.Contains("Error"))
                    nowState = "Error_串口未打开！";
            }
        }

        private void sendTwoSum(byte[] aaa, byte[] bbb)//纯粹的校验和  
        {
            // Applies the same checksum rule to each frame separately. Both eight-byte frames go
            // out in a single 16-byte write, repeated once after 100 ms.
            if (mySerial.IsOpen)
            {
                //校验和     
                byte[] ccc = new byte[aaa.Length + 1];
                int ddd = 0;
                for (int i = 0; i < aaa.Length; i++)
                {
                    ccc[i] = aaa[i];
                    ddd += ccc[i];
                }
                ccc[aaa.Length] = (byte)(ddd % 256);

                byte[] eee = new byte[bbb.Length + 1];
                int fff = 0;
                for (int i = 0; i < bbb.Length; i++)
                {
                    eee[i] = bbb[i];
                    fff += bbb[i];
                }
                eee[bbb.Length] = (byte)(fff % 256);


                byte[] FrameHeaders = {          
                    ccc[0],ccc[1],ccc[2],ccc[3],ccc[4],ccc[5],ccc[6],ccc[7],
                    eee[0],eee[1],eee[2],eee[3],eee[4],eee[5],eee[6],eee[7]
                   };
                //发送命令
                mySerial.DiscardInBuffer();
                mySerial.Write(FrameHeaders, 0, FrameHeaders.Length);
                Thread.Sleep(100);
                mySerial.DiscardInBuffer();
                mySerial.Write(FrameHeaders, 0, FrameHeaders.Length);
            }
            else
            {
                if (!nowState.Contains("Error"))
                    nowState = "Error_串口未打开！";
            }
        }

        private void OpenSerial(string ComName)
        {
            // Does nothing if the current port is already open. The settings are 9600 baud, 8 data
            // bits and one stop bit.
            if (!mySerial.IsOpen)
            {
                try
                {
                    mySerial = new System.IO.Ports.SerialPort();
                    mySerial.PortName = ComName;//串口号     
                    mySerial.BaudRate = 9600;
                    mySerial.DataBits = 8;
                    mySerial.StopBits = System.IO.Ports.StopBits.One;
                    mySerial.Encoding = Encoding.UTF8;
                    mySerial.ReadTimeout = 500;
                    mySerial.NewLine = "\r\n";
                    mySerial.Open();
                  
                    nowState = "ok";
                }
                catch (Exception)
                {
                    if (!nowState.Contains("Error"))
                        nowState = "Error_Serial open error ！";
                }
            }
        }//串口初始化  

        /// <summary>
        /// Stops the read and motion timers only when the port was open; the door timer is left as
        /// it is.
        /// </summary>
        public void CloseSerial()
        {
            if (mySerial.IsOpen)
            {
                mySerial.Close();
                this.readTimer.Enabled = false;
                this.WaitMotorTimer.Enabled = false;
            }           
        }

        public void mySerial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Waits 100 ms so the rest of a reply can arrive before BytesToRead is sampled. A
            // reply split across more reads may fail both checks below and be ignored.
            Thread.Sleep(100);
            if (!mySerial.IsOpen) return;
            int aa = 0;
            aa = mySerial.BytesToRead;

            if (aa > 0)
            {
                byte[] ReceivedData = new byte[aa];
                mySerial.Read(ReceivedData, 0, aa);
                // Door reply: at least 8 bytes, with 0x10 in byte 2. Byte 3 then picks doorState 1
                // (zero) or 2 (non-zero).
                if (ReceivedData.Length >= 8 && ReceivedData[2] == 0x10)
                {
                    if (ReceivedData[3] == 0x00)
                    {
                        this.readTimer.Enabled = false;
                        doorState = 1;
                    }                   
                    else if (ReceivedData[3] != 0x00)
                    {
                        this.readTimer.Enabled = false;
                        doorState = 2;
                    }
                }
                else if (ReceivedData.Length == 2 && ReceivedData[0] == 0x32 && ReceivedData[1] == 0x32)
                {
                    // The motion-done reply must be exactly the two bytes 0x32 0x32; any other
                    // length or content leaves the motion timer running.
                    this.WaitMotorTimer.Enabled = false;
                    nowPositionState = true;
                }
            }
        }
    }
}
