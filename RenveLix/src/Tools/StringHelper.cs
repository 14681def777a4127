/*
 * Provides string extensions for file names and for text built around the full-width digit ０. The
 * file-name helpers test each character against Path.GetInvalidFileNameChars: one replaces the
 * offending characters and one collects them. The two Slot methods rewrite ０ and hyphens into a
 * bracketed form, and OrderPad left-pads a number to four digits.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;

namespace RenveLix.Tools
{
    /// <summary>
    /// 字串輔助擴充方法
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 轉換成有效的檔案名
        /// </summary>
        /// <param name="text"></param>
        /// <param name="replacement"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MakeValidFileName(this string text, string replacement = "_")
        {
            StringBuilder sb = new StringBuilder();
            var invalidChars = Path.GetInvalidFileNameChars();

            // text must not be null, because the foreach would throw. Each invalid character is
            // replaced by the whole replacement string, and a null replacement drops it. Example:
            // "a:b?.txt" becomes "a_b_.txt".
            foreach (var c in text)
            {
                if (invalidChars.Contains(c))
                {
                    sb.Append(replacement ?? "");
                }
                else
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 取得無效檔名的字元
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNoValidFileNameChars(this string text)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            StringBuilder sb = new StringBuilder();
            // Keeps only the invalid characters, in order and with repeats, so "a:b:c" gives "::"
            // and a valid name gives an empty string.
            foreach (var c in text)
            {
                if (invalidChars.Contains(c))
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SlotValidView(this string text)
        {
            if (text != null)
            {
                // Example: "1０3-4" becomes "1Ｗ3):4". Null input returns an empty string.
                return text.Replace("０", "Ｗ").Replace("-", "):") ?? "";
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SlotValidView_Sub(this string text)
        {
            if (text != null)
            {
                string str = "";
                // Input that is null, empty or only spaces returns an empty string.
                if (!(string.IsNullOrEmpty(text?.Trim(' '))))
                {
                    // Tokens containing ０ are split on it, and only tokens that give exactly two
                    // non-empty parts are used. Each part is parsed as an int and lowered by one,
                    // so "2０5" gives "(1:4)".
                    var items = text.Split(' ').Where(s => s.Contains("０")).Select(s => s.Split(new string[] { "０" }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            if (item.Length == 2)
                            {
                                int startIndex = Convert.ToInt32(item[0]) - 1;
                                int BlockCount = Convert.ToInt32(item[1]) - 1;
                                if (str != "")
                                {
                                    str = $"{str}({startIndex}:{BlockCount})";
                                }
                                else
                                {
                                    str = $"({startIndex}:{BlockCount})";
                                }
                            }
                        }
                    }

                    // The other tokens are each parsed as an int, lowered by one and appended
                    // after all the ０ groups, whatever their position in the input. So "3 2０5"
                    // yields "(1:4)(2)". A non-numeric token, or an empty one from a double space,
                    // makes Convert.ToInt32 throw.
                    var items2 = text.Split(' ').Where(s => !s.Contains("０")).Select(s => Convert.ToInt32(s)).ToArray();
                    if (items2 != null)
                    {
                        foreach (var item2 in items2)
                        {
                            int indx = item2 - 1;
                            if (str != "")
                            {
                                str = $"{str}({indx})";
                            }
                            else
                            {
                                str = $"({indx})";
                            }
                        }
                    }
                }
                return str?.Replace("-", "):"); ;
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string OrderPad(int fileNum)
        {
            // Example: 7 becomes "0007", while numbers of four or more digits are returned
            // unpadded.
            return fileNum.ToString().PadLeft(4, '0');
        }
    }
}
