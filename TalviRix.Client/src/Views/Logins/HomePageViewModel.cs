/*
 * Home page view model of the login module; it adds nothing to LoginModuleAbstract and takes no
 * lifetime scope.
 */
using Autofac;
using ELab.Widgets;
using TalviRix.Client.Accessors;
using TalviRix.Client.Models;
using TalviRix.Framework.Exceptions;
using NLog;
using System.Windows;
using CM = Caliburn.Micro;

namespace TalviRix.Client.Views.Logins
{
    public class HomePageViewModel : LoginModuleAbstract
    {
        public HomePageViewModel() { }
    }
}
