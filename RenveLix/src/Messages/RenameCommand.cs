/*
 * Command type carrying an IRenameable target, built from that target or from a callback accepting
 * one, both forwarded to the base.
 */
using System;
using GalaSoft.MvvmLight.Command;
using RenveLix.ViewModel;

namespace RenveLix.Messages
{
    public class RenameCommand : CommandBase<IRenameable>
    {
        public RenameCommand(IRenameable message)
            : base(message)
        {
        }

        public RenameCommand(Action<IRenameable> action)
            : base(action)
        {
        }
    }
}
