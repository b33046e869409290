using System;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    /// <summary>
    /// Wraps one Content view. Pinch zooms it, never below 1x, pan moves it, and a double tap
    /// resets it.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        double currentScale = 1;
        double startScale = 1;
        /// <summary>
        /// These hold the translation at the end of the last gesture, and the next pinch or pan
        /// starts from them.
        /// </summary>
        double xOffset = 0;
        double yOffset = 0;

        public PinchToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(panGesture);

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            tapGesture.Tapped += OnDoubleClick;
            GestureRecognizers.Add(tapGesture);
        }

        /// <summary>
        /// Resets both the view transform and the stored state, so the next gesture does not resume
        /// the old zoom.
        /// </summary>
        private void OnDoubleClick(object sender, System.EventArgs e)
        {
            Content.TranslationX = 0;
            Content.TranslationY = 0;
            Content.Scale = 1;
            startScale = 1;
            currentScale = 1;
            xOffset = 0;
            yOffset = 0;
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                startScale = Content.Scale;
                //default scale origin is 0.5,0.5
                Content.AnchorX = 0;
                // With the anchor at the top-left, scaling grows right and down, and translation
                // alone positions the view.
                Content.AnchorY = 0;
            }

            if (e.Status == GestureStatus.Running)
            {
                // Adds the incremental pinch step scaled by the start scale. For example,
                // startScale 2 and e.Scale 1.1 add 0.2.
                currentScale += (e.Scale - 1) * startScale;
                // The scale has a lower bound of 1 and no upper bound.
                currentScale = Math.Max(1, currentScale);

                // the ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the X pixel coordinate
                double renderedX = Content.X + xOffset;
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                // the ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the Y pixel coordinate
                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // calculate the Translation to be applied to keep the pinch in its origin
                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // Keeps the top-left edge from moving inside the container. At scale 2 on 100-wide
                // content, TranslationX stays within -100 to 0.
                Content.TranslationX = targetX.Clamp(-Content.Width * (currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);
                Content.Scale = currentScale;
            }

            if (e.Status == GestureStatus.Completed)
            {
                //save the translation
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Bounds come from the content size at the current scale against the screen
                    // size. Content 360 wide at scale 2 on a 360 screen allows TranslationX from
                    // -360 to 0, the same range the pinch allows.
                    Content.TranslationX = Math.Max(Math.Min(0, xOffset + e.TotalX), -Math.Abs(Content.Width * currentScale - App.ScreenWidth));
                    Content.TranslationY = Math.Max(Math.Min(0, yOffset + e.TotalY), -Math.Abs(Content.Height * currentScale - App.ScreenHeight));
                    break;
                case GestureStatus.Completed:
                    // Stores the final position so the next pan or pinch continues from it.
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }
    }
}
