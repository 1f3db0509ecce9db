using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using LiteDB;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.IMEntity;
using MeldaVex.DapperFramework.Users;
using MeldaVex.DapperFramework.VersionInfo;
using TalviRix.Client;
using TalviRix.Client.Accessors;
using TalviRix.Client.Common;
using TalviRix.Client.Models;
using TalviRix.Client.Views.Director;
using TalviRix.Elder;
using TalviRix.Tests.Server;
using Xunit;
using static TalviRix.Tests.Server.Steps;

namespace TalviRix.Tests.Jobs
{
    [CollectionDefinition(nameof(DirectorJobsTests), DisableParallelization = true)]
    public class DirectorJobsCollection { }

    /// <summary>
    /// The director centre, on the paths that run under Mono. Most of it cannot load here:
    /// - Bag holds a WPF Brush, so Bag, DataAccessor (its connection string reads Bag) and
    ///   SettingInfo (Default reads Bag.ImportFolder) fail their type initializers. With them go
    ///   every view model that takes a DataAccessor: DirectorCenterViewModel (console, push, recording, expansion chat; it also
    ///   resolves LiveStreamExpansionViewModel and LiveChatBoxExpansionViewModel, whose ViewLoaded
    ///   event is a WPF type), RealtimeViewModel (the scene), MaterialManageViewModel (template list, library) and
    ///   DirectorSettingViewModel's TryLoad/Submit (settings).
    /// - Every material view model holds an ImageSource, MediaElement or D3DImageSource
    ///   field, and MaterialExtension.ToViewModel scans the whole client assembly; neither loads.
    /// - WindowAccessor.ConfirmAsync names MessageBoxImage, so DirectorCenterViewModel.CanClose and
    ///   the template delete confirmations cannot even be compiled here.
    /// Hence MaterialViewModel.DisplayName, NewTemplate showing the saved template, AddResource
    /// copying into the saved import folder, the guest cache key and CanClose honouring
    /// CloseWithoutHint have no test here: each path runs through one of the above.
    /// What runs is tested below them: the server side the settings and template dialogs use, the
    /// LiteDB storage of templates (with the shipped data.db and DataAccessor's password), the group
    /// table of the library and the material clones. The push and recording commands to the push helper are in
    /// Obs/ObsDirectorAccessorTests. The class runs alone: it sets the client's (global) settings.
    /// </summary>
    [Collection(nameof(DirectorJobsTests))]
    public class DirectorJobsTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public DirectorJobsTests(ServerFixture server) => this.server = server;

        /// <summary>An authorized administrator, logged in, in a meeting of their own (as login, booking and entry leave it).</summary>
        private async Task<HttpAccessor> DirectorInMeeting(string phone)
        {
            var http = await SignedIn(server, phone, 30);
            await Join(http, await NewMeeting(http, "导播"));
            return http;
        }

        [Fact]
        public async Task The_saved_push_address_and_countdown_are_what_the_settings_and_push_read_back()
        {
            var http = await DirectorInMeeting("13600000029");
            // DirectorSettingViewModel.Submit sends these two; StartPush pushes to the address.
            Assert.True(await http.UpdateSertamAddressAsync(new TalviRix_StreamAddress { StreamAddress = "rtmp://127.0.0.1/live/j29" }));
            Assert.True(await http.UpdateCountDownAsync(new TalviRix_CountDown { CountDown = false, CountDownTime = 30 }));
            Assert.Equal("rtmp://127.0.0.1/live/j29", (await http.SelectSertamAddressAsync()).StreamAddress);

            var settings = new DirectorSettingViewModel(null, new WindowAccessor(), null, http, new ConfigIniHelper());
            settings.Time();
            await Until(() => settings.TimeCountDown == 30);
            Assert.False(settings.IsTimeCountDownEnabled);
        }

        /// <summary>Runs what an async void method posts at once and keeps what it throws.</summary>
        private sealed class Catching : SynchronizationContext
        {
            public Exception Thrown;
            public bool Done;
            public override void Post(SendOrPostCallback d, object state) { try { d(state); } catch (Exception e) { Thrown = e; } }
            public override void OperationCompleted() => Done = true;
        }

        [Fact]
        public async Task A_failed_countdown_request_is_caught_and_leaves_the_settings_as_they_were()
        {
            var settings = new DirectorSettingViewModel(null, new WindowAccessor(), null, ClientOf(server, "http://127.0.0.1:9/"), new ConfigIniHelper());
            var context = new Catching();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try { settings.Time(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
            await Until(() => context.Done);
            Assert.Null(context.Thrown);
            Assert.Equal((true, 15), (settings.IsTimeCountDownEnabled, settings.TimeCountDown));
        }

        [Fact]
        public async Task A_custom_template_gets_its_new_background_and_the_select_dialog_lists_it_whole()
        {
            var http = await DirectorInMeeting("13600000030");
            // What NewDirectorTemplateViewModel.Submit saves: a text and an image placeholder.
            var template = new TemplateInfo
            {
                Id = ObjectId.NewObjectId(), Name = "访谈", MeetId = http.Meeting.MeetId,
                Materials =
                {
                    new TextMaterialInfo { Id = Guid.NewGuid(), Name = "标题", FontSize = 36, X = 20, Y = 20, Width = 1880, Height = 120 },
                    new ImageMaterialInfo { Id = Guid.NewGuid(), Name = "画面", X = 20, Y = 150, Width = 640, Height = 480 },
                },
            };
            await http.InsertTemplateElement(template);

            var picture = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vimx_BQ_Image", "blank.png"), picture);
            var windows = new WindowAccessor();
            var setting = new DirectorTemplateSettingViewModel(windows, http) { Template = new TemplateInfoViewModel(template), PictureFile = picture };
            await setting.Submit();
            File.Delete(picture);
            Assert.Equal(picture, setting.Template.BackgroundPictureFile);

            var builder = new ContainerBuilder();
            builder.RegisterInstance(http);
            builder.RegisterInstance(windows);
            var select = new SelectDirectorTemplateViewModel(builder.Build());
            ((IScreen)select).Activate();
            await Until(() => select.Templates.Count > 0);
            var listed = select.Templates.Single(t => t.Template.Id == template.Id);
            Assert.True(listed.IsCustom);
            Assert.StartsWith(server.BaseAddress + "uploads/", listed.BackgroundPictureFile);
            Assert.Equal(template.Materials.Select(m => (m.GetType(), m.Id, m.Name, m.X, m.Y, m.Width, m.Height)),
                listed.Template.Materials.Select(m => (m.GetType(), m.Id, m.Name, m.X, m.Y, m.Width, m.Height)));
            Assert.Equal(36, ((TextMaterialInfo)listed.Template.Materials[0]).FontSize);

            // The select dialog's delete, after its (WPF) confirm.
            await http.DeleteTemplateElement(template);
            Assert.Empty(await http.MettingTemplateAsync(http.Meeting.MeetId));
        }

        [Fact]
        public void The_shipped_data_db_keeps_a_template_with_its_materials_as_their_kinds()
        {
            // DataAccessor's file and password (Bag.AppId); the canvas AutoSave and the template list
            // Upsert and FindAll TemplateInfo, the text library queries TextMaterialInfo by meeting.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vimx_BQ", "data.db"), file);
            try
            {
                using (var db = new LiteDatabase($"Filename={file}; Password=obvodex.yuntong"))
                {
                    var template = new TemplateInfo
                    {
                        Id = ObjectId.NewObjectId(), Name = "t", MeetId = "m1",
                        Materials = { new TextMaterialInfo { Name = "x", FontSize = 30, R = 1 }, new ImageMaterialInfo { Name = "i", File = "f.png" }, new TrtcMaterialInfo { Name = "g", UserId = "u1" } },
                    };
                    db.GetCollection<TemplateInfo>().Upsert(template);
                    db.GetCollection<TextMaterialInfo>().Upsert(new[] { new TextMaterialInfo { Id = Guid.NewGuid(), Name = "a", MeetId = "m1" }, new TextMaterialInfo { Id = Guid.NewGuid(), Name = "b", MeetId = "m2" } });

                    var back = db.GetCollection<TemplateInfo>().FindAll().Single();
                    Assert.Equal(new[] { typeof(TextMaterialInfo), typeof(ImageMaterialInfo), typeof(TrtcMaterialInfo) }, back.Materials.Select(m => m.GetType()));
                    Assert.Equal((30.0, (byte)1), (((TextMaterialInfo)back.Materials[0]).FontSize, ((TextMaterialInfo)back.Materials[0]).R));
                    Assert.Equal("f.png", ((ImageMaterialInfo)back.Materials[1]).File);
                    Assert.Equal("u1", ((TrtcMaterialInfo)back.Materials[2]).UserId);
                    string meetId = "m1";
                    Assert.Equal("a", db.GetCollection<TextMaterialInfo>().Query().Where(dd => meetId == dd.MeetId).ToArray().Single().Name);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void The_library_groups_come_in_order_and_each_file_group_makes_its_own_kind()
        {
            var groups = ((IEnumerable)typeof(MaterialManageViewModel).GetMethod("EachResourceGroup", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, null)).Cast<ImportResourcesGroup>().ToArray();
            Assert.Equal(new[] { "文本", "标签", "图片", "视频", "音频", "嘉宾", "组合" }, groups.Select(g => g.DisplayName));
            Assert.IsType<TextResourceGroup>(groups[0]);
            Assert.IsType<HotspotGroup>(groups[1]);
            Assert.IsType<CameraResourceGroup>(groups[5]);
            Assert.IsType<MultiCameraReourceGroup>(groups[6]);
            Assert.Equal(new[] { true, true, true, true, true, false, false }, groups.Select(g => g.CanAddResource));

            var file = new FileInfo(Path.Combine(Path.GetTempPath(), "clip.mp4"));
            var made = groups.Skip(1).Take(4).Cast<FileReourceGroup>().Select(g => g.CreateMaterialFunc(null, file)).ToArray();
            Assert.Equal(new[] { typeof(HotspotMaterialInfo), typeof(ImageMaterialInfo), typeof(VideoMaterialInfo), typeof(Mp3MaterialInfo) }, made.Select(m => m.GetType()));
            Assert.All(made, m => Assert.Equal("clip.mp4", m.Name));
            Assert.Equal(file.FullName, ((Mp3MaterialInfo)made[3]).File);
        }

        [Fact]
        public void A_cloned_material_keeps_its_id_and_fields_and_a_label_gets_its_own_texts()
        {
            // CloneTemplateSetting and MaterialViewModel.Clone copy materials this way.
            var text = new TextMaterialInfo { Id = Guid.NewGuid(), Name = "t", X = 1, Y = 2, Width = 3, Height = 4, MeetId = "m", FontSize = 40, FontFamily = "宋体", R = 1, G = 2, B = 3 };
            var copy = (TextMaterialInfo)text.Clone();
            Assert.Equal((text.Id, "t", 1.0, 2.0, 3.0, 4.0, "m", 40.0, "宋体", (byte)1, (byte)2, (byte)3),
                (copy.Id, copy.Name, copy.X, copy.Y, copy.Width, copy.Height, copy.MeetId, copy.FontSize, copy.FontFamily, copy.R, copy.G, copy.B));
            Assert.Equal("v.mp4", ((VideoMaterialInfo)new VideoMaterialInfo { File = "v.mp4" }.Clone()).File);
            Assert.Equal("a.mp3", ((Mp3MaterialInfo)new Mp3MaterialInfo { File = "a.mp3" }.Clone()).File);
            Assert.Equal("u", ((TrtcMaterialInfo)new TrtcMaterialInfo { UserId = "u" }.Clone()).UserId);
            Assert.IsType<MultiCameraMaterialInfo>(new MultiCameraMaterialInfo().Clone());

            var label = new HotspotMaterialInfo
            {
                File = "标签\\a.png",
                TextCollection = new List<TextMaterialInfo> { text },
                Sections = new List<HotspotSectionInfo> { new HotspotSectionInfo { TextItems = new List<HotspotSectionTextInfo> { new HotspotSectionTextInfo { HotspotId = text.Id, Text = "一" } } } },
            };
            var labelCopy = (HotspotMaterialInfo)label.Clone();
            labelCopy.TextCollection[0].Name = "changed";
            labelCopy.Sections[0].TextItems[0].Text = "changed";
            Assert.Equal("标签\\a.png", labelCopy.File);
            Assert.Equal(text.Id, labelCopy.TextCollection[0].Id);
            Assert.Equal(("t", "一"), (text.Name, label.Sections[0].TextItems[0].Text));
            Assert.Empty(((HotspotMaterialInfo)new HotspotMaterialInfo().Clone()).Sections);
        }
    }

    /// <summary>
    /// Update check: UpdateChecker.CheckUpdateAsync keeps a MessageBoxButton in its state machine, so it
    /// cannot load under Mono; the part below it is the release the server offers. Runs alone with
    /// the director jobs: it sets the environment the server stand-in starts with.
    /// </summary>
    [Collection(nameof(DirectorJobsTests))]
    public class UpdateCheckTests : IDisposable
    {
        private readonly ServerFixture server;

        public UpdateCheckTests()
        {
            // The server stand-in reads its current release from its settings (environment here).
            var release = new[] { ("Version__Version", "V9.8.7"), ("Version__Url", "http://127.0.0.1/update.zip"), ("Version__ForceUpdate", "1") };
            foreach (var (k, v) in release) Environment.SetEnvironmentVariable(k, v);
            try { server = new ServerFixture(); }
            finally { foreach (var (k, _) in release) Environment.SetEnvironmentVariable(k, null); }
        }

        public void Dispose() => server.Dispose();

        [Fact]
        public async Task The_check_gets_the_release_for_this_platform_with_its_url_and_force_flag()
        {
            var release = await ClientOf(server).VersionUpdate();
            Assert.Equal(("V9.8.7", "http://127.0.0.1/update.zip", 1, PlatformType.WindowsWpf64),
                (release.Version, release.Url, release.ForceUpdate, release.Platform));
        }
    }
}
