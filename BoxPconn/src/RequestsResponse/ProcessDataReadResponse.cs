/*
 * Parses the reply to command 8 for a module whose area lengths are given to the constructor. The
 * constructor pads the 8-bit byte counts up to a multiple of 4 and the 16-bit counts up to an even
 * number, because the reply lays out each of those blocks on 4-byte boundaries. The payload setter
 * uses the padded sizes to compute the expected length, checks the slot, subslot, module IDs and
 * alarm code, and then copies only the unpadded bytes into Input and Output. Any mismatch throws
 * an exception whose message starts with PacketName.
 */
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    public class ProcessDataReadResponse : AIODefResponse
    {
        public UInt32 SlotNum;
        public UInt32 SubSlotNum;
        public UInt32 ModuleID;
        public UInt32 SubModuleID;
        public UInt32 ModuleIB8Len;
        public UInt32 ModuleIB16Len;
        public UInt32 ModuleIB32Len;
        public UInt32 ModuleIB64Len;
        public UInt32 ModuleOB8Len;
        public UInt32 ModuleOB16Len;
        public UInt32 ModuleOB32Len;
        public UInt32 ModuleOB64Len;
        /// <summary>
        /// Padded sizes: the 8-bit lengths rounded up to a multiple of 4 bytes, and the 16-bit
        /// counts rounded up to even so the block fills whole 4-byte words.
        /// </summary>
        private UInt32 ModuleIB8LenTo4;
        private UInt32 ModuleIB16LenTo4;
        private UInt32 ModuleOB8LenTo4;
        private UInt32 ModuleOB16LenTo4;
        /// <summary>
        /// Start empty so the Concat calls work when an 8-bit or 16-bit block is absent.
        /// </summary>
        public byte[] Input { get; set; } = new byte[0];
        public byte[] Output { get; set; } = new byte[0];

        public override byte Cmd
        {
            get { return 8; }
        }
        public override byte[] PayloadDatas
        {
            set
            {
                // A 52-byte header plus the padded blocks. With IB8 3, IB16 1, IB32 1 and the rest
                // 0, that is 52 + 4 + 2*2 + 4 = 64.
                UInt32 replayLen = (uint)52 + ModuleIB8LenTo4 + ModuleOB8LenTo4 + (ModuleIB16LenTo4 + ModuleOB16LenTo4) * 2 + (ModuleIB32Len + ModuleOB32Len) * 4 + (ModuleIB64Len + ModuleOB64Len) * 8;
                var payloadData = value;
                if ((UInt32)payloadData.Count() != replayLen)
                {
                    throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.LoadLengthNotMatch, replayLen.ToString(), payloadData.Count().ToString()));
                }
                // Only the byte at offset 0, and later offset 4, is compared with the slot and
                // subslot numbers.
                if (payloadData[0] != SlotNum)
                {
                    throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.SlotNumNotMatch, SlotNum.ToString(), payloadData[0].ToString()));
                }
                if (payloadData[4] != SubSlotNum)
                {
                    throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.SubSlotNumNotMatch, SubSlotNum.ToString(), payloadData[4].ToString()));
                }
                // Module and submodule IDs are compared as full UInt32 values at offsets 8 and 12.
                if (BitConverter.ToUInt32(payloadData, 8) != ModuleID)
                {
                   throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.ModuleIDNotMatch, "0x" + ModuleID.ToString("X8"), "0x" + BitConverter.ToUInt32(payloadData, 8).ToString("X8")));
                }
                if (BitConverter.ToUInt32(payloadData, 12) != SubModuleID)
                {
                    throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.SubModuleIDNotMatch, SubModuleID.ToString("X8"), BitConverter.ToUInt32(payloadData, 12).ToString("X8")));
                }
                // A nonzero alarm word at offset 16 throws, so Input and Output are filled only
                // when it is 0; bytes 20 to 51 are not read.
                AlarmCode = BitConverter.ToUInt32(payloadData, 16);
                if (AlarmCode > 0)
                {
                    throw new Exception(PacketName + LanguageSetting.AIOStringInfo.ModuleAlarmCode + " 0x" + AlarmCode.ToString("X8"));
                }
                int index = 52;
                if (ModuleIB8Len > 0)
                {
                    // Copies the real byte count but moves past the padded one. With IB8 3, bytes
                    // 52 to 54 are taken and index moves to 56.
                    Input = payloadData.Skip(index).Take((int)ModuleIB8Len).ToArray();
                }
                index += (int)ModuleIB8LenTo4;
                if (ModuleIB16Len > 0)
                {
                    int readOneLen = (int)ModuleIB16Len * 2;
                    Input = Input.Concat(payloadData.Skip(index).Take(readOneLen)).ToArray();
                }
                index += (int)ModuleIB16LenTo4 * 2;
                // 32-bit and 64-bit values need no padding, so both blocks are taken in one span.
                Input = Input.Concat(payloadData.Skip(index).Take((int)ModuleIB32Len * 4 + (int)ModuleIB64Len * 8)).ToArray();
                index = index + (int)ModuleIB32Len * 4 + (int)ModuleIB64Len * 8;

                // Output blocks follow the input blocks with the same layout and padding.
                if (ModuleOB8Len > 0)
                {
                    Output = payloadData.Skip(index).Take((int)ModuleOB8Len).ToArray();
                }
                index += (int)ModuleOB8LenTo4;
                if (ModuleOB16Len > 0)
                {
                    int readOneLen = (int)ModuleOB16Len * 2;
                    Output = Output.Concat(payloadData.Skip(index).Take(readOneLen)).ToArray();
                }
                index += (int)ModuleOB16LenTo4 * 2;
                Output = Output.Concat(payloadData.Skip(index).Take((int)ModuleOB32Len * 4 + (int)ModuleOB64Len * 8)).ToArray();
            }
        }

        public ProcessDataReadResponse(UInt32 slotNum, UInt32 subSlotNum, UInt32 moduleID, UInt32 subModuleID, UInt32 moduleIB8Len, UInt32 moduleIB16Len, UInt32 moduleIB32Len, UInt32 moduleIB64Len, UInt32 moduleOB8Len, UInt32 moduleOB16Len, UInt32 moduleOB32Len, UInt32 moduleOB64Len)
        {
            SlotNum = slotNum;
            SubSlotNum = subSlotNum;
            ModuleID = moduleID;
            SubModuleID = subModuleID;
            ModuleIB8Len = moduleIB8Len;
            ModuleIB16Len = moduleIB16Len;
            ModuleIB32Len = moduleIB32Len;
            ModuleIB64Len = moduleIB64Len;
            ModuleOB8Len = moduleOB8Len;
            ModuleOB16Len = moduleOB16Len;
            ModuleOB32Len = moduleOB32Len;
            ModuleOB64Len = moduleOB64Len;
            // For example, IB8 5 pads to 5 + (4 - 1) = 8, while 8 stays 8.
            if (ModuleIB8Len % 4 == 0)
            {
                ModuleIB8LenTo4 = ModuleIB8Len;
            }
            else
            {
                ModuleIB8LenTo4 = ModuleIB8Len + (4 - ModuleIB8Len % 4);
            }

            if (ModuleOB8Len % 4 == 0)
            {
                ModuleOB8LenTo4 = ModuleOB8Len;
            }
            else
            {
                ModuleOB8LenTo4 = ModuleOB8Len + (4 - ModuleOB8Len % 4);
            }

            // An odd count such as 3 becomes 4, that is 8 bytes, which fills two whole 4-byte
            // words.
            if (ModuleIB16Len % 2 == 0)
            {
                ModuleIB16LenTo4 = ModuleIB16Len;
            }
            else
            {
                ModuleIB16LenTo4 = ModuleIB16Len + 1;
            }

            if (ModuleOB16Len % 2 == 0)
            {
                ModuleOB16LenTo4 = ModuleOB16Len;
            }
            else
            {
                ModuleOB16LenTo4 = ModuleOB16Len + 1;
            }
            PacketName =" " + LanguageSetting.AIOStringInfo.ReadProcessData + LanguageSetting.AIOStringInfo.Slot + SlotNum.ToString() + "-" + SubSlotNum.ToString();
        }

        public UInt32 AlarmCode { get; set; }
    }
}
