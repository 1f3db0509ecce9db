/*
 * Resource groups that create material view models. FileReourceGroup turns a file into a material
 * through a replaceable delegate. CameraResourceGroup resolves a TrtcMaterialViewModel from the
 * Autofac scope and fills it with a 40 by 30 TrtcMaterialInfo named after the meeting member. The
 * remaining two classes add no members.
 */
using System;
using System.IO;
using Autofac;
using MeldaVex.DapperFramework.Entity;

namespace TalviRix.Client.Models
{
    public class FileReourceGroup : NormalResourceGroup
    {
        public string FileExtensionFilter { get; set; }

        /// <summary>
        /// Virtual, so a subclass can replace the behavior; otherwise it runs whatever
        /// CreateMaterialFunc holds.
        /// </summary>
        internal virtual MaterialInfo CreateMaterial(ILifetimeScope lifetimeScope, FileInfo file)
        {
            return CreateMaterialFunc(lifetimeScope, file);
        }

        /// <summary>
        /// Until a caller assigns it, creating a material from this group throws
        /// InvalidOperationException.
        /// </summary>
        public Func<ILifetimeScope, FileInfo, MaterialInfo> CreateMaterialFunc { get; set; } = (ll, ff) => throw new InvalidOperationException();
    }
    public class CameraResourceGroup : ImportResourcesGroup
    {
        internal TrtcMaterialViewModel CreateMaterial(ILifetimeScope lifetimeScope, TalviRix_MeetingMembersInfo member)
        {
            // The view model comes from the container, so its dependencies are injected before the
            // member data is set.
            TrtcMaterialViewModel material = lifetimeScope.Resolve<TrtcMaterialViewModel>();
            material.MemberInfo = member;
            material.Material = new TrtcMaterialInfo()
            {
                Height = 30,
                Width = 40,
                Name = member.meetName,
                UserId = member.MeetMembersId,
            };
            return material;
        }

        /// <summary>
        /// Same as the overload above, but it also attaches the live meeting member view model.
        /// </summary>
        internal TrtcMaterialViewModel CreateMaterial(ILifetimeScope lifetimeScope, TalviRix_MeetingMembersInfo memberInfo,MeetMemberViewModel trtcMember)
        {
            TrtcMaterialViewModel material = lifetimeScope.Resolve<TrtcMaterialViewModel>();
            material.MemberInfo = memberInfo;
            material.TrtcMember = trtcMember;
            material.Material = new TrtcMaterialInfo()
            {
                Height = 30,
                Width = 40,
                Name = memberInfo.meetName,
                UserId = memberInfo.MeetMembersId,
            };
            return material;
        }
    }

    public class MultiCameraReourceGroup : ImportResourcesGroup
    {
    }

    public class HotspotGroup : FileReourceGroup
    {
    }
}
