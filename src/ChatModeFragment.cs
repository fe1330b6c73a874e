/*
 * Runs the chat-mode page: it inflates its layout, then once the activity exists it finds the
 * checkbox, icon and label, wires their events and starts a banner ad. Finding the views has to
 * come after OnCreateView, because the lookups go through View. Toggling the checkbox hands
 * control to the owning MainActivity, which reads the checkbox state itself to decide what to do.
 * Tapping the icon or label looks for a launcher activity whose task affinity contains
 * MainActivity.WhatsApp and starts that package, or shows a toast if none is found.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Force.Android
{
    public class ChatModeFragment : Fragment,ICurrentFragment
    {
        private ImageView _appIcon;
        private TextView _appLabel;
        private AdView _mAdView;

        /// <summary>
        /// Only the constructor that takes the activity sets this; the parameterless one leaves it
        /// null.
        /// </summary>
        private readonly MainActivity _activity;

        /// <summary>
        /// Position of this page in both the pager and the tabs; MainActivity passes it to
        /// SetSelectedNavigationItem to snap the tabs back to this page.
        /// </summary>
        public int Index => 0;

        public ChatModeFragment()
        {
        }

        public ChatModeFragment(MainActivity activity)
        {
            _activity = activity;
        }

        /// <summary>
        /// Public so MainActivity can read Checked and set Text through ICurrentFragment.
        /// </summary>
        public CheckBox StateChangeButton { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.ModeChatLayout, container, false);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Must run before InitilizeEvents, which subscribes on the fields these lookups fill.
            InitilizeComponants();
            InitilizeEvents();
            StartAds();
        }

        private void InitilizeComponants()
        {
            StateChangeButton = View.FindViewById<CheckBox>(Resource.Id.st_change_button);
            _appIcon = View.FindViewById<ImageView>(Resource.Id.button_image);
            _appLabel = View.FindViewById<TextView>(Resource.Id.button_text);
        }

        private void InitilizeEvents()
        {
            StateChangeButton.CheckedChange += StateChangeButtonOnCheckedChange;
            _appIcon.Click += AppButtonOnClick;
            _appLabel.Click += AppButtonOnClick;
        }

        private void StateChangeButtonOnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            // Always passes true for chat mode. The activity reads Checked itself, so this one
            // handler serves both checking and unchecking, including when the activity clears the
            // box after a refused VPN prompt.
            _activity.StateChangeButtonOnClick(true);
        }

        public void AppButtonOnClick(object sender, EventArgs eventArgs)
        {
            try
            {
                var whatsAppPackage = GetInstalledPackage(MainActivity.WhatsApp);
                if (whatsAppPackage != null)
                {
                    LaunchApp(whatsAppPackage);
                }
                else
                {
                    Toast.MakeText(Activity,
                            $"{HelpActivity.AppPackageName} is not installed, please install {HelpActivity.AppPackageName} First.",
                            ToastLength.Long)
                        .Show();
                }
            }
            catch (PackageManager.NameNotFoundException ee)
            {

            }
        }

        private ResolveInfo GetInstalledPackage(string packageName)
        {
            var mainIntent = new Intent(Intent.ActionMain, null);
            mainIntent.AddCategory(Intent.CategoryLauncher);
            var pkgAppsList = Activity.PackageManager.QueryIntentActivities(mainIntent, 0).ToList();
            // Matches by substring of the task affinity, not by exact package name, and activities
            // with no affinity are skipped. For example, an affinity of "com.example.whatsapp"
            // matches. The first match wins, and null is returned when nothing matches.
            return pkgAppsList.FirstOrDefault(j => j.ActivityInfo?.TaskAffinity?.Contains(packageName) == true);
        }

        private void LaunchApp(ResolveInfo app)
        {
            if (app != null)
            {
                // The task affinity, which defaults to the package name, is passed on as the
                // package to launch.
                var intent = Activity.PackageManager.GetLaunchIntentForPackage(app.ActivityInfo.TaskAffinity);
                StartActivity(intent);
            }
        }

        public void StartAds()
        {
            _mAdView = View.FindViewById<AdView>(Resource.Id.adView);
            var adRequest = new AdRequest.Builder()
                .AddTestDevice("TEST_DEVICE_ID_1")
                .AddTestDevice("TEST_DEVICE_ID_2")
                .Build();
            // The listener keeps this fragment so it can show the banner once an ad has loaded.
            _mAdView.AdListener = new BannerAdListener(this);
            // Undoes an earlier StopAds pause before the new request is loaded.
            _mAdView.Resume();
            _mAdView.LoadAd(adRequest);
        }

        public void StopAds()
        {
            // The activity calls this on the outgoing page before starting ads on the incoming
            // one. The banner is paused, not destroyed, so StartAds can load it again.
            _mAdView.Pause();
        }

        private class BannerAdListener : AdListener
        {
            private readonly ChatModeFragment _fragment;

            public BannerAdListener(ChatModeFragment fragment)
            {
                _fragment = fragment;
            }

            public override void OnAdLoaded()
            {
                base.OnAdLoaded();
                // Reveals the banner only after a successful load.
                _fragment._mAdView.Visibility = ViewStates.Visible;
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
}
