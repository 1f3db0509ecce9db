/*
 * Keeps one shared manager. GetInstance builds it on the first call and returns that same object
 * afterwards. Each property likewise creates its object on first read and keeps it, so every
 * caller that goes through GetInstance sees the same LoadingInfo, ApplicationData and message
 * collection.
 */
using System.Collections.ObjectModel;
using TalviRix.Framework.Models;

namespace TalviRix.Framework
{
    public class ApplicationManager
    {
        private static ApplicationManager instance;

        private LoadingInfo loadingInfo = null;
        private ApplicationData data = null;
        private ObservableCollection<SendMessageInfo> sendMessageInfoList = null;

        public ApplicationManager()
        {

        }

        /// <summary>
        /// The null check runs on each call, but only the first call creates the instance.
        /// </summary>
        public static ApplicationManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ApplicationManager();
            }

            return instance;
        }

        public LoadingInfo LoadingInfo
        {
            get
            {
                if (loadingInfo == null)
                {
                    loadingInfo = new LoadingInfo();
                }
                return loadingInfo;
            }
        }

        public ApplicationData Data
        {
            get
            {
                if (data == null)
                {
                    data = new ApplicationData();
                }
                return data;
            }
        }

        public ObservableCollection<SendMessageInfo> SendMessageInfoList
        {
            get
            {
                if (sendMessageInfoList == null)
                {
                    sendMessageInfoList = new ObservableCollection<SendMessageInfo>();
                }
                return sendMessageInfoList;
            }
            // Replacing the collection leaves anything still bound to the old one untouched.
            // Assigning null makes the next read create a fresh, empty collection.
            set { sendMessageInfoList = value; }
        }
    }
}
