/*
 * Stacks credit sections into one vertical column and keeps them in step. The constructor copies
 * the given sections and places each one whose alignment is None below the previous one. Setting
 * Opacity passes the value on to every section, and Dispose disposes each section in turn.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.ViewModels.Credits;

namespace Assets.Scripts.UI.Windows.Credits
{
    public class CreditsColumn
    {
        List<CreditsSection> _sections;
        int _opacity;
        public int Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;

                for (int i = 0; i < _sections.Count; i++)
                {
                    _sections[i].Opacity = value;
                }
            }
        }
        
        
        public CreditsColumn(int startingY, IList<CreditsSection> sections)
        {
            _sections = sections.ToList();

            for (int i = 0; i < _sections.Count; i++)
            {
                if (_sections[i].Alignment == CreditsAlignment.None)
                {
                    _sections[i].Y = startingY;
                    startingY += _sections[i].Height;
                    // Leaves a 14-unit gap after each stacked section. For example, starting at Y
                    // 0 with heights 20 and 30, the sections get Y 0 and Y 34.
                    startingY += 14;
                }
            }
        }

        public void Dispose()
        {
            _sections.ForEach(x => x.Dispose());
        }
    }
}
