/*
 * String-typed command type whose two constructors forward either the text or a callback on text
 * to the base.
 */
using System;
using GalaSoft.MvvmLight.Command;

namespace RenveLix.Messages
{
    public class CreateNewBoxVMShowErrMessage : CommandBase<string>
    {
        public CreateNewBoxVMShowErrMessage(Action<string> action)
            : base(action)
        {
        }

        public CreateNewBoxVMShowErrMessage(string message)
            : base(message)
        {
        }
    }
}
