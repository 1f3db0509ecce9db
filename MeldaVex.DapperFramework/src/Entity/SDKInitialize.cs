/*
 * Carries an SDK app id with separate TRTC and IM user signatures.
 */
namespace MeldaVex.DapperFramework.Entity
{
    public    class SDKInitialize
    {
        public int SdkAppId { get; set; }

        public string TRTCUserSign { get; set; }

        public string IMUserSign { get; set; }
    }
}
