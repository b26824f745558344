/*
 * Serves a process-wide, lazily loaded list of filter template labels, using one static data
 * access object created in the static constructor. On first use the list is filled from
 * metaData.Columns with each distinct SourceId and OptionHint pair among filterable columns,
 * ordered by SourceId. findFilterTemplateLabel finds a source by binary search on that list. This
 * works because FilterTemplateType compares only sourceId and the query returns rows already
 * sorted by it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.CaseList
{
    public static class FilterTemplateList
    {
        private static IPhdAdo ado;

        private static List<FilterTemplateType> filterTemplateLabels;

        static FilterTemplateList()
        {
            ado = phdSqlDalCl.CreatePhdSqlDal(false, "");

            filterTemplateLabels = new List<FilterTemplateType>();
        }

        public static List<FilterTemplateType> FilterTemplates
        {
            get
            {
                // Labels load only while the list is empty, so a query that returns no rows runs
                // again on every access.
                if (filterTemplateLabels.Count <= 0)
                    LoadLabels();

                return filterTemplateLabels;
            }
        }

        public static string findFilterTemplateLabel(FilterSourceEnum id)
        {
            FilterTemplateType tmpConstType = new FilterTemplateType();

            if (filterTemplateLabels == null)
                filterTemplateLabels = new List<FilterTemplateType>();

            if (filterTemplateLabels.Count <= 0)
                LoadLabels();

            tmpConstType.sourceId = id;

            string result;

            // The search relies on the query's order by SourceId. DISTINCT applies to the pair, so
            // one SourceId can appear with several hints, and which of them is found is not fixed.
            int idx = filterTemplateLabels.BinarySearch(tmpConstType);
            if (idx >= 0)
                result = filterTemplateLabels[idx].label;
            else
                result = filterTemplateLabels.Count > 0 ? filterTemplateLabels[0].label : string.Empty;

            return result;
        }

        private static void LoadLabels()
        {

            if (filterTemplateLabels != null)
                filterTemplateLabels.Clear();

            ado.clearParameters();
            ado.AddInputParameter<int>("dummy", 0); // dummy is set to 0 to get all options that don't require an input parameter.

            ado.CmdType = CommandType.Text;
            ado.CmdText =
@"select distinct clc.SourceId, clc.OptionHint
          from metaData.Columns clc
          where clc.FilterFields = 1 and clc.IdCodeId <= @dummy
          order by clc.SourceId; ";

            try
            {
                ado.openConnection();
                ado.ExecuteReader();

                while (ado.Read())
                {
                    FilterTemplateType newLabel = new FilterTemplateType();

                    // SourceId is read as a byte and cast to FilterSourceEnum.
                    newLabel.sourceId = (FilterSourceEnum)ado.GetByte(0);
                    newLabel.label = ado.GetString(1).Trim();

                    filterTemplateLabels.Add(newLabel);
                }
            }
            catch (Exception e)
            {
                // Labels read before a failure stay in the list. A later call then sees a
                // non-empty list and does not reload.
                throw new Exception("Unable to load the filter template labels.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }
    }

    public class FilterTemplateType : IComparable<FilterTemplateType>
    {
        public FilterSourceEnum sourceId { get; set; }

        public string label { get; set; }

        public int CompareTo(FilterTemplateType x)
        {
            return this.sourceId.CompareTo(x.sourceId);
        }
    }
}
