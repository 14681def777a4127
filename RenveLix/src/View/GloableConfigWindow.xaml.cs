using System;
using System.Windows;
using System.Windows.Controls;

namespace RenveLix.View {
    /// <summary>
    /// GloableConfigWindow.xaml 的交互逻辑
    /// </summary>
    [AioDisplay("Configs")]
    public partial class GloableConfigWindow : Window {
        public GloableConfigWindow() {
            InitializeComponent();
            this.CmbLanguage.ItemsSource = GloableConfigManager.Instance.Languages;
            this.CmbLanguage.DisplayMemberPath = "LanguageName";
            // SelectedValue holds the language code, which is compared with CurrentLanguage, while
            // the name is what is shown.
            this.CmbLanguage.SelectedValuePath = "Language";
            this.CmbLanguage.SelectedValue = GloableConfigManager.Instance.CurrentLanguage;
            this.TbCnifPath.Text = GloableConfigManager.Instance.CnifPath;
            this.TbGsdPath.Text = GloableConfigManager.Instance.GsdFileName;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e) {

            // This is null if nothing is selected, for example when CurrentLanguage matches no
            // entry in Languages; the saved language then stays.
            string oldLanguage = this.CmbLanguage.SelectedValue?.ToString();

            // The config is saved only when the language changed. The log message asks for a
            // restart, so the new language does not take effect in the running session.
            if (oldLanguage != null && !oldLanguage.Equals(GloableConfigManager.Instance.CurrentLanguage)) {
                GloableConfigManager.Instance.CurrentLanguage = this.CmbLanguage.SelectedValue.ToString();
                try {
                    GloableConfigManager.SaveConfig();
                    LoggerFactory.GetLogger().Info(string.Format(LanguageSetting.AIOStringInfo.MsgConfigCurrentLanguage, (this.CmbLanguage.SelectedItem as AioLanguage).LanguageName));
                    LoggerFactory.GetLogger().Info(LanguageSetting.AIOStringInfo.MsgConfigNeedStart);
                } catch (Exception ex) {
                    LoggerFactory.GetLogger().Error(ex.Message, ex);
                }
            }

            this.Close();
        }
    }
}
