/*
 * Builds the function-data read request for one slot and subslot; the payload is those two values
 * as four-byte words.
 */
using System;
using System.Linq;
using System.Text;
using BoxPconn.Tools;
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    public class FunctionReadRequest : AIODefRequest
    {
        /// <summary>
        /// Eight matches the two four-byte words that PayloadDatas produces. It is not derived from
        /// them, so it must be kept in step if the payload changes.
        /// </summary>
        public uint LoadDataLength = 0x8;

        /// <summary>
        /// 功能数据读取请求
        /// </summary>
        /// <param name="slotNum">插槽号</param>
        /// <param name="subSlotNum">子模块插槽号</param>
        public FunctionReadRequest(uint slotNum, uint subSlotNum)
        {
            SlotNum = slotNum;
            SubSlotNum = subSlotNum;

            PacketName = " " + AIOStringInfo.ReadFunctionData
                               + AIOStringInfo.Slot + SlotNum + "-" + SubSlotNum;
        }

        public override byte Cmd
        {
            get
            {
                return (byte)ApplicationCmd.AppCmdFunctionRead;
            }
        }

        public override byte[] PayloadDatas
        {
            get
            {
                // Slot first, then subslot, each in host byte order from BitConverter.
                return new byte[] { }
                     .Concat(BitConverter.GetBytes(SlotNum))
                     .Concat(BitConverter.GetBytes(SubSlotNum)).ToArray();
            }
        }

        public uint SlotNum { get; set; }

        public uint SubSlotNum { get; set; }
    }
}
