/*
 * Wraps one production column record for display in a production editor list. It copies the
 * record's label, column name and id, and derives read-only texts for unit, formula, projection
 * basis and history basis, each paired with a Has* flag that is true only when the text is
 * non-empty. IsSelected is the only mutable state and raises a change notification on every set.
 */
using System;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.ViewModels
{
    public class ProductionEditorProduct : NotifiableDataViewModel
    {
        private bool _isSelected;

        public ProductionEditorProduct(ProductionColumns product)
        {
            // Underscores become spaces for display, so "Oil_Rate" shows as "Oil Rate".
            DisplayLabel = product.DisplayLabel.Replace("_", " ");
            ColumnName   = product.ColumnLabel;
            ProductId    = product.ProductId;

            // HasFlag is true whenever the Hidden bit is set, even alongside other bits, and such
            // columns are reported as not editable.
            var editStatus = product.EditStatus.HasFlag(GridEditStatusEnum.Hidden);
            IsEditable = !editStatus;

            // With no numerator the unit is empty even if a denominator exists; with a numerator
            // only it is that numerator; with both it is "numerator/denominator", e.g. "bbl" and
            // "d" give "bbl/d".
            Unit = string.IsNullOrEmpty(product.baseNUnitLabel) ? string.Empty :
                   string.IsNullOrEmpty(product.baseDUnitLabel) ? product.baseNUnitLabel : 
                   product.baseNUnitLabel + "/" + product.baseDUnitLabel;

            // Trailing CR, LF and spaces are trimmed, so a formula made only of these ends up
            // empty and HasFormula is false.
            Formula = string.IsNullOrEmpty(product.Formula) ? string.Empty : product.Formula.TrimEnd('\r', '\n', ' ');

            // Values not matched below map to an empty string, which makes HasProjectionBasis
            // false; HistoryBasis follows the same rule.
            switch (product.ProjectionBasis)
            {
                case ProjectionBasisEnum.TimeBased:
                    ProjectionBasis = "Time";
                    break;
                case ProjectionBasisEnum.CumBased:
                    ProjectionBasis = "Cum";
                    break;
                case ProjectionBasisEnum.Formula:
                    ProjectionBasis = "Formula";
                    break;
                default:
                    ProjectionBasis = string.Empty;
                    break;
            }
            switch (product.HistoryBasis)
            {
                case History_BasisEnum.Hist_Sched:
                    HistoryBasis = "Scheduled";
                    break;
                case History_BasisEnum.Hist_Form:
                    HistoryBasis = "Formula";
                    break;
                default:
                    HistoryBasis = string.Empty;
                    break;
            }
        }

        public string DisplayLabel { get; }
        public string ColumnName { get; }
        public int ProductId { get; }
        public string Unit { get; }
        public bool HasUnit => !string.IsNullOrEmpty(Unit);
        public string Formula { get; }
        public bool HasFormula => !string.IsNullOrEmpty(Formula);
        public string ProjectionBasis { get; }
        public bool HasProjectionBasis => !string.IsNullOrEmpty(ProjectionBasis);
        public string HistoryBasis { get; }
        public bool HasHistoryBasis => !string.IsNullOrEmpty(HistoryBasis);

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsEditable { get; }
    }
}
