/*
 * Turns the frames of a GIF resource into a key-frame animation of this Image's Source that
 * repeats forever. Each frame stays on screen for FrameDuration before the next one replaces it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace RenraVia
{
    /// <summary>
    /// Plays the frames of the loading GIF in a loop.
    /// </summary>
    public class AnimatedImage : Image
    {
        private static readonly TimeSpan FrameDuration = TimeSpan.FromMilliseconds(100);

        public AnimatedImage()
        {
            GifBitmapDecoder decoder = new GifBitmapDecoder(new Uri("pack://application:,,,/images/loading.gif"), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            // The total length is the frame count times FrameDuration, so 12 frames give 1.2
            // seconds before the loop starts over.
            ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames
            {
                Duration = new Duration(TimeSpan.FromTicks(FrameDuration.Ticks * decoder.Frames.Count)),
                RepeatBehavior = RepeatBehavior.Forever
            };
            for (int i = 0; i < decoder.Frames.Count; i++)
            {
                // Frame i starts at i times FrameDuration, so frame 0 shows at zero and frame 3 at
                // 300 ms; a discrete key frame holds until the next key time.
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(decoder.Frames[i], KeyTime.FromTimeSpan(TimeSpan.FromTicks(FrameDuration.Ticks * i))));
            }
            // Sets the base value that the property falls back to if the animation is removed.
            Source = decoder.Frames[0];
            BeginAnimation(SourceProperty, animation);
        }
    }
}
