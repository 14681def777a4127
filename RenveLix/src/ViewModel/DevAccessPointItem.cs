/*
 * Holds one device access point entry, built by CreateNewBoxIOWinVM from the GSD profile and shown
 * in its selection list. The properties raise no change notifications, so edits made after binding
 * are not reported to the view.
 */
namespace RenveLix.ViewModel
{
    public class DevAccessPointItem
    {
        private string _displayName;

        /// <summary>
        /// 界面显示名称
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }
        private string _displayDescription;

        /// <summary>
        /// 界面显示描述
        /// </summary>
        public string DisplayDescription
        {
            get { return _displayDescription; }
            set { _displayDescription = value; }
        }
        private string _itemID;

        /// <summary>
        /// 物品编号
        /// </summary>
        public string ItemID
        {
            get { return _itemID; }
            set { _itemID = value; }
        }

        /// <summary>
        /// When false, the dialog forces the serial interface and refuses Ethernet for this item.
        /// </summary>
        private bool _configTCP;

        public bool ConfigTCP
        {
            get { return _configTCP; }
            set { _configTCP = value; }
        }

    }
}
