/*
 * Wraps an AioModuleInfo as a tree node. Slot 0 gets one icon and every other slot another.
 * NodeName reads and writes the module's ModuleName directly.
 */
using IUpdateLib;

namespace RenveLix.ViewModel
{
    public class UpdateTreeNode : BaseNodeViewModel
    {
        private AioModuleInfo _aioModuleInfo;

        public UpdateTreeNode(AioModuleInfo aioModuleInfo)
        {
            _aioModuleInfo = aioModuleInfo;

            if (_aioModuleInfo.SlotNumber == 0)
            {
                this.Icon = ImageToken.CmOr16;
            }
            else
            {
                this.Icon = ImageToken.DeviceClosedOr16;
            }
            this._selectObject = aioModuleInfo;

            // The tooltip is copied once, so a later rename through NodeName does not change it.
            this.ToolTip = aioModuleInfo.ModuleName;

        }


        public override string NodeName
        {
            get { return _aioModuleInfo.ModuleName; }
            set
            {
                _aioModuleInfo.ModuleName = value;
            }
        } 
        /// <summary>
        /// Set only in the constructor to the wrapped module.
        /// </summary>
        private readonly object _selectObject;
        public object SelectObject
        {
            get { return _selectObject; }
        }
    }
}
