using System;

namespace Assets.Scripts.Audio
{
    /// <summary>
    /// A sound effect with the volume and tempo (in percent) and balance (0 left, 50 centre, 100 right) to play it at.
    /// </summary>
    [Serializable]
    public class Sound
    {
        public string name;
        public int volume = 100;
        public int tempo = 100;
        public int balance = 50;
    }
}
