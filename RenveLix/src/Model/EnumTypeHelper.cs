/*
 * Extension methods that map the GSDPro data type enums to their byte sizes, giving 1, 2, 4 or 8
 * for the fixed-width integer and floating-point types.
 */
using System.Runtime.CompilerServices;
using GSDPro;

namespace RenveLix.Model
{
    /// <summary>
    /// 枚举助手类
    /// </summary>
    public static class EnumTypeHelper
    {
        /// <summary>
        /// 获取数据项长度
        /// </summary>
        /// <param name="itemTypeEnum"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetLength(this DataItemTypeEnum itemTypeEnum)
        {
            // Signed and unsigned types of the same width share a size, so Integer32 and
            // Unsigned32 both give 4.
            switch (itemTypeEnum)
            {
                case DataItemTypeEnum.Integer8:
                    return 1;
                case DataItemTypeEnum.Integer16:
                    return 2;
                case DataItemTypeEnum.Integer32:
                    return 4;
                case DataItemTypeEnum.Integer64:
                    return 8;
                case DataItemTypeEnum.Unsigned8:
                    return 1;
                case DataItemTypeEnum.Unsigned16:
                    return 2;
                case DataItemTypeEnum.Unsigned32:
                    return 4;
                case DataItemTypeEnum.Unsigned64:
                    return 8;
                case DataItemTypeEnum.Float32:
                    return 4;
                case DataItemTypeEnum.Float64:
                    return 8;
                // Any enum value not listed falls through to 2 bytes rather than raising an error.
                default: return 2;
            }
        }

        /// <summary>
        /// 获取记录集数据参考类型长度
        /// </summary>
        /// <param name="recordDataRefTypeEnum"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetEnumLength(this RecordDataRefTypeEnum recordDataRefTypeEnum)
        {
            // Uses the same widths as GetLength for the numeric types and adds BitArea,
            // VisibleString and OctetString, each of which gives 1.
            switch (recordDataRefTypeEnum)
            {
                case RecordDataRefTypeEnum.BitArea:
                    return 1;
                case RecordDataRefTypeEnum.Integer8:
                    return 1;
                case RecordDataRefTypeEnum.Integer16:
                    return 2;
                case RecordDataRefTypeEnum.Integer32:
                    return 4;
                case RecordDataRefTypeEnum.Integer64:
                    return 8;
                case RecordDataRefTypeEnum.Unsigned8:
                    return 1;
                case RecordDataRefTypeEnum.Unsigned16:
                    return 2;
                case RecordDataRefTypeEnum.Unsigned32:
                    return 4;
                case RecordDataRefTypeEnum.Unsigned64:
                    return 8;
                case RecordDataRefTypeEnum.Float32:
                    return 4;
                case RecordDataRefTypeEnum.Float64:
                    return 8;
                case RecordDataRefTypeEnum.VisibleString:
                    return 1;
                case RecordDataRefTypeEnum.OctetString:
                    return 1;

                // Any other value is treated as 2 bytes, as in GetLength.
                default: return 2;
            }
        }
    }
}
