/*
 * Static helpers that look up a currency by id through the currency view model and return one of
 * its text fields, with an empty string when there is no such record or the field is null.
 */
#region Usings

using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Caliburn.Micro;
using PRIVARA.PhdSql.Tables.Corp;

#endregion

namespace PRIVARA.ViewModels
{
    public static class CurrencyFunc
	{
        public static string GetPrefix(int pCorpCurrencyId)
        {
            // Each helper repeats this lookup on every call; nothing is cached between calls.
            CorpCurrencyStruc w = CorpCurrencyViewModel.Instance.LoadById(pCorpCurrencyId);

            if (w == null) return string.Empty;

            return w.Prefix ?? string.Empty;
        }

        public static string GetSymbol(int pCorpCurrencyId)
        {
            CorpCurrencyStruc w = CorpCurrencyViewModel.Instance.LoadById(pCorpCurrencyId);

            if (w == null) return string.Empty;

            return w.Symbol ?? string.Empty;
        }

        public static string GetLabel(int pCorpCurrencyId)
        {
            CorpCurrencyStruc w = CorpCurrencyViewModel.Instance.LoadById(pCorpCurrencyId);

            if (w == null) return string.Empty;

            return w.Label ?? string.Empty;
        }
    }
}
