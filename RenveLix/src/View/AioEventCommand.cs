/*
 * Runs an ICommand when an Interactivity trigger fires, so an event in XAML can call a view-model
 * command, passing either a fixed parameter or the event's own argument.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace RenveLix.View
{
    /// <summary>
    /// 事件命令触发器
    /// </summary>
    public class AioEventCommand : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// Both values are dependency properties so they can be data-bound in XAML; each defaults
        /// to null.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(AioEventCommand), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParamterProperty = DependencyProperty.Register(nameof(CommandParamter), typeof(object), typeof(AioEventCommand), new PropertyMetadata(null));

        /// <summary>
        /// 命令
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// 命令参数
        /// </summary>
        public object CommandParamter
        {
            get { return GetValue(CommandParamterProperty); }
            set { SetValue(CommandParamterProperty, value); }
        }

        /// <summary>
        /// The trigger passes the event argument as parameter; a non-null CommandParamter replaces
        /// it, so a parameter bound to null falls back to the event argument. With no Command
        /// bound, nothing runs.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (this.CommandParamter != null)
            {
                parameter = this.CommandParamter;
            }
            Command?.Execute(parameter);
        }

    }
}
