using System.Collections.Generic;
using System.IO;

namespace CnifLibX
{
    /// <summary>
    /// The program's string table: one "code, tab, text" a line, read at start.
    /// </summary>
    public class ProjectBill
    {
        private static Dictionary<string, string> texts = new Dictionary<string, string>();

        public static string CurrentLanguage { get; set; }

        public static bool IsOem { get; set; }

        /// <summary>
        /// Loads the table at path; null when it cannot be read.
        /// </summary>
        public static ProjectBill ImportProject(string path, string name)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            Dictionary<string, string> table = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0)
                {
                    table[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            }
            texts = table;
            return new ProjectBill();
        }

        /// <summary>
        /// The text of code, or fallback when the table has none.
        /// </summary>
        public static string GetCharInfo(string code, string fallback)
        {
            string text;
            return texts.TryGetValue(code, out text) ? text : fallback;
        }
    }
}
