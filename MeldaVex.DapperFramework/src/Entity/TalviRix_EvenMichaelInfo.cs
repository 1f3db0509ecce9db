/*
 * Models a request record tied to a meeting, holding a name, a phone number, a request time and
 * two status values. Only EvenStatus and EvenCheckStatus raise change notifications, through the
 * INotifyPropertyChanged base below; changes to the auto-properties reach no listener.
 * EvenDateTime defaults to local time at construction.
 */
using System;
using System.ComponentModel;

namespace MeldaVex.DapperFramework.Entity
{
    public class TalviRix_EvenMichaelInfo : NotifyBase
    {
        #region 实体属性
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 会议ID
        /// </summary>
        public string MeetId { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string EvenName { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string EvenPhone { get; set; }

        /// <summary>
        /// 身份过期标识 0 身份过期 1
        /// </summary>
        private int _EvenStatus;

        /// <summary>
        /// Assigning the value it already holds raises nothing. A real change first stores the
        /// field and then notifies, so handlers read the new value.
        /// </summary>
        public int EvenStatus
        {
            get { return _EvenStatus; }
            set
            {
                if (_EvenStatus != value)
                {
                    _EvenStatus = value;
                    this.NotifyPropertyChanged("EvenStatus");
                }
            }
        }

        /// <summary>
        /// 请求时间
        /// </summary>
        public DateTime EvenDateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 请求状态 默认审核 0 允许 1  拒绝 2
        /// </summary>
        private CustomEvenStatus _EvenCheckStatus;

        /// <summary>
        /// Until it is set, this holds the enum's zero value; it follows the same change-only
        /// notification as EvenStatus.
        /// </summary>
        public CustomEvenStatus EvenCheckStatus
        {
            get { return _EvenCheckStatus; }
            set
            {
                if (_EvenCheckStatus != value)
                {
                    _EvenCheckStatus = value;
                    this.NotifyPropertyChanged("EvenCheckStatus");
                }
            }
        }

        #endregion
    }


    /// <summary>
    /// 实体通知基类
    /// </summary>
    public class NotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name only when a handler is attached. The string
        /// must match the property name exactly for listeners that filter on it.
        /// </summary>
        protected void NotifyPropertyChanged(string strName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(strName));
            }
        }
    }
}
