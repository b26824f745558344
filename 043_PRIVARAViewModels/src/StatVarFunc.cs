/*
 * Helpers that look up static variable records by id in the shared CorpStaticVarClass instance,
 * reading the whole table when its cache is found empty. Both lookups return a default value in
 * design mode, when no record matches, or when the read throws, and a throw is also logged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels
{
    /// <summary> Functions that go with the Static Variable View Model Class.</summary>
    public static class StatVarFunc
    {
        #region Functions:

        /// Returns true when running inside a designer.
        public static bool IsDesignMode()
        {
            // Reads the default value of the WPF IsInDesignModeProperty metadata for
            // DependencyObject, so it can be called from static code with no element at hand.
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }

        /// Returns the variable label using the static id.
        /// <param name="pStatVarId">id to find the variable inf.</param>
        public static string Label(int pStatVarId)
        {
            string ret = "Unknown";
            // In design mode no table is touched and "Unknown" is returned unchanged.
            if (IsDesignMode())
                return ret;
            try
            {
                CorpStaticVarClass lStaticCl = CorpStaticVarClass.CorpStaticVarClassInstance;
                // Loads all records only when the cache is empty, so later calls reuse them; a
                // table that is truly empty is reread on every call.
                if (lStaticCl.Count <= 0)
                    lStaticCl.getAll();
                foreach (CorpStaticVariableStruc rec in lStaticCl.WorkList)
                {
                    // Linear search in which the first record with a matching id wins.
                    if (rec.CorpStaticVariableId == pStatVarId)
                    {
                        ret = rec.Label;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "StatVarFunc.Label",
                     new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
            // Applied to found labels and to "Unknown" alike; for example, "Debt#EBITDA_Ratio"
            // becomes "Debt/EBITDA Ratio".
            ret = ret.Replace("#", "/");
            ret = ret.Replace("_", " ");
            return ret;
        }
        /// Returns weather users can override the value, based on the static id.
        /// <param name="pStatVarId">id to find the variable inf.</param>

        public static bool CanOverride(int pStatVarId)
        {
            // False is returned in design mode, for an unknown id and after a failed read, so
            // overriding is refused by default.
            bool ret = false;
            if (IsDesignMode())
                return ret;
            try
            {
                CorpStaticVarClass lStaticCl = CorpStaticVarClass.CorpStaticVarClassInstance;
                if (lStaticCl.Count <= 0)
                    lStaticCl.getAll();
                foreach (CorpStaticVariableStruc rec in lStaticCl.WorkList)
                {
                    if (rec.CorpStaticVariableId == pStatVarId)
                    {
                        ret = rec.CanOverride;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "StatVarFunc.CanOverride",
                     new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
            return ret;
        }
        #endregion
    }
}
