/*
 * Wraps a scene GameObject placed on the map, remembering the integer position it was created at
 * and the map and texture sizes a caller assigns later.
 */
using UnityEngine;

namespace Assets.Scripts.UI.ViewModels.Map
{
    public class MapObject
    {
        public GameObject GameObject { get; protected set; }

        public int OriginalPositionX { get; private set; }

        public int OriginalPositionY { get; private set; }

        public int MapTextureWidth { get; set; }

        public int MapTextureHeight { get; set; }

        public int TextureWidth { get; set; }

        public int TextureHeight { get; set; }

        public MapObject(GameObject gameObject, int originalPositionX, int originalPositionY)
        {
            this.GameObject = gameObject;
            this.OriginalPositionX = originalPositionX;
            this.OriginalPositionY = originalPositionY;
        }

        public virtual void SetPosition(float x, float y)
        {
            // Sets only the position relative to the parent, with z always 0; subclasses may
            // override this to adjust placement.
            GameObject.transform.localPosition = new Vector3(x, y);
        }
    }
}
