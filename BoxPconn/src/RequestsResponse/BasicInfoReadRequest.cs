/*
 * Requests a module's basic information with command 0x02, sending the slot number and the module
 * ID as two 4-byte values.
 */
using BoxPconn.Tools;
using LanguageSetting;
using System;
using System.Linq;
using System.Text;

namespace BoxPconn.RequestsResponse
{
    public class BasicInfoReadRequest : AIODefRequest
    {
        public override byte Cmd { get { return 0x02; } }
        public UInt32 LoadDataLength = 4;
        public BasicInfoReadRequest(UInt32 slotNum, UInt32 moduleID)
        {
            this.SlotNum = slotNum;
            this.ModuleID = moduleID;

            this.PacketName = " " + AIOStringInfo.ReadBasicInfoData +
                AIOStringInfo.Slot + " " + this.SlotNum.ToString();

        }

        /// <summary>
        /// Built fresh on each read, so later changes to SlotNum or ModuleID reach the next packet;
        /// the 8 payload bytes give a 16-byte application frame.
        /// </summary>
        public override byte[] PayloadDatas
        {
            get
            {
                return new byte[0]
                    .Concat(BitConverter.GetBytes(SlotNum))
                    .Concat(BitConverter.GetBytes(ModuleID))
                    .ToArray();
            }
        }

        public UInt32 SlotNum { get; set; }

        public UInt32 ModuleID { get; set; }
    }
}
