/*
 * Declares the code-behind for the Manage user control; its constructor does no work, so the class
 * adds nothing to UserControl itself.
 */
using System.Windows;
using System.Windows.Controls;
using TalviRix.Framework;
using ELab.Widgets;
using SunTaiLibrary;
using Autofac;
using Caliburn.Micro;
using TalviRix.Client.Models;

namespace TalviRix.Client.ImageMaterial
{
    /// <summary>
    /// Manage.xaml 的交互逻辑
    /// </summary>
    public partial class Manage : UserControl
    {
        public Manage()
        {
        }
    }
}
