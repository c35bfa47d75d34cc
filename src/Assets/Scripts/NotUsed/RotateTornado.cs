/*
 * Circles the object around world point (0, 50, 0), turning speed degrees per game-time second.
 */
using Assets.Scripts;
using UnityEngine;

public class RotateTornado : MonoBehaviour
{
    public float speed = 30f;
    Vector3 pivot = new Vector3(0, 50, 0);

    void Update()
    {
        transform.RotateAround(pivot, Vector3.up, speed * GameTime.DeltaTime);
    }
}
