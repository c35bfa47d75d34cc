/*
 * An animation: per-frame Update and Dispose, completion and frame state, visibility, and colour
 * through IColorable.
 */
namespace Assets.Scripts.Graphics
{
    public interface IAnimation : IColorable
    {
        bool IsDone { get; }
        int Frame { get; }
        bool Visible { get; set; }

        void Update();
        void Dispose();
    }
}
