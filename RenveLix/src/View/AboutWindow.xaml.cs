/*
 * Fills the about window from the shared TextInfoResource.CnifResource values when it is built.
 * Each contact field either shows its value with its label or collapses both, the website also
 * becomes a clickable link, and an optional logo file is loaded into the image. Clicking the link
 * opens the website through the shell, and the button closes the window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace RenveLix.View
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            // InitializeComponent must run first because it creates the named elements that
            // UpdataView writes to.
            InitializeComponent();
            UpdataView();
        }

        /// <summary>
        /// A text field is hidden when its value is empty after spaces are removed, so "  " becomes
        /// "" and collapses both the value and its label; other whitespace such as tabs is not
        /// removed and keeps the row visible.
        /// </summary>
        void UpdataView()
        {
            if (TextInfoResource.CnifResource.Company?.Replace(" ","") != "")
            {
                this.TbCompany.Text = TextInfoResource.CnifResource.Company;
                this.TbCompany.Visibility= Visibility.Visible;
                this.TbName_CompanyName.Visibility = Visibility.Visible;
            }
            else
            {
                this.TbCompany.Visibility = Visibility.Collapsed;
                this.TbName_CompanyName.Visibility = Visibility.Collapsed;
            }
            if (TextInfoResource.CnifResource.Tel?.Replace(" ", "") != "")
            {
                this.TbTel.Text= TextInfoResource.CnifResource.Tel;
                this.TbTel.Visibility = Visibility.Visible;
                this.TbName_CompanyTel.Visibility = Visibility.Visible;
            }
            else
            {
                this.TbTel.Visibility = Visibility.Collapsed;
                this.TbName_CompanyTel.Visibility = Visibility.Collapsed;
            }
            // Unlike the other fields, the website check also hides the row when the value is
            // null.
            if (!string.IsNullOrEmpty(TextInfoResource.CnifResource.Website?.Replace(" ", "")))
            {
                this.TbWebSite.Visibility = Visibility.Visible;
                this.TbName_CompanyWebsite.Visibility = Visibility.Visible;
                // The text is shown even when it does not parse as an absolute URI, in which case
                // the link keeps whatever target it already had.
                this.TbRun.Text = TextInfoResource.CnifResource.Website;
                // The link target is set only when the website string forms an absolute URI.
                Uri webUri;
                if (Uri.TryCreate(TextInfoResource.CnifResource.Website, UriKind.Absolute, out webUri))
                    this.BlogHl.NavigateUri = webUri;
            }
            else
            {
                this.TbWebSite.Visibility = Visibility.Collapsed;
                this.TbName_CompanyWebsite.Visibility = Visibility.Collapsed;
            }
            if (TextInfoResource.CnifResource.Address?.Replace(" ", "") != "")
            {
                this.TbAddress.Text = TextInfoResource.CnifResource.Address;
                this.TbName_CompanyAddress.Visibility = Visibility.Visible;
                this.TbAddress.Visibility = Visibility.Visible;
            }
            else
            {
                this.TbName_CompanyAddress.Visibility = Visibility.Collapsed;
                this.TbAddress.Visibility = Visibility.Collapsed;
            }
            if (TextInfoResource.CnifResource.ZipCode?.Replace(" ", "") != "")
            {
                this.TbZipCode.Text = TextInfoResource.CnifResource.ZipCode;
                this.TbName_CompanyZipCode.Visibility = Visibility.Visible;
                this.TbZipCode.Visibility = Visibility.Visible;
            }
            else
            {
                this.TbName_CompanyZipCode.Visibility = Visibility.Collapsed;
                this.TbZipCode.Visibility = Visibility.Collapsed;
            }
            if (TextInfoResource.CnifResource.Email?.Replace(" ", "") != "")
            {
                this.TbEmail.Text = TextInfoResource.CnifResource.Email;
                this.TbName_CompanyEmail.Visibility = Visibility.Visible;
                this.TbEmail.Visibility = Visibility.Visible;
            }
            else
            {
                this.TbName_CompanyEmail.Visibility = Visibility.Collapsed;
                this.TbEmail.Visibility = Visibility.Collapsed;
            }
            try
            {
                var logoPath = TextInfoResource.CnifResource.ImagePath;
                // The file is read fully into memory and decoded from a MemoryStream, so no handle
                // on the logo file stays open after ReadAllBytes returns.
                if (logoPath?.Replace(" ", "") != ""&& File.Exists(TextInfoResource.CnifResource.ImagePath))
                {
                    LoggerFactory.GetLogger().Debug($"LogoPath: {logoPath}");
                    byte[] ImageByteArray = File.ReadAllBytes(logoPath);
                    BitmapImage ABitmapImage = new BitmapImage();
                    ABitmapImage.BeginInit();
                    ABitmapImage.StreamSource = new MemoryStream(ImageByteArray);
                    // EndInit decodes the bytes, so a file that is not a readable image throws
                    // here and is handled by the catch below.
                    ABitmapImage.EndInit();
                    ImgLogo.Source = ABitmapImage;
                }
            }
            catch (Exception exp)
            {
                // Failures only go to the debug log, which leaves the logo as the XAML defines it
                // and keeps the text fields already filled.
                LoggerFactory.GetLogger().Debug( exp.Message);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BlogHl_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets the system open the website string with its default handler;
            // the raw string is passed, not the parsed NavigateUri.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(TextInfoResource.CnifResource.Website) { UseShellExecute = true });
        }
    }
}
