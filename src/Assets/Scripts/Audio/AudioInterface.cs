/*
 * Holds each playing sound as a Track and sets its AudioSource volume from the track's own volume,
 * its fade, its channel's level and the overall level. Music has one current track; when it is
 * replaced, it moves to a fading list until its fade reaches zero. A hold makes the next PlayMusic
 * wait as a pending request, which Update starts once the held track has gone. Sound effects play
 * once and ambient tracks loop, each kept in its own list. Update must run every frame, both for
 * fades to move and for stopped tracks to be dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Audio
{
    /// <summary>
    /// Plays the music, the ambient loops and the sound effects through AudioSource components on one game object,
    /// at the volume levels (0-100) of the settings.  Ambient loops are the sounds that AudioTracks names as ambient tracks.
    /// </summary>
    public static class AudioInterface
    {
        private const string MusicFolder = "Music";
        private const string SoundFolder = "Sound";
        private const string NoAudioName = "(OFF)";

        /// <summary>
        /// Chooses which of the three settings levels ApplyVolume multiplies into a track's volume.
        /// </summary>
        private enum Channel
        {
            Music,
            Ambient,
            SoundEffect
        }

        private sealed class Track
        {
            public AdjustableAudioSource Source;
            public Channel Channel;
            public string Name;
            public int Volume;
            public int Tempo;
            public bool Loop;
            /// <summary>
            /// Keeps UpdateTrack from taking a paused source, which is not playing, for one that
            /// has finished.
            /// </summary>
            public bool Paused;
            /// <summary>
            /// Set by Stop, so stopping a track a second time does nothing.
            /// </summary>
            public bool Stopped;
            /// <summary>
            /// Multiplier from 0 to 1 on the track's volume, moved toward FadeTarget by
            /// UpdateTrack.
            /// </summary>
            public float Fade = 1f;
            public float FadeTarget = 1f;
            /// <summary>
            /// 1000 divided by the fade's milliseconds, multiplied by GameTime.DeltaTime on each
            /// update. With DeltaTime in seconds, a 500 ms fade moves Fade by 2 per second.
            /// </summary>
            public float FadeSpeed;
            public bool StopWhenFaded;
        }

        /// <summary>
        /// Created by the first Start and kept across scene loads; every track's AudioSource is
        /// added to it as a component.
        /// </summary>
        private static GameObject _gameObject;
        private static Track _music;
        private static Track _cachedMusic;
        /// <summary>
        /// The fading-out track that pending music waits for. Only FadeMusic with its hold flag
        /// sets it.
        /// </summary>
        private static Track _holdingTrack;
        /// <summary>
        /// Music requested while the held track still fades. Only its name, volume, tempo and loop
        /// are read; its Source stays null.
        /// </summary>
        private static Track _pendingMusic;
        private static int _pendingFadeInMs;
        private static readonly List<Track> _fadingMusic = new List<Track>();
        private static readonly List<Track> _sounds = new List<Track>();
        private static readonly List<Track> _ambient = new List<Track>();
        private static readonly List<Track> _cachedAmbient = new List<Track>();

        /// <summary>
        /// Levels are percentages. Each setter below reapplies the new level to every live track at
        /// once.
        /// </summary>
        private static int _overallVolumeLevel = 100;
        private static int _musicVolumeLevel = 100;
        private static int _ambientVolumeLevel = 100;
        private static int _soundEffectsVolumeLevel = 100;

        public static int OverallVolumeLevel
        {
            get { return _overallVolumeLevel; }
            set
            {
                _overallVolumeLevel = value;
                ApplyVolumes();
            }
        }

        public static int MusicVolumeLevel
        {
            get { return _musicVolumeLevel; }
            set
            {
                _musicVolumeLevel = value;
                ApplyVolumes();
            }
        }

        public static int AmbientVolumeLevel
        {
            get { return _ambientVolumeLevel; }
            set
            {
                _ambientVolumeLevel = value;
                ApplyVolumes();
            }
        }

        public static int SoundEffectsVolumeLevel
        {
            get { return _soundEffectsVolumeLevel; }
            set
            {
                _soundEffectsVolumeLevel = value;
                ApplyVolumes();
            }
        }

        /// <summary>
        /// Advances the fades and lets go of what has finished playing.  Called once a frame.
        /// </summary>
        public static void Update()
        {
            if (_music != null && !UpdateTrack(_music))
            {
                _music = null;
            }
            // Each UpdateTrack call both advances the track's fade and reports whether the track
            // still plays, so a finished track is dropped in the same pass.
            _fadingMusic.RemoveAll(x => !UpdateTrack(x));
            _sounds.RemoveAll(x => !UpdateTrack(x));
            _ambient.RemoveAll(x => !UpdateTrack(x));

            // The pending music starts once the held track has left _fadingMusic. Both fields are
            // cleared first, so PlayMusic does not park the request again.
            if (_pendingMusic != null && !_fadingMusic.Contains(_holdingTrack))
            {
                Track pending = _pendingMusic;
                _pendingMusic = null;
                _holdingTrack = null;
                PlayMusic(pending.Name, pending.Volume, pending.Tempo, _pendingFadeInMs, pending.Loop);
            }
        }

        #region Music

        public static void PlayMusic(Music music)
        {
            if (music != null)
            {
                PlayMusic(music.name, music.volume, music.tempo, music.fadein);
            }
        }

        /// <summary>
        /// Plays a track from the Music folder.  The track already playing under the same name only takes the new
        /// volume and tempo; another track gives way, fading out over the fade-in time.
        /// </summary>
        public static void PlayMusic(string clipName, int volume, int tempo, int fadeInMs, bool loop = true)
        {
            // An empty name or "(OFF)" stops all music at once, including tracks still fading out.
            if (string.IsNullOrEmpty(clipName) || clipName == NoAudioName)
            {
                StopMusic();
                return;
            }

            // During a held fade, each request replaces the pending one, so only the last music
            // played in that time starts.
            if (_fadingMusic.Contains(_holdingTrack))
            {
                _pendingMusic = new Track { Name = clipName, Volume = volume, Tempo = tempo, Loop = loop };
                _pendingFadeInMs = fadeInMs;
                return;
            }

            // The same music still playing carries on from where it is instead of restarting; its
            // fade and the given fade-in time are left alone.
            if (_music != null && _music.Name == clipName && _music.Source.AudioSource && _music.Source.AudioSource.isPlaying)
            {
                _music.Volume = volume;
                _music.Tempo = tempo;
                _music.Loop = loop;
                _music.Source.OriginalVolumeLevel = volume / 100f;
                _music.Source.AudioSource.pitch = tempo / 100f;
                _music.Source.AudioSource.loop = loop;
                ApplyVolume(_music);
                return;
            }

            // The old music fades out over the new one's fade-in time, so the two cross-fade. With
            // 1000 ms, the old track goes from 1 to 0 while the new one rises from 0 to 1.
            FadeMusic(fadeInMs);
            _music = Start(Channel.Music, MusicFolder, clipName, volume, tempo, loop, fadeInMs);
        }

        /// <summary>
        /// Fades the current music out and stops it.  With holdNextMusicUntilFaded, music played before the fade
        /// ends waits for it.
        /// </summary>
        public static void FadeMusic(int milliseconds, bool holdNextMusicUntilFaded = false)
        {
            // Any earlier pending music and hold are dropped first, so each fade replaces the one
            // before it.
            _pendingMusic = null;
            _holdingTrack = null;
            if (_music == null)
            {
                return;
            }

            // With 0 ms, FadeTo stops the track at once. It is still added to the list, and the
            // next Update removes it because it is Stopped.
            FadeTo(_music, 0f, milliseconds, true);
            _fadingMusic.Add(_music);
            if (holdNextMusicUntilFaded)
            {
                _holdingTrack = _music;
            }
            _music = null;
        }

        /// <summary>
        /// The hold makes the given music wait until the old track has faded instead of
        /// cross-fading. With no current music, FadeMusic returns before holding, so the music
        /// starts at once.
        /// </summary>
        public static void FadeThenPlayMusic(int milliseconds, Music music)
        {
            FadeMusic(milliseconds, true);
            PlayMusic(music);
        }

        /// <summary>
        /// Stops at once, with no fade.
        /// </summary>
        public static void StopMusic()
        {
            _pendingMusic = null;
            _holdingTrack = null;
            if (_music != null)
            {
                Stop(_music);
                _music = null;
            }
            _fadingMusic.ForEach(Stop);
            _fadingMusic.Clear();
        }

        /// <summary>
        /// Only the current track is affected; once it ends by itself, Update clears _music.
        /// </summary>
        public static void DoNotLoopCurrentSong()
        {
            if (_music != null)
            {
                _music.Loop = false;
                _music.Source.AudioSource.loop = false;
            }
        }

        /// <summary>
        /// Keeps the track itself. Its name, volume, tempo and loop are read on restore, even if it
        /// has stopped since.
        /// </summary>
        public static void CacheCurrentMusic()
        {
            _cachedMusic = _music;
        }

        /// <summary>
        /// With nothing cached, the current music is faded out. If the cached music is still
        /// playing, PlayMusic only reapplies its settings.
        /// </summary>
        public static void RestoreCachedMusic(int fadeInMs)
        {
            if (_cachedMusic == null)
            {
                FadeMusic(fadeInMs);
                return;
            }
            PlayMusic(_cachedMusic.Name, _cachedMusic.Volume, _cachedMusic.Tempo, fadeInMs, _cachedMusic.Loop);
        }

        #endregion

        #region Sounds

        public static Guid PlaySound(Sound sound)
        {
            return PlaySound(sound.name, sound.volume, sound.tempo, sound.balance);
        }

        /// <summary>
        /// Plays a sound from the Sound folder, once; an ambient track loops instead until it is faded or stopped.
        /// Balance is kept by the caller's data but not applied: the AudioSource here has no stereo pan.
        /// </summary>
        public static Guid PlaySound(string name, int volume = 100, int tempo = 100, int balance = 50)
        {
            // An ambient name already looping is not started twice; its id is returned instead. A
            // track of that name that is fading out does not count, so a new one starts beside it.
            if (AudioTracks.IsAmbientTrack(name))
            {
                Track playing = _ambient.Find(x => x.Name == name && !x.StopWhenFaded);
                if (playing != null)
                {
                    return playing.Source.Id;
                }
                Track ambient = Start(Channel.Ambient, SoundFolder, name, volume, tempo, true, 0);
                _ambient.Add(ambient);
                return ambient.Source.Id;
            }

            Track sound = Start(Channel.SoundEffect, SoundFolder, name, volume, tempo, false, 0);
            _sounds.Add(sound);
            return sound.Source.Id;
        }

        /// <summary>
        /// The id is looked for in both sound effects and ambient loops. An unknown id does
        /// nothing.
        /// </summary>
        public static void StopSpecificSound(Guid id)
        {
            foreach (List<Track> tracks in new[] { _sounds, _ambient })
            {
                Track track = tracks.Find(x => x.Source.Id == id);
                if (track != null)
                {
                    Stop(track);
                    tracks.Remove(track);
                }
            }
        }

        /// <summary>
        /// Ambient loops and music keep playing.
        /// </summary>
        public static void StopAllSounds()
        {
            _sounds.ForEach(Stop);
            _sounds.Clear();
        }

        /// <summary>
        /// The sounds stay in _sounds until Update sees their fades end.
        /// </summary>
        public static void FadeSounds(int milliseconds)
        {
            _sounds.ForEach(x => FadeTo(x, 0f, milliseconds, true));
        }

        #endregion

        #region Ambient

        /// <summary>
        /// Marking the tracks paused stops Update from dropping them while their sources are not
        /// playing.
        /// </summary>
        public static void PauseAllAmbient()
        {
            foreach (Track track in _ambient)
            {
                track.Source.Pause();
                track.Paused = true;
            }
        }

        /// <summary>
        /// Tracks that are fading out are left out, so a track being stopped is not brought back.
        /// </summary>
        public static void CacheCurrentAmbient()
        {
            _cachedAmbient.Clear();
            _cachedAmbient.AddRange(_ambient.FindAll(x => !x.StopWhenFaded));
        }

        public static void FadeAmbient(int milliseconds)
        {
            _ambient.ForEach(x => FadeTo(x, 0f, milliseconds, true));
        }

        /// <summary>
        /// Starts, with a fade-in, each cached name that is not already looping. The cache is not
        /// cleared, so restoring again only starts what has stopped since.
        /// </summary>
        public static void RestoreCachedAmbient(int fadeInMs)
        {
            foreach (Track cached in _cachedAmbient)
            {
                if (!_ambient.Exists(x => x.Name == cached.Name && !x.StopWhenFaded))
                {
                    _ambient.Add(Start(Channel.Ambient, SoundFolder, cached.Name, cached.Volume, cached.Tempo, true, fadeInMs));
                }
            }
        }

        public static void StopAllAmbient()
        {
            _ambient.ForEach(Stop);
            _ambient.Clear();
        }

        #endregion

        /// <summary>
        /// Each track gets a new AudioSource on the shared object. Volume and tempo are
        /// percentages, so tempo 150 gives pitch 1.5.
        /// </summary>
        private static Track Start(Channel channel, string folder, string name, int volume, int tempo, bool loop, int fadeInMs)
        {
            if (_gameObject == null)
            {
                _gameObject = new GameObject("Audio");
                Object.DontDestroyOnLoad(_gameObject);
            }

            var source = new AdjustableAudioSource
            {
                Id = Guid.NewGuid(),
                OriginalVolumeLevel = volume / 100f,
                AudioSource = _gameObject.AddComponent<AudioSource>()
            };
            source.SetAudioClip(folder, name);
            source.AudioSource.pitch = tempo / 100f;
            source.AudioSource.loop = loop;

            var track = new Track { Source = source, Channel = channel, Name = name, Volume = volume, Tempo = tempo, Loop = loop };
            // With no fade-in, Fade stays 1 and the track plays at full volume at once.
            if (fadeInMs > 0)
            {
                track.Fade = 0f;
                FadeTo(track, 1f, fadeInMs, false);
            }
            // Set before Play, so the track starts at its right volume.
            ApplyVolume(track);
            source.Play();
            return track;
        }

        /// <summary>
        /// With a positive time, only the target and speed are set and UpdateTrack moves the fade.
        /// With zero or less, the fade jumps to its target and, when stopping, the track stops now.
        /// For example, 250 ms gives FadeSpeed 4, so a DeltaTime of 0.05 moves Fade by 0.2 per
        /// update.
        /// </summary>
        private static void FadeTo(Track track, float target, int milliseconds, bool stopWhenFaded)
        {
            track.FadeTarget = target;
            track.StopWhenFaded = stopWhenFaded;
            if (milliseconds > 0)
            {
                track.FadeSpeed = 1000f / milliseconds;
            }
            else
            {
                track.Fade = target;
                ApplyVolume(track);
                if (stopWhenFaded)
                {
                    Stop(track);
                }
            }
        }

        /// <summary>
        /// Moves the track's fade on by a frame; false once the track has stopped.
        /// </summary>
        private static bool UpdateTrack(Track track)
        {
            // A source that has already been destroyed, which Unity's object test treats as null,
            // also counts as finished.
            if (track.Stopped || !track.Source.AudioSource)
            {
                return false;
            }

            float step = track.FadeSpeed * GameTime.DeltaTime;
            if (track.Fade < track.FadeTarget)
            {
                track.Fade = Mathf.Min(track.Fade + step, track.FadeTarget);
                ApplyVolume(track);
            }
            else if (track.Fade > track.FadeTarget)
            {
                track.Fade = Mathf.Max(track.Fade - step, track.FadeTarget);
                ApplyVolume(track);
            }

            // The exact comparison holds because Min and Max above clamp Fade to the target. A
            // source that ends by itself, such as a one-shot sound after its clip, stops here
            // unless it is paused.
            if ((track.StopWhenFaded && track.Fade == track.FadeTarget) || (!track.Paused && !track.Source.AudioSource.isPlaying))
            {
                Stop(track);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes only the track's AudioSource component; the shared object stays.
        /// </summary>
        private static void Stop(Track track)
        {
            if (!track.Stopped && track.Source.AudioSource)
            {
                track.Stopped = true;
                track.Source.Stop();
                Object.Destroy(track.Source.AudioSource);
            }
        }

        /// <summary>
        /// Gathers fading music, sounds, ambient loops and the current music, so every live track
        /// takes the new levels.
        /// </summary>
        private static void ApplyVolumes()
        {
            var tracks = new List<Track>(_fadingMusic);
            tracks.AddRange(_sounds);
            tracks.AddRange(_ambient);
            if (_music != null)
            {
                tracks.Add(_music);
            }
            tracks.ForEach(ApplyVolume);
        }

        private static void ApplyVolume(Track track)
        {
            if (!track.Source.AudioSource)
            {
                return;
            }

            int level = track.Channel == Channel.Music ? _musicVolumeLevel :
                track.Channel == Channel.Ambient ? _ambientVolumeLevel :
                _soundEffectsVolumeLevel;
            // For example, volume 80 (0.8), fade 0.5, music level 50 and overall level 100 give
            // 0.8 × 0.5 × 0.5 × 1 = 0.2.
            track.Source.AudioSource.volume = track.Source.OriginalVolumeLevel * track.Fade * level / 100f * _overallVolumeLevel / 100f;
        }
    }
}
