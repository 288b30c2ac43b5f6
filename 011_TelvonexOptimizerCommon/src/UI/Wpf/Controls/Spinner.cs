/*
 * Draws a dashed ellipse and spins it by animating the angle of a RotateTransform kept in a field,
 * so size and rotation are set separately. Radius changes resize the ring through a property
 * callback, and IsActive changes start or stop the animation. Loaded starts the animation once,
 * because the default IsActive of true never fires the change callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// Busy indicator: a ring of the given Radius in SpinnerColor that turns while IsActive is set
    /// and stands still otherwise.
    /// </summary>
    public class Spinner : UserControl
    {
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(Spinner), new FrameworkPropertyMetadata(8.0, OnRadiusChanged));

        public static readonly DependencyProperty SpinnerColorProperty =
            DependencyProperty.Register("SpinnerColor", typeof(Brush), typeof(Spinner), new FrameworkPropertyMetadata(Brushes.Gray));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(Spinner), new FrameworkPropertyMetadata(true, OnIsActiveChanged));

        private readonly Ellipse ring;
        private readonly RotateTransform rotation = new RotateTransform();

        public Spinner()
        {
            // The dashes, 6 stroke thicknesses on and 3 off, leave visible gaps that make the
            // rotation show. Origin (0.5, 0.5) turns the ring about its centre.
            ring = new Ellipse
            {
                StrokeThickness = 2,
                StrokeDashArray = new DoubleCollection { 6, 3 },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = rotation
            };
            ring.SetBinding(Shape.StrokeProperty, new System.Windows.Data.Binding(nameof(SpinnerColor)) { Source = this });
            // Applies the default radius of 8, giving a 16 by 16 ring, because OnRadiusChanged
            // runs only when the value changes.
            SetRingSize(Radius);
            Content = ring;
            Loaded += (s, e) => UpdateAnimation();
        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public Brush SpinnerColor
        {
            get { return (Brush)GetValue(SpinnerColorProperty); }
            set { SetValue(SpinnerColorProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private void SetRingSize(double radius)
        {
            ring.Width = radius * 2;
            ring.Height = radius * 2;
        }

        private void UpdateAnimation()
        {
            if (IsActive)
            {
                // One full turn each second, repeated without end; starting it again replaces the
                // running animation.
                var turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever };
                rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
            }
            else
            {
                // A null animation removes the running one, and the angle falls back to its base
                // value of 0.
                rotation.BeginAnimation(RotateTransform.AngleProperty, null);
            }
        }

        private static void OnRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Spinner)d).SetRingSize((double)e.NewValue);
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Spinner)d).UpdateAnimation();
        }
    }
}
