/*
 * Command carrying a CreateSubModuleViewModel; one constructor takes the view model, the other a
 * callback on it, and both only call the base constructor.
 */
using RenveLix.ViewModel;
using GalaSoft.MvvmLight.Command;
using System;
namespace RenveLix.Messages
{
    public class ShowCreateSubModuleWindowCommand : CommandBase<CreateSubModuleViewModel>
    {
        public ShowCreateSubModuleWindowCommand(CreateSubModuleViewModel message) : base(message)
        {
        }

        public ShowCreateSubModuleWindowCommand(Action<CreateSubModuleViewModel> action) : base(action)
        {
        }
    }
}
