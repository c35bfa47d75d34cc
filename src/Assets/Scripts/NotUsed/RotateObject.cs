/*
 * Spins the object about its own up axis at 7 degrees per game-time second while rotate is true.
 */
using Assets.Scripts;
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    public bool rotate = true;

    private void Start()
    {
        // Start sets rotate back to true, overriding any value set in the inspector.
        rotate = true;
    }

    private void Update()
    {
        if (rotate)
        {
            transform.Rotate(Vector3.up * (7 * GameTime.DeltaTime));
        }
    }
}
