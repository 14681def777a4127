using System.Windows;

namespace JaltaRix.View
{
    /// <summary>
    /// 判断 Window窗口 是否关闭
    /// </summary>
    public static class DialogCloseHelper
    {
        /// <summary>
        /// 可绑定属性 DialogResult 绑定Window窗口的DialogResult属性。
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            //将此属性注册为附加属性，命名为DialogResult
            DependencyProperty.RegisterAttached("DialogResult", 

            //附加的属性的值的类型为bool?
            typeof(bool?),

            //此附加属性的"主人"的类型是DialogCloseHelper
            typeof(DialogCloseHelper),

            //属性元数据处理 当可绑定属性 DialogResult 改变时，
            //数据改变通知 函数 DialogResultChanged(系统自动执行)
            new PropertyMetadata(DialogResultChanged));
        
        /// <summary>
        /// 当可绑定属性 DialogResult 改变时，
        /// 数据改变通知 函数 DialogResultChanged(系统自动执行)
        /// 将可以依赖属性的值赋给 DialogResult
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //将d 变换为 Window对象 
            var window = d as Window;
            // Only a Window reacts; on other elements the value is stored and ignored. Assigning
            // Window.DialogResult closes the window, and WPF throws if the window was not opened
            // with ShowDialog.
            if (window != null) {
                //若成功，将依赖属性的值赋给 Window.DialogResult 属性
                window.DialogResult = e.NewValue as bool?;
            }
            
        }

        /// <summary>
        /// 对象调用 SetDialogResult 赋值
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        public static void SetDialogResult(Window target, bool? value)
        {
            // The change callback runs only when the value actually changes, so setting the same
            // value twice closes nothing the second time.
            target.SetValue(DialogResultProperty, value);
        }

    }

}
