using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.Currency
{
    /// <summary>
    /// Dialog of the company's currencies and their conversions.
    /// </summary>
    public class CurrencyDialogViewModel : DialogViewModel
    {
        public CurrencyDialogViewModel()
        {
            DialogTitle = "Currency Conversions";
            CanResize = true;
            DefaultWidth = 600;
            DefaultHeight = 400;
            MinimumWidth = 400;
            MinimumHeight = 250;
        }

        public CorpCurrencyViewModel Currencies => CorpCurrencyViewModel.Instance;
    }
}
