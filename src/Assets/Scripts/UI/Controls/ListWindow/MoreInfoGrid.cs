/*
 * Keeps a jagged grid of text elements, each with a title and a description, and shows a dark
 * panel describing the selected one. Callers fill it with AddElement, call Activate to open the
 * panel at the top-left entry, and call Update every frame. Update closes the panel on Cancel and
 * otherwise moves the selection with the arrow buttons. Each successful move runs UpdateSelection,
 * which restores the previous element's color, highlights the new one and writes its texts into
 * the panel. While closed, only the "More Info" tooltip shows; while open, the panel and the
 * "Cancel" tooltip replace it.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class MoreInfoGrid
    {
        /// <summary>
        /// Indexed [y][x]; empty cells hold null.
        /// </summary>
        private List<List<IColorableText>> _grid; //List of lists to allow for jagged rows
        /// <summary>
        /// Keyed by (x, y) as given to AddElement, and RemoveElement leaves these entries in place.
        /// The SelectedElementTitle and SelectedElementDescription lookups throw
        /// KeyNotFoundException if the current coordinate was never added.
        /// </summary>
        private Dictionary<Vector2Int, string> _titles;
        private Dictionary<Vector2Int, string> _descriptions;

        private GameObject _moreInfoBackground;
        private TextBlock _moreInfoTextLine1;
        private TextBlock _moreInfoTextLine2;
        private TextBlock _moreInfoTextLine3;
        private ButtonTooltip _closeMoreInfoTooltip;
        private ButtonTooltip _activateMoreInfoTooltip;

        /// <summary>
        /// Current column and row; they stay at (0, 0) until ResetSelection runs.
        /// </summary>
        private int _currentXCoord;
        private int _currentYCoord;

        private IColorableText _previousSelection;
        /// <summary>
        /// Null when the grid is empty or the current cell is a gap.
        /// </summary>
        protected IColorableText SelectedElement => _grid.Count == 0 ? null : _grid[_currentYCoord][_currentXCoord];

        protected string SelectedElementTitle => _grid.Count == 0 ? string.Empty : _titles[new Vector2Int(_currentXCoord, _currentYCoord)];

        protected string SelectedElementDescription => _grid.Count == 0 ? string.Empty : _descriptions[new Vector2Int(_currentXCoord, _currentYCoord)];

        public bool Active { get; private set; }

        public int DefaultCursorXPosition { get; set; }
        public int DefaultCursorYPosition { get; set; }

        /// <summary>
        /// Builds the hidden panel at screen row y: a 150-pixel-high, 92%-opaque black strip across
        /// the full possible screen width at sorting order 32601. Its text sits at 32603 so it
        /// draws on top. The three lines start 8 pixels below y and are spaced 12 and then 10
        /// pixels apart, so with the default y of 174 they sit at 182, 194 and 204.
        /// </summary>
        public MoreInfoGrid(int y = 174, HorizontalAlignment buttonAlignment = HorizontalAlignment.Right)
        {
            _grid = new List<List<IColorableText>>();

            _titles = new Dictionary<Vector2Int, string>();
            _descriptions = new Dictionary<Vector2Int, string>();

            int x = 0;
            int z = 32601;

            int defaultMoreInfoTextXPosition = 8;
            int moreInfoTextYOffset = 10;
            _moreInfoBackground = TransitionManager.CreateAlphaWindow(GameScreen.MinPossibleScreenX, y, GameScreen.MaxPossibleWidth, 150, new Color(0, 0, 0, 0.92f));
            _moreInfoBackground.GetComponent<SpriteRenderer>().sortingOrder = z;

            _moreInfoTextLine1 = new TextBlock(x + defaultMoreInfoTextXPosition, y + defaultMoreInfoTextXPosition, z + 2, string.Empty, GameFont.GetColor(SystemColor.ColorCritical));
            y += moreInfoTextYOffset + 2;
            _moreInfoTextLine2 = new TextBlock(x + defaultMoreInfoTextXPosition, y + defaultMoreInfoTextXPosition, z + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            y += moreInfoTextYOffset;
            _moreInfoTextLine3 = new TextBlock(x + defaultMoreInfoTextXPosition, y + defaultMoreInfoTextXPosition, z + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));

            _moreInfoBackground.SetActive(false);
            _moreInfoTextLine1.Visible = false;
            _moreInfoTextLine2.Visible = false;
            _moreInfoTextLine3.Visible = false;

            _closeMoreInfoTooltip = new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, z + 2, GameButton.Cancel, "Cancel");
            _activateMoreInfoTooltip = new ButtonTooltip(buttonAlignment, VerticalAlignment.Bottom, z + 2, GameButton.MoreInfo, "More Info");
            _closeMoreInfoTooltip.Visible = false;
            _activateMoreInfoTooltip.Visible = true;
        }

        public void AddElement(int x, int y, IColorableText element, string title, string description)
        {
            // Adds rows, then pads the target row with nulls, so that (x, y) exists. For example,
            // AddElement(3, 1) on an empty grid creates rows 0 and 1 and fills row 1's columns 0
            // to 2 with null. Adding at an occupied cell replaces the element and its texts.
            if (y >= _grid.Count)
            {
                for (int i = _grid.Count; i <= y; i++)
                {
                    _grid.Add(new List<IColorableText>());
                }
            }

            if (_grid[y].Count <= x)
            {
                for (int i = _grid[y].Count; i <= x; i++)
                {
                    _grid[y].Add(null);
                }
            }
            _grid[y][x] = element;
            _titles[new Vector2Int(x, y)] = title;
            _descriptions[new Vector2Int(x, y)] = description;
        }

        /// <summary>
        /// Nulls only the first cell holding element. Clearing _previousSelection first means a
        /// later UpdateSelection will not recolor the removed element.
        /// </summary>
        public void RemoveElement(IColorableText element)
        {
            if (_previousSelection == element)
                _previousSelection = null;
            for (int i = 0; i < _grid.Count; i++)
            {
                if (_grid[i] != null)
                {
                    for (int j = 0; j < _grid[i].Count; j++)
                    {
                        if (_grid[i][j] == element)
                        {
                            _grid[i][j] = null;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the lowest row that has a title, then the lowest column within it. It reads
        /// _titles, so a cell emptied by RemoveElement can still be chosen. Nothing changes if no
        /// element was ever added.
        /// </summary>
        public void ResetSelection()
        {
            if (_titles.Count == 0)
                return;
            int currentYCoord = _titles.Keys.Min(x => x.y);
            int currentXCoord = _titles.Keys.Where(x => x.y == currentYCoord).Min(x => x.x);
            _currentXCoord = currentXCoord;
            _currentYCoord = currentYCoord;
        }

        /// <summary>
        /// Tries the next cell in the row, then the one after it, so one gap can be skipped. If
        /// both are empty, it scans each row once, starting with the current one and wrapping past
        /// the last, for the same two columns, and moves to the first hit. If nothing is found it
        /// returns false and leaves the selection unchanged.
        /// </summary>
        public bool MoveRight()
        {
            if (_grid.Count == 0)
                return false;

            if (_grid[_currentYCoord].Count > _currentXCoord + 1 && _grid[_currentYCoord][_currentXCoord + 1] != null)
            {
                _currentXCoord++;
                return true;
            }
            else if (_grid[_currentYCoord].Count > _currentXCoord + 2 && _grid[_currentYCoord][_currentXCoord + 2] != null)
            {
                _currentXCoord += 2;
                return true;
            }

            int count = 0;
            int yCoord = _currentYCoord;
            while (count < _grid.Count)
            {
                if (_grid[yCoord] != null && _grid[yCoord].Count > _currentXCoord + 1 && _grid[yCoord][_currentXCoord + 1] != null)
                {
                    _currentXCoord++;
                    _currentYCoord = yCoord;
                    return true;
                }
                else if (_grid[yCoord] != null && _grid[yCoord].Count > _currentXCoord + 2 && _grid[yCoord][_currentXCoord + 2] != null)
                {
                    _currentXCoord += 2;
                    _currentYCoord = yCoord;
                    return true;
                }
                // Wraps from the last row to row 0; count ends the scan once every row has been
                // checked.
                yCoord = yCoord + 1 == _grid.Count ? 0 : yCoord + 1;
                count++;
                if (count == _grid.Count)
                    break;
            }
            return false;
        }

        /// <summary>
        /// Mirror of MoveRight toward column 0. The x &gt; 0 and x &gt; 1 checks keep the column
        /// index from going negative.
        /// </summary>
        public bool MoveLeft()
        {
            if (_grid.Count == 0)
                return false;

            if (_currentXCoord > 0 && _grid[_currentYCoord][_currentXCoord - 1] != null)
            {
                _currentXCoord--;
                return true;
            }
            else if (_currentXCoord > 1 && _grid[_currentYCoord][_currentXCoord - 2] != null)
            {
                _currentXCoord -= 2;
                return true;
            }

            int count = 0;
            int yCoord = _currentYCoord;

            while (count < _grid.Count)
            {
                if (_grid[yCoord] != null && _currentXCoord > 0 && _grid[yCoord].Count > _currentXCoord - 1 && _grid[yCoord][_currentXCoord - 1] != null)
                {
                    _currentXCoord--;
                    _currentYCoord = yCoord;
                    return true;
                }
                else if (_grid[yCoord] != null && _currentXCoord > 1 && _grid[yCoord].Count > _currentXCoord - 2 && _grid[yCoord][_currentXCoord - 2] != null)
                {
                    _currentXCoord -= 2;
                    _currentYCoord = yCoord;
                    return true;
                }
                yCoord = yCoord + 1 == _grid.Count ? 0 : yCoord + 1;
                count++;
                if (count == _grid.Count)
                    break;
            }
            return false;
        }

        /// <summary>
        /// Climbs to the nearest row above with an element in the same column; there is no wrap, so
        /// it returns false at the top.
        /// </summary>
        public bool MoveUp()
        {
            if (_grid.Count == 0)
                return false;

            for (int i = _currentYCoord - 1; i >= 0; i--)
            {
                if (_grid[i].Count > _currentXCoord && _grid[i][_currentXCoord] != null)
                {
                    _currentYCoord = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// First looks for the nearest row below with an element in the same column. Failing that,
        /// it scans from the current row downward for an element one column left, then one column
        /// right. These scans include the current row, so from (2,0), with row 1 holding only
        /// columns 0 and 1 and (1,0) filled, Down selects (1,0).
        /// </summary>
        public bool MoveDown()
        {
            if (_grid.Count == 0)
                return false;

            for (int i = _currentYCoord + 1; i < _grid.Count; i++)
            {
                if (_grid[i].Count > _currentXCoord && _grid[i][_currentXCoord] != null)
                {
                    _currentYCoord = i;
                    return true;
                }
            }
            if (_currentXCoord > 0)
            {
                for (int i = _currentYCoord; i < _grid.Count; i++)
                {
                    if (_grid[i] != null && _grid[i].Count > _currentXCoord - 1 && _grid[i][_currentXCoord - 1] != null)
                    {
                        _currentXCoord--;
                        _currentYCoord = i;
                        return true;
                    }
                }
            }
            // The right-hand fallback runs only when the current row has a slot past the current
            // column.
            if (_currentXCoord + 1 < _grid[_currentYCoord].Count)
            {
                for (int i = _currentYCoord; i < _grid.Count; i++)
                {
                    if (_grid[i] != null && _grid[i].Count > _currentXCoord + 1 && _grid[i][_currentXCoord + 1] != null)
                    {
                        _currentXCoord++;
                        _currentYCoord = i;
                        return true;
                    }
                }
            }
            return false;
        }

        private void UpdateSelection()
        {
            if (_previousSelection != null)
            {
                _previousSelection.SetColor(GameFont.GetColor(SystemColor.ColorCritical));
            }
            _previousSelection = SelectedElement;
            if (SelectedElement != null)
            {
                SelectedElement.SetColor(GameFont.GetColor(SystemColor.Highlight));
            }
            _moreInfoTextLine1.SetText(SelectedElementTitle);
            _moreInfoTextLine2.SetText(SelectedElementDescription);
            _moreInfoTextLine3.Visible = false;
        }

        /// <summary>
        /// Each activation restarts the selection at the top-left entry and swaps the two tooltips.
        /// </summary>
        public void Activate()
        {
            Active = true;
            ResetSelection();
            UpdateSelection();
            _moreInfoBackground.SetActive(true);
            _moreInfoTextLine1.Visible = true;
            _moreInfoTextLine2.Visible = true;
            _moreInfoTextLine3.Visible = true;
            _closeMoreInfoTooltip.Visible = true;
            _activateMoreInfoTooltip.Visible = false;
        }

        public void Deactivate()
        {
            Active = false;
            if (SelectedElement != null)
            {
                // Restores the color so nothing stays highlighted after the panel closes.
                SelectedElement.SetColor(GameFont.GetColor(SystemColor.ColorCritical));
            }
            _moreInfoBackground.SetActive(false);
            _moreInfoTextLine1.Visible = false;
            _moreInfoTextLine2.Visible = false;
            _moreInfoTextLine3.Visible = false;
            _closeMoreInfoTooltip.Visible = false;
            _activateMoreInfoTooltip.Visible = true;
        }

        public void Update()
        {
            // While closed, Update does nothing; opening is left to the caller through Activate.
            if (!Active)
                return;

            // Cancel is checked first and ends the frame's handling.
            if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                Deactivate();
                return;
            }

            // Only one direction is handled per frame, in the order Up, Down, Left, Right, and the
            // panel is refreshed only when a move succeeds.
            if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
            {
                if (MoveUp())
                    UpdateSelection();
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
            {
                if (MoveDown())
                    UpdateSelection();
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left))
            {
                if (MoveLeft())
                    UpdateSelection();
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right))
            {
                if (MoveRight())
                    UpdateSelection();
            }
        }

        public void Dispose()
        {
            // Object here resolves to UnityEngine.Object, so the engine destroys the background
            // GameObject.
            Object.Destroy(_moreInfoBackground);
            _moreInfoTextLine1.Dispose();
            _moreInfoTextLine2.Dispose();
            _moreInfoTextLine3.Dispose();
            _closeMoreInfoTooltip.Dispose();
            _activateMoreInfoTooltip.Dispose();
        }
    }
}
