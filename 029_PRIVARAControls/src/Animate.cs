/*
 * Provides a reusable "jiggle" effect that swings a WPF element back and forth around a pivot
 * point and lets it settle upright. A shared Random makes each call pick its own amplitude and
 * length. A new RotateTransform is attached to the element, and its Angle is driven by a key-frame
 * animation whose swings get smaller each cycle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PRIVARA.Controls
{
    public static class Animate
    {
        /// <summary>
        /// One generator shared by every call, so elements jiggled one after another get different
        /// amplitudes and timings.
        /// </summary>
        static Random random = new Random();

        public static void ApplyJiggle(FrameworkElement fe)
        {
            ApplyJiggle(fe, new Duration(TimeSpan.FromMilliseconds(500)));
        }

        /// <summary>
        /// The animation runs for a random 800–1999 ms, drawn below.
        /// </summary>
        public static void ApplyJiggle(FrameworkElement fe, Duration duration)
        {

            DoubleAnimationUsingKeyFrames a = new DoubleAnimationUsingKeyFrames();

            // Peak swing of 4–19 degrees, since the upper bound of Next is exclusive.
            Double randomRotation = random.Next(4, 20);
            Double originX = 0.6;
            Double originY = 0.2;
            Int32 timeAmplifier = 200;

            // Inside a list, odd-indexed items swing the other way first and pivot a little
            // differently, and the first item pivots lower, so neighbouring items do not move in
            // step.
            if (fe is ListBoxItem)
            {
                timeAmplifier = 200;
                ListBoxItem li = ((ListBoxItem)fe);
                Int32 order = ItemsControl.ItemsControlFromItemContainer(li).ItemContainerGenerator.IndexFromContainer(li);
                if (order % 2 == 1)
                {
                    randomRotation *= -1;
                    originX = 0.5;
                    originY = 0.25;
                }
                if (order == 0)
                {
                    originY = 0.3;
                }

            }

            Int32 moveTime = random.Next(800, 2000);

            duration = new Duration(
                TimeSpan.FromMilliseconds(moveTime));


            Double currentValue = 0;

            a.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.Uniform));
            // Each pass adds one swing each way. For moveTime 1000 this is (1000/200)/2 = 2
            // passes, and each pass shrinks the angle by angle/(5*2); a 10-degree start gives 10,
            // -10, 9, -9.
            for (Int32 i = 0; i < (moveTime / timeAmplifier) / 2; i++)
            {

                currentValue = randomRotation;


                a.KeyFrames.Add(new LinearDoubleKeyFrame(currentValue, KeyTime.Paced));
                currentValue = -randomRotation;
                a.KeyFrames.Add(new LinearDoubleKeyFrame(currentValue, KeyTime.Paced));
                randomRotation -= (randomRotation / (moveTime / timeAmplifier * 2));
            }
            // Starting and ending at 0 leaves the element upright when the animation completes.
            a.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.Uniform));
            a.Duration = duration;

            fe.RenderTransformOrigin = new Point(originX, originY);
            // Replaces any existing RenderTransform on the element, so the animation always starts
            // from angle 0.
            fe.RenderTransform = new System.Windows.Media.RotateTransform(0);


            fe.RenderTransform.BeginAnimation(RotateTransform.AngleProperty, a);
        }


    }
}
