using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;

namespace PRIVARA.ViewModels.Depreciation
{
    /// <summary>
    /// Shared work of the depreciation screens: dirty marking, flags stored as 0/1, and name
    /// checks.
    /// </summary>
    public static class DepreciationDataUtility
    {
        /// <summary>
        /// Marks a stored record changed (a new one stays new) and its view model dirty.
        /// </summary>
        public static void SetDirty(PhdBaseViewModel viewModel, CorpInvestmentCatStruc model)
        {
            if (model.Status == RecordStatus.Clean) model.Status = RecordStatus.Change;
            viewModel.IsDirty = true;
        }

        public static void SetDirty(PhdBaseViewModel viewModel, ModelDepreciationStruc model)
        {
            if (model.Status == RecordStatus.Clean) model.Status = RecordStatus.Change;
            viewModel.IsDirty = true;
        }

        public static bool ConvertIntToBool(int value)
        {
            return value != 0;
        }

        public static int ConvertBoolToInt(bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>
        /// The error text for a new name: emptyError for a blank name, existsError when another
        /// item has it (ignoring case); null when the name may be used.
        /// </summary>
        public static string ValidateNameString(IEnumerable<string> names, string oldValue, string newValue, string emptyError, string existsError)
        {
            if (string.IsNullOrWhiteSpace(newValue)) return emptyError;
            if (string.Equals(oldValue?.Trim(), newValue.Trim(), StringComparison.CurrentCultureIgnoreCase)) return null;
            return names.Any(name => string.Equals(name?.Trim(), newValue.Trim(), StringComparison.CurrentCultureIgnoreCase)) ? existsError : null;
        }

        /// <summary>
        /// The name, with " 2", " 3", ... added when the list holds it already.
        /// </summary>
        public static string GetUniqueName(IList<string> names, string name)
        {
            return name.GetUniqueLabel(names, " {0}", 60);
        }
    }
}
