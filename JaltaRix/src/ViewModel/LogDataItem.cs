/*
 * Holds one log line: its message text and its LogType.
 */
using GalaSoft.MvvmLight;

namespace JaltaRix.ViewModel
{
    public class LogDataItem 
    {
        #region 定义
        public string Message { get; set; }
        public LogType Logtype { get; set; }
        #endregion
    }
}
