using System.IO;
using ELab.Widgets.Storage;
using Xunit;

namespace TalviRix.Tests.Elder
{
    public class LoginStorageTests
    {
        public class Data
        {
            public string UserPhone { get; set; }
        }

        [Fact]
        public void Put_then_Get_returns_what_was_put_under_that_file_name()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                var login = new LoginStorage<Data>(Path.Combine(dir, "Login.data"));
                Assert.Null(login.Get());
                login.Put(new Data { UserPhone = "13800000001" });
                new LoginStorage<Data>(Path.Combine(dir, "JoinMeeting.Data")).Put(new Data { UserPhone = "13800000002" });

                Assert.Equal("13800000001", new LoginStorage<Data>(Path.Combine(dir, "Login.data")).Get().UserPhone);
                Assert.Equal("13800000002", new LoginStorage<Data>(Path.Combine(dir, "JoinMeeting.Data")).Get().UserPhone);
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
