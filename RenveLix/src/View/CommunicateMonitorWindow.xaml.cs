/*
 * Code-behind that only loads the window's XAML-defined content through InitializeComponent,
 * adding no handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using RenveLix.Tools;
using RenveLix.Controls;
using RenveLix.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MessageBox = System.Windows.Forms.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using LanguageSetting;

namespace RenveLix.View
{
    public partial class CommunicateMonitorWindow
    {
        public CommunicateMonitorWindow()
        {
            InitializeComponent();
        }
    }
}
