// Stand-in for the TRTC SDK's managed wrapper (ManageLiteAV): the device manager and the device and
// screen-source lists. It reports one microphone, one speaker and one camera that stand for no real
// hardware; device tests start and stop but measure nothing.
using System;
using System.Collections.Generic;

namespace ManageLiteAV
{
    public interface ITRTCDeviceInfo
    {
        string getDeviceName();
        string getDevicePID();
    }

    public interface ITRTCDeviceCollection
    {
        uint getCount();
        string getDeviceName(uint index);
        string getDevicePID(uint index);
    }

    public interface ITRTCScreenCaptureSourceList
    {
        uint getCount();
        TRTCScreenCaptureSourceInfo getSourceInfo(uint index);
    }

    public interface ITXDeviceManager
    {
        ITRTCDeviceCollection getDevicesList(TRTCDeviceType type);
        int setCurrentDevice(TRTCDeviceType type, string deviceId);
        ITRTCDeviceInfo getCurrentDevice(TRTCDeviceType type);
        int startMicDeviceTest(uint interval);
        int stopMicDeviceTest();
        int startSpeakerDeviceTest(string filePath);
        int stopSpeakerDeviceTest();
    }

    internal class DeviceInfo : ITRTCDeviceInfo
    {
        public DeviceInfo(string pid, string name) { PID = pid; Name = name; }
        public string PID { get; }
        public string Name { get; }
        public string getDeviceName() => Name;
        public string getDevicePID() => PID;
    }

    internal class DeviceCollection : ITRTCDeviceCollection
    {
        private readonly IList<DeviceInfo> devices;
        public DeviceCollection(IList<DeviceInfo> devices) { this.devices = devices; }
        public uint getCount() => (uint)devices.Count;
        public string getDeviceName(uint index) => devices[(int)index].Name;
        public string getDevicePID(uint index) => devices[(int)index].PID;
    }

    internal class ScreenCaptureSourceList : ITRTCScreenCaptureSourceList
    {
        private readonly IList<TRTCScreenCaptureSourceInfo> sources;
        public ScreenCaptureSourceList(IList<TRTCScreenCaptureSourceInfo> sources) { this.sources = sources; }
        public uint getCount() => (uint)sources.Count;
        public TRTCScreenCaptureSourceInfo getSourceInfo(uint index) => sources[(int)index];
    }

    internal class TXDeviceManager : ITXDeviceManager
    {
        private readonly Dictionary<TRTCDeviceType, DeviceInfo[]> devices = new Dictionary<TRTCDeviceType, DeviceInfo[]>
        {
            [TRTCDeviceType.TRTCDeviceTypeMic] = new[] { new DeviceInfo("stand-in-mic", "Stand-in microphone") },
            [TRTCDeviceType.TRTCDeviceTypeSpeaker] = new[] { new DeviceInfo("stand-in-speaker", "Stand-in speaker") },
            [TRTCDeviceType.TRTCDeviceTypeCamera] = new[] { new DeviceInfo("stand-in-camera", "Stand-in camera") },
        };
        private readonly Dictionary<TRTCDeviceType, DeviceInfo> current = new Dictionary<TRTCDeviceType, DeviceInfo>();

        public TXDeviceManager()
        {
            foreach (var kv in devices) current[kv.Key] = kv.Value[0];
        }

        public ITRTCDeviceCollection getDevicesList(TRTCDeviceType type) => new DeviceCollection(devices[type]);

        /// <summary>Makes the device with that PID current; an unknown PID changes nothing and gives -1.</summary>
        public int setCurrentDevice(TRTCDeviceType type, string deviceId)
        {
            var device = Array.Find(devices[type], d => d.PID == deviceId);
            if (device == null) return -1;
            lock (current) current[type] = device;
            return 0;
        }

        public ITRTCDeviceInfo getCurrentDevice(TRTCDeviceType type)
        {
            lock (current) return current[type];
        }

        // No hardware to measure: the tests start and stop without reporting levels.
        public int startMicDeviceTest(uint interval) => 0;
        public int stopMicDeviceTest() => 0;
        /// <summary>
        /// The file path is ignored and no sound plays, while the SDK plays that file through the
        /// current speaker and reports its volume as it goes.
        /// </summary>
        public int startSpeakerDeviceTest(string filePath) => 0;
        public int stopSpeakerDeviceTest() => 0;
    }
}
