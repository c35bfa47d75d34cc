using System;

namespace Assets.Scripts
{
    /// <summary>
    /// A music track with the volume and tempo (in percent) to play it at.
    /// </summary>
    [Serializable]
    public class Music
    {
        public string name;
        public int volume = 100;
        public int tempo = 100;
    }
}
