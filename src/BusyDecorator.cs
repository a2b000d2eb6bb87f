/*
 * Draws eight dots in a circle on a canvas and spins the canvas about its center. StartDecorator
 * shows the canvas's parent and starts an endless one-second turn; StopDecorator removes the
 * animation and hides the parent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace qlyClients
{
    /// <summary>
    /// 忙碌提示：在canvas中画一圈圆点并旋转，同时显示或隐藏canvas的父控件
    /// </summary>
    public class BusyDecorator
    {
        private readonly Canvas _canvas;
        private readonly RotateTransform _rotate = new RotateTransform();

        public BusyDecorator(Canvas canvas)
        {
            _canvas = canvas;
            // Dots sit 5 px in from the edge: for a 60 by 60 canvas the radius is 25, and the
            // first dot's 8 px box runs from x 51 to 59 at y 26.
            double radius = canvas.Width / 2 - 5;
            for (int i = 0; i < 8; i++)
            {
                // Opacity rises from 0.125 to 1 in 45-degree steps.
                Ellipse dot = new Ellipse { Width = 8, Height = 8, Fill = Brushes.White, Opacity = (i + 1) / 8.0 };
                Canvas.SetLeft(dot, canvas.Width / 2 - 4 + radius * Math.Cos(i * Math.PI / 4));
                Canvas.SetTop(dot, canvas.Height / 2 - 4 + radius * Math.Sin(i * Math.PI / 4));
                canvas.Children.Add(dot);
            }
            canvas.RenderTransformOrigin = new Point(0.5, 0.5);
            canvas.RenderTransform = _rotate;
        }

        /// <summary>
        /// The parent must be a UIElement, or the cast throws.
        /// </summary>
        public void StartDecorator()
        {
            ((UIElement)_canvas.Parent).Visibility = Visibility.Visible;
            _rotate.BeginAnimation(RotateTransform.AngleProperty,
                new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever });
        }

        public void StopDecorator()
        {
            // Passing null removes the animation, so Angle falls back to its base value.
            _rotate.BeginAnimation(RotateTransform.AngleProperty, null);
            ((UIElement)_canvas.Parent).Visibility = Visibility.Hidden;
        }
    }
}
