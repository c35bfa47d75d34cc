/*
 * Names the results of a collision check. NoCollision is value 0 and the default.
 */
namespace Assets.Scripts
{
    public enum CollisionResult
    {
        NoCollision,
        Collision,
        CanStepOffCurrentTile,
        CanStepOntoNewTile
    }
}
