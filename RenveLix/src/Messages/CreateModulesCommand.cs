/*
 * Command type carrying a list of ModuleInfoTemp entries; callers supply either the list or a
 * callback taking such a list, and both go to the base.
 */
using System;
using System.Collections.Generic;
using RenveLix.ViewModel;
using GalaSoft.MvvmLight.Command;

namespace RenveLix.Messages
{
    public class CreateModulesCommand : CommandBase<List<ModuleInfoTemp>>
    {
        public CreateModulesCommand(Action<List<ModuleInfoTemp>> action)
            : base(action)
        {
        }

        public CreateModulesCommand(List<ModuleInfoTemp> message)
            : base(message)
        {
        }
    }
}
