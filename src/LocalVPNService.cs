using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;

namespace Force.Android
{
    /// <summary>
    /// Routes all traffic into an interface that nothing reads, so the internet is cut while it runs.
    /// </summary>
    [Service(Permission = "android.permission.BIND_VPN_SERVICE")]
    [IntentFilter(new[] { "android.net.VpnService" })]
    public class LocalVPNService : VpnService
    {
        private ParcelFileDescriptor _vpnInterface;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            _vpnInterface = new Builder(this)
                .AddAddress("10.0.0.2", 32)
                .AddRoute("0.0.0.0", 0)
                .Establish();
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _vpnInterface?.Close();
        }
    }
}
