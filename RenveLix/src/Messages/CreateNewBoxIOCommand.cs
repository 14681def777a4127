/*
 * Defines a command whose payload bundles a device name, an ID and a COM text; the constructors
 * pass either that payload or a callback accepting it straight to the base constructor.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.IO.Ports;

namespace RenveLix.Messages
{
    public class CreateNewBoxIOCommand : CommandBase<CreateNewBoxIOCommandParam>
    {
        public CreateNewBoxIOCommand(CreateNewBoxIOCommandParam message):base(message)
        {
        }
        public CreateNewBoxIOCommand(Action<CreateNewBoxIOCommandParam> action) : base(action)
        {
        }
    }

    public class CreateNewBoxIOCommandParam
    {
        public string DeviceName { get; set; }
        public string ID { get; set; }
        public string COM { get; set; }

    }
}
