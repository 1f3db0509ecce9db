// Stand-in for the TalviRix backend: IM group administration (TalviRixIM: recall, mute, name
// card and notice, pushed to the group's members through ImApi), director templates
// and their images (TalviRixTemplate, /uploads), stream address and countdown
// (TalviRixSertamAddress), link-mic requests (RenriLioWeb).
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Helper;
using MeldaVex.DapperFramework.IMEntity;
using MeldaVex.DapperFramework.Models.Template;
using LiteDB;
using Newtonsoft.Json.Linq;

namespace TalviRixServer
{
    public static class MiscApi
    {
        private static readonly string[] ImageTypes = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };

        public static void Map(WebApplication app, Store store)
        {
            // ---- IM groups: the group is a meeting's IMGroupId; what changes reaches its members' IM (ImApi) ----
            const string im = "api/TalviRix/TalviRixIM/";
            Func<string, Root> noGroup = g => string.IsNullOrEmpty(g) ? Api.Fail(ErrorCode.PARAMS_ERROR, "群组ID不能为空")
                : store.Meetings.Any(m => m.IMGroupId == g) ? null : Api.Fail(ErrorCode.VIDEO_MEETING_NULL);
            Api.Post(app, store, im + "GroupUndo", c =>
            {
                var rq = c.Get<TalviRix_IM_GroupUndo>();
                var bad = noGroup(rq.GroupId);
                if (bad != null) return bad;
                var sent = store.ImMessages.TryGetValue(rq.GroupId, out var list) ? list.Count : 0;
                if (rq.MessageSeq < 1 || rq.MessageSeq > sent || !store.Recalled.Add((rq.GroupId, rq.MessageSeq)))
                    return Api.Fail(ErrorCode.PARAMS_ERROR);
                store.ImPush(store.ImGroupMembers(rq.GroupId), "revoke", new JArray(new JObject
                {
                    ["message_locator_conv_id"] = rq.GroupId, ["message_locator_conv_type"] = 2, ["message_locator_seq"] = rq.MessageSeq, ["message_locator_is_revoked"] = true,
                }));
                return Api.Ok();
            });
            Api.Post(app, store, im + "GroupBanned", c =>
            {
                var rq = c.Get<TalviRix_IM_GroupBanned>();
                var bad = noGroup(rq.GroupId) ?? (string.IsNullOrEmpty(rq.Account) ? Api.Fail(ErrorCode.PARAMS_ERROR, "用户账户不能为空") : null);
                if (bad != null) return bad;
                // A time of 0 lifts the mute.
                if (rq.ShutUpTime > 0) store.Mutes[(rq.GroupId, rq.Account)] = DateTime.Now.AddSeconds(rq.ShutUpTime);
                else store.Mutes.Remove((rq.GroupId, rq.Account));
                GroupTip(store, rq.GroupId, rq.Account, "group_tips_elem_shut_up_seconds", Math.Max(rq.ShutUpTime, 0));
                return Api.Ok();
            });
            Api.Post(app, store, im + "SetGroupNameCard", c =>
            {
                var rq = c.Get<TalviRix_IM_SetGroupNameCard>();
                var bad = noGroup(rq.GroupId) ?? (string.IsNullOrEmpty(rq.Member_Account) ? Api.Fail(ErrorCode.PARAMS_ERROR, "要操作的群成员不能为空") : null);
                if (bad != null) return bad;
                store.NameCards[(rq.GroupId, rq.Member_Account)] = rq.NameCard;
                GroupTip(store, rq.GroupId, rq.Member_Account, "group_tips_elem_name_card", rq.NameCard);
                return Api.Ok();
            });
            Api.Post(app, store, im + "GroupSystemNotification", c =>
            {
                var rq = c.Get<TalviRix_IM_GroupSystemMessage>();
                var bad = noGroup(rq.GroupId) ?? (string.IsNullOrEmpty(rq.Content) ? Api.Fail(ErrorCode.PARAMS_ERROR, "通知内容不能为空") : null);
                if (bad != null) return bad;
                // A group report message: TImSdkService hands it to the notice banner.
                store.ImPush(store.ImGroupMembers(rq.GroupId), "recv", new JArray(new JObject
                {
                    ["message_conv_id"] = rq.GroupId, ["message_conv_type"] = 2, ["message_sender"] = c.User?.UserGuId,
                    ["message_elem_array"] = new JArray(new JObject { ["elem_type"] = 8, ["group_report_elem_user_data"] = rq.Content }),
                }));
                return Api.Ok();
            });

            // ---- templates: keyed by the LiteDB ObjectId the client makes ----
            const string tp = "api/TalviRix/TalviRixTemplate/";
            Api.Post(app, store, tp + "TemplateElement", c =>
            {
                // The meeting's own templates first, then the shared ones (no MeetId).
                var meetId = c.Get<TemplateElementBaseSon>().MeetId;
                var own = string.IsNullOrEmpty(meetId) ? Enumerable.Empty<TemplateElementBase>() : store.Templates.Values.Where(t => t.MeetId == meetId);
                return Api.Ok(own.Concat(store.Templates.Values.Where(t => string.IsNullOrEmpty(t.MeetId))).ToList());
            });
            Func<Call, Root> save = c =>
            {
                var t = c.Get<TemplateElementBase>();
                if (t.TemplateId == null)
                    return Api.Fail(ErrorCode.PARAMS_ERROR);
                t.ElementLocation ??= Array.Empty<ElementLocation>();
                store.Templates[t.TemplateId] = t;
                return Api.Ok();
            };
            Api.Post(app, store, tp + "SaveTemplateElement", save);
            Api.Post(app, store, tp + "UpdateTemplateElement", save);
            Api.Post(app, store, tp + "DeleteTemplateElement", c =>
            {
                var t = c.Get<TemplateElementBase>();
                if (t.TemplateId != null) store.Templates.Remove(t.TemplateId);
                return Api.Ok();
            });

            var uploads = Path.Combine(Path.GetTempPath(), "TalviRixServer-uploads-" + Environment.ProcessId);
            Directory.CreateDirectory(uploads);
            Api.Post(app, store, tp + "AddTemplateImage", c =>
            {
                var rq = c.Http.Request;
                var file = rq.HasFormContentType ? rq.Form.Files["file"] : null;
                if (file == null || file.Length == 0)
                    return Api.Fail(ErrorCode.UPLOAD_ERROR);
                var ext = Path.GetExtension(file.FileName ?? "").ToLowerInvariant();
                if (!ImageTypes.Contains(ext))
                    return Api.Fail(ErrorCode.UPLOAD_IMAGE_FORMAT_ERROR);
                if (store.Meeting(rq.Form["MeetId"]) == null)
                    return Api.Fail(ErrorCode.VIDEO_MEETING_NULL);
                var name = Guid.NewGuid().ToString("N") + ext;
                using (var fs = File.Create(Path.Combine(uploads, name)))
                    file.CopyTo(fs);
                return Api.Ok(new TemplateImageInfo { ImageUrl = $"{rq.Scheme}://{rq.Host}/uploads/{name}" });
            });
            app.MapGet("uploads/{name}", async ctx =>
            {
                var name = Path.GetFileName((string)ctx.Request.RouteValues["name"]);
                var path = Path.Combine(uploads, name);
                if (!File.Exists(path)) { ctx.Response.StatusCode = 404; return; }
                ctx.Response.ContentType = "image/" + Path.GetExtension(name).TrimStart('.').Replace("jpg", "jpeg");
                await ctx.Response.SendFileAsync(path);
            });

            // ---- stream address and countdown: one record each ----
            const string sa = "api/TalviRix/TalviRixSertamAddress/";
            Api.Get(app, store, sa + "SelectSertamAddress", c => Api.Ok(store.StreamAddress));
            Api.Post(app, store, sa + "UpdateSertamAddress", c =>
            {
                if (c.User == null)
                    return Api.Fail(ErrorCode.USER_NOT_EXIST);
                var rq = c.Get<TalviRix_StreamAddress>();
                if (string.IsNullOrWhiteSpace(rq.StreamAddress))
                    return Api.Fail(ErrorCode.PARAMS_ERROR);
                store.StreamAddress.StreamAddress = rq.StreamAddress;
                return Api.Ok();
            });
            Api.Get(app, store, sa + "SelectCountDown", c => Api.Ok(store.CountDown));
            Api.Post(app, store, sa + "UpdateCountDown", c =>
            {
                if (c.User == null)
                    return Api.Fail(ErrorCode.USER_NOT_EXIST);
                var rq = c.Get<TalviRix_CountDown>();
                if (rq.CountDownTime < 0)
                    return Api.Fail(ErrorCode.PARAMS_ERROR);
                store.CountDown.CountDownTime = rq.CountDownTime;
                store.CountDown.CountDown = rq.CountDown;
                return Api.Ok();
            });

            // ---- link-mic requests ----
            const string lm = "api/TalviRix/RenriLioWeb/";
            Api.Post(app, store, lm + "LinkTheMicMeetings", c =>
            {
                var rq = c.Get<TalviRix_EvenMichaelInfo>();
                if (store.Meeting(rq.MeetId) == null || string.IsNullOrEmpty(rq.EvenPhone))
                    return Api.Fail(ErrorCode.MeetingEvenMichaelInsert);
                rq.Id = store.NextId();
                store.LinkMics.Add(rq);
                return Api.Ok();
            });
            Api.Get(app, store, lm + "SelectLinkTheMicMeetings/{meetId?}", c =>
                Api.Ok(store.LinkMics.Where(m => m.MeetId == c.Route("meetId")).OrderBy(m => m.EvenDateTime).ToList()));
            Api.Post(app, store, lm + "DeleteLinkTheMicMeetings", c =>
            {
                // Entries the client made from a WebSocket notice carry no Id: those go by phone.
                var rq = c.Get<TalviRix_EvenMichaelInfo>();
                store.LinkMics.RemoveAll(m => rq.Id > 0 ? m.Id == rq.Id
                    : m.EvenPhone == rq.EvenPhone && (rq.MeetId == null || m.MeetId == rq.MeetId));
                return Api.Ok();
            });
        }

        /// <summary>A group tip to every member: one member's setting in the group changed.</summary>
        private static void GroupTip(Store store, string groupId, string user, string key, JToken value) =>
            store.ImPush(store.ImGroupMembers(groupId), "tips", new JArray(new JObject
            {
                ["group_tips_elem_group_id"] = groupId, ["group_tips_elem_changed_user"] = user, [key] = value,
            }));
    }
}
