/*
 * Builds one entry for the playthrough picker from a single SaveMetaData. The entry has a framed
 * background 320 wide, a title line, and three label/value rows for party level, elapsed time and
 * latest save timestamp. Every piece is parented under one GameObject so a list can move them
 * together. Highlighted and Visible restyle or hide the pieces through that one object. Dispose
 * releases each control, and PlaythroughWindowList destroys its own list parent, which holds these
 * objects, after calling it.
 */
using Assets.Scripts.Data.Save;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Serialization
{
    public class PlaythroughFileWindow
    {
        public GameObject GameObject { get; private set; }
        public string PlaythroughId { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// Highlighting only recolors the title text; the three rows keep their default color.
        /// </summary>
        public bool Highlighted
        {
            get => _highlighted;
            set
            {
                _highlighted = value;
                _fileName.SetColor(
                    GameFont.GetColor(_highlighted ? SystemColor.Highlight : SystemColor.ColorDefault));
            }
        }

        /// <summary>
        /// The getter reports only the background's state, while the setter pushes the same value
        /// to all five pieces so they match when set through here.
        /// </summary>
        public bool Visible
        {
            get => _background.Visible;
            set
            {
                _fileName.Visible = value;
                _level.Visible = value;
                _playtime.Visible = value;
                _timestamp.Visible = value;
                _background.Visible = value;
            }
        }

        private TextBlock _fileName;
        private StatRow<SaveMetaData, string> _level;
        private StatRow<SaveMetaData, string> _playtime;
        private StatRow<SaveMetaData, string> _timestamp;
        private Window _background;
        private bool _highlighted;

        public PlaythroughFileWindow(int x, int y, int z, int playthroughNumber, string playthroughId,
            SaveMetaData latestSaveFile)
        {
            PlaythroughId = playthroughId;

            GameObject = new GameObject {name = "Playthrough Parent"};

            // Height sets the background (drawn one unit taller) and is read by
            // PlaythroughWindowList as its scroll step and cursor height.
            Height = 60;

            _background = new Window(string.Empty, 0, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain,
                WindowCorner.Plain);
            _background.ShowFrameAndBackground = true;
            _background.UpdatePositionAndBounds(x, y, 320, Height + 1);
            _background.WindowGameObject.transform.SetParent(GameObject.transform);

            var lineHeight = 12;
            // Contents are inset 8 from the frame's top-left corner.
            x += 8;
            y += 8;

            _fileName = new TextBlock(x, y, z, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            // Only the literal id "epilogue" gets the fixed title; every other id shows the
            // playthroughNumber the caller passed.
            if (playthroughId == "epilogue")
            {
                _fileName.SetText("Epilogue");
            }
            else
            {
                _fileName.SetText("Playthrough {0}", playthroughNumber.ToString());
            }


            _fileName.TextGameObject.transform.SetParent(GameObject.transform);

            // The shadow object can be null, so it is reparented only when present; otherwise it
            // would not move with the list.
            if (_fileName.TextShadowGameObject != null)
            {
                _fileName.TextShadowGameObject.transform.SetParent(GameObject.transform);
            }

            y += lineHeight + 1;

            var statRowWidth = 216;
            // 216 - 151 = 65, the value column width handed to each row.
            var columnWidth = statRowWidth - 151;
            var statRowZ = z - 32501;

            _level = new StatRow<SaveMetaData, string>(x, y, "Level:", s => s.PartyLevel.ToString(), columnWidth, 0,
                HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, statRowZ);

            _level.SetParent(GameObject);

            y += lineHeight;

            _playtime = new StatRow<SaveMetaData, string>(x, y, "Elapsed Time:", s => FormatElapsedTime(s.ElapsedTime),
                columnWidth, 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault,
                statRowZ);

            _playtime.SetParent(GameObject);

            y += lineHeight;

            _timestamp = new StatRow<SaveMetaData, string>(x, y, "Latest Save:", s => s.LocalizedTimestampDisplay,
                columnWidth, 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault,
                statRowZ);

            _timestamp.SetParent(GameObject);

            // Values are filled only after all three rows exist; each row reads its field from
            // latestSaveFile through the selector lambda given to it above.
            _level.UpdateValue(latestSaveFile, false);
            _playtime.UpdateValue(latestSaveFile, false);
            _timestamp.UpdateValue(latestSaveFile, false);
        }

        /// <summary>
        /// Splits seconds into hours, minutes and seconds, dropping any fraction: 3725.4 gives 5 s,
        /// then 3720.4 / 60 = 62.007 gives 2 min, then 1 h, so the result is "01:02:05". D2 sets a
        /// minimum width, so 100 or more hours print three digits.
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

        public void Dispose()
        {
            _background.Dispose();
            _fileName.Dispose();
            _level.Dispose();
            _playtime.Dispose();
            _timestamp.Dispose();
        }
    }
}
