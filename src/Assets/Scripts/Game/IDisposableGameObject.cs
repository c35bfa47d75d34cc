namespace Assets.Scripts.Game
{
    /// <summary>
    /// An object that is updated each frame until it marks itself as disposed.
    /// </summary>
    public interface IDisposableGameObject
    {
        bool Disposed { get; }

        void Update();
    }
}
