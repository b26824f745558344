/*
 * Holds a set of descriptive values for one case (ids, flags, dates, location and reservoir text,
 * phase and currency settings) as a mutable value type, with every scalar stored in a private
 * backing field behind a plain get/set property. The integer constructor is what allocates the
 * ProdColumns array, and Clear resets the id, most text properties and a few numbers before reuse.
 * Compare and CompareTo order instances by CaseCaseId alone, so sorting a collection of these
 * arranges them by that id and ignores every other value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Because this is a struct, assigning it or passing it by value copies every field, but
    /// ProdColumns is an array reference, so copies share the same array and writing an element
    /// through one copy shows in the others.
    /// </summary>
    public struct GraphCaseInfoStruc : IEquatable<GraphCaseInfoStruc>, IComparer<GraphCaseInfoStruc>, IComparable<GraphCaseInfoStruc>
    {
        private int _caseid;
        private string _location;
        private string _county;
        private bool _bcoi;
        private bool _recomp;
        private int _roff;
        private int _bid;
        private bool _wf;
        private GroupTypesEnum _ct;
        private string _cl;
        private DateTime _rdate;
        private DateTime _sdate;
        private string _label;
        private string _on;
        private string _country;
        private string _state;
        private string _field;
        private string _res;
        private string _rc;
        private string _rcat;
        private string _well;
        private string _wlbl;
        private string _prj;
        private double _tdep;
        private string _gg;
        private string _og;
        private int _major;
        private int _minor;
        private string _mlab;
        private string _nlab;
        private int _uperf;
        private int _lperf;
        private double _rmdf;
        private string _glink;
        private bool _exSum;
        private int _pQTi;
        private string _cc;
        private string _symbol;
        private string _prefix;
        private double _fac;
        private bool _pdpcat;
        private RecordStatus _status;

        /// <summary>
        /// CaseCaseId is the only value Compare looks at, and Clear sets it to -1, which sorts such
        /// a cleared instance before any non-negative id.
        /// </summary>
        public int CaseCaseId { get { return _caseid; } set { _caseid = value; } }
        public string Location { get { return _location; } set { _location = value; } }
        public string County { get { return _county; } set { _county = value; } }
        public bool IsBaseCaseOfIncrmental { get { return _bcoi; } set { _bcoi = value; } }
        public bool IsRecompletionCase { get { return _recomp; } set { _recomp = value; } }
        public int RecompletionOffset { get { return _roff; } set { _roff = value; } }
        public int BaseCaseId { get { return _bid; } set { _bid = value; } }
        public bool IsWaterFlood { get { return _wf; } set { _wf = value; } }
        public GroupTypesEnum CaseType { get { return _ct; } set { _ct = value; } }
        public string CaseTypeLabel { get { return _cl; } set { _cl = value; } }
        public DateTime RecompletionDate { get { return _rdate; } set { _rdate = value; } }
        public DateTime StartDate { get { return _sdate; } set { _sdate = value; } }
        public string Label { get { return _label; } set { _label = value; } }
        public string OperatorName { get { return _on; } set { _on = value; } }
        public string Country { get { return _country; } set { _country = value; } }
        public string State { get { return _state; } set { _state = value; } }
        public string Field { get { return _field; } set { _field = value; } }
        public string Reservoir { get { return _res; } set { _res = value; } }
        public string RsvClassLabel { get { return _rc; } set { _rc = value; } }
        public string RsvCatLabel { get { return _rcat; } set { _rcat = value; } }
        public string Well { get { return _well; } set { _well = value; } }
        public string WellTypeLabel { get { return _wlbl; } set { _wlbl = value; } }
        public string ProjectLabel { get { return _prj; } set { _prj = value; } }
        public double TotalDepth { get { return _tdep; } set { _tdep = value; } }
        public string GasGather { get { return _gg; } set { _gg = value; } }
        public string OilGather { get { return _og; } set { _og = value; } }
        public int MajorPhase { get { return _major; } set { _major = value; } }
        public int MinorPhase { get { return _minor; } set { _minor = value; } }
        public string MajorLabel { get { return _mlab; } set { _mlab = value; } }
        public string MinorLabel { get { return _nlab; } set { _nlab = value; } }
        /// <summary>
        /// Unlike the members around it, this is a public field with no property. It is null in a
        /// default-constructed instance and is allocated only by the integer constructor.
        /// </summary>
        public int[] ProdColumns;
        public int UPerf { get { return _uperf; } set { _uperf = value; } }
        public int LPerf { get { return _lperf; } set { _lperf = value; } }
        public double ReportMDollarFactor { get { return _rmdf; } set { _rmdf = value; } }
        public string GroupLinkStr { get { return _glink; } set { _glink = value; } }
        public bool ExcludeSum { get { return _exSum; } set { _exSum = value; } }
        public int ProjectionQualifierId { get { return _pQTi; } set { _pQTi = value; } }
        public string CurrencyCode { get { return _cc; } set { _cc = value; } }
        public string Symbol { get { return _symbol; } set { _symbol = value; } }
        public string Prefix { get { return _prefix; } set { _prefix = value; } }
        public double Factor { get { return _fac; } set { _fac = value; } }
        public bool PDPCat { get { return _pdpcat; } set { _pdpcat = value; } }
        public RecordStatus Status { get { return _status; } set { _status = value; } }

        /// <summary>
        /// Chaining to this() sets all backing fields to their defaults before the array is
        /// created, so an instance built this way starts with zero numbers, null strings and a
        /// fresh ProdColumns array.
        /// </summary>
        public GraphCaseInfoStruc(int numberOf)
            : this()
        {
            // A count of zero is replaced by 5, so new GraphCaseInfoStruc(0) gets a five-element
            // array while new GraphCaseInfoStruc(3) gets three elements. A negative count is
            // passed straight to the array allocation, which throws.
            if (numberOf == 0)
            {
                numberOf = 5;
            }
            ProdColumns = new int[numberOf];
        }

        /// <summary>
        /// Only the members assigned below are reset. County, the boolean flags, BaseCaseId,
        /// RecompletionOffset, both dates, the phase numbers and labels, UPerf and LPerf,
        /// ReportMDollarFactor, GroupLinkStr, ProjectionQualifierId, CaseType and ProdColumns keep
        /// their current values.
        /// </summary>
        public void Clear()
        {
            CaseCaseId = -1;
            Label = String.Empty;
            WellTypeLabel = String.Empty;
            Field = String.Empty;
            Reservoir = String.Empty;
            State = String.Empty;
            Country = String.Empty;
            OperatorName = String.Empty;
            Well = String.Empty;
            Location = String.Empty;
            TotalDepth = 0;
            GasGather = String.Empty;
            OilGather = String.Empty;
            ProjectLabel = String.Empty;
            CurrencyCode = String.Empty;
            Symbol = String.Empty;
            Prefix = String.Empty;
            Factor = 0;
            // Setting the status to Clean after the resets marks the instance as unchanged even
            // though its values were just overwritten.
            Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc)
        {
            return Equals((GraphCaseInfoStruc)struc);
        }

        /// <summary>
        /// Both operators delegate to the typed Equals overload, so they give the same result as
        /// calling it directly.
        /// </summary>
        public static bool operator ==(GraphCaseInfoStruc leftSide, GraphCaseInfoStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(GraphCaseInfoStruc leftSide, GraphCaseInfoStruc rightSide)
        {
            return !leftSide.Equals(rightSide);
        }

        public override string ToString()
        {
            return String.Empty;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(GraphCaseInfoStruc struc)
        {
            return true;
        }

        /// <summary>
        /// Passes this instance as the left side, so a.CompareTo(b) returns the same sign as
        /// Compare(a, b).
        /// </summary>
        public int CompareTo(GraphCaseInfoStruc ls)
        {
            return Compare(this, ls);
        }
      
        /// <summary>
        /// Returns 1 when the left id is larger and -1 when it is smaller. For example, ids 7 and 3
        /// give 1 and ids 3 and 7 give -1. Equal ids fall through to 0 whatever the other fields
        /// hold, so a sort keeps no defined order among cases that share an id.
        /// </summary>
        public int Compare(GraphCaseInfoStruc ls, GraphCaseInfoStruc rs)
        {
            int returnValue = 0;
            if (ls.CaseCaseId > rs.CaseCaseId)
            {
                return 1;
            }
            if (ls.CaseCaseId < rs.CaseCaseId)
            {
                return -1;
            }

            return returnValue;
        }
    }
}
