/*
 * Floating number that holds still and fades in and out, using the StaticWithFade animation
 * without an icon.
 */
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle
{
    public class ImmovableFloatingNumber: FloatingNumber
    {
        public ImmovableFloatingNumber(int x, int y, int numberSetStartingY, SystemColor color, string text)
            : base(x, y, numberSetStartingY, color, text, null, FloatingTextAnimation.StaticWithFade)
        {

        }
    }
}
