using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents.Interfaces;
using System;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    /// <summary>
    /// The main class to be used for checking and handling the swipe events.
    /// </summary>
    public class SwipeListener : PanGestureRecognizer
    {
        /// <summary>
        /// Receives exactly one callback per completed gesture; the distances are reset after it.
        /// </summary>
        private ISwipeCallBack mISwipeCallback;

        private double translatedX;
        private double translatedY;

        /// <summary>
        /// This constructor takes the UI element and the callback interface to be communicated if any swipe triggered.
        /// </summary>
        /// <param name="view">It could be any of the UI element, which is having this touch effect attached with.</param>
        /// <param name="iSwipeCallBack">The callback interface to communicate with the caller for handling the Swipe events.</param>
        public SwipeListener(View view, ISwipeCallBack iSwipeCallBack)
        {
            // The handler is attached to a recognizer added to the view, so sender in OnPanUpdated
            // is that view.
            mISwipeCallback = iSwipeCallBack;
            PanGestureRecognizer panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            view.GestureRecognizers.Add(panGesture);
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            var view = (View)sender;

            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    try
                    {
                        // Distance is taken only from Running updates. The values passed with
                        // Completed are never read.
                        translatedX = e.TotalX;
                        translatedY = e.TotalY;
                    }
                    catch (Exception exc)
                    {

                    }
                    break;

                case GestureStatus.Completed:

                    // The dominant axis decides, with no minimum distance. (-30, 10) is a left
                    // swipe and (5, -20) a top swipe. Equal magnitudes such as (10, 10) end in
                    // onNothingSwiped.
                    if (translatedX < 0 && Math.Abs(translatedX) > Math.Abs(translatedY))
                        mISwipeCallback.onLeftSwipe(view);
                    else if (translatedX > 0 && translatedX > Math.Abs(translatedY))
                        mISwipeCallback.onRightSwipe(view);
                    else if (translatedY < 0 && Math.Abs(translatedY) > Math.Abs(translatedX))
                        mISwipeCallback.onTopSwipe(view);
                    else if (translatedY > 0 && translatedY > Math.Abs(translatedX))
                        mISwipeCallback.onBottomSwipe(view);
                    else
                        mISwipeCallback.onNothingSwiped(view);

                    // The next gesture starts from zero, so one without Running updates is no swipe.
                    translatedX = 0;
                    translatedY = 0;
                    break;
            }
        }
    }
}
