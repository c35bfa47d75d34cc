/*
 * Describes one block of credits text: header, lines, alignment and whether it spans the full
 * width.
 */
namespace Assets.Scripts.UI.ViewModels.Credits
{
    public class CreditsSectionViewModel
    {
        public string[] Lines { get; set; }

        public string Header { get; set; }

        public int RowHeight { get; set; }

        public CreditsAlignment Alignment { get; set; }

        public bool FullWidth { get; set; }

        public CreditsSectionViewModel()
        {
            // Rows are 16 units high unless a caller sets another height.
            this.RowHeight = 16;
        }
    }
}
