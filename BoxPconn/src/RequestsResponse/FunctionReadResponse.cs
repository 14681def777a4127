/*
 * Parses the function-data read reply. The PayloadDatas setter converts a payload of exactly the
 * BladeIOFunctionDataStruct size into that struct through StructHelper. It then checks that the
 * struct's slot and subslot are the ones the constructor was given. A size or identifier mismatch
 * throws, with PacketName leading the message.
 */
using System;
using System.Linq;
using BoxPconn.Model;
using BoxPconn.Tools;
using LanguageSetting;

namespace BoxPconn.RequestsResponse
{
    public class FunctionReadResponse : AIODefResponse
    {
        /// <summary>
        /// 功能数据读取响应
        /// </summary>
        /// <param name="slotNum">插槽号</param>
        /// <param name="subSlotNum">子模块插槽号</param>
        public FunctionReadResponse(uint slotNum, uint subSlotNum)
        {
            SlotNum = slotNum;
            SubSlotNum = subSlotNum;

            PacketName = " " + AIOStringInfo.ReadFunctionData
                               + AIOStringInfo.Slot + SlotNum + "-" + SubSlotNum;

            // Default struct until a payload is accepted.
            BladeIOFunctionData = new BladeIOFunctionDataStruct();
        }

        public override byte Cmd
        {
            get { return (byte)ApplicationCmd.AppCmdFunctionRead; }
        }

        public override byte[] PayloadDatas
        {
            set
            {
                byte[] vLoadData = value;

                int structLen = StructHelper.GetStructSize(typeof(BladeIOFunctionDataStruct));
                // Conversion is only attempted on an exact size match, so the struct is never
                // built from a short or long payload.
                if (vLoadData.Count() != structLen)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.LoadLengthNotMatch, structLen, vLoadData.Count()));

                byte[] vRealLoadData = vLoadData.ToArray();

                BladeIOFunctionData = StructHelper.ByteToStuct<BladeIOFunctionDataStruct>(vRealLoadData);

                // BladeIOFunctionData has already been replaced before these checks, so after a
                // throw it holds the rejected reply's values.
                if (BladeIOFunctionData.SlotNum != SlotNum)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.SlotNumNotMatch, SlotNum, BladeIOFunctionData.SlotNum));

                if (BladeIOFunctionData.SubSlotNum != SubSlotNum)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.SubSlotNumNotMatch, SubSlotNum, BladeIOFunctionData.SubSlotNum));
            }
        }

        public BladeIOFunctionDataStruct BladeIOFunctionData { get; set; }

        public uint SlotNum { get; set; }

        public uint SubSlotNum { get; set; }
    }
}
