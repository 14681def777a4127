using BoxPconn.RequestsResponse;
using System;
using System.IO;

namespace BoxPconn.COM
{
    /// <summary>
    /// 模拟Scan-IO设备
    /// </summary>
    public class AIOSiStream : IAIOStream
    {
        MemoryStream ss;
        bool isOpen = false;//Sistream open state.
        public void Close()
        {
            ss.Close();
            isOpen = false;
            Console.WriteLine("sistream Closed");
        }

        public void Open()
        {
            isOpen = true;
            Console.WriteLine("sistream Opened");
        }

        public bool IsOpened
        {
            get { return isOpen; }
        }

        /// <summary>
        /// 初始化数据流
        /// </summary>
        public AIOSiStream()
        {
            ss = new MemoryStream();
        }

        /// <summary>
        /// 同步读取设备数据
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public byte[] ReadSync(int length)
        {
            // MemoryStream.Read may return fewer bytes than requested, so the array is trimmed
            // to the count actually read.
            byte[] a = new byte[length];
            int read = ss.Read(a, 0, length);
            if (read < length)
                Array.Resize(ref a, read);
            return a;
        }

        /// <summary>
        /// 同步发送数据到设备
        /// </summary>
        /// <param name="datas"></param>
        public void SendSync(byte[] datas)
        {
            // The request is parsed but nothing is written to ss, so ReadSync returns zeros after
            // reaching the end of the stream.
            AIODefaultRequestPacket Packet = new AIODefaultRequestPacket();
            Packet.SetPacket(datas);
            DefaultRequest defaultRequest = new DefaultRequest();
            defaultRequest.SetPacket(Packet.Payload);
        }

        public void Dispose()
        {
            ss?.Dispose();
        }

        public void DiscardInBuffer()
        {
            throw new NotSupportedException();
        }
    }
}
