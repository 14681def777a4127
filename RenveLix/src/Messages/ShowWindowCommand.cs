/*
 * Command typed on a WPF Window; constructors pass either the window or an action on a window to
 * the base.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace RenveLix.Messages
{
    public class ShowWindowCommand : CommandBase<Window>
    {
        public ShowWindowCommand(Action<Window> action)
            : base(action)
        {
        }

        public ShowWindowCommand(Window message)
            : base(message)
        {
        }
    }
}
