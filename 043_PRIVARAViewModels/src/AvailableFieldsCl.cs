/*
 * Builds the list of case fields a user can pick from, where each AvailableFieldsCl entry pairs a
 * field name with a category name for tree sorting, an operator kind that decides which comparison
 * labels it offers, optional coded pick-list values and three flags. LoadList runs the category
 * fill methods in a fixed order and then appends further fields. Every field goes in through
 * AddAvailQueue, which skips any name already in the list. Every coded value goes through
 * AddAvailFixedValue, which attaches it to whatever entry is currently last in the list, so each
 * fixed-value call must come right after the AddAvailQueue call for its field. Entries order by
 * OrigField and then ShowField through CompareTo.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One instance describes one selectable field. The instance LoadList is called on only acts as
    /// the builder, and each entry it adds to pList is a new instance.
    /// </summary>
    public class AvailableFieldsCl : PhdBaseCl<AvailableFieldsCl>
    {
        /// <summary>
        /// Display text. AddAvailQueue sets it equal to OrigField, so CompareTo's tie-break on it
        /// only matters once ShowField has been changed afterwards.
        /// </summary>
        private string _showField;
        /// <summary>
        /// Key name of the field. AddAvailQueue matches on it to reject duplicates, and CompareTo
        /// sorts on it first.
        /// </summary>
        private string _origField;
        /// <summary>
        /// Category name such as "Economics" or "Reserves", taken from the treeFld argument of
        /// AddAvailQueue.
        /// </summary>
        private string _treeSortFld;
        /// <summary>
        /// Operator kind for this field. FillConditionSet turns it into the labels held in
        /// _conditions.
        /// </summary>
        private Condition _Condition;
        private SortableObservableCollection<ValueCl> _conditions;
        private SortableObservableCollection<ValueCl> _fixedValues;
        /// <summary>
        /// These three flags come from the long AddAvailQueue overload, and the short overload
        /// leaves all of them false. NETEQ is the only listed field with NotGroup and NotTotal set.
        /// NotLoaded is set on entries such as Gas Price Model and Group Members.
        /// </summary>
        private bool _notGroup;
        private bool _notTotal;
        private bool _notLoaded;


        [Bindable(true)]
        public string ShowField
        {
            get { return _showField; }
            set
            {
                // Every setter in this class follows the same pattern: it stores the value only
                // when the value differs, and it does nothing else on change.
                if (_showField != value)
                { _showField = value; }
            }
        }
        [Bindable(true)]
        public string OrigField
        {
            get { return _origField; }
            set
            {
                if (_origField != value)
                { _origField = value; }
            }
        }
        [Bindable(true)]
        public string treeSortFld
        {
            get { return _treeSortFld; }
            set
            {
                if (_treeSortFld != value)
                { _treeSortFld = value; }
            }
        }
        /// <summary>
        /// The property has the same name as its type. Inside this class, expressions such as
        /// Condition.Includes still bind to the enum members, because C# resolves a member access
        /// on a name that is both a property and its type to the type.
        /// </summary>
        [Bindable(true)]
        public Condition Condition
        {
            get { return _Condition; }
            set
            {
                if (_Condition != value)
                { _Condition = value; }
            }
        }

        
        /// <summary>
        /// Operator labels offered for this field. FillConditionSet fills them once, when
        /// AddAvailQueue builds the entry.
        /// </summary>
        [Bindable(true)]
        public SortableObservableCollection<ValueCl> Conditions
        {
            get { return _conditions; }
            set
            {
                if (_conditions != value)
                { _conditions = value; }
            }
        }
        /// <summary>
        /// Code/label pairs for fields whose value comes from a fixed set. The list stays empty for
        /// free-entry fields such as the Numerical ones.
        /// </summary>
        [Bindable(true)]
        public SortableObservableCollection<ValueCl> FixedValues
        {
            get { return _fixedValues; }
            set
            {
                if (_fixedValues != value)
                { _fixedValues = value; }
            }
        }

        [Bindable(true)]
        public int FixedValuesCount
        {
            // Enumerable.Count runs on every read. It throws ArgumentNullException if FixedValues
            // has been set to null after construction.
            get { return FixedValues.Count(); }
        }


        [Bindable(true)]
        public bool NotGroup
        {
            get { return _notGroup; }
            set
            {
                if (_notGroup != value)
                { _notGroup = value; }
            }
        }
        [Bindable(true)]
        public bool NotTotal
        {
            get { return _notTotal; }
            set
            {
                if (_notTotal != value)
                { _notTotal = value; }
            }
        }

        [Bindable(true)]
        public bool NotLoaded
        {
            get { return _notLoaded; }
            set
            {
                if (_notLoaded != value)
                { _notLoaded = value; }
            }
        }
        
        /// <summary>
        /// Both collections start non-null, so FillConditionSet can add to Conditions right away.
        /// AddAvailFixedValue's null check only matters if FixedValues is later replaced with null.
        /// </summary>
        public AvailableFieldsCl()
        {
            FixedValues = new SortableObservableCollection<ValueCl>();
            Conditions = new SortableObservableCollection<ValueCl>();
            
        }

                
        /// <summary>
        /// The call order decides what ends up in pList. Each fill method appends in sequence, and
        /// a field name that already exists keeps the category and condition from its first
        /// insertion. Because AddAvailFixedValue targets the last entry, moving a line here can
        /// move fixed values onto a different field.
        /// </summary>
        public override void LoadList(SortableObservableCollection<AvailableFieldsCl> pList)
        {
            //Create the list
            
            fillArchive(pList);

            // fillFluids runs before fillReserves. As a result, the second "Gas Gravity" added in
            // fillReserves is skipped as a duplicate, and the field stays under the "Fluids"
            // category.
            fillEconomics(pList);

            fillFluids(pList);
                        
            fillGeneralInfo(pList);

            fillProjections(pList);

            fillReserves(pList);

            fillVolumetrics(pList);

            // The property named Condition is shadowed by the enum type here, so
            // Condition.Includes is the enum value. The "Default" fixed value on the next line
            // attaches to "Archive Displayed" because that entry is then the last item in pList.
            AddAvailQueue(pList, "Archive Displayed", Condition.Includes, 2, "Projections");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.Default, "Default");
            AddAvailQueue(pList, "Memo", Condition.Contains, 2, "General Info");
            AddAvailQueue(pList, "Reversion Type", Condition.Contains, 2, "General Info");
            AddAvailQueue(pList, "Investment Text", Condition.Contains, 2, "Economics");
            // The long overload passes NotGroup false, NotTotal false and NotLoaded true.
            AddAvailQueue(pList, "Investment Category", Condition.Includes, 2, "Economics", false, false, true);
            AddAvailQueue(pList, "Max Eco Years", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "User Defined Products", Condition.Includes, 2, "Economics", false, false, true);
            AddAvailQueue(pList, "Custom Fiscal Term", Condition.Includes, 2, "Economics", false, false, true);
            // Condition.In gives this field the labels "contained in" and "not contained in".
            AddAvailQueue(pList, "Group Members", Condition.In, 2, "Economics", false, false, true);
            AddAvailQueue(pList, "Error Conditions", Condition.Contains, 2, "General Info");
            AddAvailQueue(pList, "Char Length [Case Name]", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Char Length [Well]", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Char Length [Operator]", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Char Length [Field]", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Char Length [Reservoir]", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Char Length [Location]", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Graph Tab name", Condition.Includes, 2, "General Info");
            // The fourteen fixed values that follow all attach to "Case Attributes". Each one's
            // code is its e_CaseAttrib member cast to int.
            AddAvailQueue(pList, "Case Attributes", Condition.Includes, 2, "General Info");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.RegularCase, "Standard Case");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.Plant, "Plant");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.Platform, "Platform");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.Unit, "Unit");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.SumPlot, "Summary Plot");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.NormCurve, "Norm. Curve");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.Recompletion, "Recompletion");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.RcmpParent, "Recompletion Parent");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.Incremental, "Incremental");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.IncrBase, "Base to Incremental");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.Waterflood, "Waterflood");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.Sum, "Summary");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.Gel, "Gel");
            AddAvailFixedValue(pList, (int)e_CaseAttrib.Alloc, "Allocation");
            // These three fields use Is with NotLoaded set, and no fixed values follow them, so
            // their FixedValuesCount is 0.
            AddAvailQueue(pList, "Gas Shrinkage Model", Condition.Is, 2, "Economics", false, false, true);
            AddAvailQueue(pList, "Oil Shrinkage Model", Condition.Is, 2, "Economics", false, false, true);
            AddAvailQueue(pList, "Fiscal Model", Condition.Is, 2, "Economics", false, false, true);
        }

        /// <summary>
        /// Appends the labels for pCondition to Conditions without clearing it first, so calling it
        /// twice on one entry duplicates every label. Contains_Is yields the same pair as Contains.
        /// Any enum value without its own case falls to the default branch and gets "is" and "is
        /// not".
        /// </summary>
        public void FillConditionSet(Condition pCondition)
        {
            switch (pCondition)
            {
                case Condition.Contains_Is:
                    Conditions.Add(new ValueCl() { Value = "contains" });
                    Conditions.Add(new ValueCl() { Value = "does not contain" });
                    break;
                case Condition.Is:
                    Conditions.Add(new ValueCl() { Value = "is" });
                    Conditions.Add(new ValueCl() { Value = "is not" });
                    break;
                case Condition.Contains:
                    Conditions.Add(new ValueCl() { Value = "contains" });
                    Conditions.Add(new ValueCl() { Value = "does not contain" });
                    break;
                // Numerical offers six comparison labels, in the order =, approximate, >, <, >=,
                // <=.
                case Condition.Numerical:
                    Conditions.Add(new ValueCl() { Value = "=" });
                    Conditions.Add(new ValueCl() { Value = "appr= (diff<1%)" });
                    Conditions.Add(new ValueCl() { Value = ">" });
                    Conditions.Add(new ValueCl() { Value = "<" });
                    Conditions.Add(new ValueCl() { Value = ">=" });
                    Conditions.Add(new ValueCl() { Value = "<=" });
                    break;
                // Date offers seven labels. The last two test for an empty value rather than
                // comparing against a date.
                case Condition.Date:

                    Conditions.Add(new ValueCl() { Value = "is after" });
                    Conditions.Add(new ValueCl() { Value = "is before" });
                    Conditions.Add(new ValueCl() { Value = "is on" });
                    Conditions.Add(new ValueCl() { Value = "is on or after" });
                    Conditions.Add(new ValueCl() { Value = "is on or before" });
                    Conditions.Add(new ValueCl() { Value = "is empty" });
                    Conditions.Add(new ValueCl() { Value = "is not empty" });
                    break;
                case Condition.Includes:
                    Conditions.Add(new ValueCl() { Value = "includes" });
                    Conditions.Add(new ValueCl() { Value = "does not include" });
                    break;
                case Condition.In:
                    Conditions.Add(new ValueCl() { Value = "contained in" });
                    Conditions.Add(new ValueCl() { Value = "not contained in" });
                    break;
                default:
                    Conditions.Add(new ValueCl() { Value = "is" });
                    Conditions.Add(new ValueCl() { Value = "is not" });
                    break;
            }

        }

        /// <summary>
        /// Builds one entry from the arguments and appends it to pList, unless an entry with the
        /// same OrigField already exists. Then nothing changes and no error is raised.
        /// </summary>
        private void AddAvailQueue(SortableObservableCollection<AvailableFieldsCl> pList, string iField,
            Condition iCondition, int lev, string treeFld, bool NotGroup, bool NotTotal, bool NotLoaded)
        {

            // The match is on OrigField only. An existing entry with the same name but a different
            // category or condition still blocks the new one, and the existing entry keeps its own
            // settings.
            AvailableFieldsCl af = pList.Find(_af => _af.OrigField == iField);
            if ((af != null) && (af.OrigField == iField))
            { return; } // avoid duplicates


            // The constructor gives the new instance empty FixedValues and Conditions, so
            // FillConditionSet below fills an empty list exactly once.
            AvailableFieldsCl thisField = new AvailableFieldsCl();
            thisField.OrigField = iField;
            thisField.ShowField = iField;
            thisField.Condition = iCondition;
            thisField.NotGroup = NotGroup;
            thisField.NotTotal = NotTotal;
            thisField.NotLoaded = NotLoaded;
            thisField.treeSortFld = treeFld;
            
            thisField.FillConditionSet(iCondition);
            // Appending at the end is what lets the AddAvailFixedValue calls that follow find this
            // entry at pList[pList.Count - 1].
            pList.Add(thisField);
        }
        /// <summary>
        /// Short form used by most fields. All three flags are false.
        /// </summary>
        private void AddAvailQueue(SortableObservableCollection<AvailableFieldsCl> pList, string iField,
            Condition iCondition, int lev, string treeFld)
        {
            // Delegates to the full overload with NotGroup, NotTotal and NotLoaded all false.
            AddAvailQueue(pList, iField,
                iCondition, lev, treeFld, false, false, false);
        }
        /// <summary>
        /// Adds a code/label pair to the last entry in pList, so pList must hold at least one
        /// entry. If the AddAvailQueue call just before was skipped as a duplicate, the pair lands
        /// on whichever entry is last at that moment.
        /// </summary>
        private void AddAvailFixedValue(SortableObservableCollection<AvailableFieldsCl> pList, int iCode, string iValue, int SortBy)
        {
            AvailableFieldsCl af = pList[pList.Count - 1];
            // Recreates the list when an entry's FixedValues was set to null. This keeps the Add
            // below from failing.
            if (af.FixedValues == null)
            { af.FixedValues = new SortableObservableCollection<ValueCl>(); }
            ValueCl Val = new ValueCl();
            Val.Code = iCode;
            Val.Value = iValue;
            af.FixedValues.Add(Val);
        }
        /// <summary>
        /// Both integer and e_CaseAttrib overloads pass SortBy 0 and end in the integer version
        /// above.
        /// </summary>
        /// <summary>
        /// The text shown for a coded field value. No label list is held for the codes of
        /// "Production Type", so the code itself is shown.
        /// </summary>
        private static string ReformatValue(string fieldName, int code)
        {
            // fieldName does not change the result. With the invariant culture, the code 7 becomes
            // the text "7" whatever the thread culture is.
            return code.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Integer-code shortcut. It forwards with SortBy 0 to the four-argument version.
        /// </summary>
        private void AddAvailFixedValue(SortableObservableCollection<AvailableFieldsCl> pList, int iCode, string iValue)
        {
            AddAvailFixedValue(pList, iCode, iValue, 0);
        }
        /// <summary>
        /// Takes an e_CaseAttrib code, casts it to int, and forwards with SortBy 0.
        /// </summary>
        private void AddAvailFixedValue(SortableObservableCollection<AvailableFieldsCl> pList, e_CaseAttrib iCode, string iValue)
        {
            AddAvailFixedValue(pList, (int)iCode, iValue, 0);
        }
        /// <summary>
        /// Casts the e_CaseAttrib code to int and forwards it together with the given SortBy.
        /// </summary>
        private void AddAvailFixedValue(SortableObservableCollection<AvailableFieldsCl> pList, e_CaseAttrib iCode, string iValue, int SortBy)
        {
            AddAvailFixedValue(pList, (int)iCode, iValue, SortBy);
        }




        /// <summary>
        /// Adds the single Archive field under the "Projections" category, with one coded value.
        /// </summary>
        private void fillArchive(SortableObservableCollection<AvailableFieldsCl> pList)
        {
            //Create the list
            
            //Archive
            AddAvailQueue(pList, "Archive Active", Condition.Is, 2, "Projections");
            // Attaches code -2 with the label "Default" to "Archive Active", the entry just added.
            AddAvailFixedValue(pList, -2, "Default");

        }

        /// <summary>
        /// Adds the economics fields under "Economics". Most of them are Numerical. The exclusion
        /// flags use Is with a two-value pick list, and the two price-model fields have NotLoaded
        /// set.
        /// </summary>
        private void fillEconomics(SortableObservableCollection<AvailableFieldsCl> pList)
        {
            //Create the list

            //Economics
            AddAvailQueue(pList, "Eco Life (years)", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Initial Gross Cost", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Case Multiplier", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Volume Multiplier", Condition.Numerical, 2, "Economics");
      
            
            // Each exclusion flag gets the same pair: code 0 shown as a single space and code 1
            // shown as "X". Each pair must directly follow its own flag's AddAvailQueue call.
            AddAvailQueue(pList, "ExcludeVol", Condition.Is, 2, "Economics");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "ExcludeCase", Condition.Is, 2, "Economics");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "ExcludeCash", Condition.Is, 2, "Economics");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "ExclGrossVol", Condition.Is, 2, "Economics");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "ExclVolSum", Condition.Is, 2, "Economics");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            
            AddAvailQueue(pList, "Gas Energy Factor", Condition.Numerical, 2, "Economics");
            
            AddAvailQueue(pList, "Gas Price Diff $", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Oil Price Diff $", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Gas Price Diff %", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Oil Price Diff %", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Lease Nri", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Working Interest", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Revenue Interest", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Fixed Cost", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Well Cost", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Gas Price", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Oil Price", Condition.Numerical, 2, "Economics");
            // Is with NotLoaded set and no fixed values. These differ from the flag fields above,
            // which carry a pick list.
            AddAvailQueue(pList, "Gas Price Model", Condition.Is, 2, "Economics", false, false, true);
            AddAvailQueue(pList, "Oil Price Model", Condition.Is, 2, "Economics", false, false, true);
            AddAvailQueue(pList, "ROI", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "IROR", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Payout", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Value m$", Condition.Numerical, 2, "Economics");
            AddAvailQueue(pList, "Discount Rate", Condition.Numerical, 2, "Economics");

            
        }

        /// <summary>
        /// Adds the fluid-property fields under "Fluids". All of them are Numerical except
        /// "Analysis Date" and "Res Type", which use Is and get no fixed values.
        /// </summary>
        private void fillFluids(SortableObservableCollection<AvailableFieldsCl> pList)
        {
            //Create the list

            //Fluids
            AddAvailQueue(pList, "Analysis Date", Condition.Is, 2, "Fluids");
            AddAvailQueue(pList, "Condensate", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "C1", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "C2", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "C3", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "IC4", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "NC4", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "IC5", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "NC5", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "NC6", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "NC7", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "NC8", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "NC9", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "NC10", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "N2", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "CO2", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "H2S", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "O2", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "H2", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "He", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "H2O", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Res Press", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Res Temp", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Base Temp", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Base Press", Condition.Numerical, 2, "Fluids");
            // First insertion of "Gas Gravity". This one wins over the later entry in
            // fillReserves, so the field sorts under "Fluids".
            AddAvailQueue(pList, "Gas Gravity", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Temp Critical Gas", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Press Critical Gas", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Temp Critical Oil", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Press Critical Oil", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Net Heat", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Gross Heat", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Gross Heat Wet", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Oil API Gravity", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "GOR", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "RSI", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Sep Press", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Sep Temp", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "BP", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "F. Bg", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "F. Bo", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Bt", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "F. Porosity", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Sg", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "So", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Sw", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Temp Boil", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Co", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Cg", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Cw", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Oil Ud", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Oil Ul", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "MW Gas", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "MW Oil", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Gas Viscosity", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Bw", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "RSW", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "NaCl", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "CFR", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "TIC", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Water Viscosity", Condition.Numerical, 2, "Fluids");
            AddAvailQueue(pList, "Res Type", Condition.Is, 2, "Fluids");

        }

        /// <summary>
        /// Adds the general-information fields under "General Info". These are the rock-type flags
        /// with a blank/"X" pick list, coded pick lists for production type, major phase, offshore
        /// and well type, and Contains_Is text fields for names and places.
        /// </summary>
        private void fillGeneralInfo(SortableObservableCollection<AvailableFieldsCl> pList)
        {
            //Create the list
            
            //General Info
            AddAvailQueue(pList, "Bitumen", Condition.Is, 2, "General Info");
            // Code 0 is shown as a single space and code 1 as "X", the same pair used for the
            // Economics exclusion flags.
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "Synthetic Oil", Condition.Is, 2, "General Info");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "Shale", Condition.Is, 2, "General Info");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "Coalbed Methane", Condition.Is, 2, "General Info");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "Hydrates", Condition.Is, 2, "General Info");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "Chalk", Condition.Is, 2, "General Info");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "Low Permeability", Condition.Is, 2, "General Info");
            AddAvailFixedValue(pList, 0, " ");
            AddAvailFixedValue(pList, 1, "X");
            AddAvailQueue(pList, "Lower Perf", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Production Type", Condition.Is, 2, "General Info");
            // Codes 1 through 9 inclusive become pick-list entries, and each label comes from
            // ReformatValue for "Production Type".
            for (int j = 1; j <= 9; j++)
            {
                // j = 4 adds code 4 with the label "4", since ReformatValue returns the code as
                // text.
                AddAvailFixedValue(pList, j, ReformatValue("Production Type", j));
            }
            
            AddAvailQueue(pList, "Spacing", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Total Depth", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Upper Perf", Condition.Numerical, 2, "General Info");
            // Contains_Is gives these text fields "contains" and "does not contain", the same
            // labels as Contains.
            AddAvailQueue(pList, "Case Name", Condition.Contains_Is, 2, "General Info"); ;
            AddAvailQueue(pList, "State", Condition.Contains_Is, 2, "General Info");
            AddAvailQueue(pList, "County", Condition.Contains_Is, 2, "General Info");
            AddAvailQueue(pList, "Country", Condition.Contains_Is, 2, "General Info");
            AddAvailQueue(pList, "Reservoir", Condition.Contains_Is, 2, "General Info");
            AddAvailQueue(pList, "Operator", Condition.Contains_Is, 2, "General Info");
            AddAvailQueue(pList, "Field", Condition.Contains_Is, 2, "General Info");
            AddAvailQueue(pList, "Well", Condition.Contains_Is, 2, "General Info");
            AddAvailQueue(pList, "Well Count", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Major Phase", Condition.Is, 2, "General Info");
            // Major Phase takes code 1 with the gas product's label and code 2 with the oil
            // product's label, both from ProductsFunc.ProductLabel.
            AddAvailFixedValue(pList, 1, ProductsFunc.ProductLabel((int)e_Prod.Gas));
            AddAvailFixedValue(pList, 2, ProductsFunc.ProductLabel((int)e_Prod.Oil));
            AddAvailQueue(pList, "Latitude", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Longitude", Condition.Numerical, 2, "General Info");
            AddAvailQueue(pList, "Offshore", Condition.Is, 2, "General Info");
            // Offshore maps code 1 to "Onshore" and code 0 to "Offshore".
            AddAvailFixedValue(pList, 1, "Onshore");
            AddAvailFixedValue(pList, 0, "Offshore");
            AddAvailQueue(pList, "Location", Condition.Contains_Is, 2, "General Info");
            AddAvailQueue(pList, "Well Type", Condition.Is, 2, "General Info");           
            // Well Type codes run from 0 to 5 in the order listed.
            AddAvailFixedValue(pList, 0, "Unknown");
            AddAvailFixedValue(pList, 1, "Flowing");
            AddAvailFixedValue(pList, 2, "Pump");
            AddAvailFixedValue(pList, 3, "Inject");
            AddAvailFixedValue(pList, 4, "SWD");
            AddAvailFixedValue(pList, 5, "Source");
            AddAvailQueue(pList, "Gas Gatherer", Condition.Contains_Is, 2, "General Info");
            AddAvailQueue(pList, "Oil Gatherer", Condition.Contains_Is, 2, "General Info");
            try
            {
                CorpIdCodesViewModel CICvm = new CorpIdCodesViewModel();
                foreach (CorpIdCodesCl cic in CICvm.WorkList)
                {
                }
            }
            catch (Exception exc)
            {
                // Any exception from this block is logged at Info level with the current frame's
                // line number and is not rethrown. fillGeneralInfo then returns normally, so
                // LoadList goes on and the fields added above stay in pList.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "AvailableFieldsCl.fillGeneralInfo", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), exc.ExceptionInfo(true));
            }

        }

        /// <summary>
        /// Adds the projection fields under "Projections": dates, rates, EURs, b-factors, declines
        /// and one coded phase setting.
        /// </summary>
        private void fillProjections(SortableObservableCollection<AvailableFieldsCl> pList)
        {
            //Create the list

            //Projections
            AddAvailQueue(pList, "Major Start Date", Condition.Date, 2, "Projections");
            AddAvailQueue(pList, "Gas Qi", Condition.Numerical, 2, "Projections");
            AddAvailQueue(pList, "Oil Qi", Condition.Numerical, 2, "Projections");
            AddAvailQueue(pList, "Gas Asof Rate", Condition.Numerical, 2, "Projections");
            AddAvailQueue(pList, "Oil Asof Rate", Condition.Numerical, 2, "Projections");
            AddAvailQueue(pList, "Gas EUR", Condition.Numerical, 2, "Projections");
            AddAvailQueue(pList, "Oil EUR", Condition.Numerical, 2, "Projections");
            AddAvailQueue(pList, "Gas BFactor", Condition.Numerical, 2, "Projections");
            AddAvailQueue(pList, "Oil BFactor", Condition.Numerical, 2, "Projections");
            // Phase Configuration gets five consecutive codes, 101 through 105. They attach here
            // because this is the entry just added.
            AddAvailQueue(pList, "Phase Configuration", Condition.Is, 2, "Projections");
            AddAvailFixedValue(pList, 101, "Phase Independent");
            AddAvailFixedValue(pList, 102, "Minor Phase Variable Ratio");
            AddAvailFixedValue(pList, 103, "Minor Phase Flat Ratio");
            AddAvailFixedValue(pList, 104, "WaterFlood");
            AddAvailFixedValue(pList, 105, "Unknown");
            AddAvailQueue(pList, "Gas Init Decl", Condition.Numerical, 2, "Projections");
            AddAvailQueue(pList, "Oil Init Decl", Condition.Numerical, 2, "Projections");
            AddAvailQueue(pList, "Gas Asof Decl", Condition.Numerical, 2, "Projections");
            AddAvailQueue(pList, "Oil Asof Decl", Condition.Numerical, 2, "Projections");
        }

        /// <summary>
        /// Adds the volumetric inputs under "Volumetrics". All of them are Numerical and none has
        /// fixed values.
        /// </summary>
        private void fillVolumetrics(SortableObservableCollection<AvailableFieldsCl> pList)
        {
            //Create the list

            //Volumetrics
            AddAvailQueue(pList, "Gas Recovery Factor", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Oil Recovery Factor", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Porosity", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Oil Saturation", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Gas Saturation", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Water Saturation", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Thickness", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Drainage", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "V. Bg", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "V. Bo", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Original Gas in Place", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Original Oil in Place", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Pressure", Condition.Numerical, 2, "Volumetrics");
            AddAvailQueue(pList, "Temperature", Condition.Numerical, 2, "Volumetrics");
        }
        /// <summary>
        /// Adds the reserve fields under "Reserves". Most are Numerical, the dates use Date, and
        /// "Reserve Method" is the only one with a coded pick list.
        /// </summary>
        private void fillReserves(SortableObservableCollection<AvailableFieldsCl> pList)
        {
            //Create the list

            //Reserves
            AddAvailQueue(pList, "Reserve Method", Condition.Is, 2, "Reserves");
            // Reserve Method codes run from 0 to 4 in the order listed.
            AddAvailFixedValue(pList, 0, "Decline Analysis");
            AddAvailFixedValue(pList, 1, "Volumetrics");
            AddAvailFixedValue(pList, 2, "Material Balance");
            AddAvailFixedValue(pList, 3, "Decline TypeCurve");
            AddAvailFixedValue(pList, 4, "Other");
            AddAvailQueue(pList, "Beg Prod Date", Condition.Date, 2, "Reserves");
            AddAvailQueue(pList, "End Prod Date", Condition.Date, 2, "Reserves");
            // The only call that sets NotGroup and NotTotal to true. NotLoaded stays false.
            AddAvailQueue(pList, "NETEQ", Condition.Numerical, 2, "Reserves", true, true, false);
            AddAvailQueue(pList, "Gas Hist Cum", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Oil Hist Cum", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Water Hist Cum", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Gas Proj Cum", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Oil Proj Cum", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Water Proj Cum", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Gas Reserves", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Oil Reserves", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Calc Recovery Factor", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Gas Shrinkage Percent", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Oil Shrinkage Percent", Condition.Numerical, 2, "Reserves");
            // A duplicate of the Fluids entry, so AddAvailQueue returns without adding anything,
            // and "Reserves" is never recorded as this field's category.
            AddAvailQueue(pList, "Gas Gravity", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Oil Gravity", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Kill Date", Condition.Date, 2, "Reserves");
            AddAvailQueue(pList, "Cutoff GAS Rate", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Cutoff OIL Rate", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Cutoff WATER Rate", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Cutoff BHP/Z", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Cutoff FTP", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Cutoff OIL Cut", Condition.Numerical, 2, "Reserves");
            AddAvailQueue(pList, "Cutoff Recovery Factor", Condition.Numerical, 2, "Reserves");
            // These three cutoff and group fields use Date, so they get the seven date labels.
            AddAvailQueue(pList, "Parent Cutoff", Condition.Date, 2, "Reserves");
            AddAvailQueue(pList, "Group Kill Date", Condition.Date, 2, "Reserves");
            AddAvailQueue(pList, "Group Extend Life", Condition.Date, 2, "Reserves");
        }

        /// <summary>
        /// Orders entries by OrigField and breaks ties on ShowField, using string.CompareTo, which
        /// is culture-sensitive. A null OrigField on this instance or on other throws.
        /// AddAvailQueue always sets both names, so the entries it builds are safe to compare.
        /// </summary>
        public override int CompareTo(AvailableFieldsCl other)
        {
            // Entries from AddAvailQueue never share an OrigField, so this branch only runs when
            // an entry is compared with itself or with one added by other means.
            if (OrigField.Equals(other.OrigField))
            {
                //Same Original Column
                return ShowField.CompareTo(other.ShowField);
            }
            //Show it sorted by the OriginalField
            return OrigField.CompareTo(other.OrigField);
        }


    }
}
