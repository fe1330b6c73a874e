// Stand-in of Mono.Android's Android.App and Android.OS, and of Xamarin.Android.Support.v4's Android.Support.V4.App.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Object = Java.Lang.Object;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public enum ActionBarNavigationMode { Tabs = 2 }

    public enum StartCommandResult { Sticky = 1 }

    public enum StartCommandFlags { }

    public class Activity : Context
    {
        internal View Content;

        public Activity() => ActionBar = new ActionBar(this);

        public ActionBar ActionBar { get; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID) => Content = Device.Inflate(layoutResID);
        public View FindViewById(int id) => ActionBar.Toolbar.Find(id) ?? Content?.Find(id);
        public T FindViewById<T>(int id) where T : View => (T) FindViewById(id);
        /// <summary>
        /// Runs the action at once on the calling thread; Android runs it at once only on the UI
        /// thread and otherwise posts it to that thread's queue.
        /// </summary>
        public void RunOnUiThread(Action action) => action();
        /// <summary>
        /// Drops the activity from the stack without calling OnDestroy, which Android would call as
        /// the activity finishes.
        /// </summary>
        public void Finish() => Device.Stack.Remove(this);

        /// <summary>
        /// Ignores the intent and starts no activity: it always shows the VPN consent dialog and
        /// reports the answer through OnActivityResult with null data, whereas Android starts the
        /// activity that the intent names.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) =>
            Device.ShowDialog("Allow the app to set up a VPN connection?", new Dictionary<string, Action>
            {
                ["OK"] = () =>
                {
                    Device.VpnConsent = true;
                    OnActivityResult(requestCode, Result.Ok, null);
                },
                ["Cancel"] = () => OnActivityResult(requestCode, Result.Canceled, null)
            });
    }

    public class ActionBar
    {
        internal readonly Toolbar Toolbar = new();
        internal readonly List<Tab> Tabs = new();

        public ActionBar(Context themedContext) => ThemedContext = themedContext;

        public Context ThemedContext { get; }
        public ActionBarNavigationMode NavigationMode { get; set; }
        public Tab SelectedTab { get; private set; }

        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetDisplayShowCustomEnabled(bool showCustom) { }
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetCustomView(View view, LayoutParams layoutParams) => Toolbar.AddView(view);
        public Tab NewTab() => new();

        public void AddTab(Tab tab)
        {
            tab.Position = Tabs.Count;
            Tabs.Add(tab);
            if (SelectedTab == null)
                SetSelectedNavigationItem(0);
        }

        public void SetSelectedNavigationItem(int position)
        {
            if (SelectedTab == Tabs[position])
                return;
            SelectedTab = Tabs[position];
            SelectedTab.TabSelected?.Invoke(SelectedTab, new TabEventArgs());
        }

        public class Tab
        {
            internal string Text;
            public int Position { get; internal set; }
            public EventHandler<TabEventArgs> TabSelected;

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }
        }

        public class TabEventArgs : EventArgs { }

        public class LayoutParams
        {
            public LayoutParams(int width, int height) { }
        }
    }

    public class AlertDialog
    {
        public class Builder
        {
            private string _message;
            private readonly Dictionary<string, Action> _buttons = new();

            public Builder(Context context) { }

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(text, handler);
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(text, handler);

            private Builder SetButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _buttons[text] = () => handler(this, new DialogClickEventArgs());
                return this;
            }

            public void Show() => Device.ShowDialog(_message, _buttons);
        }
    }

    public class Service : Context
    {
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
    }
}

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentManager SupportFragmentManager { get; } = new();
    }

    public class FragmentManager { }

    public class Fragment : Object
    {
        public FragmentActivity Activity { get; internal set; }
        public View View { get; internal set; }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public abstract class FragmentPagerAdapter : Object
    {
        protected FragmentPagerAdapter(FragmentManager fm) { }
        public abstract int Count { get; }
        public abstract Fragment GetItem(int position);
    }
}

namespace Android.OS
{
    public class Bundle { }

    public interface IBinder { }

    public enum BuildVersionCodes { Gingerbread = 9, Lollipop = 21, M = 23 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Reads the level set on Device, not that of a running system.
            /// </summary>
            public static BuildVersionCodes SdkInt => (BuildVersionCodes) Device.ApiLevel;
        }
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;
        /// <summary>
        /// Clears the activity stack instead of ending the process with that pid, as Android does.
        /// </summary>
        public static void KillProcess(int pid) => Device.Stack.Clear();
    }

    public class ParcelFileDescriptor
    {
        public void Close() => Device.SetVpn(null);
    }
}
