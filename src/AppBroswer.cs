namespace Force.Android
{
    /// <summary>
    /// The tab names of the modes.
    /// </summary>
    public static class AppBroswer
    {
        public const string ChatBrowser = "Chat Mode";
        public const string MeetingBroswer = "Meeting Mode";
    }
}
