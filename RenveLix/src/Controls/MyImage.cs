/*
 * A WPF Image with one extra field, PicName, which starts as an empty string rather than null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Drawing;
using System.IO;
using Microsoft.CSharp.RuntimeBinder;
using RenveLix.Messages;
using Binding = System.Windows.Data.Binding;
using Size = System.Windows.Size;
using Color = System.Drawing.Color;
using Image = System.Windows.Controls.Image;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using Path = System.IO.Path;
using RenveLix.ViewModel;
using System.Windows.Controls.Primitives;
using CnifLibX;
using Microsoft.Win32;
using Window = System.Windows.Window;
using System.Windows.Media.Effects;



namespace RenveLix.Controls

{
    public class MyImage:Image
    {
        /// <summary>
        /// A plain field, not a dependency property, so it cannot be bound or styled and raises no
        /// change notice.
        /// </summary>
        public string PicName;
        public MyImage()
        {
            PicName = "";
        }
    }
}
