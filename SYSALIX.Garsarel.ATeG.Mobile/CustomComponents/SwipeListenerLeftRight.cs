using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents.Interfaces;
using System;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    /// <summary>
    /// The main class to be used for checking and handling the swipe events.
    /// </summary>
    public class SwipeListenerLeftRight : PanGestureRecognizer
    {
        /// <summary>
        /// Horizontal-only variant: vertical movement plays no part in the decision.
        /// </summary>
        private ISwipeCallBack mISwipeCallback;

        private double translatedX; 

        /// <summary>
        /// This constructor takes the UI element and the callback interface to be communicated if any swipe triggered.
        /// </summary>
        /// <param name="view">It could be any of the UI element, which is having this touch effect attached with.</param>
        /// <param name="iSwipeCallBack">The callback interface to communicate with the caller for handling the Swipe events.</param>
        public SwipeListenerLeftRight(View view, ISwipeCallBack iSwipeCallBack)
        {
            mISwipeCallback = iSwipeCallBack;
            PanGestureRecognizer panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            // The handler is attached to a recognizer added to the view, so sender in OnPanUpdated
            // is that view.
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
                    }
                    catch (Exception exc)
                    {

                    }
                    break;

                case GestureStatus.Completed:
                     
                    // Any nonzero X decides the direction, even when the movement is mostly
                    // vertical. (-1, 80) counts as a left swipe.
                    if (translatedX < 0 )
                        mISwipeCallback.onLeftSwipe(view);
                    else if (translatedX > 0 )
                        mISwipeCallback.onRightSwipe(view);
                    else                     
                        mISwipeCallback.onNothingSwiped(view);

                    // The next gesture starts from zero, so one without Running updates is no swipe.
                    translatedX = 0;
                    break;
            }
        }
    }
}
