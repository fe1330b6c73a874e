#pragma warning disable 1591
// Kept by hand beside the files in Resources, as Xamarin.Android would generate it.

namespace Force.Android
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int adView = 0x7f050000;
            public const int button_image = 0x7f050001;
            public const int button_text = 0x7f050002;
            public const int help_button = 0x7f050003;
            public const int help_link = 0x7f050004;
            public const int help_text = 0x7f050005;
            public const int pager = 0x7f050006;
            public const int st_change_button = 0x7f050007;
        }

        public partial class Layout
        {
            public const int ActionBarLayout = 0x7f030000;
            public const int HelpLayout = 0x7f030001;
            public const int Main = 0x7f030002;
            public const int ModeChatLayout = 0x7f030003;
            public const int ModeMeetingLayout = 0x7f030004;
        }

        public partial class String
        {
            public const int ApplicationName = 0x7f040000;
        }
    }
}
