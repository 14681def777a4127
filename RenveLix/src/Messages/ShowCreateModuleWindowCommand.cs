/*
 * Command carrying a CreateModuleViewModel; one constructor takes the view model, the other a
 * callback on it, and both only call the base constructor.
 */
using RenveLix.ViewModel;
using GalaSoft.MvvmLight.Command;
using System;
namespace RenveLix.Messages
{
    public class ShowCreateModuleWindowCommand : CommandBase<CreateModuleViewModel>
    {
        public ShowCreateModuleWindowCommand(CreateModuleViewModel message) : base(message)
        {
        }

        public ShowCreateModuleWindowCommand(Action<CreateModuleViewModel> action) : base(action)
        {
        }
    }
}
