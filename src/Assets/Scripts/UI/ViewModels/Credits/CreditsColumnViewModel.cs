/*
 * One column of the credits screen, holding its sections in order.
 */
namespace Assets.Scripts.UI.ViewModels.Credits
{
    public class CreditsColumnViewModel
    {
        public CreditsSectionViewModel[] Sections { get; set; }
    }
}
