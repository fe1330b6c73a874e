// Stand-in of Mono.Android's Android.Content, Android.Content.PM and Android.Content.Res.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Object = Java.Lang.Object;

namespace Android.Content
{
    public enum Bind { None = 0 }

    public enum FileCreationMode { Private = 0 }

    public class ComponentName : Object { }

    public class DialogClickEventArgs : EventArgs { }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public class Intent : Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        internal readonly string Action;
        internal readonly Net.Uri Data;
        internal readonly Type Component;
        internal string Package;

        public Intent(string action, Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type) => Component = type;

        /// <summary>
        /// Drops the category; Android adds it to the intent.
        /// </summary>
        public Intent AddCategory(string category) => this;
    }

    public class Context : Object
    {
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";
        public const string TelephonyService = "phone";
        public const string LayoutInflaterService = "layout_inflater";

        public PackageManager PackageManager { get; } = new();
        public Resources Resources { get; } = new();

        /// <summary>
        /// A name not in Device.Managers throws KeyNotFoundException here, where Android returns
        /// null for an unknown service.
        /// </summary>
        public Object GetSystemService(string name) => name == LayoutInflaterService ? new LayoutInflater() : Device.Managers[name];

        public SharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            if (!Device.Prefs.ContainsKey(name))
                Device.Prefs[name] = new Dictionary<string, string>();
            return new SharedPreferences(Device.Prefs[name]);
        }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void StartActivity(Intent intent)
        {
            if (intent.Component != null)
                Device.Start(intent.Component);
            else
                Device.Print($"Started: {intent.Action} {intent.Package ?? intent.Data?.ToString()}");
        }

        public void StartService(Intent service)
        {
            if (!Device.Services.TryGetValue(service.Component, out var running))
            {
                Device.Services[service.Component] = running = (Service) Activator.CreateInstance(service.Component);
                running.OnCreate();
            }
            // Always passes flags 0 and start id 1, whereas Android gives each start a new id.
            running.OnStartCommand(service, 0, 1);
        }

        public void StopService(Intent service)
        {
            if (Device.Services.Remove(service.Component, out var running))
                running.OnDestroy();
        }

        /// <summary>
        /// Only records the connection: OnServiceConnected is never called and nothing is returned,
        /// unlike Android, which returns whether binding succeeded and calls back once the service
        /// is bound.
        /// </summary>
        public void BindService(Intent service, IServiceConnection connection, Bind flags) => Device.Connections.Add(connection);

        public void UnbindService(IServiceConnection connection) => Device.Connections.Remove(connection);
    }

    public class SharedPreferences
    {
        private readonly Dictionary<string, string> _values;

        internal SharedPreferences(Dictionary<string, string> values) => _values = values;

        public string GetString(string key, string defValue) => _values.TryGetValue(key, out var value) ? value : defValue;
        public bool Contains(string key) => _values.ContainsKey(key);
        public Editor Edit() => new(_values);

        public class Editor
        {
            private readonly Dictionary<string, string> _values;
            private readonly List<Action> _changes = new();

            internal Editor(Dictionary<string, string> values) => _values = values;

            public Editor PutString(string key, string value)
            {
                _changes.Add(() => _values[key] = value);
                return this;
            }

            public Editor Remove(string key)
            {
                _changes.Add(() => _values.Remove(key));
                return this;
            }

            public bool Commit()
            {
                _changes.ForEach(change => change());
                _changes.Clear();
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }

    public class ActivityInfo
    {
        public string TaskAffinity;
    }

    public class ResolveInfo
    {
        public ActivityInfo ActivityInfo;
    }

    public class PackageManager
    {
        /// <summary>
        /// Ignores the intent and flags and lists every installed package.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) =>
            Device.Apps.Select(package => new ResolveInfo { ActivityInfo = new ActivityInfo { TaskAffinity = package } }).ToList();

        public Intent GetLaunchIntentForPackage(string packageName) =>
            Device.Apps.Contains(packageName) ? new Intent(Intent.ActionMain) { Package = packageName } : null;

        public class NameNotFoundException : Java.Lang.Exception { }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public string GetString(int id) => Device.GetString(id);
    }
}
