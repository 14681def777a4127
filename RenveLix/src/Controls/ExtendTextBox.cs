/*
 * Text box that carries a DataRefType dependency property of type RecordDataRefTypeEnum, which can
 * be set, styled or bound like any dependency property.
 */
using GSDPro;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenveLix.Controls
{
    public class ExtendTextBox : TextBox
    {
        /// <summary>
        /// 绑定记录数据类型属性
        /// </summary>
        public static readonly DependencyProperty DataRefTypeProperty =
            DependencyProperty.Register("DataRefType", typeof(RecordDataRefTypeEnum), typeof(ExtendTextBox),
            new PropertyMetadata(default(RecordDataRefTypeEnum), new PropertyChangedCallback(DataTypeCallback)));//定义属性值改变后的回调


        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            switch (DataRefType)
            {
                case RecordDataRefTypeEnum.BitArea:
                    break;
                case RecordDataRefTypeEnum.Integer8:
                    break;
                case RecordDataRefTypeEnum.Integer16:
                    break;
                case RecordDataRefTypeEnum.Integer32:
                    break;
                case RecordDataRefTypeEnum.Integer64:
                    break;
                case RecordDataRefTypeEnum.Unsigned8:
                    break;
                case RecordDataRefTypeEnum.Unsigned16:
                    break;
                case RecordDataRefTypeEnum.Unsigned32:
                    break;
                case RecordDataRefTypeEnum.Unsigned64:
                    break;
                case RecordDataRefTypeEnum.Float32:
                    break;
                case RecordDataRefTypeEnum.Float64:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 定义获取数据类型属性
        /// </summary>
        public RecordDataRefTypeEnum DataRefType
        {
            // Bindings and styles write through SetValue directly rather than through this setter,
            // so logic placed in the setter would not run for them.
            get { return (RecordDataRefTypeEnum)GetValue(DataRefTypeProperty); }
            set { SetValue(DataRefTypeProperty, value); }
        }
        /// <summary>
        /// 数据类型改变触发的回调函数
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void DataTypeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
