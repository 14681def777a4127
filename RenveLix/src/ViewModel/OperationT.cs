/*
 * Pairs an enum value name, used to match resource entries, with its OperationType. It is a plain
 * holder without change notification.
 */
using IUpdateLib;

namespace RenveLix.ViewModel
{
    public class OperationT
    {
        private string enumValueName;

        /// <summary>
        /// Enum枚举值的名称，用于其它资源文件配对
        /// </summary>
        public string EnumValueName
        {
            get { return enumValueName; }
            set { enumValueName = value; }
        }

        private OperationType _operationType;
        public OperationType OperationType
        {
            get { return _operationType; }
            set { _operationType = value; }
        }



    }
}
