/*
 * Holds one database's version as four numeric strings and decides whether the database needs an
 * upgrade compared with the running code. The instance calling EqualVersion is the code side and
 * the argument is the database side. The comparison walks major, minor, build and pre-release in
 * turn and stops at the first field that differs. Besides returning the result, it sets SchemaOnly
 * on both instances according to which field decided.
 */
using System;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.ManageDatabase {
   public class PhdVersionStruc : IComparable<PhdVersionStruc> {
      public string dbLabel { get; set; }
      public string MajorVer { get; set; }
      public string MinorVer { get; set; }
      public string BuildNumber { get; set; }
      public string PreRelaseNumber { get; set; }
      public bool SchemaOnly { get; set; }
      public bool SpecialUpgrade { get; set; }
      public DatabaseUpgradeEnum CompareResult { get; set; }
      public DatabaseUpgradeEnum UpgradeResult { get; set; }

      public DatabaseUpgradeEnum EqualVersion( PhdVersionStruc struc ) {
         DatabaseUpgradeEnum matchResult = DatabaseUpgradeEnum.NoUpgradeNeeded;

         if ( dbLabel != struc.dbLabel ) { matchResult = DatabaseUpgradeEnum.DatabaseDoesNotExist; } else {
            matchResult = CompareFields( MajorVer, struc.MajorVer );
            if ( matchResult == DatabaseUpgradeEnum.DatabaseIsOlder ) {
               struc.SchemaOnly = false;
               SchemaOnly = false;
            }
            if ( matchResult == DatabaseUpgradeEnum.NoUpgradeNeeded ) {
               matchResult = CompareFields( MinorVer, struc.MinorVer );
               if ( matchResult == DatabaseUpgradeEnum.DatabaseIsOlder ) {
                  struc.SchemaOnly = false;
                  SchemaOnly = false;
               }
            }
            if ( matchResult == DatabaseUpgradeEnum.NoUpgradeNeeded ) {
               matchResult = CompareFields( BuildNumber, struc.BuildNumber );
               if ( matchResult == DatabaseUpgradeEnum.DatabaseIsOlder ) {
                  struc.SchemaOnly = true;
                  SchemaOnly = true;
               }
            }

            if ( matchResult == DatabaseUpgradeEnum.NoUpgradeNeeded ) {
               matchResult = CompareFields( PreRelaseNumber, struc.PreRelaseNumber );
               if ( matchResult == DatabaseUpgradeEnum.DatabaseIsOlder ) {
                  struc.SchemaOnly = true;
                  SchemaOnly = true;
               }
            }
         }
         return matchResult;
      }
      /// <summary>
      /// Both strings must parse as Int32; null, empty or non-numeric text throws, so EqualVersion
      /// throws too once it reaches that field.
      /// </summary>
      private DatabaseUpgradeEnum CompareFields( string codeVer, string dbVer ) {
         DatabaseUpgradeEnum matchResult = DatabaseUpgradeEnum.NoUpgradeNeeded;
         int cv;
         if ( !int.TryParse( codeVer, out cv ) ) { throw new Exception( "Invalid code version number read." ); }
         int dbv;
         if ( !int.TryParse( dbVer, out dbv ) ) { throw new Exception( "Invalid database version number read." ); }
         switch ( cv.CompareTo( dbv ) ) {
            case 0:
               matchResult = DatabaseUpgradeEnum.NoUpgradeNeeded;
               break;
            case 1:
               matchResult = DatabaseUpgradeEnum.DatabaseIsOlder;
               break;
            case -1:
               matchResult = DatabaseUpgradeEnum.DatabaseIsNewer;
               break;
         }

         return matchResult;
      }

      /// <summary>
      /// Orders by label alone, ignoring case, so two instances with the same label but different
      /// versions compare as equal.
      /// </summary>
      public int CompareTo( PhdVersionStruc struc ) {
         return String.Compare( dbLabel, struc.dbLabel, true );
      }
   }
}
