/*
 * Builds one save-slot entry for a save or load screen from a slot number, a playthrough id and
 * optional SaveMetaData. Every piece is parented under one GameObject: a framed background and the
 * slot title, plus a set of parts added only when metadata exists. Those parts are the
 * right-aligned area name, a screenshot fitted into a black box, one sprite and level label per
 * party member, the chapter line and elapsed time. Without metadata the constructor stops after
 * the title and marks the entry InvalidForLoad, so those later fields stay null and Dispose checks
 * them. The static helpers give the slot's file name and display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data.Save;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI.Controls;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI.Windows.Serialization
{
    public class SaveFileWindow
    {
        public int SaveSlot { get; private set; }
        public GameObject GameObject { get; private set; }
        public string FileName { get; private set; }
        /// <summary>
        /// True only when no metadata was supplied.
        /// </summary>
        public bool InvalidForLoad { get; private set; }

        private TextBlock _fileName;
        /// <summary>
        /// The color the title returns to when unhighlighted, chosen once in the constructor from
        /// the mode and whether metadata exists.
        /// </summary>
        private Color _fileNameColor;
        private GameObject _screenshot;
        private GameObject _screenshotBackground;
        private TextBlock _chapter;

        private TextBlock _playtime;
        private TextBlock _areaName;
        private List<GameObject> _party;
        private List<TextBlock> _levelDisplays;
        public int Height { get; private set; }

        public bool Highlighted
        {
            get => _highlighted;
            set
            {
                _highlighted = value;
                _fileName.SetColor(_highlighted ? GameFont.GetColor(SystemColor.Highlight) : _fileNameColor);
            }
        }

        private Window _background;
        private bool _highlighted;

        public SaveFileWindow(int x, int y, int z, int slotNumber, string playthroughId,
            SaveMetaData saveInfo, byte[] screenshotBytes, bool isSaveMode, bool isAutosave)
        {
            FileName = GetSaveSlotFileName(slotNumber, playthroughId, isAutosave);
            SaveSlot = slotNumber;

            _party = new List<GameObject>();
            _levelDisplays = new List<TextBlock>();

            GameObject = new GameObject {name = "Save Parent"};

            Height = 70;

            _background = new Window(string.Empty, 0, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain,
                WindowCorner.Plain);
            _background.ShowFrameAndBackground = true;
            _background.UpdatePositionAndBounds(x, y, 320, Height + 1);
            _background.WindowGameObject.transform.SetParent(GameObject.transform);

            x += 8;
            y += 8;

            // In save mode the title uses the default color either way; in load mode empty slots
            // are drawn disabled and filled ones off-white.
            InvalidForLoad = saveInfo == null;

            if (isSaveMode)
            {
                _fileNameColor = GameFont.GetColor(SystemColor.ColorDefault);
            }
            else
            {
                _fileNameColor = GameFont.GetColor(InvalidForLoad ? SystemColor.ColorDisabled : SystemColor.ColorOffWhite);
            }

            _fileName = new TextBlock(x, y, z, GetSaveSlotDisplayName(slotNumber, isAutosave), _fileNameColor);
            _fileName.TextGameObject.transform.SetParent(GameObject.transform);

            if (_fileName.TextShadowGameObject != null)
            {
                _fileName.TextShadowGameObject.transform.SetParent(GameObject.transform);
            }

            // An empty slot stops here, leaving area, screenshot, party, chapter and playtime
            // unset.
            if (saveInfo == null)
            {
                return;
            }

            const int spacer = 8;
            var areaNameWidth = 320 - spacer;

            var areaName = string.IsNullOrWhiteSpace(saveInfo.AreaName)
                ? "Area: Unknown"
                : saveInfo.AreaName;

            // The x position is computed from the text itself, 312 minus the measured width, so
            // the name ends 8 in from the right edge.
            _areaName = new TextBlock((s) => areaNameWidth - GameFont.MeasureStringWidth(s), y, z, areaName);
            _areaName.TextGameObject.transform.SetParent(GameObject.transform);

            if (_areaName.TextShadowGameObject != null)
            {
                _areaName.TextShadowGameObject.transform.SetParent(GameObject.transform);
            }

            // Draw Screenshot

            LoadScreenshot(x, y + 8, z, saveInfo.Screenshot, screenshotBytes);

            // LoadScreenshot creates the black box first and the sprite only when there is image
            // data, so only the sprite is null-checked.
            _screenshotBackground.transform.SetParent(GameObject.transform);

            if (_screenshot != null)
            {
                _screenshot.transform.SetParent(GameObject.transform);
            }

            // Draw Party

            const int partyCharacterSize = 24;
            // Party sprites start at x + 78 (spacer 8 plus 70) and step 33 to the right for each
            // member shown.
            var partyX = spacer + x + 70;

            for (var i = 0; i < saveInfo.ActorIds.Length; i++)
            {
                // An actor id with no database match is skipped without advancing partyX, so the
                // shown sprites stay packed and that member's level is not shown.
                var actor = Models.Database.Actors.FirstOrDefault(a => a.Id == saveInfo.ActorIds[i]);

                if (actor == null)
                {
                    continue;
                }

                var texture = actor.SpriteTextureName;
                var index = actor.SpriteIndex;

                // Hack for Epilogue Playthrough
                if (saveInfo.Chapter == "Epilogue")
                {
                    if (actor.Id == 1)
                    {
                        texture = "Epilogue_Lita2";
                        index = 0;
                    }
                    else if (actor.Id == 2)
                    {
                        texture = "Epilogue_2";
                        index = 3;
                    }
                    else if (actor.Id == 3)
                    {
                        texture = "Epilogue_2";
                        index = 7;
                    }
                    else if (actor.Id == 4)
                    {
                        texture = "Epilogue_2";
                        index = 2;
                    }
                }

                // Maps a sprite index to a 72-wide block, with indexes above 3 in the row at y 32
                // and the rest in the row at y 160. Index 2 gives x 144, y 160, and index 7 gives
                // 504 - 288 = 216, y 32. The 24-wide source rect then starts 24 inside that block.
                var xOffset = index * 72 - (index > 3 ? 288 : 0);
                var yOffset = 32 + (index > 3 ? 0 : 128);
                _party.Add(
                    SpriteUtility.CreateSprite(partyX,
                        y + 11,
                        ResourceUtility.LoadTexture("CharSet", texture),
                        new Rect(xOffset + partyCharacterSize, yOffset, partyCharacterSize, 32),
                        z,
                        ""));

                _party[_party.Count - 1].transform.SetParent(GameObject.transform);

                // The level label is centered under the 24-wide sprite: x = partyX + 12 minus half
                // the text width.
                var level = new TextBlock(s => partyX + (partyCharacterSize / 2) - GameFont.MeasureStringWidth(s) / 2,
                    y + 45, z, string.Empty);

                // Levels are read at the same index i as ActorIds, so the two arrays are paired by
                // position.
                level.SetText("Lv. {0}", saveInfo.ActorLevels[i].ToString());
                _levelDisplays.Add(level);

                level.TextGameObject.transform.SetParent(GameObject.transform);

                if (level.TextShadowGameObject != null)
                {
                    level.TextShadowGameObject.transform.SetParent(GameObject.transform);
                }

                partyX += 33;
            }

            y += 16;

            _chapter = new TextBlock(x, y, z, string.Empty);

            // Chapter "0" shows as Prologue and "Epilogue" as Epilogue. Blank or whitespace shows
            // as "Chapter -", and any other text follows "Chapter ".
            if (saveInfo.Chapter == "0")
            {
                _chapter.SetText("Prologue");
            }
            else if (saveInfo.Chapter == "Epilogue")
            {
                _chapter.SetText("Epilogue");
            }
            else
            {
                _chapter.SetText("Chapter {0}",
                    string.IsNullOrWhiteSpace(saveInfo.Chapter) ? "-" : saveInfo.Chapter);
            }

            _chapter.TextGameObject.transform.SetParent(GameObject.transform);

            if (_chapter.TextShadowGameObject != null)
            {
                _chapter.TextShadowGameObject.transform.SetParent(GameObject.transform);
            }

            y += 12;

            _playtime = new TextBlock(x, y, z, string.Empty);
            _playtime.SetText("Elapsed: {0}", FormatElapsedTime(saveInfo.ElapsedTime));
            _playtime.TextGameObject.transform.SetParent(GameObject.transform);

            if (_playtime.TextShadowGameObject != null)
            {
                _playtime.TextShadowGameObject.transform.SetParent(GameObject.transform);
            }
        }

        /// <summary>
        /// Slots under 10 are zero-padded, so slot 3 becomes "Save03 - id" and slot 12 "Save12 -
        /// id"; autosaves ignore the slot number.
        /// </summary>
        public static string GetSaveSlotFileName(int slot, string playthroughId, bool isAutosave)
        {
            return isAutosave
                ? $"Autosave - {playthroughId}"
                : $"Save{(slot < 10 ? "0" + slot : slot.ToString())} - {playthroughId}";
        }

        /// <summary>
        /// Not padded: slot 3 displays as "Save 3".
        /// </summary>
        public static string GetSaveSlotDisplayName(int slot, bool isAutosave)
        {
            return isAutosave ? "Autosave" : $"Save {slot.ToString()}";
        }

        /// <summary>
        /// The same breakdown as in PlaythroughFileWindow: 59.9 gives 59 seconds with the fraction
        /// dropped, then 0 minutes and 0 hours, so the result is "00:00:59".
        /// </summary>
        private string FormatElapsedTime(float elapsedTime)
        {
            var seconds = (int)(elapsedTime % 60);
            elapsedTime -= seconds;
            elapsedTime /= 60;
            var minutes = (int)(elapsedTime % 60);
            elapsedTime -= minutes;
            elapsedTime /= 60;
            var hours = (int)elapsedTime;

            return hours.ToString("D2") + ":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");
        }

        /// <summary>
        /// The x argument is overwritten, so the box always sits at 320 - 88 - 8 = 224. Supplied
        /// bytes are used only when the base64 string is non-empty; otherwise no sprite is made and
        /// only the black box remains.
        /// </summary>
        private void LoadScreenshot(int x, int y, int z, string screenshotBase64, byte[] screenshotBytes)
        {
            const float screenshotWidth = 88;
            const float screenshotHeight = 45;

            x = 320 - (int)screenshotWidth - 8;

            try
            {
                _screenshotBackground = TransitionManager.CreateAlphaWindow(x, y, (int)screenshotWidth,
                    (int)screenshotHeight, new Color(0f, 0f, 0f, 1f), z);

                if (!string.IsNullOrEmpty(screenshotBase64))
                {
                    // LoadImage replaces this 1×1 placeholder's size with the decoded image's
                    // size, which the ratios below read.
                    var screenshotBase64Texture = new Texture2D(1, 1);

                    if (screenshotBytes == null && !string.IsNullOrEmpty(screenshotBase64))
                    {
                        screenshotBytes = Convert.FromBase64String(screenshotBase64);
                    }

                    screenshotBase64Texture.LoadImage(screenshotBytes);

                    // Scales to fit inside 88×45 while keeping the aspect ratio, then centers the
                    // result. A 320×240 image gives ratios 0.1875 and 0.275 and uses 0.1875, so it
                    // is drawn 60×45 and shifted right by (88 - 60) / 2 = 14.
                    var ratioH = screenshotHeight / screenshotBase64Texture.height;
                    var ratioW = screenshotWidth / screenshotBase64Texture.width;
                    var ratio = Mathf.Min(ratioH, ratioW);

                    var adjustedX = x + (screenshotWidth - (screenshotBase64Texture.width * ratio)) / 2;
                    var adjustedY = y + (screenshotHeight - (screenshotBase64Texture.height * ratio)) / 2;

                    _screenshot = SpriteUtility.CreateSprite((int)adjustedX, (int)adjustedY, z + 1,
                        screenshotBase64Texture, ratio);

                    _screenshot.name = "Save Screenshot";
                }
            }
            catch (Exception e)
            {
                // Decode and render errors, including malformed base64, are logged rather than
                // thrown, so the entry is still built without a screenshot.
                Logging.LogError("Failed to load or render screenshot for save file.  Reason: " + e);
            }
        }

        /// <summary>
        /// Optional parts are null-checked because an empty slot never creates them; the root
        /// GameObject is destroyed last.
        /// </summary>
        public void Dispose()
        {
            _background.Dispose();
            _fileName.Dispose();
            _party.ForEach(x => Object.Destroy(x));
            _levelDisplays.ForEach(x => x.Dispose());

            if (_areaName != null) _areaName.Dispose();
            if (_chapter != null) _chapter.Dispose();
            if (_playtime != null) _playtime.Dispose();

            if (_screenshot != null)
            {
                Object.Destroy(_screenshot);
            }

            if (_screenshotBackground != null)
            {
                Object.Destroy(_screenshotBackground);
            }

            Object.Destroy(GameObject);
        }
    }
}
