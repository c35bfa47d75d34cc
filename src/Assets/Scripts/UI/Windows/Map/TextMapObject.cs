/*
 * Wraps a text block as a map object so a label can be placed on the map. The constructor builds
 * the text and records its measured width and the map size.
 */
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.ViewModels.Map;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Map
{
    public class TextMapObject : MapObject
    {
        private TextBlock _text;

        public TextMapObject(int originalPositionX, int originalPositionY, int z, int mapWidth, int mapHeight, string text, GameObject parent = null)
            : base (null, originalPositionX, originalPositionY)
        {
            var fontType = GameFontType.MenuText;
            _text = new TextBlock(0, 0, z, text, GameFont.GetColor(SystemColor.ColorDefault), fontType, false, parent);
            GameObject = _text.TextGameObject;

            TextureWidth = GameFont.MeasureStringWidth(text, fontType, true);
            TextureHeight = 10;
            MapTextureWidth = mapWidth;
            MapTextureHeight = mapHeight;
        }

        public override void SetPosition(float x, float y)
        {
            // Only Y changes: the map coordinate is offset by 15 and scaled by 16, so y = 17 gives
            // 32. X keeps its constructor value.
            _text.Y = (y - 15) * 16;
            Debug.Log("new pos: " + _text.X + "," + _text.Y);
        }

        public void Dispose()
        {
            _text.Dispose();
        }
    }
}
