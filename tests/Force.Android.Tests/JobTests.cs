/*
 * Each test starts the app on a simulated Device, drives it with text commands such as "tap",
 * "answer", "tab", "swipe" and "back", and asserts on the rendered screen text, on Device.Log and
 * on Device flags such as Online, Vpn, Wifi and MobileData. Launch and Input both return the
 * screen as text after acting, so most assertions are substring checks on it. Device is reached
 * through static members, so every test shares one Device and depends on the constructor resetting
 * it.
 */
using System.Diagnostics;
using System.Threading;
using Android.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Force.Android.Tests
{
    public class JobTests
    {
        public JobTests()
        {
            // The app's timed toasts and ad reloads sleep on pool threads; enough of them keep the
            // mode-change revert from waiting behind them.
            ThreadPool.SetMinThreads(64, 64);
            // xUnit builds a new JobTests for every test, so this reset runs before each one and
            // clears what the previous test left behind.
            Device.Reset();
        }

        /// <summary>
        /// Packages are installed before the launch so the app can find them, and API 28 is the
        /// default unless a test asks for an older level.
        /// </summary>
        private static string Launch(int api = 28, params string[] apps)
        {
            Device.ApiLevel = api;
            foreach (var app in apps)
                Device.InstallApp(app);
            Device.Launch(typeof(MainActivity).Assembly);
            return Device.Screen();
        }

        /// <summary>
        /// Each line is applied in order before the screen is read, so several steps can run in one
        /// call.
        /// </summary>
        private static string Input(params string[] lines)
        {
            foreach (var line in lines)
                Device.Input(line);
            return Device.Screen();
        }

        [Fact]
        public void LaunchShowsChatPageWithAds()
        {
            var screen = Launch();
            Assert.Contains("tabs: [Chat Mode] | Meeting Mode", screen);
            Assert.Contains("st_change_button CheckBox \"Activate App\" [ ]", screen);
            Assert.Contains("button_text TextView \"Force\"", screen);
            Assert.Contains("help_button TextView \"Help\"", screen);
            Assert.Contains("adView AdView", screen);
            // The interstitial shows up only in the log, not in the screen text.
            Assert.Contains("Interstitial ad shown", Device.Log);
        }

        [Fact]
        public void ChatModeCutsAndRestoresInternetThroughVpn()
        {
            Launch();
            var screen = Input("tap st_change_button");
            Assert.Contains("\"Deactivate App\" [x]", screen);
            // The box already shows as checked while the VPN consent dialog is still waiting for
            // an answer.
            Assert.Contains("dialog: Allow the app to set up a VPN connection? [OK] [Cancel]", screen);
            Input("answer OK");
            Assert.Contains("Toast: App activating,\nThis might take a while!", Device.Log);
            // After consent exactly one service is running, and it is the VPN service.
            Assert.IsType<LocalVPNService>(Assert.Single(Device.Services.Values));
            Assert.True(Device.Vpn);
            Assert.False(Device.Online);

            // The log is cleared so the checks below see only messages from deactivation.
            Device.Log.Clear();
            Assert.Contains("\"Activate App\" [ ]", Input("tap st_change_button"));
            Assert.Null(Device.Vpn);
            Assert.True(Device.Online);
            Assert.Contains("VPN down", Device.Log);
            Assert.Contains("Toast: App deactivating,\nThis might take a while!", Device.Log);
            Assert.Contains("Interstitial ad shown", Device.Log);

            // Activating a second time opens no consent dialog, yet the internet is still cut.
            Input("tap st_change_button");
            Assert.Null(Device.Dialog);
            Assert.False(Device.Online);
        }

        [Fact]
        public void RefusedVpnConsentLeavesInternetAsItWas()
        {
            Launch();
            // Mobile data is off beforehand, so cancelling has to leave Wi‑Fi on and mobile data
            // off exactly as they were.
            Device.MobileData = false;
            Assert.Contains("\"Activate App\" [ ]", Input("tap st_change_button", "answer Cancel"));
            Assert.Null(Device.Vpn);
            Assert.Empty(Device.Services);
            Assert.True(Device.Wifi);
            Assert.False(Device.MobileData);
        }

        /// <summary>
        /// At API 19 and 8 the tab line ends after Chat Mode, so no meeting tab is shown, and the
        /// app switches Wi‑Fi and mobile data directly without a VPN; each case checks that the
        /// earlier on/off pair comes back.
        /// </summary>
        [Theory]
        [InlineData(19, true, true)]
        [InlineData(8, true, true)]
        [InlineData(19, false, true)]
        [InlineData(19, true, false)]
        public void OlderAndroidSwitchesWifiAndMobileData(int api, bool wifiBefore, bool dataBefore)
        {
            Assert.Contains("tabs: [Chat Mode]\n", Launch(api));
            Device.Wifi = wifiBefore;
            Device.MobileData = dataBefore;
            Input("tap st_change_button");
            Assert.False(Device.Wifi || Device.MobileData);
            Assert.Null(Device.Vpn);
            Input("tap st_change_button");
            Assert.Equal(wifiBefore, Device.Wifi);
            Assert.Equal(dataBefore, Device.MobileData);
        }

        /// <summary>
        /// Tapping the tab and swiping to the page must behave the same way.
        /// </summary>
        [Theory]
        [InlineData("tab 1")]
        [InlineData("swipe 1")]
        public void MeetingModeCutsAndRestoresInternet(string change)
        {
            Launch();
            var screen = Input(change);
            Assert.Contains("[Meeting Mode]", screen);
            Assert.DoesNotContain("help_button", screen);
            Assert.Contains("\"Deactivate meeting mode\" [x]", Input("tap st_change_button", "answer OK"));
            Assert.False(Device.Online);
            Assert.Contains("\"Activate meeting mode\" [ ]", Input("tap st_change_button"));
            Assert.True(Device.Online);
            // Going back to the chat tab brings back the help button, and the ad stays on both
            // pages.
            screen = Input("tab 0");
            Assert.Contains("help_button", screen);
            Assert.Contains("adView AdView", screen);
            Assert.Contains("adView AdView", Input("tab 1"));
        }

        [Theory]
        [InlineData("tab 1")]
        [InlineData("swipe 1")]
        public void ModeChangeIsRefusedWhileActive(string change)
        {
            Launch();
            // The mode change is tried while the app is active, so the app refuses it with a
            // toast.
            Input("tap st_change_button", "answer OK", change);
            Assert.Contains("Toast: First Deactivate app before change mode", Device.Log);
            var wait = Stopwatch.StartNew();
            // The switch back to Chat Mode happens later on another thread, so the screen is
            // polled every 20 ms for up to 10 seconds before the checks run.
            while (!Device.Screen().Contains("[Chat Mode]") && wait.ElapsedMilliseconds < 10000)
                Thread.Sleep(20);
            var screen = Device.Screen();
            Assert.Contains("tabs: [Chat Mode] | Meeting Mode", screen);
            // The app is still active after the switch back.
            Assert.Contains("st_change_button CheckBox \"Deactivate App\" [x]", screen);
        }

        /// <summary>
        /// Both the image and the text button open WhatsApp, and with only org.telegram installed a
        /// toast is shown and nothing is started.
        /// </summary>
        [Theory]
        [InlineData("button_image", "com.whatsapp", "Started: android.intent.action.MAIN com.whatsapp")]
        [InlineData("button_text", "com.whatsapp", "Started: android.intent.action.MAIN com.whatsapp")]
        [InlineData("button_text", "org.telegram", "Toast: WhatsApp is not installed, please install WhatsApp First.")]
        public void AppButtonOpensWhatsApp(string button, string installed, string seen)
        {
            Launch(28, installed);
            Input("tap " + button);
            Assert.Contains(seen, Device.Log);
        }

        [Fact]
        public void HelpShowsStepsAndVideo()
        {
            Launch();
            var screen = Input("tap help_button");
            Assert.Contains("help_text TextView \"Step1: Open Force and activate the app", screen);
            Assert.Contains("Step4: Go back in Force and deactivate app.", screen);
            Input("tap help_link");
            Assert.Contains("Started: android.intent.action.VIEW https://www.youtube.com/watch?v=PGhP1oRQCdQ", Device.Log);
            // Back from the help screen returns to MainActivity.
            Assert.Contains("== MainActivity ==", Input("back"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LeavingAsksAndRestoresInternet(bool active)
        {
            Launch();
            if (active)
                Input("tap st_change_button", "answer OK");
            var screen = Input("back");
            Assert.Contains("dialog: Are you sure want to close application? [No] [Yes]", screen);
            // Answering No removes only the dialog line and leaves the rest of the screen
            // unchanged.
            Assert.Equal(screen.Replace("dialog: Are you sure want to close application? [No] [Yes]\n", ""), Input("answer No"));
            Input("back", "answer Yes");
            Assert.True(Device.Online);
            // Answering Yes closes the app with no activity left on top, and the internet is back
            // whether or not the app was active.
            Assert.Null(Device.Top);
        }
    }
}
