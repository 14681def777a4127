/*
 * Holds a module name and a picture name. Each is kept in a private field behind a public property
 * whose getter and setter pass the value through unchanged, with no validation and no change
 * notification.
 */
namespace RenveLix.Model
{
    /// <summary>
    /// 图片信息实体类
    /// </summary>
    public class PicModel 
    {
        /// <summary>
        /// 模块名称
        /// </summary>
        private string _moduleName;
        /// <summary>
        /// 模块名称
        /// </summary>
        public string ModuleName
        {
            get
            {
                return _moduleName;
            }
            set
            {
                _moduleName = value;
            }
        }

        /// <summary>
        /// 图片名称
        /// </summary>
        private string _picName;
        /// <summary>
        /// 图片名称
        /// </summary>
        public string PicName
        {
            get
            {
                return _picName;
            }
            set
            {
                _picName = value;
            }
        }

    }
}
