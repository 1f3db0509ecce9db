/*
 * Account row serialized as a DataContract. The parameterised constructor sets the name, password
 * and type, and stamps the registration time, a fixed version and the available flag. IdentId,
 * UserGuId and LastLoginTime keep their defaults unless a caller assigns them.
 */
using System;
using System.Runtime.Serialization;
using MeldaVex.DapperFramework.Entity;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 用户
    /// </summary>
    [DataContract]
    public class User
    {
        /// <summary>
        /// 用户id
        /// </summary>
        [DataMember]
        public int IdentId
        {
            // Neither constructor assigns this, so a new User has 0 until it is set elsewhere.
            get;
            set;
        }


        /// <summary>
        /// 用户Guid
        /// </summary>
        [DataMember]
        public string UserGuId
        {
            get;
            set;
        }

        /// <summary>
        /// 用户名
        /// </summary>
        [DataMember]
        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// 密码
        /// </summary>
        [DataMember]
        public string UPassword
        {
            get;
            set;
        }

        /// <summary>
        /// 注册时间
        /// </summary>
        [DataMember]
        public DateTime RegTime
        {
            get;
            set;
        }

        /// <summary>
        /// 最后登录时间
        /// </summary>
        [DataMember]
        public DateTime LastLoginTime
        {
            // Left at DateTime.MinValue by both constructors until a caller updates it.
            get;
            set;
        }

        /// <summary>
        /// 用户类型
        /// </summary>
        [DataMember]
        public TalviRixUserType UserType
        {
            get; set;
        }

        /// <summary>
        /// 版本
        /// </summary>
        [DataMember]
        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// 当前状态
        /// </summary>
        [DataMember]
        public bool IsAvail
        {
            get;
            set;
        }

        /// <summary>
        /// 空构造函数 
        /// </summary>
        public User()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="pwd"></param>
        /// <param name="userType"></param>
        public User(string userName, string pwd, TalviRixUserType userType)
        {
            UserName = userName;
            // pwd is stored exactly as passed, with no change made here.
            UPassword = pwd;
            // Local time, not UTC.
            RegTime = DateTime.Now;
            UserType = userType;
            // Every user built through this constructor starts at version "1.0.0", whatever the
            // caller passes.
            Version = "1.0.0";
            // New accounts start active, while the empty constructor leaves IsAvail false.
            IsAvail = true;
        }
    }
}
