/*
 * Reads, for one case, which incremental properties are linked and to which base case.
 * ReadIncrProperties runs cases.ReadCaseIncrProperties and, from one row, builds twelve entries in
 * a fixed order. Each entry comes from a column pair: a linked flag and a base case id. It also
 * sets IsIncrmental. IsLinkedBy and getProperty index that list by enum value minus one, so they
 * need a prior read that returned a row, and enum values that follow the add order starting at 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// One property entry: which property it is, its label text, whether it is linked, and the base
    /// case it points to.
    /// </summary>
    public class CaseIncrPropertiesCl
    {
        public StaticIncrementalPropertyEnum propertyId;
        public string label;
        public Boolean IsLinked;
        public int baseCaseId; 
    }
    public class CaseIncrProperties
    {
        /// <summary>
        /// Internal setter, so only ReadIncrProperties in this assembly can change it.
        /// </summary>
        public Boolean IsIncrmental { get; internal set; }
        public List<CaseIncrPropertiesCl> properties;

        public CaseIncrProperties()
        {
            properties = new List<CaseIncrPropertiesCl>();
        }
        public void ReadIncrProperties(IPhdAdo ado, int scenId, int caseId)
        {
            Boolean weOpened = false;

            // Cleared first, so when no row comes back the list stays empty and later lookups by
            // index throw.
            properties.Clear();

            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", scenId);
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "cases.ReadCaseIncrProperties";

            try
            {
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    weOpened = true;
                }
                // Reset before reading, so a true value from an earlier call does not carry over.
                IsIncrmental = false;
                ado.ExecuteReader();
                // Only the first row is read; any further rows are ignored.
                if (ado.Read())
                {
                    CaseIncrPropertiesCl edit;
                    
                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.DailyData;
                    edit.label = StaticIncrementalPropertyEnum.DailyData.ToString();
                    edit.IsLinked = ado.GetBoolean(0);
                    edit.baseCaseId = ado.GetInt32(1);
                    // A property makes the case incremental when its base case is set and is
                    // another case: for caseId 42, baseCaseId 17 sets true, while 0 or 42 leaves
                    // the flag as it was.
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);

                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.Investments;
                    edit.label = StaticIncrementalPropertyEnum.Investments.ToString();
                    edit.IsLinked = ado.GetBoolean(2);
                    edit.baseCaseId = ado.GetInt32(3);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);                                            
                     
                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.MonthlyHistory;
                    edit.label = StaticIncrementalPropertyEnum.MonthlyHistory.ToString();
                    edit.IsLinked = ado.GetBoolean(4);
                    edit.baseCaseId = ado.GetInt32(5);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);                    
                     
                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.Ownership;
                    edit.label = StaticIncrementalPropertyEnum.Ownership.ToString();
                    edit.IsLinked = ado.GetBoolean(6);
                    edit.baseCaseId = ado.GetInt32(7);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);

                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.ProjectionsAll;
                    edit.label = StaticIncrementalPropertyEnum.ProjectionsAll.ToString();
                    edit.IsLinked = ado.GetBoolean(8);
                    edit.baseCaseId = ado.GetInt32(9);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);

                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.FiscalModels;
                    edit.label = StaticIncrementalPropertyEnum.FiscalModels.ToString();
                    edit.IsLinked = ado.GetBoolean(10);
                    edit.baseCaseId = ado.GetInt32(11);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);

                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.EcoOptions;
                    edit.label = StaticIncrementalPropertyEnum.EcoOptions.ToString();
                    edit.IsLinked = ado.GetBoolean(12);
                    edit.baseCaseId = ado.GetInt32(13);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);

                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.GeneralInfo;
                    edit.label = StaticIncrementalPropertyEnum.GeneralInfo.ToString();
                    edit.IsLinked = ado.GetBoolean(14);
                    edit.baseCaseId = ado.GetInt32(15);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);

                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.TestData;
                    edit.label = StaticIncrementalPropertyEnum.TestData.ToString();
                    edit.IsLinked = ado.GetBoolean(16);
                    edit.baseCaseId = ado.GetInt32(17);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);                   

                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.Prices;
                    edit.label = StaticIncrementalPropertyEnum.Prices.ToString();
                    edit.IsLinked = ado.GetBoolean(18);
                    edit.baseCaseId = ado.GetInt32(19);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);

                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.Expenses;
                    edit.label = StaticIncrementalPropertyEnum.Expenses.ToString();
                    edit.IsLinked = ado.GetBoolean(20);
                    edit.baseCaseId = ado.GetInt32(21);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);

                    edit = new CaseIncrPropertiesCl();
                    edit.propertyId = StaticIncrementalPropertyEnum.Shrinkage;
                    edit.label = StaticIncrementalPropertyEnum.Shrinkage.ToString();
                    edit.IsLinked = ado.GetBoolean(22);
                    edit.baseCaseId = ado.GetInt32(23);
                    if (edit.baseCaseId != 0 && edit.baseCaseId != caseId) { IsIncrmental = true; }
                    properties.Add(edit);
                    // Column 24 is read only as a fallback when no property pointed at another
                    // case; once true, it stays true.
                    if (IsIncrmental == false) { IsIncrmental = ado.GetBoolean(24); }
                }


            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception.
                throw new Exception("Unable to load case incremental properties.", ex);
            }
            finally
            {
                if (weOpened && ado.State != ConnectionState.Closed) { ado.closeConnection(); }
            }
        }

        /// <summary>
        /// A value of 1 maps to index 0, the first entry added (DailyData), so every lookup depends
        /// on the enum's numeric values matching the add order.
        /// </summary>
        public Boolean IsLinkedBy(StaticIncrementalPropertyEnum incrProp)
        {
            Boolean wiBch = false;

            if (properties[(int)(incrProp) - 1].IsLinked == true) { wiBch = true; }
            return wiBch;
        }

        /// <summary>
        /// Same index rule as IsLinkedBy. It returns the stored entry itself, so changes made
        /// through it change the list.
        /// </summary>
        public CaseIncrPropertiesCl getProperty(StaticIncrementalPropertyEnum incrProp)
        {
            return properties[(int)(incrProp) - 1];
        }
    }

    
}
