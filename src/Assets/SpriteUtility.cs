/*
 * Builds sprite GameObjects from textures or sprites, positioned in pixel coordinates. Pixels
 * become world units at 16 per unit, with y growing downward. Objects without a parent go under
 * one shared holder, which the static constructor creates on first use. The SetSpriteColor
 * extensions tint a renderer and set its saturation through a property block instead of changing
 * the material.
 */
using Assets.Scripts;
using UnityEngine;

namespace Assets
{
    /// <summary>
    /// Created on the fly sprite management. Will create a game object with a renderer and set up a sprite with a few options - based on an existing
    /// texture or sprite as a source. Also supports offsetting and scaling sprites. Ensures there's
    /// an orphan parent for all the sprites that don't have an explicitly defined parent.
    /// </summary>
    public static class SpriteUtility
    {
        private static GameObject _orphanParent;

        /// <summary>
        /// Runs once, on the first use of SpriteUtility, so the holder exists before any sprite is
        /// parented.
        /// </summary>
        static SpriteUtility()
        {
            _orphanParent = new GameObject
            {
                name = "Orphaned objects"
            };
        }

        /// <summary>
        /// Here z becomes the sorting order, not a depth.
        /// </summary>
        public static GameObject CreateSprite(int x, int y, int z, Texture2D texture, GameObject parent = null, string gameObjectName = "")
        {
            return CreateSprite(x, y, texture, null, z, gameObjectName, 1f, parent);
        }

        public static GameObject CreateSprite(int x, int y, int z, Texture2D texture, float scale, GameObject parent = null, string gameObjectName = "")
        {
            return CreateSprite(x, y, texture, null, z, gameObjectName, scale, parent);
        }

        public static GameObject CreateSprite(int x, int y, Texture2D texture, Rect? sourceRect = null, int z = 0, string gameObjectName = "", float scale = 1.0f, GameObject parent = null)
        {

            // Without a source rect, the whole texture is used. With a null texture, any given
            // rect is ignored and the object gets no sprite.
            if (sourceRect == null && texture != null)
            {
                sourceRect = new Rect(0, 0, texture.width, texture.height);
            }
            var gameObject = new GameObject
            {
                name = gameObjectName
            };

            var sr = gameObject.AddComponent<SpriteRenderer>();

            if (texture != null)
            {
                // The pivot is at bottom-left and 16 texture pixels make one world unit, matching
                // the 0.0625 factor below.
                sr.sprite = Sprite.Create(texture, sourceRect.Value, Vector2.zero, 16);
            }

            float height = 0;

            if (texture != null)
            {
                height = sourceRect.Value.height;
            }

            sr.sortingOrder = z;

            // Converts pixels to units and flips y. The height is added so the sprite's top edge
            // lands at y, because the pivot is at the bottom. Example: x=32, y=0, height 16, scale
            // 1 gives (2, 14, 1). World z is always 1; layering comes only from sortingOrder.
            gameObject.transform.position = new Vector3(x * .0625f, (y + height * scale) * -.0625f + 15f, 1);
            gameObject.transform.localScale = new Vector3(scale, scale, 1);

            gameObject.transform.SetParent(parent == null ? _orphanParent.transform : parent.transform);

            return gameObject;
        }

        /// <summary>
        /// Uses the sprite's own rect height for placement; a null sprite leaves an empty renderer
        /// placed with height 0.
        /// </summary>
        public static GameObject CreateSprite(int x, int y, int z, Sprite sprite, string gameObjectName = "", float scale = 1, GameObject parent = null)
        {
            var gameObject = new GameObject
            {
                name = gameObjectName
            };

            var sr = gameObject.AddComponent<SpriteRenderer>();

            sr.sortingOrder = z;

            float height = 0;

            if (sprite != null)
            {
                height = sprite.rect.height;
                sr.sprite = sprite;
            }

            gameObject.transform.position = new Vector3(x * .0625f, (y + height * scale) * -.0625f + 15f, 1);
            gameObject.transform.localScale = new Vector3(scale, scale, 1);

            if (parent == null)
            {
                gameObject.transform.SetParent(_orphanParent.transform);
            }
            else
            {
                gameObject.transform.SetParent(parent.transform);
            }

            return gameObject;
        }

        /// <summary>
        /// Needs a SpriteRenderer on the object, since it forwards to the renderer overload.
        /// </summary>
        public static void SetSpriteColor(this GameObject sprite, float r, float g, float b, float a, float s = 1)
        {
            SetSpriteColor(sprite.GetComponent<SpriteRenderer>(), r, g, b, a, s);
        }

        public static void SetSpriteColor(this SpriteRenderer sprite, float r, float g, float b, float a, float s = 1)
        {

            // Reads the renderer's current block first, so other per-renderer properties survive.
            // Only _Color and _Saturation are overwritten.
            var propBlock = new MaterialPropertyBlock();
            sprite.GetPropertyBlock(propBlock);

            propBlock.SetColor("_Color", new Color(r, g, b, a));
            propBlock.SetFloat("_Saturation", s);

            sprite.SetPropertyBlock(propBlock);
        }

        /// <summary>
        /// Lets callers reuse one property block across calls instead of allocating a new one each
        /// time. The block is refilled from the renderer before it is changed.
        /// </summary>
        public static void SetSpriteColor(this SpriteRenderer sprite, MaterialPropertyBlock propertyBlock, float r, float g, float b, float a, float s = 1)
        {
            sprite.GetPropertyBlock(propertyBlock);
            propertyBlock.SetColor("_Color", new Color(r, g, b, a));
            propertyBlock.SetFloat("_Saturation", s);
            sprite.SetPropertyBlock(propertyBlock);
        }
    }
}
