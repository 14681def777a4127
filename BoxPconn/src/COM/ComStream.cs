/*
 * Talks to a device over either a serial port or a TCP socket, chosen by the flag passed to
 * OpenPort (or InterfaceIsSerialPort), and every later call follows that same transport. OpenPort
 * configures and opens the serial port, or pings the IP and connects a TCP client to port 1024.
 * SendSync drains any stale input before it writes a request. ReadSync then polls until exactly
 * the requested number of bytes has arrived or the idle Timeout passes. On serial, the last frame
 * sent is kept so that a read timeout can switch the baud rate between 115200 and 2000000, resend
 * and read once more.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text;

namespace BoxPconn.COM
{

    public class ComStream: IAIOStream
    {
        //串口对象
        private SerialPort _port;
        /// <summary>
        /// Bound to any local address and an ephemeral port. OpenPort replaces it with a fresh
        /// client whenever it is not connected.
        /// </summary>
        private TcpClient _client = new TcpClient(new IPEndPoint(IPAddress.Any, 0));
        /// <summary>
        /// Milliseconds slept after a complete serial read, before ReadSync returns; it can be
        /// changed through NextSendDelay.
        /// </summary>
        private int _nextSendDelay =20;
        private string _deviceIP;
        /// <summary>
        /// Selects the transport used by IsOpened, DiscardInBuffer, ReadSync, SendSync and Dispose.
        /// </summary>
        private bool _interfaceIsSerialPort = true;

        /// <summary>
        /// True while ReadSync is retrying after a baud-rate switch. A second timeout in that state
        /// throws instead of switching again, and a complete read clears it.
        /// </summary>
        private bool baudrateTrs = false;
        /// <summary>
        /// Last frame written on serial, resent by ReadSync on its baud-rate retry; it stays null
        /// until the first serial SendSync.
        /// </summary>
        private byte[] dataBuf;
        /// <summary>
        /// 超时时间。
        /// </summary>
        public int Timeout { get; set; } = 3000;
        /// <summary>
        /// 采样间隔。
        /// </summary>
        public int Interval { get; set; } = 5;

        /// <summary>
        /// Defaults are 115200 baud, 8 data bits, no parity, one stop bit, and 3000 ms timeouts.
        /// The port name is left for OpenPort to set.
        /// </summary>
        public ComStream()
        {
            _port = new SerialPort();
            _port.BaudRate = 115200;
            _port.Parity = System.IO.Ports.Parity.None;
            _port.StopBits = StopBits.One;
            _port.DataBits = 8;
            _port.WriteTimeout = 3000;
            _port.ReadTimeout = 3000;
            _client.Client.ReceiveTimeout = 3000;
        }


        public int NextSendDelay
        {
            get { return _nextSendDelay; }
            set { _nextSendDelay = value; }
        }

        public string DeviceIP
        {
            get { return _deviceIP;}
            set { _deviceIP = value; }
        }

        public bool InterfaceIsSerialPort
        {
            get { return _interfaceIsSerialPort; }
            set { _interfaceIsSerialPort = value; }
        }

        /// <summary>
        /// Casts between int and System.IO.Ports.StopBits, so the numbers follow that enum (None 0,
        /// One 1, Two 2, OnePointFive 3).
        /// </summary>
        public int StopBit
        {
            get { return (int)_port.StopBits; }
            set { _port.StopBits = (StopBits)value; }
        }

        /// <summary>
        /// Relies on a plain numeric cast, so the values of ParityType must line up with
        /// System.IO.Ports.Parity.
        /// </summary>
        public ParityType Parity
        {
            get { return (ParityType)_port.Parity; }
            set { _port.Parity = (System.IO.Ports.Parity)value; }
        }

        public int DataBit
        {
            get { return _port.DataBits; }
            set { _port.DataBits = value; }
        }
        /// <summary>
        /// 打开com口并配置
        /// </summary>
        /// <param name="portName"></param>
        public void OpenPort(string portName,String IP,bool isSerialPort)
        {
           
            // Stored before opening so that all later calls take the same branch and the TCP path
            // can ping this address.
            _interfaceIsSerialPort = isSerialPort;
            _deviceIP = IP;
            if (isSerialPort)
            {
                // Rebuilt with the same defaults as the constructor if the port object is missing.
                if (_port == null)
                {
                    _port = new SerialPort();
                    _port.BaudRate = 115200;
                    _port.Parity = System.IO.Ports.Parity.None;
                    _port.StopBits = StopBits.One;
                    _port.DataBits = 8;
                    _port.WriteTimeout = 3000;
                    _port.ReadTimeout = 3000;
                }
                // An already open port is kept as is and portName is ignored, because SerialPort
                // does not allow its name to change while it is open.
                if (!_port.IsOpen)
                {
                    PortName = portName;
                    _port.Open();
                }
            }
            else
            {
                // A failed ping throws with the localized message before any socket work is done.
                if (!Ping(_deviceIP))
                {
                     throw new Exception(string.Format(LanguageSetting.AIOStringInfo.PingFail,IP));
                }
                if (_client == null)
                {
                    _client = new TcpClient(new IPEndPoint(IPAddress.Any, 0));
                }
                if (!_client.Connected)
                {
                    _client = new TcpClient(new IPEndPoint(IPAddress.Any, 0));
                }
                // These timeouts bound the blocking Receive and Send calls used later.
                _client.ReceiveTimeout = 3000;
                _client.SendTimeout = 3000;
                var result = _client.BeginConnect(IPAddress.Parse(IP), 1024, null, null);
                // Waits up to 2 s for the connection. On timeout or refusal the socket is closed
                // and an exception is thrown; EndConnect is never called.
                result.AsyncWaitHandle.WaitOne(2000,true);
                // Success needs both a completed connect and a connected socket within the wait.
                if (!result.IsCompleted || !_client.Connected)
                {
                    _client.Client.Close();
                    throw new Exception(string.Format(LanguageSetting.AIOStringInfo.ConnectionFail, IP));
                }
            }
        }
        /// <summary>
        /// 关闭端口
        /// </summary>
        public void ClosePort()
        {
            // Only a serial port is closed here; a TCP socket is released only by Dispose.
            if (_interfaceIsSerialPort && _port.IsOpen)
            {
                _port.Close();
            }
        }

        /// <summary>
        /// 设置/获取端口名称
        /// </summary>
        public string PortName
        {
            get { return _port.PortName; }
            set { _port.PortName = value; }
        }

        /// <summary>
        /// 设置/获取端口波特率
        /// </summary>
        public int BaudRate
        {
            get { return _port.BaudRate; }
            set { _port.BaudRate = value; }
        }

        public bool IsOpened
        {
            get
            {
                // Serial state comes from SerialPort.IsOpen. TCP state is probed with a zero-byte
                // send, and any exception from it reads as closed.
                if (_interfaceIsSerialPort)
                {
                    return _port.IsOpen;
                }
                else
                {
                    if (_client == null)
                    {
                        return false;
                    }
                    try
                    {
                        _client.Client.Send(new byte[0]);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// 清除工作端口的Receive缓存。
        /// </summary>
        public void DiscardInBuffer()
        {
            // Every exception is swallowed. On TCP only the bytes available at this moment are
            // read and thrown away.
            try
            {
                if (_interfaceIsSerialPort)
                {
                    if (_port != null)
                    {
                        _port.DiscardInBuffer();
                    }
                }
                else
                {
                    if (_client.Client.Available>0)
                    {
                        byte[] buffer = new byte[_client.Client.Available];
                        _client.Client.Receive(buffer, buffer.Length, SocketFlags.None);
                    }
                }
            }
            catch
            { }
        }
        /// <summary>
        /// 阻塞式读取设备应答，直到读取到指定length的字节
        /// </summary>
        /// <param name="length">读取长度</param>
        /// <returns></returns>
        public byte[] ReadSync(int length)
        {
            try
            {
                // Chunks are chained with Concat and turned into one array only on return.
                IEnumerable<byte> AckDatas = new byte[0];
                int revLength = 0;
                // Counts idle polling time since the last chunk, so Timeout limits silence, not
                // total time. With Timeout 3000 and Interval 5, the 602nd empty poll sees 3005 >
                // 3000 and times out.
                int totalWaitTime = 0;
                if (_interfaceIsSerialPort)
                {
                    do
                    {
                        // A full frame ends the read. The delay gives the device time before the
                        // next command, and the retry flag is reset.
                        if (revLength == length)
                        {
                            Thread.Sleep(_nextSendDelay);
                            baudrateTrs = false;
                            break;
                        }
                        int receiveLength = _port.BytesToRead;
                        if (receiveLength > 0)
                        {
                            // Never reads past the requested length, so bytes of a following frame
                            // stay buffered. For example, with length 10, 6 already read and 8
                            // available, only 4 are read.
                            int remainlen = length - revLength;
                            if (remainlen <= receiveLength)
                            {
                                receiveLength = remainlen;
                            }
                            byte[] receive = new byte[receiveLength];
                            int actualLength = _port.Read(receive, 0, receiveLength);
                            revLength += actualLength;
                            AckDatas = AckDatas.Concat(receive);
                            totalWaitTime = 0;
                        }
                        else
                        {
                            // The first timeout toggles 115200↔2000000, sets the retry flag,
                            // resends the last frame and restarts ReadSync, which drops the bytes
                            // gathered in this call. A timeout during that retry throws
                            // ReadTimeout. Other baud rates are left unchanged but still get one
                            // resend.
                            if (totalWaitTime > Timeout)
                            {
                                if (baudrateTrs)
                                {
                                    baudrateTrs = false;
                                    throw new PconnIoException(PconnIoCode.ReadTimeout);
                                }
                                else
                                {
                                    if (_port.BaudRate == 2000000)
                                    {
                                        _port.BaudRate = 115200;
                                    }
                                    else if (_port.BaudRate == 115200)
                                    {
                                        _port.BaudRate = 2000000;
                                    }

                                    baudrateTrs = true;
                                    // SendSync drains the input first, so leftovers received at
                                    // the old rate are discarded before the resend.
                                    SendSync(dataBuf);
                                    return ReadSync(length);
                                }
                            }
                            totalWaitTime += Interval;
                            Thread.Sleep(Interval);
                        }
                    } while (true);
                }
                else
                {
                    // Same chunked read over TCP, without the baud-rate retry and without the
                    // post-read delay.
                    do
                    {
                        if (revLength == length)
                        {
                            break;
                        }
                        int receiveLength = _client.Client.Available;
                        if (receiveLength > 0)
                        {
                            int remainlen = length - revLength;
                            if (remainlen <= receiveLength)
                            {
                                receiveLength = remainlen;
                            }
                            byte[] receive = new byte[receiveLength];
                            _client.Client.Receive(receive, receive.Length, SocketFlags.None);
                            revLength += receive.Length;
                            AckDatas = AckDatas.Concat(receive);
                            totalWaitTime = 0;
                        }
                        else
                        {
                            // A socket that reads as ready with nothing to read was closed by the
                            // station, as it does when it restarts.
                            if (_client.Client.Poll(0, SelectMode.SelectRead) && _client.Client.Available == 0)
                            {
                                throw new PconnIoException(PconnIoCode.ErrDeviceRestart);
                            }
                            // Same idle-time rule as the serial branch.
                            if (totalWaitTime > Timeout)
                            {
                                throw new PconnIoException(PconnIoCode.ReadTimeout);
                            }
                            totalWaitTime += Interval;
                            Thread.Sleep(Interval);
                        }
                    } while (true);
                }
                return AckDatas.ToArray();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 同步发送指令到GNx设备。
        /// </summary>
        /// <param name="datas"></param>
        public void SendSync(byte[] datas)
        {
            try
            {
                // If bytes are already waiting, input is drained until 500 ms pass with no new
                // data, and each chunk restarts that window. If nothing is waiting, the frame is
                // written at once.
                if (_interfaceIsSerialPort)
                {
                    int dataLength;
                        dataLength = _port.BytesToRead;
                        DateTime timeFlag = System.DateTime.Now;
                        TimeSpan timeDifference = System.DateTime.Now - timeFlag;
                        if (dataLength > 0)
                        {
                            while (timeDifference.TotalMilliseconds < 500)
                            {
                                 dataLength = _port.BytesToRead;
                                if (dataLength > 0)
                                {
                                    timeFlag = System.DateTime.Now;
                                    byte[] dataTemp = new byte[dataLength];
                                    _port.Read(dataTemp,0, dataLength);
                                }
                                timeDifference = System.DateTime.Now - timeFlag;
                            }
                        }
                    _port.Write(datas, 0, datas.Length);
                    // Kept so ReadSync can resend this frame after switching the baud rate.
                    dataBuf = datas;
                }
                else
                {
                        try
                        {
                            // Pings before every TCP send; a failure throws PingError, and each
                            // ping attempt can take up to 1 s.
                            if (!Ping(_deviceIP))
                            {
                                throw new PconnIoException(PconnIoCode.PingError);
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    int dataLength;
                    dataLength = _client.Available;
                    DateTime timeFlag = System.DateTime.Now;
                    TimeSpan timeDifference = System.DateTime.Now - timeFlag;
                    // Same draining as on serial, but with a 2000 ms quiet window.
                    if (dataLength > 0)
                    {
                        while (timeDifference.TotalMilliseconds < 2000)
                        {
                            dataLength = _client.Client.Available;
                            if (dataLength > 0)
                            {
                                timeFlag = System.DateTime.Now;
                                byte[] dataTemp = new byte[dataLength];
                                _client.Client.Receive(dataTemp, dataTemp.Length, SocketFlags.None);
                            }
                            timeDifference = System.DateTime.Now - timeFlag;
                        }
                    }

                    // The whole array is sent as one Send call with no added framing.
                    _client.Client.Send(datas, datas.Length, SocketFlags.None);
                }
            }
            catch
            {
                throw;
            }
            
        }
        /// <summary>
        /// Ping检测网络是否连通
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <returns>true连通 false不连通</returns>
        private bool Ping(string ip)
        {
            // Sends up to two echo requests with a 1000 ms timeout, Don't Fragment set and a
            // 10-byte payload. It returns true if either one succeeds, and exceptions from Ping
            // are rethrown.
            bool pingable = false;
            try
            {
                Ping pinger = new Ping();
                PingOptions options = new PingOptions();
                options.DontFragment = true;
                string data = "Test Data!";
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                int timeout = 1000; // Timeout 时间，单位：毫秒
                PingReply reply = pinger.Send(ip, timeout, buffer, options);
                if (reply.Status == IPStatus.Success)
                {
                    pingable = true;
                }
                else if (pinger.Send(ip, timeout, buffer, options).Status == IPStatus.Success)
                {
                    pingable = true;
                }
                else
                {
                    pingable = false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return pingable;
        }

        /// <summary>
        /// 判断设备已连接
        /// </summary>
        /// <param name="str_ip"></param>
        /// <returns></returns>
        public int CheckDeviceStatus(string str_ip)
        {
            // One echo request with an empty payload and a 1200 ms timeout; it returns 1 on
            // success and 0 otherwise, and exceptions propagate.
            Ping ping = new Ping();
            PingOptions options = new PingOptions();
            string data = "";
            byte[] buffer = Encoding.UTF8.GetBytes(data);
            options.DontFragment = true;
            int timeout = 1200; //设置延时时间 ms 单位
            PingReply reply = ping.Send(str_ip, timeout, buffer, options);
            if (reply.Status == IPStatus.Success)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Unsupported here; OpenPort and ClosePort do this job for this class.
        /// </summary>
        public void Open()
        {
            throw new NotSupportedException();
        }

        public void Close()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            // Only the current transport is released. On TCP the client is nulled, so IsOpened
            // reports false and OpenPort builds a new one, and then the call waits 200 ms.
            if (_interfaceIsSerialPort)
            {
                _port?.Dispose();
            }
            else
            {
                _client?.Close();
                _client = null;
                Thread.Sleep(200);
            }
        }
    }
}
