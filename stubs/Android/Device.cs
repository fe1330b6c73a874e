// Stand-in of the Android host: Device plays the phone that the app runs on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.Support.V4.View;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using Object = Java.Lang.Object;

namespace Android.Runtime
{
    public static class Device
    {
        public static int ApiLevel;
        public static bool Wifi, MobileData, VpnConsent;
        // null while no VPN is up; else whether it has the default route
        public static bool? Vpn;
        public static string Dialog;
        public static readonly List<string> Log = new();
        public static readonly List<Activity> Stack = new();
        public static readonly Dictionary<Type, Service> Services = new();
        public static readonly List<IServiceConnection> Connections = new();
        internal static readonly List<string> Apps = new();
        internal static readonly Dictionary<string, Dictionary<string, string>> Prefs = new();
        internal static readonly Dictionary<string, Object> Managers = new()
        {
            [Context.WifiService] = new WifiManager(),
            [Context.ConnectivityService] = new ConnectivityManager(),
            [Context.TelephonyService] = new TelephonyManager()
        };
        private static Dictionary<string, Action> _buttons = new();
        private static Assembly _app;
        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        static Device() => Reset();

        public static bool Online => (Wifi || MobileData) && Vpn != true;

        public static Activity Top => Stack.LastOrDefault();

        public static void Reset()
        {
            ApiLevel = 28;
            Wifi = MobileData = true;
            VpnConsent = false;
            Vpn = null;
            Dialog = null;
            lock (Log) Log.Clear();
            Stack.Clear();
            Services.Clear();
            Connections.Clear();
            Apps.Clear();
            Prefs.Clear();
        }

        public static void InstallApp(string package) => Apps.Add(package);

        public static void Print(string line)
        {
            lock (Log) Log.Add(line);
            Console.WriteLine(line);
        }

        public static void Launch(Assembly app)
        {
            _app = app;
            Start(app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
        }

        /// <summary>
        /// Pushes the new activity without pausing or stopping the one beneath it, as Android
        /// would, and runs only OnCreate, page setup and OnResume.
        /// </summary>
        internal static void Start(Type type)
        {
            var activity = (Activity) Activator.CreateInstance(type);
            Stack.Add(activity);
            activity.OnCreate(null);
            // Creates every page of each visible pager at once, where Android's ViewPager by
            // default keeps only the current page and one on each side.
            foreach (var pager in Visible(activity).OfType<ViewPager>().ToList())
                for (var i = 0; i < pager.Adapter.Count; i++)
                {
                    var fragment = pager.Adapter.GetItem(i);
                    fragment.Activity = (Support.V4.App.FragmentActivity) activity;
                    pager.AddView(fragment.View = fragment.OnCreateView(new LayoutInflater(), pager, null));
                    fragment.OnActivityCreated(null);
                }
            activity.OnResume();
        }

        internal static void ShowDialog(string message, Dictionary<string, Action> buttons)
        {
            Dialog = $"{message} [{string.Join("] [", buttons.Keys)}]";
            _buttons = buttons;
            Print("Dialog: " + Dialog);
        }

        internal static void SetVpn(bool? defaultRoute)
        {
            Vpn = defaultRoute;
            Print(defaultRoute == null ? "VPN down" : defaultRoute == true ? "VPN up, route 0.0.0.0/0" : "VPN up");
        }

        public static void Input(string line)
        {
            var words = line.Trim().Split(' ', 2);
            var arg = words.Length > 1 ? words[1] : "";
            var activity = Top;
            switch (words[0])
            {
                case "tap":
                    Visible(activity).First(v => v.Id != 0 && Name("Id", v.Id) == arg).PerformClick();
                    break;
                case "tab":
                    activity.ActionBar.SetSelectedNavigationItem(int.Parse(arg));
                    break;
                case "swipe":
                    Visible(activity).OfType<ViewPager>().First().SetCurrentItem(int.Parse(arg), true);
                    break;
                case "back":
                    activity.OnBackPressed();
                    break;
                case "answer":
                    var button = _buttons[arg];
                    Dialog = null;
                    button();
                    break;
                default:
                    throw new ArgumentException("commands: tap <id>, tab <n>, swipe <n>, back, answer <button>");
            }
        }

        public static string Screen()
        {
            var activity = Top;
            if (activity == null)
                return "(the app is gone)";
            var screen = new StringBuilder($"== {activity.GetType().Name} ==\n");
            screen.AppendLine($"status bar: Wi-Fi {(Wifi ? "on" : "off")}, mobile data {(MobileData ? "on" : "off")}{(Vpn != null ? ", VPN" : "")}, {(Online ? "online" : "offline")}");
            var bar = activity.ActionBar;
            if (bar.Tabs.Count > 0)
                screen.AppendLine("tabs: " + string.Join(" | ", bar.Tabs.Select(t => t == bar.SelectedTab ? $"[{t.Text}]" : t.Text)));
            foreach (var view in Visible(activity).Where(v => v.Id != 0))
            {
                var text = view is TextView t ? $" \"{t.Text}\"" : "";
                var check = view is CompoundButton c ? c.Checked ? " [x]" : " [ ]" : "";
                screen.AppendLine($"{Name("Id", view.Id)} {view.GetType().Name}{text}{check}");
            }
            if (Dialog != null)
                screen.AppendLine("dialog: " + Dialog);
            return screen.ToString();
        }

        private static IEnumerable<View> Visible(Activity activity) => Visible(activity.ActionBar.Toolbar).Concat(Visible(activity.Content));

        private static IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return Enumerable.Empty<View>();
            var children = view is ViewPager pager ? view.Children.Skip(pager.CurrentItem).Take(1) : view.Children;
            return children.SelectMany(Visible).Prepend(view);
        }

        private static Type Resource(string kind) => _app.GetTypes().First(t => t.Name == "Resource" && !t.IsNested).GetNestedType(kind);

        private static string Name(string kind, int id) => Resource(kind).GetFields().First(f => (int) f.GetValue(null) == id).Name;

        private static string File(params string[] path) => Path.Combine(AppContext.BaseDirectory, "Resources", Path.Combine(path));

        internal static string GetString(int id) => String(Name("String", id));

        private static string String(string name) =>
            XElement.Load(File("values", "Strings.xml")).Elements("string").First(s => (string) s.Attribute("name") == name).Value;

        internal static View Inflate(int layout) => Build(XElement.Load(File("layout", Name("Layout", layout) + ".axml")));

        private static View Build(XElement element)
        {
            var tag = element.Name.LocalName.Split('.').Last();
            var view = (View) Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(t => t.Name == tag && typeof(View).IsAssignableFrom(t)));
            var id = (string) element.Attribute(A + "id");
            if (id != null)
                view.Id = (int) Resource("Id").GetField(id.Split('/')[1]).GetValue(null);
            var text = (string) element.Attribute(A + "text");
            if (text != null)
                ((TextView) view).Text = text.StartsWith("@string/") ? String(text.Substring(8)) : text;
            view.Visibility = (string) element.Attribute(A + "visibility") switch
            {
                "gone" => ViewStates.Gone,
                "invisible" => ViewStates.Invisible,
                _ => ViewStates.Visible
            };
            foreach (var child in element.Elements())
                ((ViewGroup) view).AddView(Build(child));
            return view;
        }
    }
}
