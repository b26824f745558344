/*
 * Holds the settings of one graph template: ids, label, owner, colours, layout numbers, flags and
 * three child lists of start/end ranges, products and titles. Clear resets the object to defaults
 * and makes sure all three lists exist and are empty. Equality goes through a field-by-field
 * Equals that the == and != operators reuse. Ordering compares only Label. ShallowClone copies the
 * object and rebuilds each list from per-item clones. ReadTitles fills the title list from the
 * shared GraphTemplateClass instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class GraphTemplateStruc : IEquatable<GraphTemplateStruc>, IComparer<GraphTemplateStruc>, IComparable<GraphTemplateStruc>
	{
		public int GraphTemplateId {get; set;}
		public string Label {get; set;}
		public int UserId { get; set; }
		public string UserName { get; set; }
		public string GraphLabel {get; set;}
		/// <summary>
		/// Colours are public fields rather than properties; Clear sets each of them to
		/// Colors.Transparent.
		/// </summary>
		public Color BackStartColor;
		public Color BackEndColor;
		public Color GraphStartColor;
		public Color GraphEndColor;
		public Color GridColor;
        public byte BaseUnit {get; set;}
        public byte NumberLogCycles {get; set;}
        public int GraphType {get; set;}
        public int XProd {get; set;}
        public byte TitleBlock {get; set;}
        public int ComPSize {get; set;}
        public int ComVSize {get; set;}
        public byte PointSize {get; set;}
        public short Legends {get; set;}
        public int TopTitleQualifierId {get; set;}
        public int BottomTitleQualifierId {get; set;}
        public int BackBitMapId {get; set;}
        public int GraphBitMapId {get; set;}
        public bool IsIpPlot { get; set; }
        public int BackAlign {get; set;}
        public int GraphAlign {get; set;}
        public int DailyVolumeIndex { get; set; }
        public RTXAxisStyleEnum RTAxisStyle { get; set; }
        public int GraphStyle {get; set;}
        public Guid TemplateVersion {get; set;}
        public int SpecialtyGraphId { get; set; }
        public int NumberDaysDaily { get; set; }
        public int NumberDaysTest { get; set; }
        public int XLogCycles { get; set; }
        public double GraphOpacity { get; set; }
        public double BackOpacity { get; set; }
        public ProtectionLevels Protection { get; set; }
        public bool IsModel { get; set; }
        public bool InUse { get; set; }
        public ReferenceLineCheckedState ReflineCheckedState;
        /// <summary>
        /// The three lists are replaced or emptied by Clear and rebuilt by ShallowClone, which
        /// reads Count on each, so they must be non-null before cloning.
        /// </summary>
        public phdBaseListCl<GraphStartEndStruc> GraphStartEndList;
        public phdBaseListCl<GraphTemplateProductStruc> GraphProductList;
        public phdBaseListCl<GraphTemplateTitleStruc> GraphTitleList;        
        public RecordStatus Status { get; set; }

        private void ReadTitles()
        {
            // Both zero and the -1 that Clear assigns skip the read, so GraphTitleList keeps
            // whatever it already held.
            if(0 >= GraphTemplateId)
                return;

            GraphTemplateClass _graph = GraphTemplateClass.GraphTemplateClassInstance;

            // This replaces the list reference, so anything still holding the previous
            // GraphTitleList does not see the new titles.
            GraphTitleList = _graph.ReadTitles(GraphTemplateId);
        }

		public void Clear()
		{
			// UserId, UserName, GraphLabel, DailyVolumeIndex, Protection, InUse and
			// ReflineCheckedState are not reset here and keep their previous values.
			GraphTemplateId = -1;
			Label = String.Empty;
			BaseUnit = 0;
			NumberLogCycles = 0;
			GraphType = 0;
			XProd = 0;
			TitleBlock = 0;
			ComPSize = 0;
			ComVSize = 0;
			PointSize = 0;
			Legends = 0;
			BackStartColor = Colors.Transparent;
			BackEndColor = Colors.Transparent;
			GraphStartColor = Colors.Transparent;
			GraphEndColor = Colors.Transparent;
			GridColor = Colors.Transparent;
			TopTitleQualifierId = 0;
			BottomTitleQualifierId = 0;
			BackBitMapId = 0;
			GraphBitMapId = 0;
            IsIpPlot = false;
			BackAlign = 0;
			GraphAlign = 0;
			RTAxisStyle = 0;
			GraphStyle = 0;
			TemplateVersion = Guid.Empty;
            SpecialtyGraphId = 0;
            // Both day counts start at 30 rather than 0.
            NumberDaysDaily = 30;
            NumberDaysTest = 30;
            XLogCycles = 0;
            GraphOpacity = 0.0;
            BackOpacity = 0.0;
            IsModel = false;
			
            // An existing list is emptied in place rather than replaced, so other holders of the
            // same list reference see it become empty.
            if (GraphStartEndList == null)
            {
                GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>();
            }
            else
            {
                GraphStartEndList.Clear();
            }

            if (GraphProductList == null)
            {
                GraphProductList = new phdBaseListCl<GraphTemplateProductStruc>();
            }
            else
            {
                GraphProductList.Clear();
            }

            if (GraphTitleList == null)
            {
                GraphTitleList = new phdBaseListCl<GraphTemplateTitleStruc>();
            }
            else
            {
                GraphTitleList.Clear();
            }

			// Marking the record Clean comes last, after every field and list has been reset.
			Status = RecordStatus.Clean;
		}
		
		public override bool Equals(object struc)
		{
			// An argument of another type makes the cast throw InvalidCastException. A null
			// argument passes the cast, and the typed Equals then throws when it reads
			// struc.GraphTemplateId.
			return Equals((GraphTemplateStruc) struc);
		}

        public static bool operator ==(GraphTemplateStruc leftSide, GraphTemplateStruc rightSide)
        {
            bool result;
            // Casting to object makes the null and identity checks below use reference comparison
            // instead of calling this operator again recursively.
            object leftAsReferenceType = leftSide;
            object rightAsReferenceType = rightSide;

            //Determine if one of the types is null
            if (leftAsReferenceType == null && rightAsReferenceType == null)
            {
                result = true;//They are both null
            }
            else if (leftAsReferenceType == null || rightAsReferenceType == null)
            {
                result = false;//One of the values is null
            }
            else if(leftAsReferenceType == rightAsReferenceType)
            {
                result = true;//Object references are equal
            }
            else
            {
                // This path is reached only when both sides are non-null, different instances, so
                // the typed Equals never sees null from here.
                result = leftSide.Equals(rightSide); //They are both good , so see if they contain the same data
            }
            return result;
        }

        public static bool operator !=(GraphTemplateStruc leftSide, GraphTemplateStruc rightSide)
        {
            return !(leftSide == rightSide);
        }



        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool SameVersion(GraphTemplateStruc struc)
        {
            bool result = false;

            // Guid.CompareTo returns 0 only for identical values; two templates freshly cleared
            // both hold Guid.Empty and count as the same version.
            if (TemplateVersion.CompareTo(struc.TemplateVersion) == 0)
            {
                result = true;
            }

            return result;
        }

        public bool Equals(GraphTemplateStruc struc)
        {
            bool result = true;
            
            // Only the members checked below take part. UserId, UserName, GraphLabel,
            // DailyVolumeIndex, SpecialtyGraphId, the day counts, XLogCycles, both opacities,
            // Protection, InUse, ReflineCheckedState, Status and the three lists are ignored.
            if(GraphTemplateId != struc.GraphTemplateId) return false;
            // String != compares contents, so two distinct strings with equal text pass, and two
            // null labels are equal.
            if(Label != struc.Label) return false;
			if(BaseUnit != struc.BaseUnit) return false;
			if(NumberLogCycles != struc.NumberLogCycles) return false;
			if(GraphType != struc.GraphType) return false;
			if(XProd != struc.XProd) return false;
			if(TitleBlock != struc.TitleBlock) return false;
			if(ComPSize != struc.ComPSize) return false;
			if(ComVSize != struc.ComVSize) return false;
			if(PointSize != struc.PointSize) return false;
			if(Legends != struc.Legends) return false;
			if(BackStartColor != struc.BackStartColor) return false;
			if(BackEndColor != struc.BackEndColor) return false;
			if(GraphStartColor != struc.GraphStartColor) return false;
			if(GraphEndColor != struc.GraphEndColor) return false;
			if(GridColor != struc.GridColor) return false;
			if(TopTitleQualifierId != struc.TopTitleQualifierId) return false;
			if(BottomTitleQualifierId != struc.BottomTitleQualifierId) return false;
			if(BackBitMapId != struc.BackBitMapId) return false;
			if(GraphBitMapId != struc.GraphBitMapId) return false;
			if(IsIpPlot != struc.IsIpPlot) return false;
			if(BackAlign != struc.BackAlign) return false;
			if(GraphAlign != struc.GraphAlign) return false;
			if(RTAxisStyle != struc.RTAxisStyle) return false;
			if(GraphStyle != struc.GraphStyle) return false;
			if(TemplateVersion != struc.TemplateVersion) return false;
            if (IsModel != struc.IsModel) return false;
			
            return result;
		}

        public int CompareTo(GraphTemplateStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(GraphTemplateStruc ls, GraphTemplateStruc rs)
        {
            // The comparison ignores case, so labels "Rates" and "RATES" compare as 0. A null
            // Label sorts before any non-null label.
            return string.Compare(ls.Label, rs.Label, true);
        }

        public GraphTemplateStruc ShallowClone()
        {
            // MemberwiseClone copies the colour values and scalars, but the clone's list fields
            // still point at the original's lists. The three blocks below swap each of them for a
            // new list.
            GraphTemplateStruc ss = (GraphTemplateStruc)MemberwiseClone();

            phdBaseListCl<GraphTemplateProductStruc> gl = ss.GraphProductList;
            ss.GraphProductList = new phdBaseListCl<GraphTemplateProductStruc>();
            // Each item is cloned through its own ShallowClone, so adding, removing or editing
            // items in the clone's list leaves the original's list untouched.
            for (int i = 0; i < gl.Count; i++)
            {
                GraphTemplateProductStruc gp = gl[i].ShallowClone();
                ss.GraphProductList.Add(gp);
            }

            phdBaseListCl<GraphStartEndStruc> gecl = ss.GraphStartEndList;
            ss.GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>();
            for (int i = 0; i < gecl.Count; i++)
            {
                GraphStartEndStruc ge = gecl[i].ShallowClone();
                ss.GraphStartEndList.Add(ge);
            }

            // The title list gets the same treatment as the product and range lists. A template
            // with 2 titles yields a clone whose GraphTitleList is a new list of 2 cloned titles.
            phdBaseListCl<GraphTemplateTitleStruc> gt = ss.GraphTitleList;
            ss.GraphTitleList = new phdBaseListCl<GraphTemplateTitleStruc>();
            for (int i = 0; i < gt.Count; i++)
            {
                GraphTemplateTitleStruc gtl = gt[i].ShallowClone();
                ss.GraphTitleList.Add(gtl);
            }

            return ss;
        }
	}
}
