/*
 * View model for the leave-meeting prompt. The constructor picks the message based on whether the
 * user is the presenter. CloseWindow then passes the chosen CloseLiveBroadcast to SubmitAction and
 * closes the screen. SubmitAction can only be set from inside the assembly, and it must be set
 * before CloseWindow runs for the result to reach anyone.
 */
using Caliburn.Micro;
using System;

namespace TalviRix.Client
{
    /// <summary>
    /// 离开会议
    /// </summary>
    public class CloseLiveBroadcastViewModel : Screen
    {
        #region ConstValue
        /// <summary>
        /// 主讲人离开会议时的提示
        /// </summary>
        private string SHOULD_ASSIGN_COMPERE => "如果您不想中断会议，请在离开前指定一个助教。";

        private string CONFIRM_LEAVE_MEETING => "您是否要退出会议？";
        #endregion

        public CloseLiveBroadcastViewModel(bool isCompere)
        {
            IsCompere = isCompere;
            // Text is fixed at construction: a presenter sees the hint to assign an assistant, and
            // anyone else sees a plain exit confirmation.
            Text = isCompere ? SHOULD_ASSIGN_COMPERE : CONFIRM_LEAVE_MEETING;
        }

        /// <summary>
        /// 是否主讲人
        /// </summary>
        public bool IsCompere { get; }

        /// <summary>
        /// 通知
        /// </summary>
        public string Text { get; }

        private Action<CloseLiveBroadcast> submitAction;
        /// <summary>
        /// 点击时的提交事件
        /// </summary>
        public Action<CloseLiveBroadcast> SubmitAction
        {
            get => submitAction;
            internal set
            {
                // Reassigning the same delegate raises no change notification.
                if (Equals(SubmitAction, value)) return;
                submitAction = value;
                NotifyOfPropertyChange(() => SubmitAction);
            }
        }

        public void CloseWindow(CloseLiveBroadcast closeLive)
        {
            // A null SubmitAction is skipped, so the screen still closes without reporting the
            // choice.
            SubmitAction?.Invoke(closeLive);
            TryClose();
        }
    }
}
