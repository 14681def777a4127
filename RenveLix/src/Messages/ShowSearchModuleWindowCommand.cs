/*
 * Another command typed on ISO15745Profile; its constructors give the base either a profile or a
 * callback that accepts one.
 */
using System;
using GalaSoft.MvvmLight.Command;
using GSDPro;

namespace RenveLix.Messages
{
    public class ShowSearchModuleWindowCommand : CommandBase<ISO15745Profile>
    {
        public ShowSearchModuleWindowCommand(ISO15745Profile message) : base(message)
        {
        }

        public ShowSearchModuleWindowCommand(Action<ISO15745Profile> action) : base(action)
        {
        }
    }
}
