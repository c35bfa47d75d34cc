/*
 * Shows message text from GameMessage one character at a time in a 320x80 window. ProcessText
 * parses each line's backslash codes into pages of rows of columns (text, currency icon, button
 * icon), each covering a range of character indices, and into a queue of events keyed to a
 * character index. Each frame, Update drives UpdateText, which advances the shared
 * _currentCharIndex, fires the events that are due (speed change, waits, input wait, instant text,
 * close) and lets the pages reveal text up to that index. When the last page is drawn, the window
 * either shows the pause arrow or enters choice selection, and UpdateInput handles confirm, cancel
 * and choice movement until Close resets the window and GameMessage. A static list of instances
 * lets RefreshAllInstances re-run the text of visible windows after a language change.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Config;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Chat
{
    public class ChatWindow : Window
    {
        #region Variables

        #region Constants

        /// <summary>
        /// Pixels added to the row x of every line from FirstChoiceIndex on when choices are
        /// present, so choice rows sit to the right of the prompt and leave room for the cursor; x
        /// goes back to the default at the start of each row.
        /// </summary>
        private const int CHOICE_IDENT_AMOUNT = 22;

        #endregion

        #region Instances

        /// <summary>
        /// Every constructed window is added here and removed again in Dispose, so
        /// RefreshAllInstances can reach all live windows.
        /// </summary>
        private static List<ChatWindow> _instances;

        #endregion

        #region Text Display Variables

        /// <summary>
        /// Reveal counter shared by all pages of the current text: UpdateText adds one per step,
        /// events fire once it reaches their index, and columns show characters up to it; ClearPage
        /// sets it back to 0, and the \&gt; event jumps it forward.
        /// </summary>
        private int _currentCharIndex;
        /// <summary>
        /// Indexed by the level given in \s[n]; each value is the number of 1/60 s frames to wait
        /// per character, so level 4 gives 3/60 = 0.05 s. Levels 0 and 1 give no delay, which makes
        /// Update draw two characters per frame. Valid levels are 0 to 20.
        /// </summary>
        private static readonly int[] _displaySpeeds = new int[] { 0, 0, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11 };
        /// <summary>
        /// An index into _displaySpeeds, not a delay itself; ProcessText sets it back to 0 for
        /// every new text.
        /// </summary>
        private int _currentSpeed;

        /// <summary>
        /// The raw lines from GameMessage, kept before localization so LanguageChanged can queue
        /// them again and have them localized in the new language.
        /// </summary>
        private string[] _previousTextLines;
        /// <summary>
        /// Pages in display order; input and selection only ever look at index 0, and ClearPage
        /// removes from the front.
        /// </summary>
        private List<ChatWindowPage> _pages;
        /// <summary>
        /// UpdateText only checks the front entry, so events run in the order ProcessText added
        /// them, and an entry whose index is not yet reached holds back every entry after it.
        /// </summary>
        private List<ChatWindowEvent> _events;

        /// <summary>
        /// Seconds still to wait before text continues; the per-character delay and the \. and \|
        /// pauses both feed it, and Update returns early while it is positive.
        /// </summary>
        private float _waitTimeRemaining;

        #endregion

        #region Input Selection Variables

        /// <summary>
        /// While set, Update only runs UpdateInput, so text stops advancing until Action or Cancel
        /// is pressed or a choice is made.
        /// </summary>
        private bool _waitingForInput;
        /// <summary>
        /// Tells UpdateInput whether the wait is a choice menu (Up, Down, Action, Cancel) or a
        /// plain press to continue.
        /// </summary>
        private bool _selectingOption;
        /// <summary>
        /// Row index within _pages[0].Rows. It also indexes GameMessage.DisabledChoiceIndexes and
        /// becomes the choice number once FirstChoiceIndex is subtracted.
        /// </summary>
        private int _selectedRowIndex;
        private GameObject _selectionCursor;
        /// <summary>
        /// Set by ProcessText when any line falls in the choice range; decides whether a finished
        /// page shows the pause arrow or the selection cursor.
        /// </summary>
        private bool _hasSelectableRows;

        #endregion

        #region State Variables

        /// <summary>
        /// True from ProcessText until the last page is fully drawn or Close runs; picks which
        /// Update branch runs.
        /// </summary>
        private bool _writingText;
        /// <summary>
        /// Set when a finished message has been cleared; on the next Update, GameMessage.Visible is
        /// restored and the close animation starts if no further text is waiting.
        /// </summary>
        private bool _closeNextFrame;

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Registers the window, builds it hidden at 320x80, and creates the selection cursor once
        /// for the window's lifetime. An opacity of 0 or below keeps the base class default.
        /// </summary>
        public ChatWindow(int backgroundOpacity = 0)
            : base("", 0, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled)
        {
            #region Instance Set and Constructors

            if (_instances == null)
                _instances = new List<ChatWindow>();
            _instances.Add(this);

            GameMessage.Init();

            #endregion

            #region Text Display Variables

            _currentSpeed = 0;

            _pages = new List<ChatWindowPage>();
            _events = new List<ChatWindowEvent>();

            #endregion

            #region Window Properties

            ShowFrameAndBackground = true;
            if (backgroundOpacity > 0)
                BackgroundOpacity = backgroundOpacity;
            // The 80 px height matches the 80 px band each window position takes up in TextStartY.
            UpdatePositionAndBounds(0, 0, 320, 80);
            Visible = false;

            #endregion

            // Placed at Z + 5, above the face portrait (Z + 2), and kept hidden until a choice
            // menu starts; Dispose destroys it.
            _selectionCursor = SpriteUtility.CreateSprite(0, 0, Z + 5, ResourceUtility.LoadTexture("Menus", "OptionCursor"));
            _selectionCursor.SetActive(false);
        }

        #endregion

        /// <summary>
        /// True while GameMessage still holds queued lines, or while more than the current page is
        /// stored.
        /// </summary>
        private bool HasMorePages
        {
            get
            {
                return GameMessage.TextLines.Count > 0 || _pages.Count > 1;
            }
        }

        /// <summary>
        /// After the base clear, only the first stored page is dropped; later pages stay queued.
        /// </summary>
        public override void Clear(bool preserveCurrentFrameAnimations = false)
        {
            base.Clear(preserveCurrentFrameAnimations);

            ClearPage();
        }

        /// <summary>
        /// Disposing the page also disposes its rows, their columns and their TextBlocks. The
        /// counter goes back to 0 because ProcessText numbers characters from 0 for every text it
        /// parses.
        /// </summary>
        private void ClearPage()
        {
            if (_pages.Count == 0)
                return;

            _currentCharIndex = 0;

            ChatWindowPage disposedPage = _pages[0];
            _pages.RemoveAt(0);
            disposedPage.Dispose();
        }

        private int TextStartY
        {
            get
            {
                int positionIndex = 0;

                // Picks position 0 (top), 1 (middle) or 2 (bottom) and returns index * 80 + 12, so
                // the first text row sits at y 12, 92 or 172. When the player sprite is visible
                // and PreventWindowFromObscuringPlayer is set, the configured position is ignored:
                // a player with ScreenY below 160 puts the window at the bottom (172), otherwise
                // at the top (12).
                if (MainData.GamePlayer == null || MainData.GamePlayer.Sprite == null || !MainData.GamePlayer.Visible || !GameMessage.PreventWindowFromObscuringPlayer)
                {
                    positionIndex = (int)GameMessage.WindowPosition;
                }
                else
                {
                    positionIndex = (MainData.GamePlayer.ScreenY < 160 ? 2 : 0);
                }
                #region Fit Text on Window Based on Position
                // Each chat window position is TOP+0, MIDDLE+80px, BOTTOM+160px 
                positionIndex = positionIndex * 80 + 12;
                return positionIndex;
                #endregion
            }
        }

        #region Text Display Methods

        /// <summary>
        /// Turns localized lines into pages, rows, columns and events, one line per row. Every
        /// character that takes part in the reveal raises charIndex by one, and every column
        /// records the index range it covers, so UpdateText can reveal the text by index alone.
        /// </summary>
        private void ProcessText(string[] textLines)
        {
            _currentSpeed = 0;
            _hasSelectableRows = false;
            _writingText = true;
            Clear(false);
            // A transparent message hides the frame and background but still draws the text.
            ShowFrameAndBackground = !GameMessage.Transparent;
            // The window top is 12 px above the first text row, so the bottom position gives a
            // window at y 160.
            int startY = TextStartY - 12;
            UpdatePositionAndBounds(0, startY, 320, 80);

            int x = 10;
            const int zIndex = 32504;

            // Faces are 48x48 cells in a sheet read as 4 columns. Index 5 gives column 1, row 1,
            // so texture x 48 and y 48; the rect's y is 192 - 48 - 48 = 96 because sprite rects
            // are measured from the texture bottom. A left face at x 14 pushes text to x 74, and a
            // right face at x 248 leaves text at x 10.
            if (!string.IsNullOrEmpty(GameMessage.FaceName))
            {
                int faceX = GameMessage.FaceRightAligned ? 248 : 14;
                x = GameMessage.FaceRightAligned ? 10 : 74;

                int faceTextureX = GameMessage.FaceIndex % 4 * 48;
                int faceTextureY = GameMessage.FaceIndex / 4 * 48;
                Sprite faceSprite = Sprite.Create(ResourceUtility.Faceset(GameMessage.FaceName), new Rect(faceTextureX, 192 - faceTextureY - 48, 48, 48), Vector2.zero, 16);

                GameObject facePortrait = SpriteUtility.CreateSprite(faceX, startY + 16, Z + 2, faceSprite);
                // The layout callback ignores its arguments and always places the face at (faceX,
                // 16) inside the window.
                AddContent(facePortrait, (fx, fy, width, height) =>
                {
                    return new Rect(faceX, 16, faceSprite.rect.width, faceSprite.rect.height);
                });
            }

            // Japanese text is drawn 2 px higher than other languages, because this value is
            // subtracted from the row y.
            int rowStartY = CustomSettings.Language == Language.English ? 0 : CustomSettings.Language == Language.Japanese ? 2 : 0;
            int columnDefaultX = x;
            int rowY = TextStartY - rowStartY;

            List<ChatWindowRow> rows = new List<ChatWindowRow>();
            int charIndex = 0;
            var columnText = new StringBuilder();
            SystemColor columnColor = SystemColor.ColorDefault;
            SystemColor columnHighlightedColor = SystemColor.ColorDefault;
            List<ChatWindowColumn> columns = new List<ChatWindowColumn>();
            int columnStartIndex = 0;

            // Ends the text gathered so far as a column covering columnStartIndex to charIndex,
            // moves x right by its measured width and starts a new column. Icons call it first so
            // they are placed after the preceding text.
            void pushColumn()
            {
                // Finish potential text column
                columns.Add(new TextChatWindowColumn(x, rowY, zIndex, columnStartIndex, charIndex, columnText.ToString(), columnColor));

                // Create new text column
                columnText = new StringBuilder();

                // A \c colour only takes effect from the next column, which is why \c forces the
                // current column to end.
                columnColor = columnHighlightedColor;
                x += columns[columns.Count - 1].Width;
                columnStartIndex = charIndex;
            }

            for (int i = 0; i < textLines.Length; i++)
            {
                // UpdateInput treats FirstChoiceIndex + LastChoiceIndex as the exclusive end of
                // the choice rows, so a LastChoiceIndex of 0 means there is no choice menu.
                if (i >= GameMessage.FirstChoiceIndex && GameMessage.LastChoiceIndex > 0)
                {
                    x += CHOICE_IDENT_AMOUNT;
                }

                for (int k = 0; k < textLines[i].Length; k++)
                {
                    bool pushColumnWithLeftoverText = false;

                    // The letter after the backslash picks the code. It is lower-cased, so \C and
                    // \c act alike; codes that take a parameter read it in brackets, as in \c[3].
                    if (textLines[i][k] == '\\')
                    {
                        k++;
                        switch (string.Concat(string.Empty, textLines[i][k].ToString()).ToLower(PlayerSettings.CultureInfo)[0])
                        {
                            #region Control Codes

                            // A doubled backslash prints one literal backslash and takes one
                            // index.
                            case '\\':
                                //Backslash is intentional
                                columnText.Append(textLines[i][k]);
                                charIndex++;
                                break;
                            // Sets the colour for later columns and flags the current column to
                            // end after this character, so text before the code keeps its colour.
                            case 'c':
                                //Change Color
                                columnHighlightedColor = (SystemColor)int.Parse(ParseTextCommandParameter(textLines[i], ref k));
                                pushColumnWithLeftoverText = true;
                                break;
                            // The inserted cost counts one index per digit, so it is revealed like
                            // typed text; a cost of 150 takes 3 indices.
                            case 'g':
                                //Display Gold Cost
                                columnText.Append(MainData.PlayerData.StatResetCost);
                                charIndex += MainData.PlayerData.StatResetCost.ToString().Length;
                                break;
                            // The level is captured now, but the speed only changes when the
                            // reveal reaches this index.
                            case 's':
                                //Change Text Speed
                                int speedIndex = int.Parse(ParseTextCommandParameter(textLines[i], ref k));
                                _events.Add(new ChatWindowEvent(charIndex, () => { _currentSpeed = _displaySpeeds[speedIndex]; }));
                                break;
                            // The parameter is a zero-based index into the party list, and the
                            // name counts one index per letter.
                            case 'n':
                                //Append Party Member Name
                                int partyIndex = int.Parse(ParseTextCommandParameter(textLines[i], ref k));
                                columnText.Append(MainData.PlayerData.Party[partyIndex].Name);
                                charIndex += MainData.PlayerData.Party[partyIndex].Name.Length;
                                break;
                            // The variable is read while parsing, not when the text is revealed,
                            // and its digits count as characters.
                            case 'v':
                                //Append Variable Value
                                string variableValue = MainData.GetVariable(int.Parse(ParseTextCommandParameter(textLines[i], ref k))).ToString();
                                columnText.Append(variableValue);
                                charIndex += variableValue.Length;
                                break;
                            // Stores the index before any of these codes changes it, so the waits
                            // can be placed relative to the text before them.
                            case '!':
                            case '.':
                            case '|':
                            case '>':
                                int capturedCharIndex = charIndex;

                                switch (string.Concat(string.Empty, textLines[i][k])[0])
                                {
                                    // Takes up one index, so the pause starts one reveal step
                                    // after the text before it, and the row's range still covers
                                    // that step.
                                    case '!':
                                        //Wait for Input
                                        charIndex++;
                                        _events.Add(new ChatWindowEvent(charIndex, () => { _waitingForInput = true; }));
                                        break;
                                    // Placed one index earlier, but never below 0: at counter c -
                                    // 1 a column starting at 0 already shows c characters, which
                                    // is everything before the code. For "Hi\." the event sits at
                                    // 1, when "Hi" is shown, and adds 0.25 s on top of that step's
                                    // character delay.
                                    case '.':
                                        //Wait 1/4 Second
                                        _events.Add(new ChatWindowEvent(capturedCharIndex - (capturedCharIndex > 0 ? 1 : 0), () => { _waitTimeRemaining += 0.25f; }));
                                        break;
                                    case '|':
                                        //Wait 1 Second
                                        _events.Add(new ChatWindowEvent(capturedCharIndex - (capturedCharIndex > 0 ? 1 : 0), () => { _waitTimeRemaining += 1.0f; }));
                                        break;
                                    // Copies characters into the current column up to the closing
                                    // \< code, counting each one. The event at the block's first
                                    // index then moves the counter past the whole block, so it
                                    // appears in one step.
                                    case '>':
                                        //Display Text Instantly
                                        k++;
                                        int textId = charIndex;
                                        StringBuilder instantText = new StringBuilder();
                                        for (; k + 1 < textLines[i].Length; k++)
                                        {
                                            if (textLines[i][k] == '\\' && textLines[i][k + 1] == '<')
                                            {
                                                k++;
                                                break;
                                            }
                                            else
                                            {
                                                charIndex++;
                                                instantText.Append(textLines[i][k]);
                                            }
                                        }
                                        columnText.Append(instantText);
                                        _events.Add(new ChatWindowEvent(textId, () => { _currentCharIndex += instantText.Length; }));
                                        break;
                                }
                                break;
                            // Takes up one index and schedules Close there, so the window shuts
                            // once the text up to this point is shown.
                            case '^':
                                //Close Text Window
                                charIndex++;
                                _events.Add(new ChatWindowEvent(charIndex, () => { Close(); }));
                                break;
                            case '_':
                                Logging.LogWarning("The chat window command \\_ is not implemented");
                                break;
                            // Ends the current text column, then adds one button glyph column that
                            // takes up one index. "back" and "ok" are matched in any case and map
                            // to Cancel and Action; a name that does not parse leaves TryParse's
                            // default GameButton value.
                            case 'b':
                                //Add Control Icon
                                pushColumn();

                                string buttonId = ParseTextCommandParameter(textLines[i], ref k);
                                if (buttonId.ToLower(PlayerSettings.CultureInfo) == "back")
                                    buttonId = GameButton.Cancel.ToString();
                                if (buttonId.ToLower(PlayerSettings.CultureInfo) == "ok")
                                    buttonId = GameButton.Action.ToString();
                                Enum.TryParse<GameButton>(buttonId, out GameButton gameButton);
                                ButtonIconChatWindowColumn buttonIconColumn = new ButtonIconChatWindowColumn(x, rowY, zIndex, charIndex, gameButton);
                                columns.Add(buttonIconColumn);
                                x += buttonIconColumn.Width;
                                charIndex++;
                                break;
                            default:
                                break;

                                #endregion
                        }
                    }
                    else if (textLines[i][k] == '$')
                    {
                        // Add Currency Icon
                        pushColumn();

                        // The character after $ picks the currency icon, which takes the current
                        // column colour and takes up one index.
                        k++;
                        IconChatWindowColumn iconColumn = new IconChatWindowColumn(x, rowY, zIndex, charIndex, textLines[i][k], columnColor);
                        columns.Add(iconColumn);
                        x += iconColumn.Width;
                        charIndex++;
                    }
                    else
                    {
                        //Append Normal Character
                        columnText.Append(textLines[i][k]);
                        charIndex++;
                    }

                    // Runs at the last character of every line as well as after \c, so each row
                    // ends with its remaining text in a column of its own.
                    if (pushColumnWithLeftoverText || k + 1 >= textLines[i].Length)
                    {
                        // Finish last text column
                        columns.Add(new TextChatWindowColumn(x, rowY, zIndex, columnStartIndex, charIndex, columnText.ToString(), columnColor));

                        // Create new text column
                        columnText = new StringBuilder();

                        columnColor = columnHighlightedColor;
                        x += columns[columns.Count - 1].Width;
                        columnStartIndex = charIndex;
                    }
                }

                // A row covers the indices from its first column's start to its last column's end.
                // A row whose range is 0 to 0, such as an empty first line, is not added.
                int rowCharStartIndex = columns.Count > 0 ? columns[0].CharStartIndex : 0;
                int rowCharEndIndex = columns.Count > 0 ? columns[columns.Count - 1].CharEndIndex : 0;
                if (rowCharStartIndex != 0 || rowCharEndIndex != 0)
                    rows.Add(new ChatWindowRow(rowCharStartIndex, rowCharEndIndex, columns));

                // Marks the row just added; a choice line that added no row therefore marks the
                // previous one.
                if (i >= GameMessage.FirstChoiceIndex && GameMessage.LastChoiceIndex > 0)
                {
                    _hasSelectableRows = true;
                    rows[rows.Count - 1].Selectable = true;
                }

                // ChatWindowRow copied the list in its constructor, so clearing it here leaves the
                // stored row intact. The next row starts 16 px lower.
                columns.Clear();
                x = columnDefaultX;
                rowY += 16;

                // Create page when max rows reached
                if ((rows.Count + 1) % 5 == 0 || i + 1 == textLines.Length)
                {
                    // The page copies the row list, so clearing rows afterwards is fine. A page is
                    // closed when rows.Count + 1 is a multiple of 5, i.e. at 4 rows, or after the
                    // last line.
                    _pages.Add(new ChatWindowPage(rows));
                    rows.Clear();
                    rowY = startY;
                }
            }
            // Keeps the raw lines for LanguageChanged, then empties the queue so HasMorePages only
            // counts stored pages.
            _previousTextLines = GameMessage.TextLines.ToArray();
            GameMessage.TextLines.Clear();
        }

        /// <summary>
        /// Expects the index on the code letter. It skips the letter and the opening bracket, reads
        /// up to ']' and returns what it found, leaving the index on ']'. For "\c[3]" it returns
        /// "3". For "\c[\v[7]]" it recurses on the inner \v, returns the value of variable 7 as
        /// text, and steps past the inner ']' so the caller stops on the outer one. Without a ']'
        /// it returns an empty string.
        /// </summary>
        private string ParseTextCommandParameter(string text, ref int charIndex)
        {
            charIndex += 2;

            if (text[charIndex] == '\\' && text[charIndex + 1] == 'v')
            {
                charIndex++;
                string value = MainData.GetVariable(int.Parse(ParseTextCommandParameter(text, ref charIndex))).ToString();
                charIndex++;
                return value;
            }

            StringBuilder stringBuilder = new StringBuilder();
            for (; charIndex < text.Length; charIndex++)
            {
                if (text[charIndex] == ']')
                {
                    return stringBuilder.ToString();
                }
                else
                {
                    stringBuilder.Append(text[charIndex]);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Asks every registered window to redo its text in the current language; hidden windows
        /// ignore the call.
        /// </summary>
        public static void RefreshAllInstances()
        {
            if (_instances == null)
                return;

            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].LanguageChanged();
            }
        }
        /// <summary>
        /// Puts the lines captured by ProcessText back into GameMessage and marks them pending.
        /// Clearing the input wait lets Update reach the branch that localizes and parses them
        /// again once no text is being written.
        /// </summary>
        public void LanguageChanged()
        {
            if (!Visible)
            {
                return;
            }
            _waitingForInput = false;
            GameMessage.MessagePending = true;
            GameMessage.TextLines.Clear();
            GameMessage.TextLines.AddRange(_previousTextLines);
            Update();
        }
        #endregion

        #region Update Methods

        /// <summary>
        /// Runs in this order: pending wait time, deferred close, opening animation, input, text
        /// writing, and finally new text or closing down. An earlier step that returns blocks all
        /// the later ones for that frame.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // The timer runs down over frames: 0.05 s with a delta of 0.0167 leaves 0.033 and the
            // frame ends. Once it reaches 0 it is clamped and the rest of that frame goes ahead.
            if (_waitTimeRemaining > 0)
            {
                _waitTimeRemaining -= GameTime.DeltaTime;
                if (_waitTimeRemaining > 0)
                    return;
                else
                    _waitTimeRemaining = 0;
            }

            if (_closeNextFrame)
            {
                _closeNextFrame = false;
                GameMessage.Visible = true;

                // The close animation only starts when no pages are stored and no new lines are
                // queued; the argument is 0 in battle scenes and 5 elsewhere.
                if (_pages.Count == 0 && !HasMorePages)
                {
                    SetCloseAnimation(GameScene.CurrentSceneType == GameSceneType.Battle ? 0 : 5);
                    return;
                }
            }

            if (IsOpening)
            {
                return;
            }

            if (_waitingForInput)
            {
                UpdateInput();

                return;
            }

            if (_writingText)
            {
                UpdateText();
                // With no character delay and no pending wait, a second step runs, so the fastest
                // speed shows two characters per frame.
                if (_writingText && _currentSpeed == 0 && _waitTimeRemaining <= 0)
                {
                    UpdateText();
                }
            }
            else
            {
                if (HasMorePages)
                {
                    // Each queued line is localized before parsing. When only stored pages remain,
                    // the array is empty, so ProcessText parses nothing and its Clear call drops
                    // the first page, leaving the next page at index 0.
                    string[] textLines = new string[GameMessage.TextLines.Count];
                    for (int i = 0; i < GameMessage.TextLines.Count; i++)
                    {
                        textLines[i] = Localization.Localize(GameMessage.TextLines[i]);
                    }
                    ProcessText(textLines);
                    if (!Visible || IsClosing)
                    {
                        SetOpenAnimation(GameScene.CurrentSceneType == GameSceneType.Battle ? 0 : 5, 80);
                    }
                    else if (IsClosing)
                    {
                        SetOpenAnimation(0, 80);
                    }
                    GameMessage.Visible = true;
                }
                else if (!GameMessage.MessagePending && GameMessage.Visible)
                {
                    // Once nothing is pending, a visible window is cleared and its close is left
                    // to the next frame. If the window is already hidden, the message state is
                    // reset instead, including EventId.
                    if (Visible && !IsClosing)
                    {
                        Clear();
                        GameMessage.Visible = false;
                        _closeNextFrame = true;
                    }
                    else if (!Visible)
                    {
                        GameMessage.Visible = false;
                        GameMessage.EventId = 0;
                    }
                }
            }
        }

        /// <summary>
        /// In a choice menu, Up and Down move between rows FirstChoiceIndex and FirstChoiceIndex +
        /// LastChoiceIndex - 1; with First 1 and Last 3, rows 1 to 3 can be picked. In a plain
        /// wait, Action or Cancel resumes the text and clears MessagePending.
        /// </summary>
        private void UpdateInput()
        {
            if (!_waitingForInput)
            {
                return;
            }

            if (_selectingOption)
            {
                if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
                {
                    if (_selectedRowIndex > GameMessage.FirstChoiceIndex && _selectedRowIndex > 0)
                    {
                        SoundEffects.PlayCursor();
                        _pages[0].Rows[_selectedRowIndex].Selected = false;
                        _selectedRowIndex--;
                        _pages[0].Rows[_selectedRowIndex].Selected = true;
                        UpdateSelectionCursorPosition();
                    }
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
                {
                    // The exclusive upper bound is FirstChoiceIndex + LastChoiceIndex, so the
                    // cursor stops on the last choice row.
                    if (_selectedRowIndex + 1 < GameMessage.FirstChoiceIndex + GameMessage.LastChoiceIndex)
                    {
                        SoundEffects.PlayCursor();
                        _pages[0].Rows[_selectedRowIndex].Selected = false;
                        _selectedRowIndex++;
                        _pages[0].Rows[_selectedRowIndex].Selected = true;
                        UpdateSelectionCursorPosition();
                    }
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Action))
                {
                    //Check if option is disabled
                    if (GameMessage.DisabledChoiceIndexes[_selectedRowIndex])
                    {
                        // A disabled entry is looked up by row index; it only plays the buzzer and
                        // keeps the menu open.
                        SoundEffects.PlayBuzzer();
                    }
                    else
                    {
                        SoundEffects.PlayDecision();
                        // Turns the row into a zero-based choice number: row 2 with
                        // FirstChoiceIndex 1 gives choice 1.
                        GameMessage.SelectedChoiceIndex = _selectedRowIndex - GameMessage.FirstChoiceIndex;
                        Close();
                    }
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Cancel) && GameMessage.ChoiceCancelledIndex >= 0)
                {
                    // Cancel only works when ChoiceCancelledIndex is 0 or more, and that value is
                    // reported as the chosen option.
                    SoundEffects.PlayCancel();
                    GameMessage.SelectedChoiceIndex = GameMessage.ChoiceCancelledIndex;
                    Close();
                }
            }
            else
            {
                // Action and Cancel both continue a plain wait; clearing MessagePending lets
                // Update move on or close down.
                if (GameInput.Instance.IsTriggered(GameButton.Action) || GameInput.Instance.IsTriggered(GameButton.Cancel))
                {
                    _waitingForInput = false;
                    GameMessage.MessagePending = false;
                }
            }
        }

        private void UpdateSelectionCursorPosition()
        {
            // The cursor x is 11 px, or 66 px when a face is on the left, matching the 74 px text
            // start minus the indent.
            int x = 11;
            if (!string.IsNullOrEmpty(GameMessage.FaceName) && !GameMessage.FaceRightAligned)
                x += 55;
            // Rows are 16 px apart from TextStartY, so with TextStartY 12, row 1 and a 16 px
            // cursor, y = 12 + 16 + 16 - 2 = 42.
            float y = TextStartY + _selectedRowIndex * 16 + _selectionCursor.GetComponent<SpriteRenderer>().sprite.rect.height - 2;

            // 0.0625 is 1/16, the same 16 pixels per unit used for the face sprite. y is negated
            // and offset by 15 units because pixel y grows downward.
            _selectionCursor.transform.position = new Vector3(x * 0.0625f, -y * 0.0625f + 15f);
        }

        /// <summary>
        /// Sets the next character delay from the current speed, advances the counter, then for
        /// each unfinished page runs the due events and updates the page. An event may change the
        /// speed, add a wait, start an input wait or call Close.
        /// </summary>
        private void UpdateText()
        {
            _waitTimeRemaining = (1f / 60) * (_displaySpeeds[_currentSpeed]);
            _currentCharIndex++;

            for (int p = 0; p < _pages.Count; p++)
            {
                if (_pages[p].CompletedDrawing)
                    continue;

                while (_events.Count > 0 && _currentCharIndex >= _events[0].CharIndex)
                {
                    _events[0].Event.Invoke();
                    _events.RemoveAt(0);
                }
                _pages[p].Update(_currentCharIndex);
            }

            // Close, run from a \^ event, clears _writingText, so the end-of-text handling below
            // is skipped.
            if (!_writingText)
                return;

            // When the last page is fully drawn, the window either shows the pause arrow or
            // selects the first selectable row of the first page and shows the cursor, then waits
            // for input.
            if (_pages.Count == 0 || _pages[_pages.Count - 1].CompletedDrawing)
            {
                if (!_hasSelectableRows)
                {
                    ShowPauseArrow = true;
                }
                else
                {
                    _selectingOption = true;
                    _selectionCursor.SetActive(true);
                    for (int i = 0; i < _pages[0].Rows.Count; i++)
                    {
                        if (_pages[0].Rows[i].Selectable)
                        {
                            _selectedRowIndex = i;
                            _pages[0].Rows[i].Selected = true;
                            break;
                        }
                    }
                    UpdateSelectionCursorPosition();
                }
                _writingText = false;
                Active = true;
                _waitingForInput = true;
            }
        }

        #endregion

        /// <summary>
        /// Removes the window from the instance list, so RefreshAllInstances no longer reaches it,
        /// and destroys the cursor it created.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _instances.Remove(this);

            UnityEngine.Object.Destroy(_selectionCursor);
        }

        /// <summary>
        /// Leaves every waiting state and clears MessagePending, so later Update calls fall through
        /// to the close-down branch; the pages themselves stay until they are cleared.
        /// </summary>
        private void Close()
        {
            _writingText = false;
            _waitingForInput = false;
            _selectingOption = false;
            _selectionCursor.SetActive(false);
            ShowPauseArrow = false;
            Active = false;
            GameMessage.MessagePending = false;
            GameMessage.SemiClear();
        }
    }

    /// <summary>
    /// Base of a drawable piece of one row. It knows its pixel position and the range of characters
    /// it covers, and it counts as drawn once the counter reaches CharEndIndex. Subclasses supply
    /// their own width and disposal.
    /// </summary>
    public abstract class ChatWindowColumn
    {
        private bool _highlighted;

        public int CharStartIndex { get; private set; }
        public int CharEndIndex { get; private set; }
        public bool CompletedDrawing { get; private set; }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }
        public abstract int Width { get; }

        public virtual bool Highlighted
        {
            get
            {
                return _highlighted;
            }
            set
            {
                _highlighted = value;
            }
        }

        public ChatWindowColumn(int x, int y, int z, int charStartIndex, int charEndIndex)
        {
            X = x;
            Y = y;
            Z = z;
            CharStartIndex = charStartIndex;
            CharEndIndex = charEndIndex;
        }

        /// <summary>
        /// Only marks the column as drawn; subclasses call this first and then draw their own part.
        /// </summary>
        public virtual void Update(int currentCharIndex)
        {
            if (currentCharIndex >= CharEndIndex)
                CompletedDrawing = true;
        }

        public abstract void Dispose();
    }

    /// <summary>
    /// Pairs an action with the counter value at which UpdateText runs it.
    /// </summary>
    public class ChatWindowEvent
    {
        public int CharIndex { get; private set; }
        public Action Event { get; private set; }

        public ChatWindowEvent(int charIndex, Action action)
        {
            CharIndex = charIndex;
            Event = action;
        }
    }

    /// <summary>
    /// A screen of rows. A row is only updated once the counter reaches its start index, and the
    /// page counts as drawn when its last row is drawn or it has no rows.
    /// </summary>
    public class ChatWindowPage
    {
        public List<ChatWindowRow> Rows { get; private set; }
        public bool CompletedDrawing { get; private set; }

        public ChatWindowPage(IEnumerable<ChatWindowRow> rows)
        {
            Rows = new List<ChatWindowRow>(rows);
        }

        public void Update(int currentCharIndex)
        {
            if (CompletedDrawing)
                return;

            for (int i = 0; i < this.Rows.Count; i++)
            {
                if (!Rows[i].CompletedDrawing)
                {
                    // Only update rows that should be drawn based on the text already drawn
                    if (currentCharIndex >= Rows[i].CharStartIndex)
                    {
                        Rows[i].Update(currentCharIndex);
                    }
                }
            }

            if (Rows.Count == 0 || Rows[Rows.Count - 1].CompletedDrawing)
            {
                CompletedDrawing = true;
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < Rows.Count; i++)
                Rows[i].Dispose();
        }
    }

    /// <summary>
    /// One line of columns. Selecting or deselecting the row sets Highlighted on every column, and
    /// the row counts as drawn once its last column is drawn.
    /// </summary>
    public class ChatWindowRow
    {
        private List<ChatWindowColumn> _columns;
        private bool _selected;

        public int CharStartIndex { get; private set; }
        public int CharEndIndex { get; private set; }
        public bool Selectable { get; set; }
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                for (int i = 0; i < _columns.Count; i++)
                {
                    _columns[i].Highlighted = value;
                }
            }
        }
        public bool CompletedDrawing { get; private set; }

        public ChatWindowRow(int charStartIndex, int charEndIndex, IEnumerable<ChatWindowColumn> columns)
        {
            CharStartIndex = charStartIndex;
            CharEndIndex = charEndIndex;
            _columns = new List<ChatWindowColumn>(columns);
        }

        /// <summary>
        /// Columns are updated whatever their start index. Only the last column's state decides
        /// whether the row is drawn, and a row with no columns counts as drawn at once.
        /// </summary>
        public void Update(int currentCharIndex)
        {
            if (CompletedDrawing)
                return;

            for (int i = 0; i < _columns.Count; i++)
            {
                if (!_columns[i].CompletedDrawing)
                {
                    _columns[i].Update(currentCharIndex);
                    if (i + 1 == _columns.Count)
                    {
                        if (_columns[i].CompletedDrawing)
                        {
                            CompletedDrawing = true;
                        }
                    }
                }
            }

            if (_columns.Count == 0)
            {
                CompletedDrawing = true;
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < _columns.Count; i++)
                _columns[i].Dispose();
        }
    }

    /// <summary>
    /// Reveals a fixed string a prefix at a time. The width is measured from the full text in the
    /// constructor, so ProcessText can place the next column before anything is drawn.
    /// </summary>
    public class TextChatWindowColumn : ChatWindowColumn
    {
        private string _fullText;
        private TextBlock _textDisplay;
        private Color _originalColor;
        private int _width;

        public override int Width { get { return _width; } }

        public override bool Highlighted
        {
            get
            {
                return base.Highlighted;
            }
            set
            {
                base.Highlighted = value;
                // A highlighted column is drawn in the Highlight system colour; otherwise it goes
                // back to the colour it was built with.
                _textDisplay.SetColor(value ? GameFont.GetColor(SystemColor.Highlight) : _originalColor);
            }
        }

        public TextChatWindowColumn(int x, int y, int z, int charStartIndex, int charEndIndex, string fullText, SystemColor color) : base(x, y, z, charStartIndex, charEndIndex)
        {
            _originalColor = GameFont.GetColor(color);
            _fullText = fullText;
            _width = GameFont.MeasureStringWidth(_fullText, GameFontType.ChatText);
            _textDisplay = new TextBlock(x, y, z, string.Empty, _originalColor, GameFontType.ChatText) { DoNotLocalize = true };
        }

        public override void Update(int currentCharIndex)
        {
            base.Update(currentCharIndex);

            // Shows counter + 1 - CharStartIndex characters, capped at the text length: with start
            // 5 and counter 7, "Hello" shows "Hel". Nothing is drawn before the column's range
            // begins, or when the text is empty.
            int characterAmountToDraw = currentCharIndex + 1 - CharStartIndex;
            if (string.IsNullOrEmpty(_fullText) || characterAmountToDraw <= 0)
                return;

            if (characterAmountToDraw >= _fullText.Length)
                characterAmountToDraw = _fullText.Length;

            string updatedText = _fullText.Substring(0, characterAmountToDraw);
            _textDisplay.SetText(updatedText);
        }

        public override void Dispose()
        {
            _textDisplay.Dispose();
        }
    }
}
