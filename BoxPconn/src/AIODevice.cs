/*
 * Gives callers one method per device command over a serial or network link. The constructor joins
 * a new AIOConnection to a new ComStream, and the port methods only pass through to that stream.
 * Every command method follows one pattern: it builds a request object and a matching response
 * object from its arguments and passes both to Connection.DoRequest, which sends the request and
 * fills the response from the reply. It then returns a value read from the response. The class
 * keeps no state between commands, so any order among them is left to the caller.
 */
using System;
using BoxPconn.Model;
using BoxPconn.RequestsResponse;

using BoxPconn.COM;

namespace BoxPconn
{
    public class AIODevice
    {
        /// <summary>
        /// The same stream object is shared with Connection, so closing or disposing it here also
        /// cuts off Connection.
        /// </summary>
        private ComStream comStream;
        public ComStream ComStream
        {
            get { return comStream; }
        }

        public AIODevice()
        {
            // Connection has to be given the stream before any command is sent, because DoRequest
            // throws when AioStream is null.
            Connection = new AIOConnection();
            comStream = new ComStream();
            Connection.AioStream = comStream;
        }

        public bool IsOpened { get { return comStream.IsOpened; } }

        public void OpenPort(string portName, string IP, bool interfaceIsSerialPort)
        {
            // All three arguments go to ComStream unchanged.
            comStream.OpenPort(portName, IP, interfaceIsSerialPort);


        }

        /// <summary>
        /// ClosePort and Dispose both act on the shared stream; whether a later OpenPort works
        /// after either one is decided inside ComStream.
        /// </summary>
        public void ClosePort()
        {
            comStream.ClosePort();
        }

        /// <summary>
        /// AIODevice does not implement IDisposable, so nothing calls this automatically; after
        /// Dispose the shared stream is gone for Connection as well.
        /// </summary>
        public void Dispose()
        {
            comStream.Dispose();
        }

        public AIOConnection Connection { get; private set; }

        /// <summary>
        /// 获取某个模块功能数据
        /// </summary>
        /// <param name="slotNum"></param>
        /// <returns></returns>
        public BladeIOFunctionDataStruct GetModuleFunctionInfo(uint slotNum, uint subSlotNum)
        {
            // Reads the function data of one slot and subslot; the parsed reply is exposed as
            // BladeIOFunctionData on the response.
            try
            {
                // slotNum and subSlotNum are passed unchanged to both the request and the response
                // constructors.
                FunctionReadRequest req = new FunctionReadRequest(slotNum, subSlotNum);

                FunctionReadResponse res = new FunctionReadResponse(slotNum, subSlotNum);

                // DoRequest blocks until the reply has arrived and passed both the transport
                // checks and the application checks, or it throws; the same holds for every
                // command below.
                Connection.DoRequest(req, res);

                return res.BladeIOFunctionData;

            }
            catch (Exception e)
            {

                // Passes the failure on to the caller, so none of these methods returns a partial
                // result.
                throw e;
            }
        }

        /// <summary>
        /// 获取模块基础数据
        /// </summary>
        /// <param name="slotNum"></param>
        /// <param name="moduleID"></param>
        /// <returns></returns>
        public BladeIOBasicInfoDataStruct GetModuleBasicInfo(uint slotNum, uint moduleID)
        {
            // The response is built from the same slot number and module ID as the request.
            try
            {
                BasicInfoReadRequest req = new BasicInfoReadRequest(slotNum, moduleID);

                BasicInfoReadResponse res = new BasicInfoReadResponse(slotNum, moduleID);

                Connection.DoRequest(req, res);

                return res.BladeIOBasicInfoData;

            }
            catch (Exception e)
            {

                throw e;
            }
        }

        /// <summary>
        /// 配置数据部分IO到设备
        /// </summary>
        public void WriteFunctionDatas(
            uint moduleCount,
            byte slotNum,
            uint moduleID,
            byte[] moduleUserName,

            uint subModuleCount,
            byte subSlotNum,
            uint subModuleID,
            byte[] subModuleUserName,

            uint moduleIB8Len,
            uint moduleIB16Len,
            uint moduleIB32Len,
            uint moduleIB64Len,

            uint moduleOB8Len,
            uint moduleOB16Len,
            uint moduleOB32Len,
            uint moduleOB64Len,

            uint configDataLength)
        {
            // Sends one module's function data. Every argument goes into the request, while the
            // response receives only the slot, ID and count values.
            try
            {

                FunctionWriteRequest req = new FunctionWriteRequest(
                    moduleCount,
                    slotNum,
                    moduleID,
                    moduleUserName,

                    subModuleCount,
                    subSlotNum,
                    subModuleID,
                    subModuleUserName,

                    moduleIB8Len,
                    moduleIB16Len,
                    moduleIB32Len,
                    moduleIB64Len,

                    moduleOB8Len,
                    moduleOB16Len,
                    moduleOB32Len,
                    moduleOB64Len,

                    configDataLength);


                // FunctionWriteResponse takes its arguments in a different order from the request
                // (slot, module ID, count, subslot, submodule ID), so edits here must follow that
                // constructor's own order.
                FunctionWriteResponse res = new FunctionWriteResponse(
                    slotNum,
                    moduleID,
                    moduleCount,
                    subSlotNum,
                    subModuleID);


                Connection.DoRequest(req, res);

            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// 写入配置数据完成指令
        /// </summary>
        public void WriteFunctionFinish(uint moduleCount)
        {
            // Only the module count is sent, and the response is built with the same count.
            try
            {
                FunctionWriteFinishRequest req = new FunctionWriteFinishRequest(moduleCount);

                FunctionWriteFinishResponse res = new FunctionWriteFinishResponse(moduleCount);

                Connection.DoRequest(req, res);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 读取模块配置数据
        /// </summary>
        /// <param name="slotNum"></param>
        /// <param name="moduleID"></param>
        /// <param name="subSlotNum"></param>
        /// <param name="subModuleID"></param>
        /// <param name="configDataLength"></param>
        /// <returns></returns>
        public byte[] GetConfigsDatas(
            uint slotNum,
            uint moduleID,
            uint subSlotNum,
            uint subModuleID,
            uint configDataLength)
        {
            // Unlike SetConfigsDatas, this method takes slot numbers as uint and orders its
            // parameters as slot, module ID, subslot, submodule ID.
            try
            {
                ConfigsReadRequest req = new ConfigsReadRequest(slotNum,
                    moduleID,
                    subSlotNum,
                    subModuleID
                    );
                // The expected configuration length goes only to the response and is not part of
                // the request.
                ConfigsReadResponse res = new ConfigsReadResponse(
                    slotNum,
                    moduleID,
                    subSlotNum,
                    subModuleID,
                    configDataLength);

                Connection.DoRequest(req, res);

                // ConfigDatas holds the data the response parsed from the reply payload.
                return res.ConfigDatas;

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 写模块配置数据
        /// </summary>
        /// <param name="slotNum"></param>
        /// <param name="moduleID"></param>
        /// <param name="subSlotNum"></param>
        /// <param name="subModuleID"></param>
        /// <param name="configDatas"></param>
        public void SetConfigsDatas(byte slotNum,
            byte subSlotNum,
            uint moduleID,
            uint subModuleID,
            byte[] configDatas
            )
        {
            // Here the parameter order is slot, subslot, module ID, submodule ID, and slot numbers
            // are bytes, which differs from GetConfigsDatas; callers must not assume the two
            // signatures line up.
            try
            {
                ConfigsWriteRequest req = new ConfigsWriteRequest(
                    slotNum,
                    subSlotNum,
                    moduleID,
                    subModuleID,
                    configDatas
                    );

                ConfigsWriteResponse res = new ConfigsWriteResponse(
                    slotNum,
                    subSlotNum,
                    moduleID,
                    subModuleID
                    );

                Connection.DoRequest(req, res);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 写配置完成指令
        /// </summary>
        public bool WriteConfigFinish()
        {
            // The finish reply is reduced to its NeedReset flag, which is returned to the caller.
            try
            {
                // Neither object takes arguments, so this command carries no data from the caller.
                ConfigsWriteFinishRequest req = new ConfigsWriteFinishRequest();

                ConfigsWriteFinishResponse res = new ConfigsWriteFinishResponse();

                Connection.DoRequest(req, res);

                return res.NeedReset;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 读模块IO数据区数据
        /// </summary>
        /// <param name="slotNum"></param>
        /// <param name="subSlotNum"></param>
        /// <param name="moduleID"></param>
        /// <param name="subModuleID"></param>
        /// <param name="moduleIB8Len"></param>
        /// <param name="moduleIB16Len"></param>
        /// <param name="moduleIB32Len"></param>
        /// <param name="moduleIB64Len"></param>
        /// <param name="moduleOB8Len"></param>
        /// <param name="moduleOB16Len"></param>
        /// <param name="moduleOB32Len"></param>
        /// <param name="moduleOB64Len"></param>
        /// <returns></returns>
        public ProcessData ReadProcessDatas(
            byte slotNum,
            byte subSlotNum,
            uint moduleID,
            uint subModuleID,
            uint moduleIB8Len,
            uint moduleIB16Len,
            uint moduleIB32Len,
            uint moduleIB64Len,
            uint moduleOB8Len,
            uint moduleOB16Len,
            uint moduleOB32Len,
            uint moduleOB64Len)
        {
            try
            {
                // Named arguments keep the twelve values matched to the constructor's parameters
                // even if its parameter order changes.
                ProcessDataReadRequest req = new ProcessDataReadRequest(slotNum: slotNum,
                       subSlotNum: subSlotNum,
                       moduleID: moduleID,
                       subModuleID: subModuleID,
                       moduleIB8Len: moduleIB8Len,
                       moduleIB16Len: moduleIB16Len,
                       moduleIB32Len: moduleIB32Len,
                       moduleIB64Len: moduleIB64Len,
                       moduleOB8Len: moduleOB8Len,
                       moduleOB16Len: moduleOB16Len,
                       moduleOB32Len: moduleOB32Len,
                       moduleOB64Len: moduleOB64Len);

                // The response receives the same twelve values as the request.
                ProcessDataReadResponse res=new ProcessDataReadResponse (slotNum: slotNum,
                       subSlotNum: subSlotNum,
                       moduleID: moduleID,
                       subModuleID: subModuleID,
                       moduleIB8Len: moduleIB8Len,
                       moduleIB16Len: moduleIB16Len,
                       moduleIB32Len: moduleIB32Len,
                       moduleIB64Len: moduleIB64Len,
                       moduleOB8Len: moduleOB8Len,
                       moduleOB16Len: moduleOB16Len,
                       moduleOB32Len: moduleOB32Len,
                       moduleOB64Len: moduleOB64Len);

                Connection.DoRequest(req, res);

                // Input and output come back together in one ProcessData object taken from the
                // response.
                return new ProcessData()
                {
                    InputDatas = res.Input,
                    OutputDatas = res.Output
                };

            }
            catch (Exception e)
            {
                throw e;
            }


        }

        /// <summary>
        /// 写模块IO数据区数据
        /// </summary>
        /// <param name="slotNum"></param>
        /// <param name="subSlotNum"></param>
        /// <param name="moduleID"></param>
        /// <param name="subModuleID"></param>
        /// <param name="moduleOB8Len"></param>
        /// <param name="moduleOB16Len"></param>
        /// <param name="moduleOB32Len"></param>
        /// <param name="moduleOB64Len"></param>
        /// <param name="outputData"></param>
        public void WriteProcessDatas(
            uint slotNum,
            uint subSlotNum,
            uint moduleID,
            uint subModuleID,
            uint moduleOB8Len,
            uint moduleOB16Len,
            uint moduleOB32Len,
            uint moduleOB64Len,
            byte[] outputData)
        {
            // Only the output lengths and outputData go to the request beyond the slot and ID
            // values; the response is built from the slot and ID values alone.
            try
            {
                // Named arguments tie each value to its parameter, as in ReadProcessDatas.
                ProcessDataWriteRequest req = new ProcessDataWriteRequest(
                    slotNum: slotNum,
                    subSlotNum: subSlotNum,
                    moduleID: moduleID,
                    subModuleID: subModuleID,
                    moduleOB8Len: moduleOB8Len,
                    moduleOB16Len: moduleOB16Len,
                    moduleOB32Len: moduleOB32Len,
                    moduleOB64Len: moduleOB64Len,
                    outputData: outputData
                    );

                ProcessDataWriteResponse res = new ProcessDataWriteResponse(
                    slotNum: slotNum,
                    subSlotNum: subSlotNum,
                    moduleID: moduleID,
                    subModuleID: subModuleID
                    );

                Connection.DoRequest(req, res);


            }
            catch (Exception e)
            {
                throw e;
            }


        }

        /// <summary>
        /// 重启设备命令
        /// </summary>
        public void RestartDevice()
        {
            // Sends the restart command with no arguments; the call returns once a valid reply has
            // been read.
            try
            {
                DeviceRestartRequest req = new DeviceRestartRequest();

                DeviceRestartResponse res = new DeviceRestartResponse();

                Connection.DoRequest(req, res);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Follows the same pattern as WriteFunctionFinish and sends only the module count.
        /// </summary>
        public void WriteFunctionStar(uint moduleCount)
        {
            try
            {
                FunctionWriteStarRequest req = new FunctionWriteStarRequest(moduleCount);

                FunctionWriteStarResponse res = new FunctionWriteStarResponse(moduleCount);

                Connection.DoRequest(req, res);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }

}
