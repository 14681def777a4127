/*
 * A clickable device picture: a border holding an image loaded from PicPath, with the device name
 * as tooltip. Hovering shows a 2-unit border and pressing nudges the image inward. Releasing
 * restores the image and sends a ShowHardwareManualCommand carrying DeviceName through AIOMessage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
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

namespace RenveLix.Controls
{
    internal class MyBorderImage: Border
    {
        /// <summary>
        /// Sent with the command on release. Because it is a public field, changing it alters what
        /// the next click sends.
        /// </summary>
        public string DeviceName;
        private readonly System.Windows.Controls.Image image;
        public MyBorderImage(string PicPath,int PicHeight,string ItDeviceName )
        {
            DeviceName = ItDeviceName;
            image = new System.Windows.Controls.Image();
            // Only the height is fixed, so the width follows the picture's aspect ratio.
            image.Height = PicHeight;

            // PicPath must be an absolute path or URI, because new Uri(string) rejects relative
            // strings. UriSource has to be set between BeginInit and EndInit.
            BitmapImage it0 = new BitmapImage();
            it0.BeginInit();
            it0.UriSource = new Uri(PicPath);
            it0.EndInit();
            image.Source = it0;
            image.ToolTip = ItDeviceName;
            Child = image;
            MouseLeftButtonDown += MouseLeftButtonDown_Pic;
            MouseLeftButtonUp += MouseLeftButtonUp_Pic;
            MouseEnter += MouseEnter_Pic;
            MouseLeave += MouseLeave_Pic;

            BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkGreen);//边框画刷
            BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
        }

        private void MouseLeftButtonUp_Pic(object sender, MouseEventArgs e)
        {
            if (sender is MyBorderImage)
            {
                // Fires on any release over the control, even without a matching press on it.
                AIOMessage.Send(new ShowHardwareManualCommand(DeviceName));
                image.Margin = new Thickness(0);
            }
        }

        private void MouseLeftButtonDown_Pic(object sender, MouseEventArgs e)
        {
            if (sender is MyBorderImage)
            {
                // A 1.5 margin on every side shrinks the picture slightly, giving a pressed look
                // that release undoes.
                image.Margin = new Thickness(1.5);
            }                
        }

        private void MouseEnter_Pic(object sender, MouseEventArgs e)
        {
            if (sender is MyBorderImage)
            {
                this.BorderThickness = new Thickness(2);
            }
        }

        private void MouseLeave_Pic(object sender, MouseEventArgs e)
        {
            if (sender is MyBorderImage)
            {
                this.BorderThickness = new Thickness(0);
            }
        }
    }
}
