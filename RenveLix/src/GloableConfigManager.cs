using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace RenveLix
{
    /// <summary>
    /// The software settings, kept in GloableConfig.xml beside the program.
    /// </summary>
    public class GloableConfigManager
    {
        public static string ConfigPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GloableConfig.xml");

        public static GloableConfigManager Instance { get; private set; } = new GloableConfigManager();

        /// <summary>
        /// The string table that ProjectBill loads.
        /// </summary>
        public string CnifPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StringTable.txt");

        public string CurrentLanguage { get; set; } = "EN";

        public string Accent { get; set; } = "Blue";

        public string LanguageDir { get; set; } = "Language/";

        /// <summary>
        /// The folder of the device description files (ending with a separator, as callers join a
        /// file name to it); GsdFileName is the one loaded at start.
        /// </summary>
        public string GsdDir { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GSD") + Path.DirectorySeparatorChar;

        public string GsdFileName { get; set; } = "RemoteIO.gsd";

        /// <summary>
        /// The passwords of the updater's upgrade mode and of the manager and reseller roles.
        /// </summary>
        public string ForceUpdatePassword { get; set; } = "zp";

        public string ManagerPassword { get; set; } = "<admin_password>";

        public string ResellerPassword { get; set; } = "<reseller_password>";

        /// <summary>
        /// The languages the program offers (not read from the settings file).
        /// </summary>
        [XmlIgnore]
        public List<AioLanguage> Languages { get; } = new List<AioLanguage>
        {
            new AioLanguage { Language = "EN", LanguageName = "English" },
            new AioLanguage { Language = "CN", LanguageName = "中文" },
        };

        /// <summary>
        /// The role of this session; it starts as User and only a password raises it.
        /// </summary>
        [XmlIgnore]
        public OperationLevel operationLevel { get; set; }

        /// <summary>
        /// Reads the settings file; the defaults stay where there is none.
        /// </summary>
        public static void LoadConfig()
        {
            if (File.Exists(ConfigPath))
            {
                using (FileStream stream = File.OpenRead(ConfigPath))
                {
                    Instance = (GloableConfigManager)new XmlSerializer(typeof(GloableConfigManager)).Deserialize(stream);
                }
            }
        }

        public static void SaveConfig()
        {
            using (FileStream stream = new FileStream(ConfigPath, FileMode.Create))
            {
                new XmlSerializer(typeof(GloableConfigManager)).Serialize(stream, Instance);
            }
        }
    }
}
