/*
 * Holds one user's graph display settings: the user id and two flags. It also keeps the reader
 * column positions used to fill those settings. PrimeOrdinals fills all three Pos fields by
 * looking each column up by name. Until it runs, every Pos field is zero, which is the first
 * column.
 */
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql;
using PRIVARA.Common;
using System.Data.SqlClient;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Users {
   public static class GraphSettingsConst {
      public static int UserIdPos;
      public static int AlwaysDispDtAndLinesPos;
      public static int TruncateForecastPos;

      public static void PrimeOrdinals( IPhdAdo ado ) {
         UserIdPos = ado.GetOrdinal( "UserId" );
         AlwaysDispDtAndLinesPos = ado.GetOrdinal( "AlwaysDispDateAndEclLines" );
         TruncateForecastPos = ado.GetOrdinal( "TruncForecastAtEcl" );
      }
   }

   public class GraphSettingsStruc {
      public int UserId { get; set; }
      public bool AlwaysDispRptDtAndEclLines { get; set; }
      public bool TruncForecastAtECL { get; set; }
   }
}
