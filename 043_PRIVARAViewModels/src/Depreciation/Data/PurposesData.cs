using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Depreciation.Data
{
    /// <summary>
    /// Handles loading and saving data behind the "Purpose" grid in the
    /// Depreciation Purposes Configuration Screen.
    /// </summary>
    public class PurposesData
    {
        #region - [Members]

        /// <summary>
        /// Required name of the purpose data table's column which holds cash template labels.
        /// </summary>
        public const string CashTemplateColumnName = "Cash Template";
        /// <summary>
        /// Required name of the purpose data table's column which holds investment category labels.
        /// </summary>
        public const string InvestmentCategoryColumnName = "Investment";
        /// <summary>
        /// Required base  name of the purpose data table's column which holds labels for intangible depreciation models.
        /// </summary>
        public const string PurposeIntangibleColumnBase = "Intangible";
        /// <summary>
        /// Required name of the purpose data table's column which holds labels for intangible depreciation models.
        /// </summary>
        public const string PurposeTangibleColumnBase = "Tangible";
        /// <summary>
        /// Represents the value of the column name identifier to be used for a purpose.
        /// </summary>
        private const string PurposeColumnIdentifier = "_{0}";

        /// <summary>
        /// Investment category id pulled from the database which means that no investment category should be applied.
        /// </summary>
        private const int NoneInvestmentCategoryId = 0;

        /// <summary>
        /// Reference to the database layer's purpose entry point.
        /// </summary>
        private readonly DeprPurposeClass _purposesData;
        /// <summary>
        /// List of key value pairs of cash template identifiers and their label.
        /// </summary>
        private IList<KeyValuePair<int, string>> _cashTemplates;
        /// <summary>
        /// Collection of purpose meta data objects which will be used when controlling the data table.
        /// These objects contain generated labels and column names for each respective purpose.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PurposeConfigurationViewModel> _purposes;

        #endregion


        #region - [Initialization and Destruction]

        /// <summary>
        /// Initializes a new instance of the <see cref="PurposesData"/> class.
        /// </summary>
        public PurposesData()
        {
            _purposesData = new DeprPurposeClass();
        }

        #endregion


        #region - [Methods]

        /// <summary>
        /// Loads the depreciation purposes from the database and returns the default view
        /// which is used to populate the purpose grid.
        /// </summary>
        /// <param name="getData">True to call the database to load the data; false to only return the default view.</param>
        /// <returns>Default view of the depreciation purposes.</returns>
        public DataView LoadPurposes(bool getData = true)
        {
            // When getData is false the view reflects whatever the last getAll or edit left in
            // PurposeDt; a first call with false relies on PurposeDt already being non-null.
            if (getData)
            {
                _purposesData.getAll();
                // Must run after getAll so freshly loaded rows show "None" and -1 instead of a
                // zero model id before the grid binds to them.
                UpdateEmptyColumns();
            }

            return _purposesData.PurposeDt.DefaultView;
        }

        /// <summary>
        /// Loads the depreciation purpose meta data which are the text labels and column
        /// names for each purpose column. These labels then aid in searching the data view
        /// for columns and getting information about the row data. This call does not get
        /// actual purpose data from the database; only the information about how to search
        /// the data within the purpose grid's view.
        /// </summary>
        /// <returns>Collection of purpose meta data objects loaded from the database.</returns>
        public System.Collections.ObjectModel.ObservableCollection<PurposeConfigurationViewModel> LoadPurposeMetaData()
        {
            var table = _purposesData.PurposeDt;
            // Returns null rather than an empty collection, so callers must null-check before
            // binding.
            if (table == null || table.Columns.Count == 0)
            {
                return null;
            }

            // The field is replaced, not cleared, so GetNewPurpose and SetPurposeName only see
            // purposes known as of this call.
            _purposes = new System.Collections.ObjectModel.ObservableCollection<PurposeConfigurationViewModel>();
            
            foreach (var purpose in _purposesData.Purposes)
            {
                // Purposes whose expected Intangible_n/Tangible_n columns are missing are silently
                // dropped from the collection.
                var configuration = GetMetaDataForPurpose(purpose.Key, purpose.Value.PurposeId, purpose.Value.Label);
                if (configuration != null)
                {
                    _purposes.Add(configuration);
                }
            }

            return _purposes;
        }

        /// <summary>
        /// Loads the depreciation cash templates which are key value pairs of model cash template
        /// id and their tree paths.
        /// </summary>
        /// <returns>Collection of cash template key value pairs.</returns>
        public IList<KeyValuePair<int, string>> LoadCashTemplates()
        {
            var cashTemplates = FiscalModelsClass.FiscalModelsClassInstance.getAllForDepr();
            // Keys are ids and values are tree paths; the label lookups elsewhere match on the
            // value with an exact string comparison, so duplicate tree paths resolve to the first
            // entry.
            _cashTemplates = cashTemplates.Select(
                cashTemplate => new KeyValuePair<int, string>(cashTemplate.ModelCashTemplateId, cashTemplate.TreePath))
                .ToList();
            
            return _cashTemplates;
        }

        /// <summary>
        /// Adds a new depreciation purpose to the purpose data table. This requires that the
        /// each depreciation model have a new column and record in its table for the new purpose.
        /// </summary>
        /// <returns>Label of the new purpose; or a null string if purpose creation failed.</returns>
        public string AddPurpose()
        {
            // Create the actual new purpose.
            _purposesData.AddPurpose(UIResources.DepreciationPurposesNewPurposeLabel);
           
            // Now determine what purpose data was actually created.
            var purpose = GetNewPurpose();
            // GetNewPurpose signals failure with key -1 and a null value, so only the value is
            // checked here.
            if (purpose.Value == null)
            {
                // New purpose could not be determined.
                return null;
            }

            // Update the actual purpose data view to match the new database purpose data.
            UpdateEmptyColumns();

            // Finally return the new label.
            return purpose.Value.Label;
        }

        /// <summary>
        /// Adds a new cash template to the purpose data table. A single cash template may have
        /// many investment categories associated with it.
        /// </summary>
        /// <param name="id">Identifier of the new cash template to add.</param>
        public void AddCashTemplate(int id)
        {
            _purposesData.AddModelCashTemplate(id);
        }

        /// <summary>
        /// Adds a new 'None' investment category for the specified cash template label.
        /// </summary>
        /// <param name="cashTemplateLabel">Label of the cash template to add the 'None' 
        /// investment category to.</param>
        public void AddEmptyInvestmentCategory(string cashTemplateLabel)
        {
            AddInvestmentCategory(NoneInvestmentCategoryId, cashTemplateLabel);
        }

        /// <summary>
        /// Adds a new investment category to the purpose data table.
        /// </summary>
        /// <param name="investmentCategoryId">Identifier of the investment category to add.</param>
        /// <param name="cashTemplateLabel">Label of the cash template the new investment
        /// category belongs to.</param>
        public void AddInvestmentCategory(int investmentCategoryId, string cashTemplateLabel)
        {
            if (string.IsNullOrWhiteSpace(cashTemplateLabel))
            {
                return;
            }

            // First find the value associated with the label.
            var cashTemplate = _cashTemplates.FirstOrDefault(template => template.Value == cashTemplateLabel);
            if (string.IsNullOrWhiteSpace(cashTemplate.Value))
            {
                // Cash template could not be found.
                return;
            }
            _purposesData.AddInvestment(cashTemplate.Key, investmentCategoryId);
        }

        /// <summary>
        /// Deletes a purpose from the data base using the specified puprpose column name.
        /// </summary>
        /// <param name="purposeName">Name of the purpose column to delete; NOT the column
        /// label.</param>
        public void DeletePurpose(string purposeName)
        {
            if (string.IsNullOrWhiteSpace(purposeName))
            {
                return;
            }
            _purposesData.DeletePurpose(purposeName);
            UpdateEmptyColumns();
        }

        /// <summary>
        /// Deletes an investment category for the specified row view.
        /// </summary>
        /// <param name="view"><see cref="DataRowView"/> of which row to delete.</param>
        public void DeleteInvestment(DataRowView view)
        {
            _purposesData.DeleteInvestment(view.Row);
        }

        /// <summary>
        /// Deletes an cash template for the specified row view.
        /// </summary>
        /// <param name="cashTemplateLabel">Name of the cash template which will deleted along
        /// with all related investment categories and purpose data.</param>
        public void DeleteCashTemplate(string cashTemplateLabel)
        {
            // Unlike the other lookups this trims the label and does not guard null; a null label
            // throws here. A miss yields key 0, which is still passed on to the delete.
            var cashTemplate = _cashTemplates.FirstOrDefault(template => template.Value == cashTemplateLabel.Trim());
            _purposesData.DeleteModelCashTemplate(cashTemplate.Key);
        }

        /// <summary>
        /// Removes the 'None' investment category from a cash template's investment categories.
        /// </summary>
        /// <param name="cashTemplateLabel">Label of the cash template to delete the 'None'
        /// investment category for.</param>
        public void RemoveNoneInvestmentCategory(string cashTemplateLabel)
        {
            if (string.IsNullOrWhiteSpace(cashTemplateLabel))
            {
                return;
            }

            var cashTemplate = _cashTemplates.FirstOrDefault(template => template.Value == cashTemplateLabel);
            if (string.IsNullOrWhiteSpace(cashTemplate.Value))
            {
                // Cash template could not be found.
                return;
            }

            // The existence check and the row lookup both match on the same id and label, so the
            // row lookup below normally succeeds once this passes.
            if (!NoneCategoryExists(cashTemplateLabel))
            {
                // 'None' category for the cash template does not exist.
                return;
            }

            var view = GetInvestmentCategoryRow(cashTemplateLabel, NoneInvestmentCategoryId);
            if (view == null)
            {
                // 'None' category for the cashTemplateLabel could not be found.
                return;
            }

            // Finally call to delete the actual record using the row view.
            DeleteInvestment(view);
        }

        /// <summary>
        /// Updates the specified purpose with a new name/label.
        /// </summary>
        /// <param name="currentName">Current name of the purpose data column which should have
        /// been retrieved by views using the PurposeConfigurationViewModel.</param>
        /// <param name="newName">New name of the column(label).</param>
        public void SetPurposeName(string currentName, string newName)
        {
            if (string.IsNullOrWhiteSpace(currentName) || string.IsNullOrWhiteSpace(newName))
            {
                return;
            }

            // The database rename happens first; the meta data label is updated only if metadata
            // has been loaded and a matching label is found.
            _purposesData.EditPurpose(currentName, newName);

            if (_purposes == null)
            {
                return;
            }

            var configuration = _purposes.FirstOrDefault(
                config => string.Equals(config.PurposeLabel, currentName, StringComparison.CurrentCultureIgnoreCase));
            if (configuration == null)
            {
                return;
            }

            // Update the PurposeConfigurationViewModel.
            configuration.PurposeLabel = newName;
        }

        /// <summary>
        /// Updates the database with the specified investment category for the specified
        /// cash/investment row of the purpose data table.
        /// </summary>
        /// <param name="newInvestment">New investment category to set on the row.</param>
        /// <param name="rowView">Purpose data row to set the new investment category on.</param>
        public void SetInvestmentCategory(InvestmentCategoryViewModel newInvestment, DataRowView rowView)
        {
            if (newInvestment == null || rowView == null)
            {
                return;
            }

            // The label and id are written into the row before saving because
            // SaveInvestmentCategory reads from the row itself.
            rowView.Row[DeprPurposeClass.InvestmentPos] = newInvestment.Label;
            rowView.Row[DeprPurposeClass.InvestmentCatIdPos] = newInvestment.Model.InvestmentCatId;
            _purposesData.SaveInvestmentCategory(rowView.Row);
        }

        /// <summary>
        /// Updates the database with the specified depreciation model for the specified
        /// investment/depreciation model column of the purpose data table.
        /// </summary>
        /// <param name="newModel">New depreciation model to set on the column.</param>
        /// <param name="targetColumnName">Name of the column to set the depreciation model on.</param>
        /// <param name="rowView">Purpose data row which is currently selected in the purpose grid.</param>
        public void SetDepreciationModel(DepreciationModelViewModel newModel, string targetColumnName, DataRowView rowView)
        {
            if (newModel == null || string.IsNullOrWhiteSpace(targetColumnName) || rowView == null)
            {
                return;
            }

            var columnIndex = rowView.Row.Table.Columns.IndexOf(targetColumnName);
            // Index 0 is rejected because the id column is expected one position to the left; with
            // index 0 that would be -1.
            if (columnIndex <= 0)
            {
                // Column was not found or is the first column.
                return;
            }

            // Find the cell associated with depreciation model identifier using the specified column
            // index since that identifier will be found in the cell prior to the depreciation model
            // label.
            var cellIndex = columnIndex - 1;
            rowView.Row[columnIndex] = newModel.Label;
            rowView.Row[cellIndex] = newModel.Model.ModelsDepreciationId;

            _purposesData.SaveModelDepreciation(rowView.Row);
        }
        #region - [Helpers]

        /// <summary>
        /// Gets whether or not the <see cref="PurposesData"/>' underlying data has one or
        /// more purposes.
        /// </summary>
        public bool HasPurposeData
        {
            get
            {
                var table = _purposesData.PurposeDt;
                // Columns alone are not enough; a table with columns but no rows counts as having
                // no purpose data.
                return table != null && table.Columns.Count > 0 && table.Rows.Count > 0;
            }
        }

        /// <summary>
        /// Updates the IsInUse flag for the specified model if the model is not currently
        /// chekced as 'IsInUse' to check whether or not it is in use by the depreciation
        /// purposes.
        /// </summary>
        /// <param name="model">View model to check for updates on.</param>
        public void UpdateDepreciationModelInUseFlag(DepreciationModelViewModel model)
        {
            // Only ever sets the flag true; a model already marked in use is skipped, and nothing
            // here clears the flag.
            if (model == null || model.IsInUse)
            {
                return;
            }

            var table = _purposesData.PurposeDt;
            if (table == null || table.Columns.Count == 0)
            {
                return;
            }

            // Prepare a list of indexes which represent indexes of columns which hold
            // depreciation model identifiers.
            var indexes = new List<int>();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                // Matching uses Contains, so any column whose name includes "Intangible" or
                // "Tangible" is treated as a model label column.
                if (table.Columns[i].ColumnName.Contains(PurposeIntangibleColumnBase) ||
                    table.Columns[i].ColumnName.Contains(PurposeTangibleColumnBase))
                {
                    if (i > 0)
                    {
                        // These columns are the depreciation model identifiers.
                        // Note that the depreciation model identifiers will be in the column
                        // prior to the actual depreciation model labels which are loaded for the
                        // grid; this is the current setup.
                        indexes.Add(i - 1);
                    }
                }
            }

            // Now that we have the indexes of the columns of interest, do a simple search of
            // each row in the purpose column's data table to see whether or not the depreciation
            // model is present.
            foreach (DataRow row in table.Rows)
            {
                foreach (var index in indexes)
                {
                    // The cast assumes the id cells are non-null ints; a DBNull would throw.
                    if ((int) row[index] != model.Model.ModelsDepreciationId)
                    {
                        continue;
                    }

                    // Model is in use.
                    model.IsInUseInDepreciatonPurposes = true;
                    // Break leaves only the inner loop; the outer loop keeps scanning remaining
                    // rows even after a match.
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the label of the investment category row; or an empty string if the row is null.
        /// </summary>
        /// <param name="view">View to get the label of the investment category from.</param>
        /// <returns>View's investment category label; or an empty string if the view is null.</returns>
        public string GetInvestmentCategoryLabel(DataRowView view)
        {
            // The cast with "as" gives null, not an empty string, when the cell holds DBNull or a
            // non-string.
            return view == null ? string.Empty : view[DeprPurposeClass.InvestmentPos] as string;
        }

        /// <summary>
        /// Gets the label of the cash template; or an empty string if the row is null.
        /// </summary>
        /// <param name="view">View to get the label of the cash template from.</param>
        /// <returns>View's cash template label; or an empty string if the view is null.</returns>
        public string GetCashTemplateLabel(DataRowView view)
        {
            return view == null ? string.Empty : view[DeprPurposeClass.Cash_TemplatePos] as string;
        }

        /// <summary>
        /// Gets whether or not the specified investment category exists under the specified
        /// cash template.
        /// </summary>
        /// <param name="investmentId">Identifier of the investment category.</param>
        /// <param name="cashTemplateLabel">Label of the cash template to search under.</param>
        /// <returns>True if the investment category under the cash template exists;
        /// otherwise false.</returns>
        public bool InvestmentCategoryExists(int investmentId, string cashTemplateLabel)
        {
            if (_purposesData.PurposeDt == null)
            {
                return false;
            }

            return _purposesData.PurposeDt.DefaultView.Cast<DataRowView>().Any(row =>
            {
                // Direct casts throw if either cell is DBNull; rows are assumed to always have an
                // id and a label.
                var currentId = (int) row[DeprPurposeClass.InvestmentCatIdPos];
                var currentLabel = (string) row[DeprPurposeClass.Cash_TemplatePos];

                // The label comparison is exact and case-sensitive, unlike the purpose label
                // match.
                return currentId == investmentId && currentLabel == cashTemplateLabel;
            });
        }

        /// <summary>
        /// Gets whether or not a 'None' investment category exists for the specified cash
        /// template's label.
        /// </summary>
        /// <param name="cashTemplateLabel">Label of the cash template to search for a 'None'
        /// investment category under.</param>
        /// <returns>True if the cash template has a 'None' investment category; false otherwise.</returns>
        public bool NoneCategoryExists(string cashTemplateLabel)
        {
            return InvestmentCategoryExists(NoneInvestmentCategoryId, cashTemplateLabel);
        }

        /// <summary>
        /// Gets whether or not the specified cash template identifier exists within the
        /// purpose data.
        /// </summary>
        /// <param name="cashTemplateId">Identifier of the cash template to search for.</param>
        /// <returns>True if the cash template exists; otherwise false.</returns>
        public bool CashTemplateExists(int cashTemplateId)
        {
            if (_purposesData.PurposeDt == null)
            {
                return false;
            }

            // Searches the default view, so rows filtered out of the view are not found.
            return _purposesData.PurposeDt.DefaultView.Cast<DataRowView>().Any(row =>
                    (int) row[DeprPurposeClass.mct_ModelCashTemplateIdPos] == cashTemplateId);
        }

        /// <summary>
        /// Gets the meta data for each purpose, which is meant to aid in searching the column
        /// names of the purpose grid's data view.
        /// </summary>
        /// <param name="sequence">Sequence/index of the purpose.</param>
        /// <param name="id">Identifier of the purpose.</param>
        /// <param name="label">Label of the purpose.</param>
        /// <returns>Meta data configuration of the purpose; null if the underlying data
        /// table is null or the new configuration could not be found with the expected
        /// column names generated from the purpose index.</returns>
        private PurposeConfigurationViewModel GetMetaDataForPurpose(int sequence, int id, string label)
        {
            var table = _purposesData.PurposeDt;
            if (table == null || table.Columns.Count == 0)
            {
                return null;
            }

            // Based on the sequence of the purpose, generate the column identifier which is
            // meant to uniquely identify a purpose; for now we can only represent them by a
            // sequence index.
            var intangibleColumnName = PurposeIntangibleColumnBase + string.Format(PurposeColumnIdentifier, sequence);
            var tangibleColumnName = PurposeTangibleColumnBase + string.Format(PurposeColumnIdentifier, sequence);

            // Using this identifier, we must now determine that the data table does in fact
            // contain the intangible and tangible columns that we expect it to
            var columns = table.Columns.Cast<DataColumn>().ToList();
            var intangibleColumn = columns.FirstOrDefault(column => column.ColumnName == intangibleColumnName);
            var tangibleColumn = columns.FirstOrDefault(column => column.ColumnName == tangibleColumnName);

            // Both columns must exist; a purpose with only one of them gets no meta data.
            if (intangibleColumn == null || tangibleColumn == null)
            {
                // They could not be found so send back a null meta data object.
                return null;
            }

            // Return a new PurposeConfigurationViewModel which can be used to handle the
            // future editing of the data table using these column names.
            return new PurposeConfigurationViewModel()
            {
                PurposeId = id,
                PurposeLabel = label,
                IntangibleColumnName = intangibleColumnName,
                TangibleColumnName = tangibleColumnName
            };
        }

        /// <summary>
        /// Gets the latest added/new purpose.
        /// </summary>
        /// <returns>Key value pair of the new purpose; key is the index of the purpose and
        /// and value is the actual purpose object. Key will be -1 and the value null if the
        /// new purpose could not be determined for whatever reason.</returns>
        private KeyValuePair<int, PurposeItem> GetNewPurpose()
        {
            // If we currently have a collection of meta datas for the purposes which were
            // originally loaded from the database, and there are meta datas in this
            // collection, then we need to search for the next new purpose in the database.
            if (_purposes == null || !_purposes.Any())
            {
                // Otherwise the database will have returned the first purpose if
                // one has just now been added.
                if (_purposesData.Purposes.Any())
                {
                    return _purposesData.Purposes.First();
                }
            }
            else
            {
                // Otherwise search the database's purposes for the one that does not currently
                // exist as a meta data in the current collection.
                foreach (var purpose in _purposesData.Purposes)
                {
                    // Identifies the new purpose as the first whose id is absent from the loaded
                    // meta data, so several unloaded purposes would make this pick the first of
                    // them.
                    if (_purposes.All(purp => purp.PurposeId != purpose.Value.PurposeId))
                    {
                        return purpose;
                    }
                }
            }

            // Otherwise we cannot determine which purpose was just added to the database so return
            // an invalid key/value pair so that the calling method can deal with it.
            return new KeyValuePair<int, PurposeItem>(-1, null);
        }

        /// <summary>
        /// Gets the row view which represents the specified cash template and investment category.
        /// </summary>
        /// <param name="cashTemplateLabel">Label of the cash template which the investment
        /// category belongs to.</param>
        /// <param name="investmentCategoryId">Identifier of the investment category.</param>
        /// <returns>View associated with the cash template and investment category; or a null
        /// value if it could not be found.</returns>
        private DataRowView GetInvestmentCategoryRow(string cashTemplateLabel, int investmentCategoryId)
        {
            if (_purposesData.PurposeDt == null)
            {
                return null;
            }

            return _purposesData.PurposeDt.DefaultView.Cast<DataRowView>().FirstOrDefault(row =>
            {
                var currentId = (int)row[DeprPurposeClass.InvestmentCatIdPos];
                var currentLabel = (string)row[DeprPurposeClass.Cash_TemplatePos];

                return currentId == investmentCategoryId && currentLabel == cashTemplateLabel;
            });
        }

        /// <summary>
        /// Updates the empty purpose tangible and intangible columns with default values. Values are
        /// dependent on the column data type. Otherwise if the column value is null and the value is
        /// not a date type; the value will be set to an amepty string.
        /// </summary>
        private void UpdateEmptyColumns()
        {
            var table = _purposesData.PurposeDt;
            if (table == null || table.Columns.Count == 0)
            {
                return;
            }

            // Cache the purpose column indexes.
            var columns = new List<int>();
            for (var i = 0; i < table.Columns.Count; i++)
            {
                if (table.Columns[i].ColumnName.Contains(PurposeIntangibleColumnBase) ||
                    table.Columns[i].ColumnName.Contains(PurposeTangibleColumnBase))
                {
                    // Stores the label column index; the id is read from the column to its left,
                    // so index 0 is skipped.
                    if (i > 0) columns.Add(i);
                }
            }

            foreach (DataRow row in table.Rows)
            {
                foreach (var column in columns)
                {
                    // Ids of 0 are rewritten to -1, so both 0 and -1 end up meaning no model
                    // selected.
                    var id = (int)row[column - 1];
                    if (id == -1 || id == NoneInvestmentCategoryId)
                    {
                        // Update the column identifier so that it doesn't stay zero.
                        if (id == NoneInvestmentCategoryId)
                        {
                            row[column - 1] = -1;
                        }

                        // Update the column to be "None" which means no depreciation
                        // model was previously selectec for this cash template and investment
                        // category.
                        var label = row[column];
                        // Compares by ToString so DBNull, which is not null, is also replaced with
                        // "None".
                        if (label == null || label.ToString() != "None")
                        {
                            row[column] = "None";
                        }
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
