/*
 * Static helpers: one loads a BitmapImage from a path, the other runs a one-off double animation
 * from 0 on a property of a named element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Telratix.Repast.CommonUI
{
    public class ImageConfig {
        public ImageConfig() { 
        
        }
        public static System.Windows.Media.Imaging.BitmapImage SetIcon(string strPath)
        {
            System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage();
            bi.BeginInit();
            // RelativeOrAbsolute lets strPath be either an absolute URI or a relative path.
            bi.UriSource = new Uri(strPath, UriKind.RelativeOrAbsolute);
            bi.EndInit();
            return bi;
        }

        public static void StartAnimation(int millSeconds, double toValue, FrameworkElement element, System.Windows.PropertyPath proPath)
        {
            Storyboard storyboard = new Storyboard();
            // From is fixed at 0, so each call restarts the property from zero. For example,
            // StartAnimation(500, 1.0, el, new PropertyPath("Opacity")) fades el in over half a
            // second.
            DoubleAnimation animation = new DoubleAnimation
            {
                Duration = new Duration(new TimeSpan(0, 0, 0, 0, millSeconds)),
                From = 0,
                To = toValue
            };
            // The target is found by Name, so the element needs a non-empty Name that resolves in
            // its namescope when Begin runs.
            Storyboard.SetTargetName(animation, element.Name);
            Storyboard.SetTargetProperty(animation, proPath);
            storyboard.Children.Add(animation);
            storyboard.Begin(element);
        }
    }
    
    
}
