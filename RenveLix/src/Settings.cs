using System.Windows.Input;
using System.Windows.Media;

namespace RenveLix
{
    /// <summary>
    /// The roles of the firmware-update window; a password raises the role for the session.
    /// </summary>
    public enum OperationLevel
    {
        User,
        Reseller,
        Manager,
    }

    /// <summary>
    /// A language the program offers: Language is the settings' code, LanguageName what is shown.
    /// </summary>
    public class AioLanguage
    {
        public string Language { get; set; }
        public string LanguageName { get; set; }
    }

    /// <summary>
    /// The settings the configuration dialog reads its folders from.
    /// </summary>
    public class AioGloableConfig
    {
        public string GsdDir { get; } = GloableConfigManager.Instance.GsdDir;
    }

    /// <summary>
    /// One accent of the settings dialog; its command applies it.
    /// </summary>
    public class AccentColorMenuData
    {
        public string Name { get; set; }
        public Brush ColorBrush { get; set; }

        public ICommand ChangeAccentCommand
        {
            get { return new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ChangeAccent); }
        }

        private void ChangeAccent()
        {
            var style = MahApps.Metro.ThemeManager.DetectAppStyle(System.Windows.Application.Current);
            MahApps.Metro.ThemeManager.ChangeAppStyle(System.Windows.Application.Current, MahApps.Metro.ThemeManager.GetAccent(Name), style.Item1);
        }
    }
}
