/*
 * Command type holding a string payload; both constructors hand their argument, the text or an
 * action consuming it, unchanged to the base class.
 */
using System;
using GalaSoft.MvvmLight.Command;

namespace RenveLix.Messages
{
    /// <summary>
    /// Create New Project Command
    /// </summary>
    public class CreateNewProjectCommand : CommandBase<string>
    {
        public CreateNewProjectCommand(Action<string> action)
            : base(action)
        {
        }

        public CreateNewProjectCommand(string message)
            : base(message)
        {
        }
    }
}
