/*
 * Checks a device's reply packet in two stages and extracts its payload. DataBasicCheck validates
 * the transport framing (length field, status word, trailing CRC) and stores the packet, command
 * code and name; AppLayerHeaderCheck then validates the inner application header against those
 * stored values and, only on success, publishes the remaining bytes through ResponseLoad. The two
 * calls share state, so AppLayerHeaderCheck must follow a DataBasicCheck that returned DataRight.
 * Each failure comes back as a DataErrorType whose ErrorCode starts with the command name.
 */
using BoxPconn.Tools;
using GSDPro;
using LanguageSetting;
using NorverioTools;
using System;
using System.Linq;
using System.Text;

namespace JaltaRix.ViewModel
{
    //数据上传
    public class ScanDeviceUpLoadPacket
    {
        public ScanDeviceUpLoadPacket()
        {
            
        }
        uint CommandCode;
        string CommandName;//命令名称 for 上传错误代码

        byte[] Datas;

        public byte[] DatasIn
        {
            get
            {
                return Datas;
            }
        }
        byte[] responseLoad;
        public byte[] ResponseLoad
        {
            get
            {
                return responseLoad;
            }
        }


     
            //基本检查
            public DataErrorType DataBasicCheck(byte[] _dataIn, uint Cmd, string _dataName)
        {

            // Stored before any check, so they hold the latest packet even when the check fails.
            Datas = _dataIn;
            CommandCode = Cmd;
            CommandName = _dataName;
            DataErrorType errr = new DataErrorType { Basic = DataErrorBasicType.DataRight };
            //判断是否有数据
            //数据长度至少为10
            if (_dataIn.Count() < 10)
            {
                // Ten bytes is the smallest packet that holds the 4-byte length, the 4-byte status
                // and the 2-byte CRC read below.
                errr.Basic = DataErrorBasicType.LenghtError;
                errr.ErrorCode = _dataName+ string.Format(AIOStringInfo.TransmissionLayerLengthLow, _dataIn.Count().ToString(), "10");
                return errr;
            }

            //获取报文长度
            int length = BitConverter.ToInt32(_dataIn, 0);

            //数据包长度错误
            if (length != (_dataIn.Count() -4))
            {
                // The length field in bytes 0 to 3, read by BitConverter in the machine's byte
                // order, counts everything after itself: a 30-byte packet must carry 26.
                errr.Basic = DataErrorBasicType.LenghtError;
                errr.ErrorCode = _dataName + string.Format(AIOStringInfo.TransmissionLayerLengthLow, (_dataIn.Count() - 4).ToString(), length.ToString());
                return errr;
            }
            //数据包状态错误
            else if (!_dataIn.MyByteTakeSpecial(4, 4).ByteEquals(new byte[] { 0, 0, 0, 0 }))
            {
                errr.Basic = DataErrorBasicType.DataError;
                // The status bytes are handed to the error-text lookup in reverse order, while the
                // hex text lists them in packet order.
                byte[] bytes = new byte[] { _dataIn[7], _dataIn[6], _dataIn[5], _dataIn[4] };
                string errstr = _dataIn[4].ToString("X2") + " " + _dataIn[5].ToString("X2") + " " + _dataIn[6].ToString("X2") + " " + _dataIn[7].ToString("X2");
                errr.ErrorCode = _dataName + AIOStringInfo.TransmissionLayerErrorCode + PubFile._iSo15745Profile.GetErrorTextByErrorType(bytes, errstr);
                return errr;
            }

            //数据包CRC检查
            byte[] CRCResult = GetCRC(_dataIn.MyByteTakeSpecial(0, _dataIn.Count() - 2));
            // The CRC covers every byte but the last two and is compared with them in the order
            // GetCRC returns.
            if (!_dataIn.MyByteTakeSpecial(_dataIn.Count() - 2, 2).ByteEquals(CRCResult))
            {
                errr.Basic = DataErrorBasicType.CRCError;
                errr.ErrorCode = _dataName + String.Format(AIOStringInfo.TransmissionLayerCRCInconsistent, CRCResult[0].ToString("X2") + CRCResult[1].ToString("X2"), _dataIn[_dataIn.Count() - 2].ToString("X2") + _dataIn[_dataIn.Count() - 1].ToString("X2"));
                return errr;
            }
            return errr;
        }
        //上传命令应用层头校验
        public DataErrorType AppLayerHeaderCheck()
        {
            DataErrorType errr = new DataErrorType { Basic = DataErrorBasicType.DataRight };
            //排除已经基础检查后的数据,协议错误码（4）+ CommandCode（4）+ 长度（4）
            byte[] bytes = Datas.MyByteTakeSpecial(8, Datas.Count() - 10);
            //数据长度规定为12
            int headCount = bytes.Count();
            // bytes is the packet without its first 8 transport bytes and its 2 CRC bytes; the
            // application header needs 12 of them: error code in 0 to 3, command code in 4 to 7,
            // length in 8 to 11.
            if (headCount < 12)
            {
                errr.Basic = DataErrorBasicType.LenghtError;
                errr.ErrorCode = CommandName+ string.Format(AIOStringInfo.ApplicationLayerLengthLow, headCount.ToString(), "12");
                return errr;
            }
            //获取命令应用层长度
            int length = BitConverter.ToInt32(bytes, 8);

            //长度错误
            if (length != (bytes.Count() - 12))
            {
                // The application length counts the bytes after the 12-byte header: a 30-byte
                // packet gives 20 bytes here, so its length field must read 8.
                errr.Basic = DataErrorBasicType.LenghtError;
                errr.ErrorCode = CommandName + string.Format(AIOStringInfo.ApplicationLayerLengthInconsistent, (bytes.Count() - 12).ToString(), length.ToString());
                return errr;
            }
            //获取命令应用层错误码
            else if (!bytes.MyByteTakeSpecial(0, 4).ByteEquals(new byte[] { 0, 0, 0, 0 }))
            {
                errr.Basic = DataErrorBasicType.DataError;
                 // As in the transport check, the lookup gets the error bytes reversed while the
                 // text keeps packet order.
                 byte[] by = new byte[] { bytes[3], bytes[2], bytes[1], bytes[0] };
                string errstr = bytes[0].ToString("X2") + " " + bytes[1].ToString("X2") + " " + bytes[2].ToString("X2") + " " + bytes[3].ToString("X2");
                errr.ErrorCode = CommandName + AIOStringInfo.ApplicationLayerErrorCode + PubFile._iSo15745Profile.GetErrorTextByErrorType(by, errstr);
                return errr;
            }
            // The command code echoed in bytes 4 to 7 must match the code passed to
            // DataBasicCheck.
            if (BitConverter.ToUInt32(bytes, 4) != CommandCode)
            {
                errr.Basic = DataErrorBasicType.DataError;
                errr.ErrorCode = CommandName + String.Format(AIOStringInfo.ApplicationLayerCMDInconsistent, CommandCode.ToString("X2"),bytes[5].ToString("X2"));
                return errr;
            }
            else
            {
                // Only a fully valid header sets ResponseLoad; on any earlier return it keeps the
                // payload from the previous successful packet.
                responseLoad = bytes.MyByteTakeSpecial(12, bytes.Count() - 12);
            }
            return errr;
        }

        /// <summary>
        /// CRC.CRC16 gives the CRC high byte first. That is the order the packet's last two bytes
        /// are compared in.
        /// </summary>
        protected byte[] GetCRC(byte[] data)
        {
            //计算 CRC
            //转换crc值到byte数组
            byte[] CRCList = CRC.CRC16(data);
            return CRCList;
        }


        

    }
    /// <summary>
    /// 上传协议错误类型
    /// </summary>
    public enum DataErrorBasicType
    {
        /// <summary>
        /// 数据正确
        /// </summary>
        DataRight = 0,
        /// <summary>
        /// 长度错误
        /// </summary>
        LenghtError = 1,
        /// <summary>
        /// CRC错误
        /// </summary>
        CRCError = 2,
        /// <summary>
        /// 数据错误
        /// </summary>
        DataError = 3
    }
    /// <summary>
    /// 上传协议错误类型、错误码
    /// </summary>
    public class DataErrorType
    {
        /// <summary>
        /// DataRight means every check passed; ErrorCode is then left null.
        /// </summary>
        public DataErrorBasicType Basic;
        public string ErrorCode;
    }
}
