/*
 * A UI element with Active and Visible flags, Update and Dispose.
 */
namespace Assets.Scripts.UI
{
    public interface IUIElement
    {
        bool Active { get; set; }
        bool Visible { get; set; }

        void Update();
        void Dispose();
    }
}
