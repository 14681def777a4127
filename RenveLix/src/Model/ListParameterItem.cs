/*
 * Exposes a list of RefModel as a bindable property. The constructor assigns an empty list through
 * the setter, and every later assignment raises a property-changed notification.
 */
using System.Collections.Generic;

namespace RenveLix.Model
{
    public class ListParameterItem : GalaSoft.MvvmLight.ObservableObject
    {
        private List<RefModel> refList;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ListParameterItem() {
            //实例化对象
            RefList = new List<RefModel>();
        }
        /// <summary>
        /// 参考数据
        /// </summary>
        public List<RefModel> RefList
        {
            get { return refList; }
            // Only replacing the whole list notifies; adding or removing items in a List raises no
            // change event.
            set { refList = value; RaisePropertyChanged(() => RefList); }
        }
    }
}
