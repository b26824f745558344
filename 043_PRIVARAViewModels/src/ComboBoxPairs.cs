/*
 * Holds a string together with a CaseInvestmentInflationStruc value in two settable properties,
 * both filled by the constructor.
 */
using System.Windows;
using System.Windows.Controls;

using PRIVARA.Core;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ViewModels;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Corp;
using Microsoft.CSharp.RuntimeBinder;

namespace PRIVARA.ViewModels
{
    public class ComboBoxPairs
    {
        public string Value { get; set; }
        public PRIVARA.PhdSql.Tables.CurrentCase.CaseInvestmentInflationStruc Struc { get; set; }
        /// <summary>
        /// Neither argument is checked, so either property may hold null.
        /// </summary>
        public ComboBoxPairs(string value, PRIVARA.PhdSql.Tables.CurrentCase.CaseInvestmentInflationStruc struc)
        {
            this.Value = value;
            this.Struc = struc;
        }
    }
}
