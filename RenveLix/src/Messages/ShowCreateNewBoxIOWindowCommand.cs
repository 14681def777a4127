/*
 * Command typed on an ISO15745Profile payload; each constructor forwards either the profile or a
 * profile-consuming callback to the base.
 */
using GSDPro;
using GalaSoft.MvvmLight.Command;
using System;

namespace RenveLix.Messages
{
    public class ShowCreateNewBoxIOWindowCommand : CommandBase<ISO15745Profile>
    {
        public ShowCreateNewBoxIOWindowCommand(ISO15745Profile message) : base(message)
        {
        }

        public ShowCreateNewBoxIOWindowCommand(Action<ISO15745Profile> action) : base(action)
        {
        }
    }
}
