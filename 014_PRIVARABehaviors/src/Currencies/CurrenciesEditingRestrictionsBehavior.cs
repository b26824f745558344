/*
 * Blocks cell editing in a currency exchange grid for two cases: the ExchangeRate cell of a US
 * dollar row, and the EndDate and Months cells of a row flagged as last segment. Rows whose data
 * item is of any other type stay fully editable.
 */
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.Currencies
{
    public class CurrenciesEditingRestrictionsBehavior : Behavior<XamDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.EditModeStarting += this.OnEditModeStarting;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.EditModeStarting -= this.OnEditModeStarting;
        }

        private void OnEditModeStarting(object sender, EditModeStartingEventArgs e)
        {
            if (!(e.Cell.Record.DataItem is CorpCurrencyExchangeCl currencyExchangeItem))
            {
                return;
            }

            var currentField = e.Cell.Field.Name;
            // A US dollar row that is also the last segment falls through to the second check for
            // every field except ExchangeRate, so its EndDate and Months are locked as well.
            if ((currentField == "ExchangeRate") && (currencyExchangeItem.CorpCurrencyId == (int)CorpCurrencyEnum.UsDollar))
            {
                e.Cancel = true;
                return;
            }
            else if (currencyExchangeItem.IsLastSegment)
            {
                e.Cancel = (currentField == "EndDate") || (currentField == "Months");
            }
        }
    }
}
