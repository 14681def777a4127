using System;

namespace RenveLix
{
    /// <summary>
    /// A node whose name the rename dialog edits.
    /// </summary>
    public interface IRenameable
    {
        string GetCurrentName();
        bool IsNameValid(string name);
        void SetCurrentName(string newname);
    }

    /// <summary>
    /// Names the text resource of a property's caption in the property grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false)]
    public class AioDisplayAttribute : Attribute
    {
        public AioDisplayAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }

    /// <summary>
    /// Tokens of the messages sent with Messenger.
    /// </summary>
    public static class SendMessageCommand
    {
        public const string UpdateAddress = "UpdateAddress";
    }
}
