/*
 * Keeps two observable lists for a grid: column rows rebuilt from a table entity and data-type
 * choices rebuilt from a list of strings. Each conversion clears its list first, so a call
 * replaces the contents rather than appending.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VisualQueryBuilder.Entities;

namespace VisualQueryBuilder.Windows
{
    public class ViewModelDBModeler
    {
        public ObservableCollection<DBmodeler> DBmodeler { get; set; }
        public ObservableCollection<DataTypeList> DataType { get; set; }

        public ViewModelDBModeler()
        {
            DataType = new ObservableCollection<DataTypeList>();
            DBmodeler = new ObservableCollection<DBmodeler>();
        }

        public void ConvertToDBModeler(TableEntity tableEnt)
        {
            // Cleared even when tableEnt is null, which leaves an empty list.
            DBmodeler.Clear();

            if (tableEnt != null)
            {
                foreach (ColumnEntity c in tableEnt.Columns)
                {
                    // The "*" column is skipped; the name fills both first arguments, and the
                    // primary-key flag is passed as text such as "True".
                    if (c.Name != "*")
                        DBmodeler.Add(new DBmodeler(c.Name, c.Name, c.DataType, c.IsPrimaryKey.ToString(), c.Column_Desc));
                }
            }
        }


        public void ConvertToDataType(List<String> datatypeList)
        {
            DataType.Clear();
            foreach (String s in datatypeList)
            {
                // Each string is used for both arguments; duplicate strings are kept.
                DataType.Add(new DataTypeList(s,s));
            }
        }

    }

}
