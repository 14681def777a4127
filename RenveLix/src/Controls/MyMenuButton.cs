/*
 * A 28-by-21 toolbar button built from a ToolMenuButtonModel. It shows the model's PNG icon with
 * its tooltip and calls the model's MenuButtonUp_Do when the left button is released over the
 * icon. Apart from that click hook, the border gives only visual feedback: a thin green left edge
 * as a divider, a full outline on hover, and a shrunken icon while pressed.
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
using GalaSoft.MvvmLight.Messaging;
using RenveLix.Messages;
using Binding = System.Windows.Data.Binding;
using Size = System.Windows.Size;
using Color = System.Drawing.Color;
using Image = System.Windows.Controls.Image;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using Path = System.IO.Path;
using RenveLix.ViewModel;
using RenveLix.Model;
using System.Windows.Controls.Primitives;
using CnifLibX;
using Microsoft.Win32;
using Window = System.Windows.Window;

namespace RenveLix.Controls
{
    public class MyMenuButton : Border 
    {

        private Image image;
        public MyMenuButton(ToolMenuButtonModel toolMenuButtonModel)
        {
            Height = 21;
            Width = 28;

            string ExePath = System.AppDomain.CurrentDomain.BaseDirectory;
            image = new Image();

            // Loads the icon from BaseDirectory\Images\Buttons\<PicNane>.png, where the toolbar
            // views look for it; the file must exist beside the executable.
            string PicPath_Name = ExePath + "Images\\Buttons\\" + toolMenuButtonModel.PicNane + ".png";

            BitmapImage it0 = new BitmapImage();
            it0.BeginInit();

            it0.UriSource = new Uri(PicPath_Name);
            it0.EndInit();
            image.Source = it0;
            image.ToolTip = toolMenuButtonModel.ToolTip;
            // The click is wired to the image, not the border, so the half-unit border strip does
            // not trigger it.
            image.MouseLeftButtonUp += toolMenuButtonModel.MenuButtonUp_Do;
            Child = image;
            // Any Enable value other than true collapses the button, so it takes no layout space.
            if(toolMenuButtonModel.Enable==true)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
            // Margin 1 at rest and 2 while pressed; the larger margin makes the icon smaller
            // inside the fixed 28x21 box.
            image.Margin = new Thickness(1);
            MouseLeftButtonDown+= MouseLeftButtonDown_Pic;
            MouseLeftButtonUp += MouseLeftButtonUp_Pic;
            MouseEnter +=MouseEnter_Pic;
            MouseLeave +=MouseLeave_Pic;

            BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);//边框画刷
            // Only the left edge is drawn at rest, and the leave handler restores exactly this.
            BorderThickness= new Thickness(0.5, 0, 0, 0);
        }
        private void MouseLeftButtonUp_Pic(object sender, MouseEventArgs e)
        {
            image.Margin = new Thickness(1);
        }

        private void MouseLeftButtonDown_Pic(object sender, MouseEventArgs e)
        {
            image.Margin = new Thickness(2);
        }

        private void MouseEnter_Pic(object sender, MouseEventArgs e)
        {
            this.BorderThickness = new Thickness(0.5, 0.5, 0.5, 0.5);
        }

        private void MouseLeave_Pic(object sender, MouseEventArgs e)
        {
            this.BorderThickness = new Thickness(0.5, 0, 0, 0);
        }
       
    }
  
   
}
