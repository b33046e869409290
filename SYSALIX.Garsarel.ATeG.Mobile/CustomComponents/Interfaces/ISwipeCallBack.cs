/*
 * Callbacks for swipes on a Xamarin.Forms View, one for each direction plus one for no swipe.
 */
using Xamarin.Forms;
namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents.Interfaces
{
    public interface ISwipeCallBack
    {
        void onLeftSwipe(View view);
        void onRightSwipe(View view);
        void onTopSwipe(View view);
        void onBottomSwipe(View view);
        void onNothingSwiped(View view);
    }
}
