namespace Assets.Scripts.Graphics
{
    public interface IAnimation : IColorable
    {
        bool IsDone { get; }
        bool Loop { get; set; }
        int Frame { get; }
        bool Visible { get; set; }

        void Update();
        void Dispose();
    }
}
