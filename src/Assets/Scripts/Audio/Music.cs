using System;

namespace Assets.Scripts.Audio
{
    /// <summary>
    /// A music track with its fade-in time (ms), volume and tempo (percent) and balance (0-100, 50 centred).
    /// </summary>
    [Serializable]
    public class Music
    {
        public string name;
        public int fadein;
        public int volume = 100;
        public int tempo = 100;
        public int balance = 50;
    }
}
