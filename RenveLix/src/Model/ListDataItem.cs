/*
 * Holds two observable collections of DataItemObject, one for upload data and one for local data.
 * The constructor creates both empty, so neither starts out null.
 */
using System.Collections.ObjectModel;

namespace RenveLix.Model
{
    public class ListDataItem
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ListDataItem()
        {
            //实例化对象
            DataItemList = new ObservableCollection<DataItemObject>();
            // Both setters are public, so callers may later swap in a different collection.
            DataItemListLocal = new ObservableCollection<DataItemObject>();
        }
        /// <summary>
        /// 上传数据
        /// </summary>
        public ObservableCollection<DataItemObject> DataItemList { get; set; }
        /// <summary>
        /// 本地数据
        /// </summary>
        public ObservableCollection<DataItemObject> DataItemListLocal { get; set; }
    }
}
