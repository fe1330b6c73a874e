/*
 * Shows a help screen with four numbered steps, built as HTML around the app's name from resources
 * and rendered as spanned text. It also has a tappable link that opens a video through whichever
 * app handles an ACTION_VIEW intent.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Force.Android
{
    [Activity(Label = "Help", ScreenOrientation = ScreenOrientation.Portrait)]
    public class HelpActivity : FragmentActivity
    {
        /// <summary>
        /// Display name used in the chat fragment's "not installed" toast.
        /// </summary>
        public const string AppPackageName = "WhatsApp";
        private TextView _helpText;
        private TextView _youtubeLink;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.HelpLayout);
            _helpText = FindViewById<TextView>(Resource.Id.help_text);
            // The Spannable buffer keeps the bold and big styling that FromHtml produced.
            _helpText.SetText(GetHelpText(), TextView.BufferType.Spannable);
            _youtubeLink = FindViewById<TextView>(Resource.Id.help_link);
            _youtubeLink.Click += YoutubeLinkOnClick;
        }

        private void YoutubeLinkOnClick(object sender, System.EventArgs eventArgs)
        {
            var url = "https://www.youtube.com/watch?v=PGhP1oRQCdQ";
            // The system picks the app that views this URI.
            StartActivity(new Intent(Intent.ActionView, Uri.Parse(url)));
        }

        private ISpanned GetHelpText()
        {
            var appname = Resources.GetString(Resource.String.ApplicationName);
            // The app name goes into steps 1, 2 and 4. The big tag opened here is closed only at
            // the end of step 4, so all four pieces must be joined in this order.
            var helpMessage = "<big><b>Step1:</b> Open " + appname + " and activate the app by clicking “activate app” in the top left corner.<br><br>";
            helpMessage += "<b>Step2:</b> Click on the " + appname + " logo, it will automatically open WhatsApp.<br><br>";
            helpMessage += "<b>Step3:</b> Make your chatting with family and friends and then <b>stop the WhatsApp from the background</b>.<br><br>";
            helpMessage += "<b>Step4:</b> Go back in " + appname + " and deactivate app.<br><br></big>";
            return FromHtml(helpMessage);
        }

        private ISpanned FromHtml(string data)
        {
            // M is API 23. Up to 23 the one-argument overload is used; from API 24 the flags
            // overload is used, where compact mode separates block elements with single line
            // breaks.
            if (Build.VERSION.SdkInt <= BuildVersionCodes.M)
            {
                return Html.FromHtml(data);
            }

            return Html.FromHtml(data,FromHtmlOptions.ModeCompact);
        }
    }
}
