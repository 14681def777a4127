namespace RenveLix.Tools
{
    /// <summary>
    /// Text helpers of the address-map export.
    /// </summary>
    public static class BytesToolsHelper
    {
        /// <summary>
        /// Pads text on the right to totalWidth columns, a wide (e.g. Chinese) character taking two.
        /// </summary>
        public static string PadRightWhileDouble(string text, int totalWidth, char paddingChar)
        {
            int width = 0;
            foreach (char c in text ?? "")
            {
                width += c > 0xFF ? 2 : 1;
            }
            return width >= totalWidth ? text : text + new string(paddingChar, totalWidth - width);
        }
    }
}
