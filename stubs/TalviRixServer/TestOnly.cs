// TEST-ONLY endpoints of the TalviRix backend stand-in, mapped only when the server is started
// with --TestEndpoints true (the test fixture does so). They are no part of the backend's API:
//   GET  /test/sms/{phone}   the last SMS code issued to the phone (it is also written to the log)
//   POST /test/authorize     {"userPhone":"...","days":30} makes that registered account an
//                            authorized administrator for the given days. Nothing else makes
//                            an administrator or grants an authorization.
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Helper;

namespace TalviRixServer
{
    public static class TestOnly
    {
        public static void Map(WebApplication app, Store store)
        {
            Api.Get(app, store, "test/sms/{phone}", c =>
                store.SmsCodes.TryGetValue(c.Route("phone"), out var sent) ? Api.Ok(sent.Code) : Api.Fail(ErrorCode.SMS_CODE_ERROR));

            Api.Post(app, store, "test/authorize", c =>
            {
                var user = store.UserByPhone((string)c.Body?["userPhone"]);
                if (!store.IsRegistered(user))
                    return Api.Fail(ErrorCode.USER_NOT_PHONE);
                var days = (int?)c.Body["days"] ?? 30;
                user.PowerGroup = TalviRixManageUserType.LargeManagement;
                user.AuthorizationTime = DateTime.Now;
                user.CancelAuthorizationTime = DateTime.Now.AddDays(days);
                store.Log.LogWarning("test-only: {Phone} made an authorized administrator for {Days} days", user.UserPhone, days);
                return Api.Ok(store.Refresh(user));
            });
        }
    }
}
