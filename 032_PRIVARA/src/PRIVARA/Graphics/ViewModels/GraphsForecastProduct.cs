/*
 * Wraps a product picked for the graph in the shared forecast-product view model. It takes its
 * type and label from the AvailableProduct and, when the case's forecast list holds a matching
 * product, loads that record as its forecast data. Unit fields are fixed at zero. Saving copies
 * segment changes and the lock flag into the forecast record, marks it changed unless it is still
 * pending insert, and, when asked, persists through GraphProductsManager.
 */
using System;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Graphics.ViewModels
{
    /// <summary>
    /// This class represents a product that is displayed on the graph. It contains additional details
    /// used by the graphing utility not stored in the database like volumes saved from the previous forecast.
    /// </summary>
    public class GraphsForecastProduct : ForecastProductViewModel
    {
        private string _label;

        public GraphsForecastProduct(int productId, CurrentCaseClass caseClass, GraphProdTypeEnum productDataType, AvailableProduct productData)
        {
            ProductId = productId;
            CaseClass = caseClass;
            ProductDataType = productDataType;
            ProductData = productData;
            ProductType = ProductData.ProductType;
            _label = ProductData.ProductLabel;

            // The returned index is range-checked before use, so any index outside
            // ForecastProductsList leaves ForecastData unassigned rather than throwing.
            int productIndex = caseClass.FindForecastProduct(productId, 0);
            if (productIndex >= 0 && productIndex < caseClass.ForecastProductsList.Count)
            {
                AssignForecastData(caseClass.ForecastProductsList[productIndex]);
}
        }

        public override int ProductId { get; }

        public override Product_TypesEnum ProductType { get; }

        protected override GraphProdTypeEnum ProductDataTypeBasedOnSettings
                    => (ProductType == Product_TypesEnum.Scalar) ? GraphProdTypeEnum.MonthlySched : GraphProdTypeEnum.MonthlySched;

        /// <summary>
        /// Units always read as zero and writes are discarded, so a binding cannot change them.
        /// </summary>
        public override int UnitsN { get => 0; set { } }

        public override int UnitsD { get => 0; set { } }

        public override int BaseUnitN => 0;

        public override int BaseUnitD => 0;

        public CurrentCaseClass CaseClass { get; }

        public override string Label
        {
            get => _label;
            // Raising the notification here lets bound views refresh when the label is replaced.
            protected set
            {
                _label = value;
                OnPropertyChanged(nameof(Label));
            }
        }

        public AvailableProduct ProductData { get; }

        public override void SaveForecastData(bool updateDal = true)
        {
            // With no forecast data, for example when the constructor found no match, there is
            // nothing to save.
            if (ForecastData == null)
            {
                return;
            }

            try
            {
                SaveSegmentChanges(updateDal);

                ForecastData.LockMajEUR = LockMajEUR;

                // A record still pending insert keeps Insert status so it is inserted rather than
                // updated.
                if (ForecastData.Status != RecordStatus.Insert)
                {
                    ForecastData.Status = RecordStatus.Change;
                }

                if (updateDal)
                {
                    GraphProductsManager.Save(this);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so callers get no signal that the save
                // failed.
                LogCl.Instance.GraphLogError(e);
            }
            finally
            {
                // Because this runs in finally, the projection-date dirty flag is cleared whenever
                // a DAL save was requested, even if that save threw.
                if (updateDal)
                    ProjectionStartDateIsDirty = false;
            }
        }
    }
}
