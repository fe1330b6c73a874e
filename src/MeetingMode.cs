/*
 * Meeting-mode page of the tab pager: it inflates its layout, and once the activity exists it
 * wires the page's checkbox to the activity and starts a banner ad. OnCreateView must run before
 * OnActivityCreated and StartAds, since both look up views in View. StopAds pauses the banner and
 * StartAds resumes and reloads it, while the nested listener makes the ad view visible only after
 * an ad has loaded.
 */
using Android.Gms.Ads;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Force.Android
{
    /// <summary>
    /// Meeting-mode page of the pager. Index 1 must match its position, as in ChatModeFragment.
    /// </summary>
    public class MeetingMode : Fragment, ICurrentFragment
    {
        private AdView _mAdView;

        private readonly MainActivity _activity;

        public int Index => 1;

        public MeetingMode()
        {
        }

        public MeetingMode(MainActivity activity)
        {
            _activity = activity;
        }

        public CheckBox StateChangeButton { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.ModeMeetingLayout, container, false);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            StateChangeButton = View.FindViewById<CheckBox>(Resource.Id.st_change_button);
            // Any change of the box, checked or unchecked, calls the activity with false;
            // _activity is the one passed to the second constructor.
            StateChangeButton.CheckedChange += (sender, args) => _activity.StateChangeButtonOnClick(false);
            StartAds();
        }

        public void StartAds()
        {
            _mAdView = View.FindViewById<AdView>(Resource.Id.adView);
            var adRequest = new AdRequest.Builder()
                .AddTestDevice("TEST_DEVICE_ID_1")
                .AddTestDevice("TEST_DEVICE_ID_2")
                .Build();
            _mAdView.AdListener = new BannerAdListener(this);
            // Resume comes before LoadAd so that a banner paused by StopAds runs again when the
            // page is restarted.
            _mAdView.Resume();
            _mAdView.LoadAd(adRequest);
        }

        public void StopAds()
        {
            _mAdView.Pause();
        }

        private class BannerAdListener : AdListener
        {
            private readonly MeetingMode _fragment;

            public BannerAdListener(MeetingMode fragment)
            {
                _fragment = fragment;
            }

            public override void OnAdLoaded()
            {
                base.OnAdLoaded();
                _fragment._mAdView.Visibility = ViewStates.Visible;
            }
        }
    }
}
