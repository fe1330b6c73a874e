using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;

namespace Force.Android
{
    /// <summary>
    /// Holds the mode pages in tab order. The meeting page exists only where the VPN path is used,
    /// so that the list lines up with the tabs.
    /// </summary>
    public class TabsPagerAdapter : FragmentPagerAdapter
    {
        public List<ICurrentFragment> Fragments { get; }

        public TabsPagerAdapter(MainActivity activity, FragmentManager fm) : base(fm)
        {
            Fragments = new List<ICurrentFragment> { new ChatModeFragment(activity) };
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Fragments.Add(new MeetingMode(activity));
            }
        }

        public override int Count => Fragments.Count;

        public override Fragment GetItem(int position)
        {
            return (Fragment) Fragments[position];
        }
    }
}
