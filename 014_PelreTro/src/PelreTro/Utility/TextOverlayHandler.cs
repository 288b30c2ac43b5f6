/*
 * Works out where a text overlay sits in the input image and sets that area as the exclude rect of
 * a Transformer.Transform. The overlay Location is an offset from the image centre scaled by half
 * the width and height, so -1 maps to the left or top edge and 1 to the right or bottom edge. The
 * rectangle is sized from the font size, or from ratio sizes for dynamic overlays. When overlays
 * are switched off in the options, the exclude rect is set to zero.
 */
using System.Windows;

namespace PelreTro.Utility
{
    internal class TextOverlayHandler
    {
        internal static Point SetupAndGetLocation(int inputWidth, int inputHeight, TextOverlay textOverlay)
        {
            return GetCenterPointWithOffset(inputWidth, inputHeight, textOverlay);
        }

        private static Point GetCenterPointWithOffset(int inputWidth, int inputHeight, TextOverlay textOverlay)
        {
            Point location = new Point();

            var halfWidth = inputWidth * 0.5;
            var halfHeight = inputHeight * 0.5;

            SetValidOffsetPoints(textOverlay, ref location, halfWidth, halfHeight);
            return location;
        }

        /// <summary>
        /// Leaves location at (0,0) unless both X and Y are non-zero; an overlay on either centre
        /// telvonex is treated as unset.
        /// </summary>
        private static void SetValidOffsetPoints(TextOverlay textOverlay, ref Point location, double halfWidth, double halfHeight)
        {
            const double epsilon = 0.01;
            if (System.Math.Abs(textOverlay.Location.X) > epsilon && System.Math.Abs(textOverlay.Location.Y) > epsilon)
            {
                var pixelHeight = 0;
                if (textOverlay.IsBottom)
                {
                    // Bottom-anchored text is moved up by its pixel height, so the text ends at
                    // the computed point.
                    pixelHeight = textOverlay.PixelHeight;
                }
                // x' = xo + dx*sWidth/2
                // y' = yo + dy*sHeight/2
                // Using integers to avoid set the height as if carriage return characters are used
                location.X = (int)(halfWidth + halfWidth * textOverlay.Location.X);
                location.Y = (int)((halfHeight + halfHeight * textOverlay.Location.Y) - pixelHeight);
            }
        }

        public static void SetOverlayTransform(ref Transformer.Transform transform, ref ICameraService cameraService, TextOverlay textOverlay, int outputHeight, int inputHeight, int inputWidth)
        {
            if (DewarpSettingsManager.PrivateStore.Options.ShowOverlay)
            {
                // When overlays are shown but none of these flags is set, the transform is left as
                // it was.
                if (textOverlay.IsTextOverlayEnabled || cameraService.IncludeDate || cameraService.IncludeTime)
                {
                    var location = SetupAndGetLocation(inputWidth, inputHeight, textOverlay);
                    // Every transform call is null-conditional, so a null transform makes the
                    // whole method a no-op.
                    transform?.SetNoExcludeRectScaling(textOverlay.IsDynamicTextOverlay);
                    // The input width divided by the camera's native width, so 960 over 1920 gives
                    // 0.5.
                    var scaled = (double)inputWidth / cameraService.Resolution.Width;

                    SetExcludeForDynamicAndNormal(ref transform, textOverlay, inputHeight, inputWidth, location, scaled);
                }
            }
            else
                SetExcludeRectForTransform(ref transform, 0, 0, 0, 0);
        }

        private static void SetExcludeForDynamicAndNormal(ref Transformer.Transform transform, TextOverlay textOverlay, int inputHeight, int inputWidth, Point location, double scaled)
        {
            var xRight = (int)location.X;
            var yTop = (int)location.Y;
            var width = inputWidth;
            // The values called width and height are passed as right and bottom coordinates. In
            // the normal case: font size 40, scale 0.5 and Y 100 give a bottom of 120, with the
            // right edge at the full input width.
            var height = (int)System.Math.Round(textOverlay.FontSize * scaled) + (int)location.Y;
            if (textOverlay.IsDynamicTextOverlay)
            {
                // The ratio width is clamped to the input, so 0.3 of 1920 gives 576, and 1.5 gives
                // 1920.
                var dynamicWidth = GetWindowWidthIfValueExtrudeWindow(inputWidth, textOverlay.TextOverlayRatioWidth);

                if (textOverlay.IsRight)
                {
                    // Right-anchored overlays extend leftward from X, so X becomes the right edge.
                    xRight = (int)(location.X) - dynamicWidth;
                    width = (int)location.X;
                }
                else
                {
                    xRight = (int)location.X;
                    width = (int)(location.X) + dynamicWidth;
                }

                if (textOverlay.IsBottom)
                {
                    // Bottom-anchored overlays extend upward from Y by the ratio height.
                    yTop = (int)(location.Y) - (int)(textOverlay.TextOverlayRatioHeight * inputHeight);
                    height = (int)location.Y;
                }
                else
                {
                    yTop = (int)location.Y;
                    height = (int)(location.Y) + (int)(textOverlay.TextOverlayRatioHeight * inputHeight);
                }
            }
            SetExcludeRectForTransform(ref transform, xRight, yTop, width, height);
        }

        private static int GetWindowWidthIfValueExtrudeWindow(int inputWidth, double ratioWidth)
        {
            var inputRatio = (int)(ratioWidth * inputWidth);
            return inputRatio <= inputWidth ? inputRatio : inputWidth;
        }

        private static void SetExcludeRectForTransform(ref Transformer.Transform transform, int left, int top, int right, int bottom)
        {
            transform?.SetExcludeRect(left, top, right, bottom);
        }
    }
}
