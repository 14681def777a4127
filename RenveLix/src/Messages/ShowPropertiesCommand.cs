/*
 * Command type carrying an AioBoxbase; one constructor takes a callback on a box, the other a box,
 * and both only pass it to the base.
 */
using RenveLix.Model;
using GalaSoft.MvvmLight.Command;
using System;
namespace RenveLix.Messages
{
    /// <summary>
    /// Show Properties Command
    /// </summary>
    public class ShowPropertiesCommand : CommandBase<AioBoxbase>
    {
        public ShowPropertiesCommand(Action<AioBoxbase> action)
            : base(action)
        {
        }

        public ShowPropertiesCommand(AioBoxbase message)
            : base(message)
        {
        }
    }
}
