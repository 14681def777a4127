/*
 * Turns a LogType value into the name of a System.Drawing.Color for WPF bindings, one way only:
 * message, warning and error get fixed colours, other enum values fall through, and input that
 * cannot be cast to LogType gets DarkRed.
 */
using JaltaRix.ViewModel;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace JaltaRix.View.Converters
{
    /// <summary>
    /// 颜色转换器  将LogType类型转换为System.Drawing.Color颜色名称
    /// </summary>
    public class ColorConverter : IValueConverter
    {
        // 返回转换后的对象，目的是根据value转换为指定数据类型
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays Empty for a LogType value with no case below, and its Name is then returned as
            // is.
            System.Drawing.Color c = System.Drawing.Color.Empty;
            try
            {
                switch ((LogType)value)
                {
                    case LogType.message:
                        c = System.Drawing.Color.LightGreen;
                        break;
                    case LogType.warning:
                        c = System.Drawing.Color.Orange;
                        break;
                    case LogType.error:
                        c = System.Drawing.Color.Red;
                        break;
                    default:
                        break;

                }

            }
            catch (Exception)
            {
                // Reached when the unboxing cast fails, for example on null or on a value of
                // another type.
                c = System.Drawing.Color.DarkRed;
            }
            // Returns the colour's name string, e.g. LogType.error gives "Red", not a Color or
            // Brush object.
            return c.Name;
            
        }
        //从业务逻辑层传递到 目标用户数据层 , 视图中文本部分无响应
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
