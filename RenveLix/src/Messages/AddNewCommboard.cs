/*
 * Command type typed on CommBoardModel; one constructor takes a callback accepting a model, the
 * other takes a model, and both pass it to the base.
 */
using RenveLix.ViewModel;
using GalaSoft.MvvmLight.Command;
using RenveLix.Model;
using System;

namespace RenveLix.Messages
{
    /// <summary>
    /// Add a new CommBoard Command
    /// </summary>
    public class AddNewCommboard : CommandBase<CommBoardModel>
    {
        public AddNewCommboard(Action<CommBoardModel> action)
            : base(action)
        {
        }

        public AddNewCommboard(CommBoardModel message)
            : base(message)
        {
        }
    }
}
