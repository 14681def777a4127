/*
 * Gathers every log entry published under MessagesManager.MainShowMessage into a bindable list,
 * oldest first.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight;

namespace RenveLix.ViewModel
{
    /// <summary>
    /// The log pane: every entry the program logs (MessagesManager.MainShowMessage), newest last.
    /// </summary>
    public class LogMessagesViewModel : ViewModelBase
    {
        public LogMessagesViewModel()
        {
            LogItems = new ObservableCollection<LogItem>();
            // The add is posted with BeginInvoke so the bound collection changes on the
            // dispatcher's thread; when Application.Current is null the entry is dropped.
            MessagesManager.Subscribe<LogItem>(MessagesManager.MainShowMessage, this, item =>
                Application.Current?.Dispatcher.BeginInvoke(new Action(() => LogItems.Add(item))));
        }

        public ObservableCollection<LogItem> LogItems { get; private set; }
    }
}
