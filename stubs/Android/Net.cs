// Stand-in of Mono.Android's Android.Net, Android.Net.Wifi, Android.Telephony, Java.Lang and Java.Lang.Reflect.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Lang.Reflect;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private string _text;
        public static Uri Parse(string uriString) => new() { _text = uriString };
        public override string ToString() => _text;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        private readonly ConnectivityBinder mService = new();

        public bool getMobileDataEnabled() => Device.MobileData;

        public class ConnectivityBinder : Java.Lang.Object
        {
            private void setMobileDataEnabled(bool enabled) => Device.MobileData = enabled;
        }
    }

    public class VpnService : Service
    {
        public static Intent Prepare(Context context) => Device.VpnConsent ? null : new Intent("android.net.vpn.PREPARE");

        public class Builder
        {
            private bool _defaultRoute;

            public Builder(VpnService service) { }

            /// <summary>
            /// Ignores the address, which Android checks and assigns to the interface.
            /// </summary>
            public Builder AddAddress(string address, int prefixLength) => this;

            public Builder AddRoute(string address, int prefixLength)
            {
                _defaultRoute |= address == "0.0.0.0" && prefixLength == 0;
                return this;
            }

            /// <summary>
            /// Succeeds even when VpnConsent is false, whereas Android returns null if the app has
            /// not been prepared.
            /// </summary>
            public ParcelFileDescriptor Establish()
            {
                Device.SetVpn(_defaultRoute);
                return new ParcelFileDescriptor();
            }
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public bool IsWifiEnabled => Device.Wifi;

        /// <summary>
        /// Always switches Wi-Fi and returns true; on Android 10 and later, apps targeting that
        /// level get false and no change.
        /// </summary>
        public bool SetWifiEnabled(bool enabled)
        {
            Device.Wifi = enabled;
            return true;
        }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        private bool getDataEnabled() => Device.MobileData;
        private Telephony getITelephony() => new();

        public class Telephony : Java.Lang.Object
        {
            private void enableDataConnectivity() => Device.MobileData = true;
            private void disableDataConnectivity() => Device.MobileData = false;
        }
    }
}

namespace Java.Lang
{
    public class Object
    {
        public Class Class => new(GetType());

        public static explicit operator bool(Object value) => ((Boolean) value).BooleanValue();

        internal static object Unwrap(Object value) => value is Boolean b ? b.BooleanValue() : value;

        internal static Object Wrap(object value) => value is bool b ? b ? Boolean.True : Boolean.False : (Object) value;
    }

    public sealed class Boolean : Object
    {
        public static readonly Boolean True = new(true);
        public static readonly Boolean False = new(false);
        public static readonly Class Type = new(typeof(bool));
        private readonly bool _value;

        private Boolean(bool value) => _value = value;

        public bool BooleanValue() => _value;
    }

    public class Exception : System.Exception
    {
        public Exception(string message = null) : base(message) { }

        public void PrintStackTrace() => Console.Error.WriteLine(this);
    }

    public static class Thread
    {
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int) millis);
    }

    public class Class
    {
        private const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        private readonly System.Type _type;

        internal Class(System.Type type) => _type = type;

        public string Name => _type.FullName;

        public static Class ForName(string className) =>
            new(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                ?? throw new Exception("ClassNotFoundException: " + className));

        public Method GetMethod(string name, params Class[] parameterTypes) =>
            Method(_type.GetMethod(name, BindingFlags.Public | BindingFlags.Instance, parameterTypes.Select(c => c._type).ToArray()), name);

        public Method GetDeclaredMethod(string name, params Class[] parameterTypes) =>
            Method(_type.GetMethod(name, Declared, parameterTypes.Select(c => c._type).ToArray()), name);

        public Field GetDeclaredField(string name) =>
            new(_type.GetField(name, Declared) ?? throw new Exception("NoSuchFieldException: " + name));

        private static Method Method(MethodInfo method, string name) => new(method ?? throw new Exception("NoSuchMethodException: " + name));
    }
}

namespace Java.Lang.Reflect
{
    public class Method
    {
        private readonly MethodInfo _method;

        internal Method(MethodInfo method) => _method = method;

        public bool Accessible { get; set; }

        /// <summary>
        /// Invokes private methods whether or not Accessible was set, unlike Java, which throws
        /// IllegalAccessException unless setAccessible(true) was called.
        /// </summary>
        public Object Invoke(Object obj, params Object[] args) =>
            Object.Wrap(_method.Invoke(obj, args.Select(Object.Unwrap).ToArray()));
    }

    public class Field
    {
        private readonly FieldInfo _field;

        internal Field(FieldInfo field) => _field = field;

        public bool Accessible { get; set; }

        public Object Get(Object obj) => (Object) _field.GetValue(obj);
    }
}
