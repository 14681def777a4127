/*
 * Command typed on string; each constructor hands the base either the text or an action that
 * consumes text.
 */
using System;
using GalaSoft.MvvmLight.Command;

namespace RenveLix.Messages
{
    public class ShowHardwareManualCommand : CommandBase<string>
    {
        public ShowHardwareManualCommand(Action<string> action)
            : base(action)
        {
        }

        public ShowHardwareManualCommand(string message)
            : base(message)
        {
        }
    }
}
