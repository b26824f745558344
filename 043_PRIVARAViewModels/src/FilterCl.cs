/*
 * Holds one filter or sort entry: a shown and an original field name, an icon and a level number,
 * a condition, a shown and a stored value, and a sort direction. The setters only store changed
 * values. Unlike CaseGeneralPurposeCl, they raise no property change and leave Dirty alone, so
 * bound views do not update by themselves and nothing is marked for saving. Load and CompareTo
 * carry no logic of their own.
 */
using System.CodeDom.Compiler;
using System.Dynamic;
using PRIVARA.Common;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities;
using PRIVARA.Constants;
using System.Windows;
using PRIVARA.Utilities.Extensions;
using System.ComponentModel.Design;


namespace PRIVARA.ViewModels
{
    public class FilterCl : PhdBaseCl<FilterCl>
    {
       #region Fields

        private string _ShowField;
        private int _Icon;
        private int _Level;
        private string _Condition;
        private string _ShowValue;
        private string _Value;
        private string _OrigField;
        private string _SortDir;

        #endregion

        #region Properties

        /// <summary>
        /// Each setter compares before storing, but since nothing else happens on a change, the
        /// check has no visible effect.
        /// </summary>
        public string ShowField
        {
            get { return _ShowField; }
            set
            {
                if (_ShowField != value)
                {
                    _ShowField = value;
                }
            }
        }
        public int Icon
        {
            get { return _Icon; }
            set
            {
                if (_Icon != value)
                {
                    _Icon = value;
                }
            }
        }
        public int Level
        {
            get { return _Level; }
            set
            {
                if (_Level != value)
                {
                    _Level = value;
                }
            }
        }
        public string Condition
        {
            get { return _Condition; }
            set
            {
                if (_Condition != value)
                {
                    _Condition = value;
                }
            }
        }
        public string ShowValue
        {
            get { return _ShowValue; }
            set
            {
                if (_ShowValue != value)
                {
                    _ShowValue = value;
                }
            }
        }
        public string Value
        {
            get { return _Value; }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                }
            }
        }
        public string OrigField
        {
            get { return _OrigField; }
            set
            {
                if (_OrigField != value)
                {
                    _OrigField = value;
                }
            }
        }
        public string SortDir
        {
            get { return _SortDir; }
            set
            {
                if (_SortDir != value)
                {
                    _SortDir = value;
                }
            }
        }
        #endregion

        #region Constructor

        #endregion Constructor

        #region Casting Methods
        /// <summary>
        /// The body is empty, so pList is left exactly as passed.
        /// </summary>
        public void Load(SortableObservableCollection<FilterCl> pList)
        {
        }
        #endregion

        #region CompareTo
        public override int CompareTo(FilterCl other)
        {

            // Every comparison reports this object as greater, whatever the fields of other, so
            // sorting with it gives no order based on the fields.
            return 1;
        }

        #endregion
    }
}
