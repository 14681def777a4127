/*
 * String-typed command type whose two constructors forward the text or a text callback to the
 * base.
 */
using System;
using GalaSoft.MvvmLight.Command;

namespace RenveLix.Messages
{
    public class ShowHelpCommand : CommandBase<string>
    {
        public ShowHelpCommand(Action<string> action)
            : base(action)
        {
        }

        public ShowHelpCommand(string message)
            : base(message)
        {
        }
    }
}
