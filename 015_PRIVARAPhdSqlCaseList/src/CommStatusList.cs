using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.CaseList
{
    /// <summary>
    /// A label and the id that stands for it in the case tables, ordered by label (ignoring case)
    /// so a list of them can be searched by label.
    /// </summary>
    public class commercialStatusValues : IComparable<commercialStatusValues>
    {
        public int Id { get; set; }

        public string Label { get; set; }

        public int CompareTo(commercialStatusValues other)
        {
            return String.Compare(Label, other.Label, true);
        }
    }

    /// <summary>
    /// The label lists the subtotal filters use to turn a shown label back into its id: commercial
    /// status, classification, reserve class (category) and reserve category (subcategory).
    /// Each list is sorted by label once read.
    /// </summary>
    public static class CommStatusList
    {
        public static List<commercialStatusValues> values = new List<commercialStatusValues>();
        public static List<commercialStatusValues> classificationValues = new List<commercialStatusValues>();
        public static List<commercialStatusValues> categoryValues = new List<commercialStatusValues>();
        public static List<commercialStatusValues> subcategoryValues = new List<commercialStatusValues>();

        public static void getStatusLabels(IPhdAdo ado)
        {
            readLabels(ado, "select esl.EcoStatusId, esl.EcoStatusLabel from Corp.EcoStatusLabels esl;", values);
        }

        public static void getClassificationLabels(IPhdAdo ado)
        {
            readLabels(ado, "select cla.ClassSortNumber, cla.Label from Corp.Classification cla;", classificationValues);
        }

        public static void getCategoryLabels(IPhdAdo ado)
        {
            readLabels(ado, "select rc.RsvClassSortNumber, rc.Label from Corp.RsvClass rc;", categoryValues);
        }

        public static void getSubCategoryLabels(IPhdAdo ado)
        {
            readLabels(ado, "select rc.RsvCatSortNumber, rc.Label from Corp.RsvCategory rc;", subcategoryValues);
        }

        private static void readLabels(IPhdAdo ado, string sqlCode, List<commercialStatusValues> list)
        {
            bool closeIt = false;

            list.Clear();
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = sqlCode;
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeIt = true;
                }
                ado.ExecuteReader();
                while (ado.Read())
                    list.Add(new commercialStatusValues { Id = Convert.ToInt32(ado.GetValue(0)), Label = ado.GetString(1).Trim() });
                ado.CloseReader();
            }
            finally
            {
                if (closeIt && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
            list.Sort();
        }
    }
}
