/*
 * String-typed command type; its constructors forward either the text or a callback on text to the
 * base.
 */
using System;
using GalaSoft.MvvmLight.Command;

namespace RenveLix.Messages
{
    public class ShowErrorMessageCommand : CommandBase<string>
    {
        public ShowErrorMessageCommand(string message)
            : base(message)
        {
        }

        public ShowErrorMessageCommand(Action<string> action)
            : base(action)
        {
        }
    }
}
