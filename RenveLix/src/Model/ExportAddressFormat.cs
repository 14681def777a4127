namespace RenveLix.Model
{
    /// <summary>
    /// 匯出位置的地址格式
    /// </summary>
    public static class ExportAddressFormat
    {
        #region 地址格式
        /// <summary>
        /// 輸入點
        /// </summary>
        public static string _inputBit { set; get; }

        /// <summary>
        /// 輸出點
        /// </summary>
        public static string _outputBit { set; get; }

        /// <summary>
        /// 輸入暫存器
        /// </summary>
        public static string _inputWord { set; get; }

        /// <summary>
        /// 輸出暫存器
        /// </summary>
        public static string _outputWord { set; get; }
        #endregion
    }

}
