using System;
using System.Windows.Controls;

namespace TourneyManager.Common
{
    /// <summary>
    /// Plays the timer's sounds, unless the app's sound is off.
    /// </summary>
    public class SoundUtils
    {
        /// <summary>
        /// Plays sounds/&lt;sound&gt;.mp3 on the given element, or on a new one when none is given,
        /// and returns the element so the caller can reuse it. With the sound off nothing plays and
        /// the element comes back unchanged.
        /// </summary>
        public MediaElement PlaySound(SoundFX sound, MediaElement mediaElement)
        {
            if (App.GetApp.SoundOn)
            {
                if (mediaElement == null)
                {
                    mediaElement = new MediaElement();
                }

                mediaElement.Source = new Uri(string.Format("sounds/{0}.mp3", sound), UriKind.Relative);
                mediaElement.Play();
            }

            return mediaElement;
        }
    }
}
