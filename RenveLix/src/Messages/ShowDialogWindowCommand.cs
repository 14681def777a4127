/*
 * Command carrying a WPF Window, built from a Window or from an action taking one; neither
 * constructor adds logic beyond the base call.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace RenveLix.Messages
{
    public class ShowDialogWindowCommand : CommandBase<Window>
    {
        public ShowDialogWindowCommand(Action<Window> action)
            : base(action)
        {
        }

        public ShowDialogWindowCommand(Window message)
            : base(message)
        {
        }
    }
}
