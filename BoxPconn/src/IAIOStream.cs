using System;

namespace BoxPconn
{
    /// <summary>
    /// Stream實現該接口
    /// </summary>
    public interface IAIOStream:IDisposable
    {
        //串口是否打开
        bool IsOpened { get; }
        //打开串口
        void Open();
        //关闭串口
        void Close();
        //发送
        void SendSync(byte[] datas);
        //读取
        byte[] ReadSync(int length);
        //清除读缓存
        void DiscardInBuffer();
    }
}
