/*
 * Holds a graph template's title settings, namely configuration, type, top and bottom free text,
 * and font family, size and colour, together with its list of title lines and a RecordStatus flag.
 * Equality compares the nine scalar settings and ignores TitleLines and Status. Ordering goes by
 * GraphTemplateId only. ShallowClone copies the settings and builds a fresh list of cloned lines,
 * so a copy can be edited without touching the original's lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows.Media;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class GraphTemplateTitleStruc : IEquatable<GraphTemplateTitleStruc>, IComparer<GraphTemplateTitleStruc>, IComparable<GraphTemplateTitleStruc>
    {
        public int GraphTemplateTitleId { set; get; }
        public int GraphTemplateId { set; get; }
        public int TitlesConfig { set; get; }
        public byte TitleType { set; get; }
        public String TitlesTopFreeText { set; get; }
        public String TitlesBottomFreeText { set; get; }
        public String FontFamily { set; get; }
        public double FontSize { set; get; }
        /// <summary>
        /// Color is a struct from System.Windows.Media, so it is copied by value and compared
        /// channel by channel.
        /// </summary>
        public Color FontColor { set; get; }

        /// <summary>
        /// TitleLines is a public field, not a property. Clear leaves it as it is, and Equals does
        /// not look at it.
        /// </summary>
        public phdBaseListCl<GraphTemplateTitleLinesStruc> TitleLines;
        public RecordStatus Status { set; get; }

        public void Clear()
        {
            this.GraphTemplateTitleId = -1;
            this.GraphTemplateId = 0;
            this.TitlesConfig = 0;
            this.TitleType = 0;;
            this.TitlesTopFreeText = String.Empty;
            this.TitlesBottomFreeText = String.Empty;
            this.FontFamily = String.Empty;
            this.FontSize = 0.0;
            // A cleared title uses Colors.Transparent as its font colour.
            this.FontColor = Colors.Transparent;

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            // The argument must be a non-null GraphTemplateTitleStruc, because the cast throws for
            // other types.
            return this.Equals((GraphTemplateTitleStruc)struc);
        }
        public static bool operator ==(GraphTemplateTitleStruc leftSide, GraphTemplateTitleStruc rightSide)
        {
            // The reference test comes first, so two nulls are equal. A single null returns false.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(GraphTemplateTitleStruc leftSide, GraphTemplateTitleStruc rightSide)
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

        public bool Equals(GraphTemplateTitleStruc struc)
        {
            Boolean ret = true;

            // The argument must not be null. The text and font-family strings compare by ordinal
            // value and case, and FontSize uses exact double comparison.
            if (this.GraphTemplateTitleId != struc.GraphTemplateTitleId) return false;
            if (this.GraphTemplateId != struc.GraphTemplateId) return false;
            if (this.TitlesConfig != struc.TitlesConfig) return false;
            if (this.TitleType != struc.TitleType) return false;
            if (this.TitlesTopFreeText != struc.TitlesTopFreeText) return false;
            if (this.TitlesBottomFreeText != struc.TitlesBottomFreeText) return false;
            if (this.FontFamily != struc.FontFamily) return false;
            if (this.FontSize != struc.FontSize) return false;
            if (this.FontColor != struc.FontColor) return false;

            return ret;
        }

        public int CompareTo(GraphTemplateTitleStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(GraphTemplateTitleStruc ls, GraphTemplateTitleStruc rs)
        {
            Int32 result = 0;

            if (result == 0)
            {
                // Example: titles of template 2 sort before titles of template 9. Two titles of
                // the same template tie.
                result = ls.GraphTemplateId.CompareTo(rs.GraphTemplateId);
            }

            return result;
        }

        public GraphTemplateTitleStruc ShallowClone()
         {
            // MemberwiseClone also copies the TitleLines reference. Without the replacement below,
            // the clone and the original would share one list.
            GraphTemplateTitleStruc clone = (GraphTemplateTitleStruc)this.MemberwiseClone();

            // Keeps the original list to read from. TitleLines must not be null here, or TL.Count
            // throws.
            phdBaseListCl<GraphTemplateTitleLinesStruc> TL = clone.TitleLines;

            clone.TitleLines = new phdBaseListCl<GraphTemplateTitleLinesStruc>();
            // Each line is cloned in index order, so the new list has the same count and sequence
            // as the original but holds separate line objects.
            for (int i = 0; i < TL.Count; i++)
            {
                GraphTemplateTitleLinesStruc TL_clone = TL[i].ShallowClone();

                clone.TitleLines.Add(TL_clone);
            }

            return clone;
        }
    }
}
