/*
 * Moves the object's x back and forth between -7 and 7 at two units per game-time second.
 */
using Assets.Scripts;
using UnityEngine;

public class TranslateObject : MonoBehaviour {

    void Update ()
    {
        transform.position = new Vector3(Mathf.PingPong(GameTime.Time * 2, 14) - 7, transform.position.y, transform.position.z);
    }
}
