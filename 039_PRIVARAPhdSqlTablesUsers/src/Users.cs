/*
 * Defines in-memory records for per-user settings: hotkey bindings, key tips, and a three-level
 * persistence tree in which containers keyed by view and form hold controls, and controls hold
 * property settings. Every constructor calls Clear, which sets the reset values and marks the
 * record RecordStatus.Clean. Containers and controls own a child phdBaseListCl that Clear creates
 * once and afterwards empties in place, so the list object stays the same. Hotkeys sort by
 * ActionId, key tips by ElementId, containers by ViewId then FormId, and controls and settings by
 * their Guid.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables.Users
{
   //==================================================================================
   // USER DATA STRUCTS
   //==================================================================================
   #region User DataStructure

   //hotKeyConfiguration

   public class hotKeyConfiguration : IComparer<hotKeyConfiguration>
   {
      public int userId { get; set; }
      public string ActionId { get; set; }
      public string ParentId { get; set; }
      public string Key1 { get; set; }
      public string Key2 { get; set; }
      public string Key3 { get; set; }
      public bool Control { get; set; }
      public bool Shift { get; set; }
      public RecordStatus Status { get; set; }


      public hotKeyConfiguration()
      {
         Clear();
      }

      public void Clear()
      {
         // Clear uses -1 for the user and empty strings rather than null, so Compare can call
         // CompareTo on ActionId right after construction.
         this.userId = -1;
         this.ActionId = string.Empty;
         this.ParentId = string.Empty;
         this.Key1 = string.Empty;
         this.Key2 = string.Empty;
         this.Key3 = string.Empty;
         this.Control = false;
         this.Shift = false;
         this.Status = RecordStatus.Clean;
      }

      /// <summary>
      /// Only ActionId decides the order, and the instance's own fields are unused, so any instance
      /// can serve as the comparer passed to a sort. A null left argument or a null ActionId on the
      /// left throws NullReferenceException.
      /// </summary>
      public int Compare(hotKeyConfiguration ls, hotKeyConfiguration rs)
      {
         return ls.ActionId.CompareTo(rs.ActionId);
      }
   }

   //keyTipConfiguration

   public class keyTipConfiguration : IComparer<keyTipConfiguration>
   {
      public int userId { get; set; }
      public string ElementId { get; set; }
      public string KeyTip { get; set; }
      public RecordStatus Status { get; set; }


      public keyTipConfiguration()
      {
         Clear();
      }

      public void Clear()
      {
         this.userId = -1;
         this.ElementId = string.Empty;
         this.KeyTip = string.Empty;
         this.Status = RecordStatus.Clean;
      }

      public int Compare(keyTipConfiguration ls, keyTipConfiguration rs)
      {
         // The order uses ElementId alone, so two entries for different users with the same
         // ElementId compare as 0.
         return ls.ElementId.CompareTo(rs.ElementId);
      }
   }

   //PersistenceContainers

   public class PersistenceContainersStruc : IEquatable<PersistenceContainersStruc>, IComparer<PersistenceContainersStruc>, IComparable<PersistenceContainersStruc>
   {
      #region Properties
      public int ViewId { get; set; }
      public string FormId { get; set; }
      /// <summary>
      /// The internal setter lets only this assembly swap the list; outside code can change its
      /// contents but cannot replace it.
      /// </summary>
      public phdBaseListCl<PersistenceControlsStruc> PersistenceControlsList { get; internal set; }

      public RecordStatus Status { get; set; }

      #endregion

      #region Initialization

      public PersistenceContainersStruc()
      {
         Clear();
      }

      public void Clear()
      {
         ViewId = -1;
         FormId = string.Empty;

         // The first call, from the constructor, finds null and allocates the list; later calls
         // reuse the existing object and clear it.
         if (PersistenceControlsList == null)
         {
            PersistenceControlsList = new phdBaseListCl<PersistenceControlsStruc>();
         }
         else
         {
            PersistenceControlsList.Clear();
         }

         Status = RecordStatus.Clean;
      }

      #endregion

      #region Operators

      public override bool Equals(object struc)
      {
         // The argument is cast before comparing, so an object of another type raises
         // InvalidCastException instead of returning false.
         return Equals((PersistenceContainersStruc)struc);
      }

      public static bool operator ==(PersistenceContainersStruc leftSide, PersistenceContainersStruc rightSide)
      {
         // The cast to Object makes this a reference test rather than a call back into this
         // operator, which would recurse; it also returns true when both sides are null.
         if ((Object)leftSide == rightSide) return true;
         // Exactly one null side means not equal; past this point both sides are non-null and
         // Equals compares values.
         if ((Object)leftSide == null || (Object)rightSide == null) return false;
         return leftSide.Equals(rightSide);
      }

      public static bool operator !=(PersistenceContainersStruc leftSide, PersistenceContainersStruc rightSide)
      {
         if ((Object)leftSide == rightSide) return false;
         if ((Object)leftSide == null || (Object)rightSide == null) return true;
         return !leftSide.Equals(rightSide);
      }

      public override String ToString()
      {
         return "";
      }
      public override Int32 GetHashCode()
      {
         // The hash comes from object, so it follows the instance's reference and not ViewId or
         // FormId.
         return base.GetHashCode();
      }

      #endregion
      #region IEquatable

      /// <summary>
      /// Only ViewId and FormId are compared; the child list and Status play no part. For example,
      /// two containers with ViewId 3 and FormId "A" are equal even when they hold different
      /// controls.
      /// </summary>
      public bool Equals(PersistenceContainersStruc struc)
      {
         Boolean found = true;

         if (this.ViewId != struc.ViewId)
            return false;

         if (this.FormId != struc.FormId)
            return false;
         return found;
      }
      #endregion
      #region IComparable
      /// <summary>
      /// The call delegates to Compare with this as the left side, so CompareTo and the IComparer
      /// path always give the same order.
      /// </summary>
      public int CompareTo(PersistenceContainersStruc ls)
      {
         return Compare(this, ls);
      }
      #endregion
      #region IComparer

      public Int32 Compare(PersistenceContainersStruc ls, PersistenceContainersStruc rs)
      {
         // ViewId sorts first and FormId only breaks ties. For example, (1,"B") comes before
         // (2,"A"), and (2,"A") comes before (2,"B").
         Int32 rc = ls.ViewId.CompareTo(rs.ViewId);
         if (rc == 0) rc = ls.FormId.CompareTo(rs.FormId);
         return rc;
      }
      #endregion
   }

   //PersistenceControlsStruc

   public class PersistenceControlsStruc : IEquatable<PersistenceControlsStruc>, IComparer<PersistenceControlsStruc>, IComparable<PersistenceControlsStruc>
   {
      #region Properties

      public int ViewId { get; set; }
      public string FormId { get; set; }
      public Guid PersistenceControlId { get; set; } 
      public int SortId { get; set; } 
      public string ControlMap { get; set; } 
      public string ControlType { get; set; } 
      public phdBaseListCl<PersistenceSettingsStruc> PersistenceSettingsList { get; internal set; } 
      public RecordStatus Status { get; set; }

      #endregion

      #region Initialization

      public PersistenceControlsStruc()
      {
         Clear();
      }

      public void Clear()
      {
         ViewId = -1;
         FormId = string.Empty;
         // Each Clear assigns a new Guid, so clearing a control changes its identity. Two newly
         // built controls therefore differ both under Equals and in sort position.
         PersistenceControlId = Guid.NewGuid();
         SortId = -1;
         ControlMap = string.Empty;
         ControlType = string.Empty;

         if (PersistenceSettingsList == null)
         {
            PersistenceSettingsList = new phdBaseListCl<PersistenceSettingsStruc>();
         }
         else
         {
            // Settings are emptied together with the control, so a cleared control holds no
            // settings from its previous state.
            PersistenceSettingsList.Clear();
         }

         Status = RecordStatus.Clean;
      }

      #endregion

      #region Operators

      public override bool Equals(object struc)
      {
         return Equals((PersistenceControlsStruc)struc);
      }

      public static bool operator ==(PersistenceControlsStruc leftSide, PersistenceControlsStruc rightSide)
      {
         if ((Object)leftSide == rightSide) return true;
         if ((Object)leftSide == null || (Object)rightSide == null) return false;
         return leftSide.Equals(rightSide);
      }

      public static bool operator !=(PersistenceControlsStruc leftSide, PersistenceControlsStruc rightSide)
      {
         if ((Object)leftSide == rightSide) return false;
         if ((Object)leftSide == null || (Object)rightSide == null) return true;
         return !leftSide.Equals(rightSide);
      }

      public override String ToString()
      {
         return "";
      }
      public override Int32 GetHashCode()
      {
         return base.GetHashCode();
      }

      #endregion
      #region IEquatable

      /// <summary>
      /// Six scalar fields are compared in turn, and the first mismatch returns false; the settings
      /// list and Status are not compared.
      /// </summary>
      public bool Equals(PersistenceControlsStruc struc)
      {
         Boolean found = true;
         if (this.ViewId != struc.ViewId)
            return false;

         if (this.FormId != struc.FormId)
            return false;

         if (this.PersistenceControlId != struc.PersistenceControlId)
            return false;

         if (this.SortId != struc.SortId)
            return false;

         if (this.ControlMap != struc.ControlMap)
            return false;

         if (this.ControlType != struc.ControlType)
            return false;
         return found;
      }
      #endregion
      #region IComparable
      public int CompareTo(PersistenceControlsStruc ls)
      {
         return Compare(this, ls);
      }
      #endregion
      #region IComparer

      public Int32 Compare(PersistenceControlsStruc ls, PersistenceControlsStruc rs)
      {
         // The order depends only on PersistenceControlId, so a sort with this comparer does not
         // follow SortId. Sorting by SortId needs a separate comparison.
         return ls.PersistenceControlId.CompareTo(rs.PersistenceControlId);
      }
      #endregion
   }

   //PersistenceSettingsStruc

   public class PersistenceSettingsStruc : IEquatable<PersistenceSettingsStruc>, IComparer<PersistenceSettingsStruc>, IComparable<PersistenceSettingsStruc>
   {
      #region Properties

      public Guid PersistanceControlId { get; set; }
      public Guid Id { get; set; }
      public string PropertyInfo { get; set; }
      public string Value { get; set; }
      public string ProviderType { get; set; }
      public RecordStatus Status { get; set; }

      #endregion

      #region Initialization

      public PersistenceSettingsStruc()
      {
         Clear();
      }

      public void Clear()
      {
         // Guid.Empty means no owning control is linked yet; the Id gets a new Guid on every
         // Clear, just as controls do.
         PersistanceControlId = Guid.Empty;
         Id = Guid.NewGuid();
         PropertyInfo = string.Empty;
         Value = string.Empty;
         Status = RecordStatus.Clean;
      }

      #endregion

      #region Operators

      public override bool Equals(object struc)
      {
         return Equals((PersistenceSettingsStruc)struc);
      }

      public static bool operator ==(PersistenceSettingsStruc leftSide, PersistenceSettingsStruc rightSide)
      {
         if ((Object)leftSide == rightSide) return true;
         if ((Object)leftSide == null || (Object)rightSide == null) return false;
         return leftSide.Equals(rightSide);
      }

      public static bool operator !=(PersistenceSettingsStruc leftSide, PersistenceSettingsStruc rightSide)
      {
         if ((Object)leftSide == rightSide) return false;
         if ((Object)leftSide == null || (Object)rightSide == null) return true;
         return !leftSide.Equals(rightSide);
      }

      public override String ToString()
      {
         return "";
      }
      public override Int32 GetHashCode()
      {
         return base.GetHashCode();
      }

      #endregion
      #region IEquatable

      /// <summary>
      /// The control link, Id, PropertyInfo and Value are compared; ProviderType and Status are
      /// left out of equality.
      /// </summary>
      public bool Equals(PersistenceSettingsStruc struc)
      {
         Boolean found = true;
         if (this.PersistanceControlId != struc.PersistanceControlId)
            return false;

         if (this.Id != struc.Id)
            return false;

         if (this.PropertyInfo != struc.PropertyInfo)
            return false;

         if (this.Value != struc.Value)
            return false;

         return found;
      }
      #endregion
      #region IComparable
      public int CompareTo(PersistenceSettingsStruc ls)
      {
         return Compare(this, ls);
      }
      #endregion
      #region IComparer

      public Int32 Compare(PersistenceSettingsStruc ls, PersistenceSettingsStruc rs)
      {
         // Only Id sets the order, so settings sorted with this comparer are not grouped by
         // PersistanceControlId.
         return ls.Id.CompareTo(rs.Id);
      }
      #endregion
   }


   #endregion
}
