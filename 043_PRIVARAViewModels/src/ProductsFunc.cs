/*
 * Static helpers that map a convention id and product id to unit ids, unit labels and scale, and
 * map a product id to its label or type. Each convention lookup asks the shared
 * CorpConventionUnitClass instance for rows by that id pair and takes the first row whose two ids
 * both match, then reads one or more of its fields. Most lookups first call IsDesignMode and
 * return their fallback value without touching the data layer inside a designer. Lookup failures
 * are logged and the fallback returned, except in ProductId and ProductLabel, which wrap and
 * rethrow.
 */
using System;
using System.Diagnostics;

using System.ComponentModel;
using System.Windows;


using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Constants;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
    public static class ProductsFunc
    {
        /// <summary>
        /// Reads the default value that WPF's design-mode property has for DependencyObject. A
        /// designer host overrides it to true, and at run time it stays false, so callers skip data
        /// access only while hosted in a designer.
        /// </summary>
        static public bool IsDesignMode()
        {
            bool result = (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
            return (result);
        }
        /// <summary>
        /// Returns the numerator unit id of the convention's row for the product. Unlike NUnitId,
        /// which reads the same field, its fallback is 1 rather than 0, so callers get a usable id
        /// even when the lookup fails.
        /// </summary>
        public static int UnitId(int pConventionId, int pProductId)
        {
            int result = 1;
            if (IsDesignMode()) { return result; }
            try
            {

                // getByFk already filters by the pair, and the predicate re-checks both ids so
                // that Find returns the first exact match.
                result = CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductId).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductId) { return (true); }
                    return (false);
                }).NUnitId;
            }
            catch (Exception ex)
            {
                // The lookup exception is logged with the current source line, and result keeps
                // its initial value of 1.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.UnitId", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result;
        }
        /// <summary>
        /// Builds "numerator / denominator" from the stored labels, for example NUnitLabel "bbl "
        /// and DUnitLabel "d" give "bbl / d".
        /// </summary>
        public static string UnitLabel(int pConventionId, int pProductId)
        {
            string result = "Unknown";
            if (IsDesignMode()) { return result; }
            try
            {

                CorpConventionUnitStruc _r = CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductId).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductId) { return (true); }
                    return (false);
                });
                // Each part is used only when its unit id is positive, so with no numerator but a
                // denominator the text becomes "Unknown / d".
                if (_r.NUnitId > 0) { result = _r.NUnitLabel; }
                // Trim removes trailing spaces from the numerator label before the separator is
                // added.
                if (_r.DUnitId > 0) { result = result.Trim() + " / " + _r.DUnitLabel; }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.UnitLabel", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result;
        }
        /// <summary>
        /// Chooses the base unit id by product type. For a Non_Gas product with NUnitId 1 it
        /// returns 36, with NUnitId 13 it returns 35, and with any other id it returns the row's
        /// NBaseUnitId. All other types go through UnitFunc.BaseUnitId.
        /// </summary>
        public static int BaseUnitId(int pConventionId, int pProductId)
        {
            int result = 0;
            if (IsDesignMode()) { return result; }
            try
            {

                CorpConventionUnitStruc _UnitData = CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductId).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductId) { return (true); }
                    return (false);
                });
                // ProductType returns None when it cannot find the product, and that falls through
                // to the UnitFunc branch.
                Product_TypesEnum _Type = ProductType(pProductId);
                if (_Type == Product_TypesEnum.Non_Gas && _UnitData.NUnitId == 1)
                {
                    result = 36;
                }
                else if (_Type == Product_TypesEnum.Non_Gas && _UnitData.NUnitId == 13)
                {
                    result = 35;
                }
                else if (_Type == Product_TypesEnum.Non_Gas)
                {
                    result = _UnitData.NBaseUnitId;
                }
                else
                {
                    result = UnitFunc.BaseUnitId(_UnitData.NUnitId);
                }

                return result;
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.BaseUnitId", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result;
        }
        /// <summary>
        /// Unlike BaseUnitId, this ignores the product type and always maps NUnitId through
        /// UnitFunc.BaseUnitId, so it can differ for Non_Gas products.
        /// </summary>
        public static int BaseUnitIdGraph(int pConventionId, int pProductId)
        {
            int result = 0;
            if (IsDesignMode()) { return result; }
            try
            {

                result = UnitFunc.BaseUnitId(CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductId).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductId) { return (true); }
                    return (false);
                }).NUnitId);
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.BaseUnitIdGraph", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result;
        }
        /// <summary>
        /// Same composition as UnitLabel but from the base labels, for example "bbl / d". A null
        /// result is returned as an empty string.
        /// </summary>
        public static string BaseUnitLabel(int pConventionId, int pProductId)
        {
            string result = "Unknown";
            if (IsDesignMode()) { return result; }
            try
            {

                CorpConventionUnitStruc _r = CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductId).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductId) { return (true); }
                    return (false);
                });
                if (_r.NUnitId > 0) { result = _r.BaseUnitLabel; }
                if (_r.DUnitId > 0) { result = result.Trim() + " / " + _r.BaseDUnitLabel; }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.BaseUnitLabel", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result ?? "";
        }
        /// <summary>
        /// Returns the label for the row's base numerator unit as given by UnitFunc.MUnitLabel.
        /// Non-positive product ids return "Unknown" before the design-mode check.
        /// </summary>
        static public string MUnitLabel(int pConventionId, int pProductId)
        {
            string result = "Unknown";
            if (pProductId <= 0) { return result; }
            if (IsDesignMode()) { return result; }
            try
            {

                CorpConventionUnitStruc _r = CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductId).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductId) { return (true); }
                    return (false);
                });
                // A product whose trimmed label is "major phase" in any letter case stands for
                // whichever product the current case marks as its major phase, so the call repeats
                // with that product id. A MajorPhase of zero or less ends at the guard above with
                // "Unknown".
                if (_r.ProductLabel != null && _r.ProductLabel.Trim().ToUpper() == "MAJOR PHASE")
                { return MUnitLabel(pConventionId, CurrentCaseCl.Instance.MajorPhase); }
                // When Scale is 1000 the stored numerator label is used as is. If the product also
                // has a denominator unit, that label is replaced by a fixed message because a
                // ratio has no single label here.
                if (_r.Scale == 1000)
                {
                    if (_r.NUnitId > 0) { result = _r.NUnitLabel; }
                    if (_r.DUnitId > 0) { result = "Ratio Product, No MUnitLabel"; }

                }
                else
                {
                    result = UnitFunc.MUnitLabel(_r.NBaseUnitId);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.BaseUnitLabel", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result ?? "";
        }
        /// <summary>
        /// Resolves the label through UnitFunc.UnitLabel from NUnitId rather than reading the row's
        /// stored NUnitLabel.
        /// </summary>
        public static string NUnitLabel(int pConventionId, int pProductID)
        {
            string result = "Unknown";
            if (IsDesignMode()) { return result; }
            try
            {
                result = UnitFunc.UnitLabel(CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductID).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductID) { return (true); }
                    return (false);
                }).NUnitId);
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.NUnitLabel", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result;
        }
        public static int NUnitId(int pConventionId, int pProductID)
        {
            int result = 0;
            if (IsDesignMode()) { return result; }
            try
            {
                result = CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductID).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductID) { return (true); }
                    return (false);
                }).NUnitId;
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.NUnitId", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result;
        }
        /// <summary>
        /// Same as NUnitLabel but for the denominator unit id, so a product without a denominator
        /// gets whatever UnitFunc gives for that id.
        /// </summary>
        public static string DUnitLabel(int pConventionId, int pProductId)
        {
            string result = "Unknown";
            if (IsDesignMode()) { return result; }
            try
            {
                result = UnitFunc.UnitLabel(CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductId).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductId) { return (true); }
                    return (false);
                }).DUnitId);
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.DUnitLabel", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result;
        }
        public static int DUnitId(int pConventionId, int pProductId)
        {
            int result = 0;
            if (IsDesignMode()) { return result; }
            try
            {
                result = CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductId).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductId) { return (true); }
                    return (false);
                }).DUnitId;
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.DUnitId", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result;
        }
        public static double GetRatioYConvFactor(int pConventionId, int pProductId)
        {
            return 1.0;
        }
        /// <summary>
        /// Returns the row's Scale, or 1.0 in a designer or when the lookup fails, so callers that
        /// multiply by it leave values unchanged.
        /// </summary>
        public static double UnitScale(int pConventionId, int pProductId)
        {
            double result = 1.0;
            if (IsDesignMode()) { return result; }
            try
            {

                result = CorpConventionUnitClass.CorpConventionUnitClassInstance.getByFk(pConventionId, pProductId).Find((_af) =>
                {
                    if (_af.CorpConventionId == pConventionId && _af.CorpProductId == pProductId) { return (true); }
                    return (false);
                }).Scale;

            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ProductsFunc.UnitScale", new StackFrame(0, (true)).GetFileLineNumber(), (ex).ExceptionInfo());
            }
            return result;
        }

        /// <summary>
        /// Looks up a product by its trimmed database label. If several rows come back, the loop
        /// keeps the id of the last one, and when none match the result stays -1.
        /// </summary>
        public static int ProductId(string pProductLabel)
        {
            int result = -1;
            if (IsDesignMode()) { return result; }
            try
            {
                CorpProductClass CP = CorpProductClass.CorpProductClassInstance;
                CorpProductStruc _r;
                
                _r = new CorpProductStruc();
                _r.Label=pProductLabel.Trim();
                foreach (CorpProductStruc _i in CP.getByLabel(_r))
                {
                    result = _i.CorpProductId;


                }
            }
            catch (Exception ex)
            {
                // Here errors are rethrown with the label in the message instead of being logged,
                // so callers must handle a failed lookup; a null label also ends up here through
                // Trim.
                throw new Exception("Product Not Found :" + pProductLabel, ex);
            }
            return result;

        }
        /// <summary>
        /// Finds the product's label by primary key, keeping the last row whose id matches, and
        /// then converts it to display form.
        /// </summary>
        public static string ProductLabel(int pProductID)
        {
            string result = "Unknown";
            if (IsDesignMode()) { return result; }
            try
            {
                CorpProductClass CP = CorpProductClass.CorpProductClassInstance;
                CorpProductStruc _r;
                _r = new CorpProductStruc();
                _r.CorpProductId = pProductID;
                foreach (CorpProductStruc CPP in CP.getByPk(_r))
                {
                    if (CPP.CorpProductId == pProductID) { result = CPP.Label; }


                }
            }
            catch (Exception ex)
            {
                throw new Exception("Product Not Found :" + (pProductID).ToString(), ex);
            }


            // These are the same substitutions as ProductDisplayLabel but without trimming. The
            // design-mode return above skips them.
            result = result.Replace('#', '/');
            result = result.Replace('_', ' ');
            return (result);
        }
        /// <summary>
        /// Converts a database label into display form, for example "Water_Cut#Day" becomes "Water
        /// Cut/Day".
        /// </summary>
        public static string ProductDisplayLabel(string label)
        {
            return (label.Trim().Replace("_", " ").Replace("#", "/"));
        }
        /// <summary>
        /// Converts the other way, so "Water Cut/Day" becomes "Water_Cut#Day", the form ProductId
        /// expects when it looks up a label.
        /// </summary>
        public static string ProductDatabaseLabel(string label)
        {
            return (label.Trim().Replace(" ", "_").Replace("/", "#"));
        }

        static public Product_TypesEnum ProductType(int pProductID)
        {
            Product_TypesEnum result = Product_TypesEnum.None;
            if (IsDesignMode()) { return result; }
            try
            {
                CorpProductClass CP = CorpProductClass.CorpProductClassInstance;
                phdBaseListCl<CorpProductStruc> r;

                // The first lookup uses the rows the product class already holds.
                r = CP.getByPk(new CorpProductStruc() { CorpProductId = pProductID });
                foreach (CorpProductStruc CPP in r)
                {
                    result = CPP.TypeOf;
                }

                // When nothing is found, all held rows are cleared and reloaded, and the lookup is
                // tried once more, so a product added after the last load can still be found. If
                // it is still missing, the exception is caught below.
                if (r.Count <= 0)
                {
                    CP.ClearAll();
                    CP.getAll();
                    r = CP.getByPk(new CorpProductStruc() { CorpProductId = pProductID });
                    foreach (CorpProductStruc CPP in r)
                    {
                        result = CPP.TypeOf;
                    }
                    if (r.Count <= 0)
                    {
                        throw new Exception("Product Not Found :" + (pProductID).ToString());
                    }
                }
            }
            catch (Exception _ex)
            {

                // With no case open (CaseId zero or less) the failure is silently ignored.
                // Otherwise it is logged, and either way the result is None or the type already
                // found.
                if (CurrentCaseCl.Instance.CaseId <= 0) { return result; }
                LogCl.Instance.GuiLogError(_ex.ExceptionInfo());

            }
            return result;
        }

        static public Common.TypeCurveEnum ProjectionBasis(int pProductID)
        {
            Common.TypeCurveEnum result = Common.TypeCurveEnum.None;
            if (IsDesignMode()) { return result; }
            return result;
        }
    }
}
