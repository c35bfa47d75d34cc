/*
 * Pairs an axis code with the float value read from it.
 */
namespace Assets.Scripts.Input
{
    public struct AxisValue
    {
        public int AxisCode;
        public float Value;
    }
}
