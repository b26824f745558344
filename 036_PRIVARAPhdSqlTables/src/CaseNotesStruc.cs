/*
 * Holds one dated note attached to a case, with value equality over its id, case, date and text,
 * and ordering by note date alone.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables
{
     public class CaseNotesStruc : IEquatable<CaseNotesStruc>, IComparer<CaseNotesStruc>, IComparable<CaseNotesStruc>
     {
          public int CaseNotesId { get; set; }
          public int CaseCaseId { get; set; }
          public DateTime NoteDate { get; set; }
          public string Note { get; set; }
          public RecordStatus Status { get; set; }

          /// <summary>
          /// NoteDate is reset to whatever CurrentUser.DefaultDate returns rather than to
          /// DateTime.MinValue, so a cleared note carries that shared default.
          /// </summary>
          public void Clear()
          {
               CaseNotesId = -1;
               CaseCaseId = 0;
               NoteDate = CurrentUser.DefaultDate;
               Note = string.Empty;
               Status = RecordStatus.Clean;
          }

          public override bool Equals(Object struc)
          {
               return Equals((CaseNotesStruc)struc);
          }

          public static bool operator ==(CaseNotesStruc leftSide, CaseNotesStruc rightSide)
          {
               // Two null operands are equal; a single null operand is never equal to a note.
               return ReferenceEquals(leftSide, null) ? ReferenceEquals(rightSide, null) : !ReferenceEquals(rightSide, null) && leftSide.Equals(rightSide);
          }

          public static bool operator !=(CaseNotesStruc leftSide, CaseNotesStruc rightSide)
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

          /// <summary>
          /// Status is not compared, so a note whose only change is its status still equals its
          /// earlier copy.
          /// </summary>
          public bool Equals(CaseNotesStruc struc)
          {
               const bool equals = true;

               if (CaseNotesId != struc.CaseNotesId)
                    return false;
               if (CaseCaseId != struc.CaseCaseId)
                    return false;
               if (NoteDate != struc.NoteDate)
                    return false;
               if (Note != struc.Note)
                    return false;

               return equals;
          }

          public int CompareTo(CaseNotesStruc ls)
          {
               return Compare(this, ls);
          }

          /// <summary>
          /// Orders only by NoteDate, so two different notes with the same timestamp compare as 0,
          /// and a sort such as List.Sort leaves their relative order unfixed.
          /// </summary>
          public int Compare(CaseNotesStruc ls, CaseNotesStruc rs)
          {
               return ls.NoteDate.CompareTo(rs.NoteDate);
          }
     }
}
