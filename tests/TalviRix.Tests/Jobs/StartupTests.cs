using System;
using System.IO;
using TalviRix.Client.Common;
using Xunit;

namespace TalviRix.Tests.Jobs
{
    /// <summary>
    /// Start-up. App derives from System.Windows.Application (PresentationFramework), so
    /// App.SetRecord and App.SetVimax cannot run under Mono (SetVimax also reads Bag, which holds a
    /// WPF Brush). AppBootstrapper's type cannot be set up under Mono either (its overrides name
    /// StartupEventArgs and DispatcherUnhandledExceptionEventArgs: "VTable setup ... failed"), so
    /// the container its Configure builds cannot be made here. What is below them: the files those
    /// steps read, shipped beside the program (that data.db opens with DataAccessor's password is
    /// in DirectorJobsTests).
    /// </summary>
    public class StartupTests
    {
        [Fact]
        public void The_files_start_up_seeds_from_ship_beside_the_program_in_their_first_start_state()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var config = Path.Combine(bin, "ObsPushs", "ObsPush", "bin", "64bit", "config.ini");
            // SetRecord writes the default video folder only while VideoPath is empty.
            Assert.Equal("", new ConfigIniHelper().ReadIniData("BASIC", "VideoPath", "unset", config));
            // SetVimax copies data.db into the work folder and every label image into ImportData\标签.
            Assert.True(File.Exists(Path.Combine(bin, "Vimx_BQ", "data.db")));
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(bin, "Vimx_BQ_Image")));
        }
    }
}
