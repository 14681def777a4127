/*
 * Decodes the reply to a module basic-information read, sent under command 0x02. The constructor
 * records the slot and module ID that were requested. The PayloadDatas setter converts the
 * received payload into a BladeIOBasicInfoDataStruct and checks it against those values. A wrong
 * size, slot or module ID throws, and PacketName starts the message.
 */
using BoxPconn.Model;
using BoxPconn.Tools;
using LanguageSetting;
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    /// <summary>
    /// 模组基础信息读取响应
    /// </summary>
    public class BasicInfoReadResponse : AIODefResponse
    {
        /// <summary>
        /// 模组基础信息读取响应 构造函数
        /// </summary>
        /// <param name="slotNum">插槽号</param>
        /// <param name="moduleID">模组ID</param>
        public BasicInfoReadResponse(uint slotNum, uint moduleID)
        {
            SlotNum = slotNum;
            ModuleID = moduleID;
            PacketName = " " + AIOStringInfo.ReadBasicInfoData
                               + AIOStringInfo.Slot + SlotNum;

            // Starts as a default struct, so the property has a value before any payload is set.
            BladeIOBasicInfoData = new BladeIOBasicInfoDataStruct();
        }

        public override byte Cmd
        {
            get { return 0x02; }
        }

        public override byte[] PayloadDatas
        {
            set
            {
                byte[] vLoadData = value;

                byte vSuccessFlg = vLoadData[0];

                // The payload must be exactly the struct's size, so a shorter or longer payload
                // throws before any conversion is tried.
                int structLen = StructHelper.GetStructSize(typeof(BladeIOBasicInfoDataStruct));
                if (vLoadData.Count() != structLen)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.LoadLengthNotMatch, structLen, vLoadData.Count()));

                byte[] vRealLoadData = vLoadData.ToArray();

                BladeIOBasicInfoData = StructHelper.ByteToStuct<BladeIOBasicInfoDataStruct>(vRealLoadData);

                // The slot is compared first, then the module ID. BladeIOBasicInfoData has already
                // been replaced when either check throws.
                if (BladeIOBasicInfoData.SlotNum != SlotNum)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.SlotNumNotMatch, SlotNum, BladeIOBasicInfoData.SlotNum));

                if (BladeIOBasicInfoData.ModuleID != ModuleID)
                    throw new Exception(PacketName + string.Format(AIOStringInfo.ModuleIDNotMatch, ModuleID, BladeIOBasicInfoData.ModuleID));
            }
        }

        public BladeIOBasicInfoDataStruct BladeIOBasicInfoData { get; set; }

        public uint SlotNum { get; set; }

        public uint ModuleID { get; set; }
    }
}
