/*
 * Hosts the two-mode tabbed screen and cuts and restores the device's data connection. The pager
 * and the action bar tabs are kept in step through _currentFragment, and while the current page's
 * checkbox is checked any switch from either side is reverted with a toast. Checking the box saves
 * the Wi-Fi and mobile-data state to shared preferences and cuts the connection; unchecking reads
 * that state back once, restores it, requests an interstitial and restarts the page banner after a
 * delay. How the cut works depends on the SDK level: from Lollipop a local VpnService starts after
 * user consent, below Gingerbread hidden telephony methods are called by reflection, and in
 * between a hidden connectivity method is called and Wi-Fi is also switched off.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Force.Android.Models;
using Java.Lang;
using Java.Lang.Reflect;
using Process = Android.OS.Process;
using Exception = Java.Lang.Exception;
using Object = Java.Lang.Object;
using Result = Android.App.Result;

namespace Force.Android
{
    [Activity(Label = "@string/ApplicationName", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FragmentActivity
    {
        private ViewPager _viewPager;

        private TabsPagerAdapter _mAdapter;
        private ActionBar _actionBar;
        private int _resumeCount;

        #region AddInitilization
        private const string InterstitialAddId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        protected InterstitialAd InterstitialAd;

        #endregion

        #region ShareReferenceParameters

        /// <summary>
        /// Preferences file and key holding the JSON form of the InternetState captured at the
        /// moment of the cut.
        /// </summary>
        private const string MyPreference = "InternetState";
        private const string MyPreferenceKey = "InternetStateKey";

        #endregion

        #region VPN

        private Intent _service;
        private IServiceConnection _connection;
        /// <summary>
        /// OnActivityResult compares against this to recognise the VPN consent result.
        /// </summary>
        private const int VpnRequestCode = 2;
        private TextView _helpButton;

        #endregion

        #region Apps

        public const string Imo = "imo.android";
        /// <summary>
        /// Matched in ChatModeFragment as a substring of a launcher activity's task affinity.
        /// </summary>
        public const string WhatsApp = "whatsapp";
        public const string Telegram = "telegram.messenger";
        public const string Hike = "hike";
        public const string AppPackageName = "whatsapp";

        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Main);
            SetTitleBar();
            AddTabsAndPager();
            // Set only after the tabs exist, so any TabSelected raised while tabs are being added
            // returns early in TabOnTabSelected.
            _isLoaded = true;
            StartInterstitialAds();
        }

        private void SetTitleBar()
        {
            var actionBar = ActionBar;
            actionBar.SetDisplayShowHomeEnabled(false);
            actionBar.SetDisplayShowTitleEnabled(false);
            actionBar.SetDisplayShowCustomEnabled(true);
            var inflater = (LayoutInflater) actionBar.ThemedContext.GetSystemService(Context.LayoutInflaterService);
            var v = inflater.Inflate(Resource.Layout.ActionBarLayout, null);
            var layout =
                new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            actionBar.SetCustomView(v, layout);
            var parent = v.Parent;
            // The comparison is exact, so a subclass of Toolbar is not matched. When it does
            // match, zero content insets let the custom bar span the full width.
            if (parent.GetType() == typeof(Toolbar))
            {
                ((Toolbar) parent).SetContentInsetsAbsolute(0, 0);
            }

            _helpButton = FindViewById<TextView>(Resource.Id.help_button);
            _helpButton.Click += HelpButtonOnClick;
        }

        private void HelpButtonOnClick(object sender, System.EventArgs eventArgs)
        {
            StartActivity(typeof(HelpActivity));
        }

        private void AddTabsAndPager()
        {
            _viewPager = (ViewPager) FindViewById(Resource.Id.pager);
            _actionBar = ActionBar;
            _mAdapter = new TabsPagerAdapter(this, SupportFragmentManager);
            _viewPager.Adapter = _mAdapter;
            _viewPager.PageSelected += (sender, args) =>
            {
                // _tabRevert marks the SetCurrentItem issued below to undo a swipe, so that call's
                // own PageSelected is swallowed. Example: page 0 is checked and the user swipes to
                // 1, which shows the toast, sets the flag and sends the pager back to tab position
                // 0; the second event only clears the flag.
                if (_tabRevert)
                    _tabRevert = false;
                else
                {
                    if (_currentFragment.StateChangeButton.Checked)
                    {
                        Toast.MakeText(this, "First Deactivate app before change mode", ToastLength.Short).Show();
                        _tabRevert = true;
                        _viewPager.SetCurrentItem(_actionBar.SelectedTab.Position, true);
                    }
                    else
                    {
                        // Ads stop on the outgoing page, then the tab is synced and
                        // _currentFragment switched, then ads start on the incoming page.
                        _currentFragment.StopAds();
                        _actionBar.SetSelectedNavigationItem(args.Position);
                        _currentFragment = _mAdapter.Fragments[args.Position];
                        _currentFragment.StartAds();
                        if (_currentFragment is MeetingMode)
                        {
                            _helpButton.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            _helpButton.Visibility = ViewStates.Visible;
                        }
                    }
                }
            };

            // Matches the pager's first page, so checks work before any page change.
            _currentFragment = _mAdapter.Fragments[0];
            _actionBar.SetHomeButtonEnabled(false);
            _actionBar.NavigationMode = ActionBarNavigationMode.Tabs;

            var actionBarTabs = new List<string>
            {
               AppBroswer.ChatBrowser
            };
            // The meeting tab is added only from Lollipop, the level at which the cut uses the
            // VPN.
            if (_sdkInt >= BuildVersionCodes.Lollipop)
            {
                actionBarTabs.Add(AppBroswer.MeetingBroswer);
            }

            foreach (var tabName in actionBarTabs)
            {
                var tab = _actionBar.NewTab().SetText(tabName);
                tab.TabSelected += TabOnTabSelected;
                _actionBar.AddTab(tab);
            }
        }

        private void TabOnTabSelected(object sender, ActionBar.TabEventArgs e)
        {
            if (!_isLoaded)
                return;
            if (_currentFragment.StateChangeButton.Checked)
            {
                Toast.MakeText(this, "First Deactivate app before change mode", ToastLength.Short).Show();

                // The revert goes through a background task back to the UI thread, so it runs
                // after this TabSelected callback returns rather than inside it.
                Task.Run(() =>
                {
                    RunOnUiThread(() => { _actionBar.SetSelectedNavigationItem(_currentFragment.Index); });
                });
            }

            else
            {
                // Moving the pager raises PageSelected, which does the ad switch and updates
                // _currentFragment.
                _viewPager.SetCurrentItem(_actionBar.SelectedTab.Position, true);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public override void OnBackPressed()
        {
            var builder = new AlertDialog.Builder(this);
            builder.SetMessage("Are you sure want to close application?");
            builder.SetNegativeButton("No", (sender, args) => { });
            builder.SetPositiveButton("Yes", (sender, args) =>
            {
                Finish();
                // Called directly so RestoreInternet runs before the process is killed.
                OnDestroy();
                Process.KillProcess(Process.MyPid());
            });
            builder.Show();
        }

        private void StartInterstitialAds()
        {
            // Each call builds a new interstitial whose listener shows it as soon as it loads;
            // this happens on create and on each deactivation.
            InterstitialAd = new InterstitialAd(this)
            {
                AdUnitId = InterstitialAddId,
                AdListener = new InterstitialAdListener(this)
            };
            RequestNewInterstitial();
        }

        protected void RequestNewInterstitial()
        {
            var adRequest = new AdRequest.Builder()
                .AddTestDevice("TEST_DEVICE_ID_1")
                .AddTestDevice("TEST_DEVICE_ID_2")
                .Build();
            InterstitialAd.LoadAd(adRequest);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only an Ok consent result activates the VPN. Any other result unchecks the box,
            // which raises CheckedChange and so runs StateChangeButtonOnClick down the restore
            // branch.
            if (requestCode == VpnRequestCode && resultCode == Result.Ok)
            {
                ActivateVpn();
            }
            else
            {
                _currentFragment.StateChangeButton.Checked = false;
            }
        }

        public void StateChangeButtonOnClick(bool isChatMode)
        {
            if (_currentFragment.StateChangeButton.Checked)
            {
                // The label depends on isChatMode; the chat fragment always passes true.
                _currentFragment.StateChangeButton.Text = isChatMode ? "Deactivate App" : "Deactivate meeting mode";
                StopInternet();
            }
            else
            {
                _currentFragment.StateChangeButton.Text = isChatMode ? "Activate App" : "Activate meeting mode";
                RestoreInternet();
                // After the restore, a new interstitial is requested and the page banner restarts
                // six seconds later from a background task.
                StartInterstitialAds();
                Task.Run(StartAdsAfterRestore);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RestoreInternet();
        }

        public void StopInternet()
        {
            var wifiManager = (WifiManager) GetSystemService(WifiService);
            // Captured before anything is switched off, so the saved state is the device's state
            // before the cut.
            var state = new InternetState
            {
                WifiEnabled =  wifiManager.IsWifiEnabled, MobileDataEnabled = GetMobileDataEnabled()
            };

            // From Lollipop Wi-Fi is left as it is and only the VPN is started.
            if (_sdkInt < BuildVersionCodes.Lollipop && state.WifiEnabled)
                wifiManager.SetWifiEnabled(false);
            TurnOnDataConnection(Boolean.False, this);
            // Saved after the cut is requested, and a second cut before a restore overwrites it.
            // Example below Lollipop with Wi-Fi on and data off: Wi-Fi is disabled, data is told
            // off, {true,false} is saved, and the restore later turns Wi-Fi on and skips data.
            SavePreferences(state);
        }

        public void RestoreInternet()
        {
            // The read deletes the entry, so a later call such as the one from OnDestroy gets
            // null. Wi-Fi is then left alone, and from Lollipop StopVpn does nothing because
            // _service is already null.
            var state = GetPreferences();
            if (_sdkInt < BuildVersionCodes.Lollipop && state?.WifiEnabled == true)
            {
                var wifiManager = (WifiManager) GetSystemService(WifiService);
                wifiManager.SetWifiEnabled(true);
            }

            // Before Lollipop mobile data is turned back on only where it was on before the cut. From
            // Lollipop this stops the VPN.
            if (_sdkInt >= BuildVersionCodes.Lollipop || state?.MobileDataEnabled == true)
                TurnOnDataConnection(Boolean.True, this);
        }

        private void SavePreferences(InternetState data)
        {
            // Instance of editor for editing the values to be saved
            var settings = GetSharedPreferences(MyPreference, FileCreationMode.Private);
            var editor = settings.Edit();
            editor.PutString(MyPreferenceKey,data.JsonSerializer());
            editor.Commit();
        }

        private InternetState GetPreferences()
        {
            var settings = GetSharedPreferences(MyPreference, FileCreationMode.Private);
            var data = settings.GetString(MyPreferenceKey, null).JsonDeserialize<InternetState>();
            // The entry is removed after reading, so a saved state is applied only once.
            if (settings.Contains(MyPreferenceKey))
            {
                var editor = settings.Edit();
                editor.Remove(MyPreferenceKey);
                //Commit to make sure the changes are done
                editor.Commit();
            }

            return data;
        }

        private void StartVpn()
        {
            // Prepare returns an intent when consent is needed and null when it is already
            // granted; in that case the result path is entered directly with Ok.
            var vpnPrepareIntent = VpnService.Prepare(this);
            if (vpnPrepareIntent != null)
            {
                StartActivityForResult(vpnPrepareIntent, VpnRequestCode);
            }
            else
            {
                OnActivityResult(VpnRequestCode, Result.Ok, null);
            }
        }


        public void ActivateVpn()
        {
            Toast.MakeText(this, "App activating,\nThis might take a while!", ToastLength.Long).Show();
            _service = new Intent(this, typeof(LocalVPNService));
            _connection = new ServiceConnection();
            // Bind.None binds without creating the service; StartService is what starts it.
            // ServiceConnection's callbacks are empty.
            BindService(_service, _connection, Bind.None);
            StartService(_service);
            // The "activated" toast follows a fixed three-second wait and is not tied to the
            // service state.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(3000);
                RunOnUiThread(() => { Toast.MakeText(this, "App activated.", ToastLength.Short).Show(); });
            });
        }

        private void StopVpn()
        {
            // No-op unless this instance started the VPN; clearing _service makes a repeat call a
            // no-op too.
            if (_service != null)
            {
                UnbindService(_connection);
                StopService(_service);
                _service = null;
                Toast.MakeText(this, "App deactivating,\nThis might take a while!", ToastLength.Long).Show();
                Task.Run(StartAdsAfterVpnStop);
            }
        }

        /// <summary>
        /// SDK level read once, when the activity is constructed.
        /// </summary>
        private readonly BuildVersionCodes _sdkInt = Build.VERSION.SdkInt;
        private bool _tabRevert;
        private bool _isLoaded;

        private void TurnOnDataConnection(Boolean on, Context context)
        {
            // Any exception on any path, including from StartVpn, is caught and dropped, leaving
            // the connection as it was with no message.
            try
            {

                if (_sdkInt >= BuildVersionCodes.Lollipop)
                {
                    // From Lollipop, "on" means stopping the VPN and "off" means starting it.
                    if (on == Boolean.True)
                    {
                        StopVpn();
                    }
                    else
                    {
                        StartVpn();
                    }
                }
                else if (_sdkInt < BuildVersionCodes.Gingerbread)
                {
                    // Below Gingerbread the hidden getITelephony object is fetched by reflection,
                    // and its enable or disable data method is then invoked.
                    var telephonyManager = (global::Android.Telephony.TelephonyManager) context.GetSystemService(Context.TelephonyService);
                    var type = Class.ForName(telephonyManager.Class.Name);
                    var method = type.GetDeclaredMethod("getITelephony");
                    method.Accessible = true;
                    var telephonyObject = method.Invoke(telephonyManager);
                    var telephonyObjectType = Class.ForName(telephonyObject.Class.Name);
                    var setMobileDataEnabledMethod =
                        telephonyObjectType.GetDeclaredMethod(on == Boolean.True
                            ? "enableDataConnectivity"
                            : "disableDataConnectivity");
                    setMobileDataEnabledMethod.Accessible = true;
                    setMobileDataEnabledMethod.Invoke(telephonyObject);
                }
                else
                {
                    // From Gingerbread up to Lollipop, the private mService field of
                    // ConnectivityManager is read and its setMobileDataEnabled(boolean) is invoked
                    // with on.
                    var connectivityManager = (ConnectivityManager) context.GetSystemService(Context.ConnectivityService);
                    var connectivityManagerClass = Class.ForName(connectivityManager.Class.Name);
                    var iConnectivityManagerField = connectivityManagerClass.GetDeclaredField("mService");
                    iConnectivityManagerField.Accessible = true;
                    var iConnectivityManager = iConnectivityManagerField.Get(connectivityManager);
                    var iConnectivityManagerClass = Class.ForName(iConnectivityManager.Class.Name);
                    var setMobileDataEnabledMethod =
                        iConnectivityManagerClass.GetDeclaredMethod("setMobileDataEnabled", Boolean.Type);
                    setMobileDataEnabledMethod.Accessible = true;
                    setMobileDataEnabledMethod.Invoke(iConnectivityManager, on);
                }
            }
            catch (System.Exception e)
            {
            }
        }

        public bool GetMobileDataState()
        {
            try
            {
                // Reads the hidden getDataEnabled by reflection and returns false if it is missing
                // or throws.
                var telephonyManager = (global::Android.Telephony.TelephonyManager) GetSystemService(TelephonyService);

                var m = telephonyManager.Class.GetDeclaredMethod("getDataEnabled");

                if (m != null)
                {
                    return ((Boolean) m.Invoke(telephonyManager)).BooleanValue();
                }
            }
            catch (System.Exception ignored)
            {
            }
            return false;
        }

        private bool GetMobileDataEnabled()
        {
            try
            {
                // Below Lollipop the state comes from ConnectivityManager's getMobileDataEnabled;
                // from Lollipop it comes from GetMobileDataState.
                if (_sdkInt < BuildVersionCodes.Lollipop)
                {
                    var cm = (ConnectivityManager) GetSystemService(ConnectivityService);
                    var method = cm.Class.GetMethod("getMobileDataEnabled");
                    return (bool) method.Invoke(cm);
                }
                return GetMobileDataState();
            }
            catch (Exception e)
            {
                e.PrintStackTrace();
                return false;
            }
        }

        private void StartAdsAfterRestore()
        {
            // Runs on a Task.Run thread. After six seconds, StartAds runs on the UI thread for
            // whichever page is current at that moment.
            Java.Lang.Thread.Sleep(6000);
            RunOnUiThread(_currentFragment.StartAds);
        }

        private ICurrentFragment _currentFragment;

        private void StartAdsAfterVpnStop()
        {
            // Same delay and target as StartAdsAfterRestore, used after the VPN stops.
            Java.Lang.Thread.Sleep(6000);
            RunOnUiThread(_currentFragment.StartAds);
        }

        private class InterstitialAdListener : AdListener
        {
            private readonly MainActivity _activity;

            public InterstitialAdListener(MainActivity activity)
            {
                _activity = activity;
            }

            public override void OnAdLoaded()
            {
                base.OnAdLoaded();
                // Shows the interstitial the moment it loads, so each StartInterstitialAds leads
                // to at most one display.
                _activity.InterstitialAd.Show();
            }

            public override void OnAdFailedToLoad(int errorCode)
            {
                base.OnAdFailedToLoad(errorCode);
            }

            public override void OnAdClosed()
            {
            }
        }
    }

    /// <summary>
    /// Callback object for BindService in ActivateVpn and UnbindService in StopVpn; both callbacks
    /// do nothing.
    /// </summary>
    public class ServiceConnection : Object, IServiceConnection
    {
        public void OnServiceConnected(ComponentName name, IBinder service)
        {
        }

        public void OnServiceDisconnected(ComponentName name)
        {
        }
    }
}
