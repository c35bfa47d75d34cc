/*
 * Serializable animation data: an Animation holds a texture, scope, per-target position, frames of
 * positioned and tinted cells, and timings that attach a sound, flash and screen shake to a frame
 * index. AnimationsContainer loads them from the "animations" file.
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class Animation
    {
        public int Id;
        public string TextureName;
        public bool HasLargeCellSize;

        public AnimationScope Scope;
        public AnimationPosition PerTargetPosition;

        public AnimationFrame[] Frames;
        public AnimationTiming[] FrameTimings;

        /// <summary>
        /// Frames and FrameTimings start as empty arrays, so a freshly built animation can be
        /// looped over without null checks.
        /// </summary>
        public Animation()
        {
            PerTargetPosition = AnimationPosition.Feet;
            Frames = new AnimationFrame[0];
            FrameTimings = new AnimationTiming[0];
        }
    }

    [Serializable]
    public class AnimationCellData
    {
        public int CellId;
        public int X;
        public int Y;
        public int ToneRed;
        public int ToneGreen;
        public int ToneBlue;
        public int ToneGray;
        public int Opacity;

        /// <summary>
        /// The four tone channels start at 100, while Opacity and the position stay at 0 unless
        /// set.
        /// </summary>
        public AnimationCellData()
        {
            ToneRed = 100;
            ToneGreen = 100;
            ToneBlue = 100;
            ToneGray = 100;
        }
    }

    [Serializable]
    public class AnimationFrame
    {
        /// <summary>
        /// Cells has no default, so a frame built in code holds null until assigned.
        /// </summary>
        public AnimationCellData[] Cells;
    }

    [Serializable]
    public class AnimationsContainer : DataContainer<AnimationsContainer, Animation>
    {
        public AnimationsContainer()
            : base("animations")
        {
        }
    }

    [Serializable]
    public class AnimationTiming
    {
        public int FrameIndex;
        public Assets.Scripts.Audio.Sound SoundEffect;
        public FlashScope FlashScope;
        public int FlashRed;
        public int FlashGreen;
        public int FlashBlue;
        public int FlashPower;
        public int ScreenShake;

        /// <summary>
        /// The four flash fields start at 31; FlashScope and ScreenShake keep their zero defaults.
        /// </summary>
        public AnimationTiming()
        {
            FlashRed = 31;
            FlashGreen = 31;
            FlashBlue = 31;
            FlashPower = 31;
        }
    }
}
