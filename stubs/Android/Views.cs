// Stand-in of Mono.Android's Android.Views, Android.Widget and Android.Text, of Support v4's ViewPager
// and of Google Mobile Ads' Android.Gms.Ads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Object = Java.Lang.Object;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Object
    {
        internal readonly List<View> Children = new();

        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public event EventHandler Click;

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            // This returns true even when no Click handler is attached, unlike Android, which
            // returns true only if a click listener was called.
            return true;
        }

        public T FindViewById<T>(int id) where T : View => (T) Find(id);

        internal View Find(int id) => Id == id ? this : Children.Select(child => child.Find(id)).FirstOrDefault(found => found != null);
    }

    public class ViewGroup : View
    {
        public void AddView(View child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public static class LayoutParams
        {
            public const int MatchParent = -1;
        }
    }

    public class LayoutInflater : Object
    {
        public View Inflate(int resource, ViewGroup root) => Device.Inflate(resource);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Device.Inflate(resource);
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class LinearLayout : ViewGroup { }

    public class Toolbar : ViewGroup
    {
        /// <summary>
        /// The body is empty in this stub, so no insets are applied, unlike Android's Toolbar.
        /// </summary>
        public void SetContentInsetsAbsolute(int contentInsetLeft, int contentInsetRight) { }
    }

    public class ImageView : View { }

    public class TextView : View
    {
        public enum BufferType { Spannable = 1 }

        public string Text { get; set; }

        public void SetText(ISpanned text, BufferType type) => Text = text.ToString();
    }

    public class CompoundButton : TextView
    {
        private bool _checked;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
            }
        }

        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs { }
    }

    public class CheckBox : CompoundButton { }

    public class Toast
    {
        private string _text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new() { _text = text };

        public void Show() => Device.Print("Toast: " + _text);
    }
}

namespace Android.Support.V4.View
{
    public class ViewPager : ViewGroup
    {
        public FragmentPagerAdapter Adapter { get; set; }
        public int CurrentItem { get; private set; }
        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (item == CurrentItem)
                return;
            CurrentItem = item;
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) => Position = position;
            public int Position { get; }
        }
    }
}

namespace Android.Text
{
    public interface ISpanned { }

    public enum FromHtmlOptions { ModeCompact = 63 }

    public static class Html
    {
        /// <summary>
        /// This stub only turns br tags into line breaks, drops all other tags and decodes entities
        /// into plain text, unlike Android, which builds styled spans; the flags of the overload
        /// below are ignored.
        /// </summary>
        public static ISpanned FromHtml(string source) =>
            new Spanned(WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(source, "<br>", "\n"), "<[^>]*>", "")));

        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);

        private class Spanned(string text) : ISpanned
        {
            public override string ToString() => text;
        }
    }
}

namespace Android.Gms.Ads
{
    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new();
        }
    }

    public class AdListener : Object
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdClosed() { }

        internal void Load()
        {
            if (Device.Online)
                OnAdLoaded();
            else
                OnAdFailedToLoad(2);
        }
    }

    public class AdView : ViewGroup
    {
        private bool _destroyed;
        public AdListener AdListener { get; set; }

        public void LoadAd(AdRequest request)
        {
            if (!_destroyed)
                AdListener.Load();
        }

        public void Pause() { }
        public void Resume() { }

        public void Destroy()
        {
            _destroyed = true;
            Visibility = ViewStates.Gone;
        }
    }

    public class InterstitialAd : Object
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public void LoadAd(AdRequest request) => AdListener.Load();
        public void Show() => Device.Print("Interstitial ad shown");
    }
}
