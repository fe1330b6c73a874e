using Android.Widget;

namespace Force.Android
{
    /// <summary>
    /// A mode page as the activity sees it. Index is the page's tab position.
    /// </summary>
    public interface ICurrentFragment
    {
        int Index { get; }

        CheckBox StateChangeButton { get; set; }

        void StartAds();

        void StopAds();
    }
}
