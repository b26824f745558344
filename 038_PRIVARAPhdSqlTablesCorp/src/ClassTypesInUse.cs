/*
 * Holds class, category and subcategory sort-number triples read from a database result set and
 * answers whether a given triple is among them. ClassTypesInUse.readRows moves the caller's reader
 * to its next result set and fills InUseList. findInUse then builds a probe entry and
 * binary-searches that list, relying on ClassCatInUse ordering entries by class, then category,
 * then subcategory sort number.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;
using System.Data;

namespace PRIVARA.PhdSql.Tables.Corp
{
   public class ClassCatInUse : IComparer<ClassCatInUse>, IComparable<ClassCatInUse>
   {
      internal int ClassSortNumber; 
      internal int CatSortNumber; 
      internal int SubCatSortNumber;

      #region IComparable<ClassCatInUse> Members

      public int CompareTo(ClassCatInUse struc)
      {
         int d; 
         // Orders by class sort number, then category, then subcategory, so (1,2,9) compared with
         // (1,3,0) gives a negative result because the categories 2 and 3 decide once the classes
         // tie.
         d = this.ClassSortNumber.CompareTo(struc.ClassSortNumber); 
         if (d == 0)
         {
            d = this.CatSortNumber.CompareTo(struc.CatSortNumber); 
            if (d == 0)
            {
               d = this.SubCatSortNumber.CompareTo(struc.SubCatSortNumber); 
            }
         }
         return d; 
      }
      #endregion

      #region IComparer<ClassCatInUse> Members

      public int Compare(ClassCatInUse ls, ClassCatInUse rs)
      {
         int d;
         d = ls.ClassSortNumber.CompareTo(rs.ClassSortNumber);
         if (d == 0)
         {
            d = ls.CatSortNumber.CompareTo(rs.CatSortNumber);
            if (d == 0)
            {
               d = ls.SubCatSortNumber.CompareTo(rs.SubCatSortNumber);
            }
         }
         return d;
      }
      #endregion
   }
   class ClassTypesInUse
   {
      internal List<ClassCatInUse> InUseList; 

      internal void readRows(IPhdAdo ado)
      {
         ClassCatInUse tmp; 
         // Reads the result set after the one the caller's reader is on. When there is none,
         // InUseList is left as it was instead of being replaced with an empty list.
         if (ado.NextResultSet())
         {
            this.InUseList = new List<ClassCatInUse>(); 
            while (ado.Read())
            {
               tmp = new ClassCatInUse();
               tmp.ClassSortNumber = ado.GetInt32(0);
               tmp.CatSortNumber = ado.GetInt32(1);
               tmp.SubCatSortNumber = ado.GetInt32(2);
               this.InUseList.Add(tmp); 
            }
         }
      }

      internal bool findInUse(int claSn, int catSn, int subCatSn)
      {
         bool found = false;
         ClassCatInUse tmp = new ClassCatInUse();

         tmp.ClassSortNumber = claSn;
         tmp.CatSortNumber = catSn;
         tmp.SubCatSortNumber = subCatSn;

         // BinarySearch uses CompareTo, so it finds a match reliably only when InUseList is
         // already ordered by class, category and subcategory sort number; readRows keeps the
         // order the rows arrive in.
         if (this.InUseList.BinarySearch(tmp) >= 0)
         {
            found = true; 
         }
         return found;
      }
   }
}
