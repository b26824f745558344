/*
 * Holds the stored settings of one graph as a mutable value type: identifiers, layout numbers,
 * colors, bitmap references, axis ranges and child lists for titles, products, comments and
 * start/end entries. A BiggieOn switch sends seven properties (NumLogCycles, RCXMin, RCXMax,
 * RTNumberYears, RTStartYear, XLogCycles and Status) to one of two backing fields, so one instance
 * carries a normal and an alternate set of axis values and record status. Clear resets both sets
 * and can also empty or create the child lists. Equality compares a fixed set of scalar and color
 * properties, while ordering uses GraphId alone.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using System.Windows.Media;
using PRIVARA.PhdSql.Tables.GraphProducts;


namespace PRIVARA.PhdSql.Tables
    {
        /// <summary>
        /// Because this is a struct, assigning it or reading it out of a collection yields a copy,
        /// so setting BiggieOn or any property on that copy leaves the stored instance unchanged. A
        /// default-constructed value has BiggieOn false, GraphId 0 and null list fields until Clear
        /// is called.
        /// </summary>
        public struct GraphStruc : IEquatable<GraphStruc>, IComparer<GraphStruc>, IComparable<GraphStruc> {

            #region fields

            /// <summary>
            /// Selects which backing field the switched properties use: false means the plain
            /// fields, true means the _biggie-prefixed ones. Its own value never changes what the
            /// non-switched properties return.
            /// </summary>
            private bool _biggieOn;

            public bool BiggieOn {
                get { return _biggieOn; }
                set { _biggieOn = value; }
            }

            private int _graphId;
            private int _graphOrder;
            private int _caseCaseId;
            private int _userId;
            private int _graphTemplateId;
            private int _corpScenarioId;
            private string _label;
            private int _graphStyle;
            private byte _titleBlock;
            private byte _baseUnit;
            private int _graphType;
            private short _legends;

            /// <summary>
            /// When BiggieOn is true, reads and writes go to _biggieNumLogCycles, otherwise to
            /// _numLogCycles. Example: set to 3 with BiggieOn false, then switch BiggieOn on, and
            /// the getter returns the alternate field, which is 0 after Clear, not 3.
            /// </summary>
            public byte NumLogCycles {
                get { return (BiggieOn) ? _biggieNumLogCycles : _numLogCycles; }
                set {
                    if (!BiggieOn) _numLogCycles = value;
                    else _biggieNumLogCycles = value;
                }
            }

            private int _comPsize;
            private int _comVsize;
            private byte _pointSize;
            private bool _blockEdit;
            private int _rcXProd;

            /// <summary>
            /// Switched like NumLogCycles: each mode keeps its own minimum, so code that sets a
            /// range must choose the mode first and then write both RCXMin and RCXMax.
            /// </summary>
            public double RCXMin { 
                get { return (BiggieOn) ? _biggieRCXMin : _rcXMin ;}
                set {
                    if(!BiggieOn) _rcXMin = value;
                    else  _biggieRCXMin = value;
                } 
            }

            /// <summary>
            /// Pairs with RCXMin through the same BiggieOn switch; nothing here checks that the
            /// minimum stays below the maximum.
            /// </summary>
            public double RCXMax { 
                get { return (BiggieOn) ?  _biggieRCXMax : _rcXMax; }
                set {
                    if(!BiggieOn) _rcXMax = value;
                    else _biggieRCXMax = value;
                } 
            }

            /// <summary>
            /// Switched between _rtNumberYears and _biggieRTNumberYears by BiggieOn, so the same
            /// read can return different year counts depending on the mode at the time of the call.
            /// </summary>
            public int RTNumberYears { 
                get { return (BiggieOn) ?  _biggieRTNumberYears : _rtNumberYears; }
                set {
                    if(!BiggieOn) _rtNumberYears = value;
                    else _biggieRTNumberYears = value;
                } 
            }
            /// <summary>
            /// Switched between _rtStartYear and _biggieRTStartYear by BiggieOn, in the same way as
            /// RTNumberYears.
            /// </summary>
            public int RTStartYear { 
                get { return (BiggieOn) ?  _biggieRTStartYear : _rtStartYear; }
                set {
                    if(!BiggieOn) _rtStartYear = value;
                    else _biggieRTStartYear = value;
                }
            }

            // indiv graph colors 
            public Color BackStartColor;
            public Color BackEndColor;
            public Color GraphStartColor;
            public Color GraphEndColor;
            private int _titleScenarioIdOne;
            private int _titleQualifierIdOne;
            private int _titleScenarioIdTwo;
            private int _titleQualifierIdTwo;
            public Color GridColor;
            private int _backBitMapId;
            private int _backAlign;
            private int _graphBitMapId;
            private int _graphAlign;
            public Color ActiveGraphColor;
            private bool _isIpPlot;
            private RTXAxisStyleEnum _rtAxisStyle;
            private double _graphOpacity;
            private double _backOpacity;
            private Guid _templateVersion;
            /// <summary>
            /// Reference-typed list that Clear creates or empties only when called with
            /// clearComments set to true; other calls leave it as it was, possibly null.
            /// </summary>
            public phdBaseListCl<GraphStartEndStruc> GraphStartEndList;
            private int _numberDaysDaily;
            private int _numberDaysTest;
            private bool _showIncrRecomp;
            private int _dailyVolumeIndex;
            public byte PointSize {
                get { return _pointSize; }
                set { _pointSize = value; }
            }

            private SpecialtyGraphEnum _specialtyGraphId;
            public ReferenceLineCheckedState ReflineCheckedState;
            /// <summary>
            /// The three lists here are also managed only by Clear(true), in the same way as
            /// GraphStartEndList, and none of them takes part in Equals.
            /// </summary>
            public phdBaseListCl<GraphTitleStruc> graphTitles;
            public phdBaseListCl<GraphProductData> productList;
            public phdBaseListCl<GraphCommentStruc> commentsList;
            /// <summary>
            /// Plain record status, paired with _biggieStatus below; which of the two Status reads
            /// or writes depends on BiggieOn.
            /// </summary>
            private RecordStatus _status;
            private RecordStatus _biggieStatus;
            private int nextInsertedId;
            #endregion fields

            #region properties

            public int GraphId {
                get { return _graphId; }
                set { _graphId = value; }
            }

            public int GraphOrder {
                get { return _graphOrder; }
                set { _graphOrder = value; }
            }

            public int CaseCaseId {
                get { return _caseCaseId; }
                set { _caseCaseId = value; }
            }

            public int UserId {
                get { return _userId; }
                set { _userId = value; }
            }

            public int GraphTemplateId {
                get { return _graphTemplateId; }
                set { _graphTemplateId = value; }
            }

            public int CorpScenarioId {
                get { return _corpScenarioId; }
                set { _corpScenarioId = value; }
            }

            public string Label {
                get { return _label; }
                set { _label = value; }
            }

            public int GraphStyle {
                get { return _graphStyle; }
                set { _graphStyle = value; }
            }

            public byte TitleBlock {
                get { return _titleBlock; }
                set { _titleBlock = value; }
            }

            public byte BaseUnit {
                get { return _baseUnit; }
                set { _baseUnit = value; }
            }

            public int GraphType {
                get { return _graphType; }
                set { _graphType = value; }
            }

            public short Legends {
                get { return _legends; }
                set { _legends = value; }
            }

            public int ComPsize {
                get { return _comPsize; }
                set { _comPsize = value; }
            }

            public int ComVsize {
                get { return _comVsize; }
                set { _comVsize = value; }
            }

            public bool BlockEdit {
                get { return _blockEdit; }
                set { _blockEdit = value; }
            }

            public int RCXProd {
                get { return _rcXProd; }
                set { _rcXProd = value; }
            }

            public int TitleScenarioIdOne {
                get { return _titleScenarioIdOne; }
                set { _titleScenarioIdOne = value; }
            }

            public int TitleQualifierIdOne {
                get { return _titleQualifierIdOne; }
                set { _titleQualifierIdOne = value; }
            }

            public int TitleScenarioIdTwo {
                get { return _titleScenarioIdTwo; }
                set { _titleScenarioIdTwo = value; }
            }

            public int TitleQualifierIdTwo {
                get { return _titleQualifierIdTwo; }
                set { _titleQualifierIdTwo = value; }
            }


            public int BackBitMapId {
                get { return _backBitMapId; }
                set { _backBitMapId = value; }
            }

            public int BackAlign {
                get { return _backAlign; }
                set { _backAlign = value; }
            }

            public int GraphBitMapId {
                get { return _graphBitMapId; }
                set { _graphBitMapId = value; }
            }

            public int GraphAlign {
                get { return _graphAlign; }
                set { _graphAlign = value; }
            }

            public bool IsIpPlot {
                get { return _isIpPlot; }
                set { _isIpPlot = value; }
            }

            public RTXAxisStyleEnum RtAxisStyle {
                get { return _rtAxisStyle; }
                set { _rtAxisStyle = value; }
            }

            public double GraphOpacity {
                get { return _graphOpacity; }
                set { _graphOpacity = value; }
            }

            public double BackOpacity {
                get { return _backOpacity; }
                set { _backOpacity = value; }
            }

            public Guid TemplateVersion {
                get { return _templateVersion; }
                set { _templateVersion = value; }
            }

            /// <summary>
            /// Switched between _xLogCycles and _biggieXLogCycles by BiggieOn, like the other
            /// mode-dependent axis properties.
            /// </summary>
            public int XLogCycles {
                get { return (BiggieOn) ? _biggieXLogCycles : _xLogCycles; }
                set {
                    if(!BiggieOn) _xLogCycles = value;
                    else _biggieXLogCycles = value;
                }
            }

            public int NumberDaysDaily {
                get { return _numberDaysDaily; }
                set { _numberDaysDaily = value; }
            }

            public int NumberDaysTest {
                get { return _numberDaysTest; }
                set { _numberDaysTest = value; }
            }

            public bool ShowIncrRecomp {
                get { return _showIncrRecomp; }
                set { _showIncrRecomp = value; }
            }

            public int DailyVolumeIndex {
                get { return _dailyVolumeIndex; }
                set { _dailyVolumeIndex = value; }
            }

            public SpecialtyGraphEnum SpecialtyGraphId {
                get { return _specialtyGraphId; }
                set { _specialtyGraphId = value; }
            }

            /// <summary>
            /// The setter tests BiggieOn directly instead of negating it, but the routing is the
            /// same as in the other switched properties: true writes _biggieStatus, false writes
            /// _status. Equals does not compare either status.
            /// </summary>
            public RecordStatus Status {
                get { return (BiggieOn) ? _biggieStatus : _status; }
                set {
                    if(BiggieOn) _biggieStatus = value;
                    else _status = value; 
                }
            }

            public int NextInsertedId {
            get { return nextInsertedId;}
            set { nextInsertedId = value;}
            }

            /// <summary>
            /// Backing fields for the switched properties, one normal and one _biggie field for
            /// each. Only the property getters and setters choose between them, so code inside this
            /// struct that writes a field directly bypasses the BiggieOn switch.
            /// </summary>
            private int _rtStartYear;
            private int _biggieRTStartYear;
            private int _rtNumberYears;
            private int _biggieRTNumberYears;
            private double _rcXMax;
            private double _biggieRCXMax;
            private double _rcXMin;
            private double _biggieRCXMin;
            private byte _numLogCycles;
            private byte _biggieNumLogCycles;
            private int _xLogCycles;
            private int _biggieXLogCycles;

            #endregion

            #region methods

            /// <summary>
            /// Resets the graph to its blank state. Scalars go to zero or false, colors to
            /// transparent, and GraphId to -1. The four lists are touched only when clearComments
            /// is true. BiggieOn, opacities, ShowIncrRecomp and DailyVolumeIndex end up as the code
            /// below leaves them: BiggieOn becomes false and the others are not assigned.
            /// </summary>
            public void Clear(bool clearComments = false) {
                // Must run before the property assignments further down so that NumLogCycles,
                // RCXMin, RCXMax, RTNumberYears, RTStartYear and Status write to the normal
                // fields. Both field sets are also zeroed directly just below, so neither mode
                // keeps an old value.
                BiggieOn = false;
                _rtStartYear = 0;
                _biggieRTStartYear = 0;
                _rtNumberYears = 0;
                _biggieRTNumberYears = 0;
                _rcXMax = 0;
                _biggieRCXMax = 0;
                _rcXMin = 0;
                _biggieRCXMin = 0;
                _numLogCycles = 0;
                _biggieNumLogCycles = 0;
                _xLogCycles = 0;
                _biggieXLogCycles = 0;
                // Both statuses become Clean here; the later Status assignment repeats this for
                // the normal field only, since BiggieOn is false by then.
                _status = RecordStatus.Clean;
                _biggieStatus = RecordStatus.Clean;

            // After a Clear, GraphId is -1 rather than the default 0.
            GraphId = -1;
            GraphOrder = 0;
            CaseCaseId = 0;
            UserId = 0;
            GraphTemplateId = 0;
            CorpScenarioId = 0;
            Label = string.Empty;
            GraphStyle = 0;
            TitleBlock = 0;
            BaseUnit = 0;
            GraphType = 0;
            Legends = 0;
            // These switched-property writes land on the normal fields because BiggieOn was set to
            // false at the top; they repeat the direct field resets above.
            NumLogCycles = 0;
            ComPsize = 0;
            ComVsize = 0;
            PointSize = 0;
            BlockEdit = false;
            RCXProd = 0;
            RCXMin = 0;
            RCXMax = 0;
            RTNumberYears = 0;
            RTStartYear = 0;
            BackStartColor = Colors.Transparent;
            BackEndColor = Colors.Transparent;
            GraphStartColor = Colors.Transparent;
            GraphEndColor = Colors.Transparent;
            TitleScenarioIdOne = 0;
            TitleQualifierIdOne = 0;
            TitleScenarioIdTwo = 0;
            TitleQualifierIdTwo = 0;
            GridColor = Colors.Transparent;
            BackBitMapId = 0;
            BackAlign = 0;
            GraphBitMapId = 0;
            GraphAlign = 0;
            ActiveGraphColor = Colors.Transparent;
            IsIpPlot = false;
            RtAxisStyle = 0;

            NextInsertedId = 0;
            TemplateVersion = Guid.Empty; 
            SpecialtyGraphId = SpecialtyGraphEnum.None;
            NumberDaysDaily = 0;
            NumberDaysTest = 0;

            // Reuses an existing reference-line state object by clearing it, and only allocates a
            // new one when the field is null, so every call leaves it non-null.
            if (ReflineCheckedState == null)
                 ReflineCheckedState = new ReferenceLineCheckedState();
            else
                 ReflineCheckedState.Clear();

            Status = RecordStatus.Clean;

            // When true, each of the four lists is created if null or emptied if present, so
            // afterward all of them are non-null and empty. When false, they keep their current
            // contents, and a default-constructed value keeps them null.
            if(clearComments) {
                 
                if (commentsList == null)
                    commentsList = new phdBaseListCl<GraphCommentStruc>();
                else 
                    commentsList.Clear();

                if(productList == null)
                    productList = new phdBaseListCl<GraphProductData>();  
               else 
                   productList.Clear();

                if(graphTitles == null)
                    graphTitles = new phdBaseListCl<GraphTitleStruc>();
                else 
                    graphTitles.Clear();

                if(GraphStartEndList == null) 
                    GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>();
                else 
                    GraphStartEndList.Clear();
               }
            }

            /// <summary>
            /// Returns true only when this graph's TemplateVersion Guid equals the given template's
            /// TemplateVersion, using Guid.CompareTo returning 0 as the equality test. No other
            /// template field is compared.
            /// </summary>
            public bool SameVersion(GraphTemplateStruc struc) {
                bool rv = false;

                if(TemplateVersion.CompareTo(struc.TemplateVersion) == 0) rv = true;

                return rv;
            }

            /// <summary>
            /// Unboxes the argument as a GraphStruc with a cast, so passing null or an object of
            /// another type throws instead of returning false.
            /// </summary>
            public override bool Equals(object struc) { return Equals((GraphStruc)struc); }

            /// <summary>
            /// Both operators delegate to the typed Equals, so == and != follow its field-by-field
            /// comparison.
            /// </summary>
            public static bool operator ==(GraphStruc leftSide, GraphStruc rightSide) { return leftSide.Equals(rightSide); }

            public static bool operator !=(GraphStruc leftSide, GraphStruc rightSide) { return !leftSide.Equals(rightSide); }

            public override string ToString() { return ""; }

            public override int GetHashCode() { return base.GetHashCode(); }

            /// <summary>
            /// Compares the scalar, color and Guid properties in order and returns false at the
            /// first mismatch. BiggieOn, Status, opacities, NumberDaysDaily, NumberDaysTest,
            /// ShowIncrRecomp, DailyVolumeIndex, SpecialtyGraphId, NextInsertedId,
            /// ReflineCheckedState and the lists are not compared.
            /// </summary>
            public bool Equals(GraphStruc struc) {
                bool rv = true;
                if (GraphId != struc.GraphId) return false;
                if (GraphOrder != struc.GraphOrder) return false;
                if (CaseCaseId != struc.CaseCaseId) return false;
                if (UserId != struc.UserId) return false;
                if (GraphTemplateId != struc.GraphTemplateId) return false;
                if (CorpScenarioId != struc.CorpScenarioId) return false;
                if (Label != struc.Label) return false;
                if (GraphStyle != struc.GraphStyle) return false;
                if (TitleBlock != struc.TitleBlock) return false;
                if (BaseUnit != struc.BaseUnit) return false;
                if (GraphType != struc.GraphType) return false;
                if (Legends != struc.Legends) return false;
                // The switched properties are read through each side's own BiggieOn. If one side
                // has BiggieOn true and the other false, this line compares the alternate value of
                // one against the normal value of the other.
                if (NumLogCycles != struc.NumLogCycles) return false;
                if (ComPsize != struc.ComPsize) return false;
                if (ComVsize != struc.ComVsize) return false;
                if (PointSize != struc.PointSize) return false;
                if (BlockEdit != struc.BlockEdit) return false;
                if (RCXProd != struc.RCXProd) return false;
                if (RCXMin != struc.RCXMin) return false;
                if (RCXMax != struc.RCXMax) return false;
                if (RTNumberYears != struc.RTNumberYears) return false;
                if (RTStartYear != struc.RTStartYear) return false;
                if (BackStartColor != struc.BackStartColor) return false;
                if (BackEndColor != struc.BackEndColor) return false;
                if (GraphStartColor != struc.GraphStartColor) return false;
                if (GraphEndColor != struc.GraphEndColor) return false;
                if (TitleScenarioIdOne != struc.TitleScenarioIdOne) return false;
                if (TitleQualifierIdOne != struc.TitleQualifierIdOne) return false;
                if (TitleScenarioIdTwo != struc.TitleScenarioIdTwo) return false;
                if (TitleQualifierIdTwo != struc.TitleQualifierIdTwo) return false;
                if (GridColor != struc.GridColor) return false;
                if (BackBitMapId != struc.BackBitMapId) return false;
                if (BackAlign != struc.BackAlign) return false;
                if (GraphBitMapId != struc.GraphBitMapId) return false;
                if (GraphAlign != struc.GraphAlign) return false;
                if (ActiveGraphColor != struc.ActiveGraphColor) return false;
                if (IsIpPlot != struc.IsIpPlot) return false;
                if (RtAxisStyle != struc.RtAxisStyle) return false;
                // Compared with the Guid inequality operator, which gives the same result as the
                // CompareTo check in SameVersion.
                if(TemplateVersion != struc.TemplateVersion) return false;
                return rv;
            }

            /// <summary>
            /// Orders by GraphId only, so two graphs that differ in every other field still compare
            /// as 0 when their GraphIds match.
            /// </summary>
            public int CompareTo(GraphStruc ls) { return Compare(this, ls); }

            /// <summary>
            /// Delegates to int.CompareTo on GraphId. Example: GraphId 3 against 7 gives a negative
            /// result and sorts first, and a cleared graph with GraphId -1 sorts ahead of any graph
            /// whose GraphId is 0 or more.
            /// </summary>
            public int Compare(GraphStruc ls, GraphStruc rs) { return ls.GraphId.CompareTo(rs.GraphId); }

            #endregion
        }
    }
