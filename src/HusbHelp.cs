/*
 * Finds a HID device whose interface path contains a vendor/product pair, opens it for overlapped
 * read and write, and exchanges messages split into 61-byte packets. Callers search first with
 * ck_device or FindDevice, which sets devicePath, and then call OpenDevice, which starts a thread
 * that queues the first asynchronous read. Each completed read queues the next one. Packets
 * collect in the static Relist until TNum have arrived. Then cmdType, set by the caller before
 * sending, picks how analyze decodes the joined payload and which event is raised. CloseDevice
 * closes the stream, and Dispose frees the device information set.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace M300Config
{
    public class HusbHelp : MsUsbAPI
    {
        /// <summary>
        /// Device information set from the most recent FindDevice call; each search replaces it,
        /// and Dispose frees whichever set is stored here.
        /// </summary>
        private IntPtr hDevInfo;
        /// <summary>
        /// 设备句柄
        /// </summary>
        private IntPtr m_hHandle;

        /// <summary>
        /// Stream over the device handle, used for every write and read; it stays null until
        /// Initialise succeeds.
        /// </summary>
        private FileStream m_oFile;
        /// <summary>
        /// Report sizes from HidP_GetCaps; the input length sizes every read buffer, while writes
        /// use the length reported by OutputReport.
        /// </summary>
        private int m_nInputReportLength;
        private int m_nOutputReportLength;
        //0483,5710
        //0011,1100
        private string devicePath = string.Empty;
        /// <summary>
        /// TNum is the packet count expected for the current incoming message, derived from
        /// TLength, the payload byte count carried in packet 1; analyze counts TNum down to zero.
        /// </summary>
        public int TNum = 0;
        public int TLength = 0;
        /// <summary>
        /// Last model name chosen by SelectType; an unknown code leaves it unchanged.
        /// </summary>
        public string dType = "";
        /// <summary>
        /// Decoding mode for the next reply: 1 model code, 2 numeric reply answered automatically,
        /// 3 numeric reply, 4 length-prefixed string, 7 raw packet, 8 to 13 test steps; it must be
        /// set before sending so the reply is decoded in the right mode.
        /// </summary>
        public int cmdType = 0;
        public bool IsFound = false;
        public bool IsOpen = false;
        private int SNO;
        /// <summary>
        /// Raised in mode 7 with the raw buffer, header included, of the packet that completed the
        /// message.
        /// </summary>
        public delegate void DataRecievedEventHandler(byte[] data);
        public event DataRecievedEventHandler DataRecieved;
        /// <summary>
        /// Raised in mode 3 with the decimal text of the first payload byte.
        /// </summary>
        public delegate void DataResponseEventHandler(string Msg);
        /// <summary>
        /// 数据传输事件
        /// </summary>
        public event DataResponseEventHandler DataResponse;

        /// <summary>
        /// Raised in mode 1 with the model name from SelectType.
        /// </summary>
        public delegate void DataResponseTypeEventHandler(string Msg);
        public event DataResponseTypeEventHandler DataResponseType;

        /// <summary>
        /// Raised in mode 4 with the bytes of the length-prefixed string.
        /// </summary>
        public delegate void BDataResponseEventHandler(byte[] data);
        /// <summary>
        /// 数据传输事件
        /// </summary>
        public event BDataResponseEventHandler BDataResponse;

        /// <summary>
        /// Raised by AnalyzeTest; the flag is true where the reply asks for a key press or carries
        /// data, and false when a step reports success.
        /// </summary>
        public delegate void TestEventHandler(string Msg,bool state);
        /// <summary>
        /// 数据传输事件
        /// </summary>
        public event TestEventHandler TestMsg;
        /// <summary>
        /// Looks for the device under the first vendor/product pair, then the second; the result
        /// comes from the IsFound flag that FindDevice sets.
        /// </summary>
        public bool ck_device()
        {
            bool result = this.FindDevice("0483", "5710");
            if (!result)
            {
                // Its result is not returned directly; IsFound, which FindDevice overwrites,
                // carries it.
                this.FindDevice("0011", "1100");
            }
            return this.IsFound;
        }
        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public List<string> getHusbList()
        {
            List<string> husbList = new List<string>();
            return husbList;
        }
        /// <summary>
        /// Static, so all instances share it; it holds the packets of the message being received
        /// and is cleared when a packet numbered 1 arrives.
        /// </summary>
        public static List<InputReport> Relist = new List<InputReport>();
        /// <summary>
        /// Needs devicePath from a successful search; returns false when CreateFile fails or no
        /// preparsed data is available, and passes on exceptions from Initialise.
        /// </summary>
        public bool OpenDevice()
        {

            try
            {  
                this.Initialise();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return this.IsOpen;
        }
        private void Initialise()
        {
            //方式为读/写(GENERIC_READ | GENERIC_WRITE)，独占模式写此参数0，重叠方式写1073741824，self.FILE_FLAG_OVERLAPPED
            m_hHandle = MsUsbAPI.CreateFile(devicePath, GENERIC_READ | GENERIC_WRITE, 0, 0, OPEN_EXISTING, FILE_FLAG_OVERLAPPED, 0);
            // On failure the handle is reset to zero and IsOpen stays false.
            if (m_hHandle != InvalidHandleValue)
            {
                IntPtr lpData;
                //获取设备数据信息
                if (HidD_GetPreparsedData(this.m_hHandle, out lpData))
                {
                    // The preparsed data is freed in finally, whether or not building the stream
                    // throws.
                    try
                    {
                        HidCaps oCaps;
                        HidP_GetCaps(lpData, out oCaps);
                        m_nInputReportLength = oCaps.InputReportByteLength;
                        m_nOutputReportLength = oCaps.OutputReportByteLength;
                        // The SafeFileHandle owns the handle, so closing the stream closes it.
                        m_oFile = new FileStream(new SafeFileHandle(m_hHandle, true), FileAccess.ReadWrite, m_nInputReportLength, true);
                        // IsOpen is set before the read thread starts; ReadCompleted clears it
                        // when an empty report arrives.
                        IsOpen = true;
                        // The thread only queues the first BeginRead and then ends; each later
                        // read is queued from ReadCompleted.
                        Thread thread = new Thread(BeginAsyncRead);
                        thread.Start();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        HidD_FreePreparsedData(ref lpData);
                    }
                }
            }
            else
            {
                m_hHandle = IntPtr.Zero;
            }
        }
        public void Dispose()
        {
            // Only the device information set is freed here; the stream stays open until
            // CloseDevice.
            MsUsbAPI.SetupDiDestroyDeviceInfoList(hDevInfo);
        }
        /// <summary>
        /// 关闭设备
        /// </summary>
        public void CloseDevice()
        {

            // Nothing is closed unless the last search succeeded; the null-conditional call covers
            // a found device that was never opened.
            if (this.IsFound)
            {

                  m_oFile?.Close();
                IsOpen = false;
                IsFound = false;
            }
        }
        public  void SendData(string sendMsg)
        {
            // The text is sent as its UTF-8 bytes, not parsed from hex.
            byte[] strByte = StringToByte(sendMsg);
            // Same chunking as the byte overload, except that IOExceptions are not wrapped. For
            // example, 150 bytes go out as packets 1, 2 and 3 holding 61, 61 and 28 bytes, each
            // tagged with total length 150.
            int sno = 0;
            int totalLength = strByte.Length;
            int s = 0;
            while (strByte.Length > s)
            {
                // A fresh buffer each round, so a short last chunk is zero-padded up to 61 bytes.
                byte[] tempByte = new byte[61];
                int size = 0;
                OutputReport oReport = new OutputReport();
                // Using <= means an exact multiple ends cleanly: 122 bytes give two full packets
                // and no empty third one.
                if (s + 61 <= strByte.Length)
                {
                    Array.Copy(strByte, s, tempByte, 0, 61);
                    size = 61;
                    s += 61;
                }
                else
                {
                    size = strByte.Length - s;
                    Array.Copy(strByte, s, tempByte, 0, strByte.Length - s);
                    s = strByte.Length;
                }
                // Numbering starts at 1, the same value ReadCompleted treats as the start of an
                // incoming message.
                sno++;
                oReport.SetData(tempByte, sno, totalLength, size);
                m_oFile.Write(oReport.Buffer, 0, oReport.BufferLength);
            }
        }

        /// <summary>
        /// Empty data sends nothing. ReadCompleted also calls this in mode 2, and IOExceptions from
        /// the writes come back as a general Exception carrying a Chinese error text.
        /// </summary>
        public void SendData(byte[] data)
        {
            try
            {
                int sno = 0;
                int totalLength = data.Length;
                int s = 0;
                while (data.Length > s)
                {
                    byte[] tempByte = new byte[61];
                    int size = 0;
                    OutputReport oReport = new OutputReport();
                    if (s + 61 <= data.Length)
                    {
                        Array.Copy(data, s, tempByte, 0, 61);
                        size = 61;
                        s += 61;
                    }
                    else
                    {
                        size = data.Length - s;
                        Array.Copy(data, s, tempByte, 0, data.Length - s);
                        s = data.Length;
                    }
                    sno++;
                    oReport.SetData(tempByte, sno, totalLength, size);
                    m_oFile.Write(oReport.Buffer, 0, oReport.BufferLength);
                }
            }
            catch (IOException)
            {

                throw new Exception("设备通讯异常");
            }
        }
        private void BeginAsyncRead()
        {
            // The buffer is passed as the async state so that ReadCompleted gets the same array
            // back.
            Byte[] inputBuffer = new Byte[m_nInputReportLength];
            m_oFile.BeginRead(inputBuffer, 0, m_nInputReportLength, new AsyncCallback(ReadCompleted), inputBuffer);
        }
        protected void ReadCompleted(IAsyncResult iResult)
        {
            Byte[] inputBuffer = (Byte[])iResult.AsyncState;
            try
            {
                // A report that is all zero bytes decodes to nothing once NULs are removed; it
                // clears IsOpen and queues no further read, which ends the read loop.
                string msg = Encoding.UTF8.GetString(inputBuffer).Replace("\0", null);
                if (string.IsNullOrEmpty(msg))
                {
                    IsOpen = false;
                }
                else
                {
                   
                    InputReport oInput = new InputReport();
                    oInput.SetData(inputBuffer);
                    // Byte 0 is the packet number, and bytes 1 and 2 hold the payload length, high
                    // byte first.
                    int no = oInput.Buffer[0];
                    if (no == 1)
                    {
                        // Example: bytes 0x01 and 0x2C give "012C", which is 300; 300 / 61 is 4
                        // with 56 left over, so TNum becomes 5.
                        this.TLength = Convert.ToInt32(oInput.Buffer[1].ToString("X2") + oInput.Buffer[2].ToString("X2"), 16);
                        this.TNum = TLength / 61;
                        if (TLength%61!=0)
                        {
                            this.TNum++;   
                        }
                        // Clearing on packet 1 drops leftovers from an earlier message that never
                        // completed.
                        Relist.Clear();
                        SNO = no;
                    }
                    Relist.Add(oInput);
                    // Completion is judged by count, not by sequence numbers, and analyze places
                    // the packets in list order.
                    if (Relist.Count == this.TNum)
                    {
                        string msgb = "";
                        switch (this.cmdType)
                        {
                            
                            case 1:
                                analyze(ref  msgb);
                                // The event is invoked with no null check, so a handler has to be
                                // attached before using this mode; the same holds for the other
                                // events below.
                                DataResponseType(SelectType(msgb));
                                break;
                            case 2:
                                analyze(ref  msgb);
                                // The decimal text of the first payload byte is parsed back to an
                                // int, and the first byte of its BitConverter form, which is the
                                // low byte on little-endian hardware, is sent back to the device.
                                int SER = 0;
                                int.TryParse(msgb, out SER);
                                byte[] bytes = BitConverter.GetBytes(SER);
                                byte[] command = new byte[1];
                                Array.Copy(bytes, 0, command, 0, 1);
                                // Switched before sending, so the device's answer to the echo is
                                // decoded as mode 3 and reaches DataResponse.
                                cmdType = 3;
                                SendData(command);
                                break;
                            case 3:
                                analyze(ref  msgb);
                                DataResponse(msgb);
                                break;
                            case 4:
                                BDataResponse(analyze(ref  msgb));
                                break;
                            case 7:
                                // analyze is not called here, so TNum is not counted down; the
                                // next packet 1 recomputes it anyway.
                                DataRecieved(oInput.Buffer);
                                break;
                            case 8:
                            case 9:
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                                // Test replies are joined from all packets by analyze; a single
                                // byte of 6 is treated as an acknowledgement.
                                byte[] payload = analyze(ref msgb);
                                if (payload.Length == 1 && payload[0] == 6)
                                {
                                    msgb = "6";
                                }
                                else
                                {
                                    msgb = Encoding.UTF8.GetString(payload);
                                }
                                this.AnalyzeTest(msgb);
                                break;
                        }
                    }
                    // This is reached only when handling did not throw, so an exception from a
                    // handler ends the read loop.
                    BeginAsyncRead();
                }
            }
            catch (IOException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Maps the four-hex-digit code built by analyze in mode 1 to a model name; an unknown code
        /// returns the previous name, or an empty one if none was set.
        /// </summary>
        string SelectType(string type)
        {
            switch (type)
            {
                case "3001":
                    dType = "M300-TH_0";
                    break;
                case "3002":
                    dType = "M300-T_0";
                    break;
                case "3003":
                    dType = "M300-T_T";
                    break;
                case "3004":
                    dType = "M300-TH_T";
                    break;
                case "3005":
                    dType = "M300-TH_TH";
                    break;
                default:
                    break;
            }
            return dType;
        }
        /// <summary>
        /// Joins the payload of every packet in Relist, which starts at offset 3: packet k lands at
        /// offset k * 61, and the last one brings what is left of TLength. Calling this also counts
        /// TNum down to zero. It returns the string in mode 4, null in modes 1 to 3 and the joined
        /// payload in the others.
        /// </summary>
        public byte[] analyze(ref string RetrData)
        {
            byte[] _data=null;
            // A TLength of 0 leaves the payload empty, so the switch is skipped and null is
            // returned.
            byte[] payload = new byte[this.TLength];
            int j = 0;
            foreach (InputReport item in Relist)
            {
                byte[] buffer = item.Buffer;
                // TNum is 1 only on the last packet of the message. For TLength 150 and TNum 3, 61
                // bytes go to offset 0, 61 to offset 61, and then 150 - 122 = 28 to offset 122.
                if (this.TNum == 1)
                {
                    Array.Copy(buffer, 3, payload, j, this.TLength - j);
                }
                else
                {
                    Array.Copy(buffer, 3, payload, j, 61);
                }
                j += 61;
                this.TNum--;
            }
            if (payload.Length != 0)
            {
                switch (this.cmdType)
                {
                    case 1:
                        // The model code must be framed by the byte 37 at both ends. Bytes 0x30
                        // and 0x01 give "30" and "01", so "3001". Without the frame, RetrData is
                        // left as it was.
                        if (payload[0] == 37 && payload[payload.Length - 1] == 37)
                        {
                            RetrData = payload[1].ToString("X") + payload[2].ToString("X").PadLeft(2, '0');
                        }
                        break;
                    case 2:
                        // Modes 2 and 3 use only the first payload byte, as decimal text.
                        RetrData = payload[0].ToString();
                        break;
                    case 3:
                        RetrData = payload[0].ToString();
                        break;
                    case 4:
                        // In mode 4, byte 3 gives the length of the string that follows from byte
                        // 4.
                        int textLength = payload[3];
                        // For example, payload[3] = 5 copies bytes 4 through 8.
                        byte[] text = new byte[textLength];
                        Array.Copy(payload, 4, text, 0, textLength);
                        RetrData = Encoding.UTF8.GetString(text).Replace("\0", null);
                        _data = text;
                        break;
                    default:
                        // Modes 7 to 13 and any other mode return the whole joined payload.
                        _data = payload;
                        break;
                }
            }
            return _data;
        }
        /// <summary>
        /// Turns the reply text of test step cmdType into a Chinese status message through TestMsg.
        /// "6" is the acknowledgement marker set by ReadCompleted. Any exception, including a
        /// missing TestMsg handler, is caught and ignored.
        /// </summary>
        public void AnalyzeTest(string RetrData)
        {
            try
            {
                switch (this.cmdType)
                {
                    case 8:
                        // If the phrase is missing, no message is raised for this step.
                        if (RetrData.IndexOf("Enter test mode!") >= 0)
                        {
                            this.TestMsg("进入测试模式成功", false);
                        }
                        break;
                    case 9:
                        if (RetrData.IndexOf("Please press key!") >= 0)
                        {
                            this.TestMsg("请按按键... ",true);
                        }
                        else if (RetrData == "6")
                        {
                            this.TestMsg(" 按键OK ",false);
                        }
                        else
                        {
                            this.TestMsg("请按按键... ",true);
                        }
                        break;
                    case 10:
                        if (RetrData == "6")
                        {
                            this.TestMsg("LCD测试OK ", false);
                        }
                        break;
                    case 11:
                        if (RetrData == "6")
                        {
                            this.TestMsg("探头测试完成 ", false);
                        }
                        else
                        {
                            this.TestMsg("数据：" + RetrData, true);
                        }
                        break;
                    case 12:
                        if (RetrData == "6")
                        {
                            this.TestMsg(" 电池电量完成  ", false);
                        }
                        else
                        {
                            this.TestMsg("数据：" + RetrData, true);
                        }
                        break;
                    case 13:
                        if (RetrData == "6")
                        {
                            this.TestMsg("Modem测试完成 ", false);
                        }
                        else
                        {
                            this.TestMsg(RetrData, true);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Two uppercase hex digits per byte, so { 0x0A, 0xFF } gives "0AFF"; null gives an empty
        /// string.
        /// </summary>
        public static string ByteToHexString(byte[] bytes)
        {
            string str = string.Empty;
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    str += bytes[i].ToString("X2");
                }
            }
            return str;
        }

        public static byte[] StringToByte(string msg)
        {
            return Encoding.UTF8.GetBytes(msg);


        }

        /// <summary>
        /// 查找设备
        /// </summary>
        public bool FindDevice(string nVid, string nPid)
        {
            // The pair is matched as a case-sensitive substring of the device path, and the first
            // matching interface wins.
            bool found = false;
            string sVIDPID = string.Format("vid_{0}&pid_{1}", nVid, nPid);
            Guid gHid = HIDGuid;
            // The set is also stored in hDevInfo so that Dispose can free it.
            IntPtr hInfoSet = hDevInfo = SetupDiGetClassDevs(ref gHid, null, IntPtr.Zero, 18);
            try
            {
                DeviceInterfaceData oInterface = new DeviceInterfaceData();
                oInterface.Size = Marshal.SizeOf(oInterface);
                Int32 nCount = 0;
                // Interfaces are enumerated by index until SetupDiEnumDeviceInterfaces returns
                // false.
                while (SetupDiEnumDeviceInterfaces(hInfoSet, 0, ref gHid, (UInt32)nCount, ref oInterface))
                {
                    // A null path makes IndexOf throw, and the catch below turns that into a
                    // not-found result.
                    string sDevicePath = GetDevicePath(hInfoSet, ref oInterface);
                    if (sDevicePath.IndexOf(sVIDPID) >= 0)
                    {
                        devicePath = sDevicePath;
                        found = true;
                        break;
                    }
                    nCount++;
                }
                IsFound = found;
                return IsFound;
            }
            catch (Exception ex)
            {
                // Any failure clears the path and reports not found.
                devicePath = "";
                IsFound = false;
                return IsFound;
            }
        }

        private static string GetDevicePath(IntPtr hInfoSet, ref DeviceInterfaceData oInterface)
        {
            UInt32 nRequiredSize = 0;
            // Two-call pattern: the first call has no buffer and only reports the size needed, and
            // the second fills the detail structure. The method returns null if either step does
            // not go that way.
            if (!SetupDiGetDeviceInterfaceDetail(hInfoSet, ref oInterface, IntPtr.Zero, 0, ref nRequiredSize, IntPtr.Zero))
            {
                DeviceInterfaceDetailData oDetail = new DeviceInterfaceDetailData();
                oDetail.Size = 5;
                if (SetupDiGetDeviceInterfaceDetail(hInfoSet, ref oInterface, ref oDetail, nRequiredSize, ref nRequiredSize, IntPtr.Zero))
                {
                    return oDetail.DevicePath;
                }
            }
            return null;
        }
        public void Test(string sendMsg)
        {
        }
       

        /// <summary>
        /// 将4个字节转化为一个整型
        /// </summary>
        public static int bytesToInt(byte[] src, int offset, int length)
        {

            byte[] bytes = new byte[4];
            Array.Copy(src, 0, bytes, 0, length);

            // The value is read little-endian from src[offset] to src[offset + 3], so { 0x01,
            // 0x02, 0, 0 } gives 0x0201 = 513; src needs at least offset + 4 bytes.
            int value = (int)((src[offset] & 0xFF)
                    | ((src[offset + 1] & 0xFF) << 8)
                    | ((src[offset + 2] & 0xFF) << 16)
                    | ((src[offset + 3] & 0xFF) << 24));
            return value;
        }
    }


}
