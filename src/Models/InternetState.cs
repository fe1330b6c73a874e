namespace Force.Android.Models
{
    /// <summary>
    /// The connections as they were before the internet was cut.
    /// </summary>
    public class InternetState
    {
        public bool WifiEnabled { get; set; }
        public bool MobileDataEnabled { get; set; }
    }
}
