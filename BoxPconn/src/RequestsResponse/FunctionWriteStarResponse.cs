/*
 * Response to command 0x0D. Its payload setter accepts only exactly 4 bytes and stores them as a
 * UInt32 in ModuleMAXCount; any other length throws with PacketName and the expected and actual
 * counts.
 */
using System;
using System.Linq;

namespace BoxPconn.RequestsResponse
{
    public class FunctionWriteStarResponse : AIODefResponse
    {

        public override byte Cmd
        {
            get
            {
                return 0x0D;
            }
        }
        public FunctionWriteStarResponse(UInt32 moduleCount)
        {
            PacketName = " " + LanguageSetting.AIOStringInfo.WriteFunctionDataStart;
        }

        public override byte[] PayloadDatas
        {
            set
            {
                byte[] data = value;
                byte cmd = data[0];
                int lengh = data.Count();
                if (lengh != 4)
                {
                    throw new Exception(PacketName + string.Format(LanguageSetting.AIOStringInfo.LoadLengthNotMatch, "4", lengh.ToString()));
                }
                // Read in the machine's byte order; on little-endian, bytes 10 00 00 00 give 16.
                ModuleMAXCount = BitConverter.ToUInt32(data, 0);
            }
        }

        public UInt32 ModuleMAXCount { get; set; }
    }
}
