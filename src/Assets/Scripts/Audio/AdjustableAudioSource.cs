/*
 * Wraps a Unity AudioSource with an id and a stored volume level, passing clip loading and play,
 * pause and stop straight to it; AudioSource must be set before any method runs.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Audio
{
    public class AdjustableAudioSource
    {
        public Guid Id { get; set; }
        public float OriginalVolumeLevel { get; set; }
        public AudioSource AudioSource { get; set; }

        public void SetAudioClip(string folder, string name)
        {
            AudioSource.clip = ResourceUtility.Load<AudioClip>($"{folder}/{name}");
        }

        public void Play()
        {
            AudioSource.Play();
        }

        public void Pause()
        {
            AudioSource.Pause();
        }

        public void Stop()
        {
            AudioSource.Stop();
        }
    }
}
