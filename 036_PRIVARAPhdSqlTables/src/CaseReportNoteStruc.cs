/*
 * Plain data holder pairing a scenario id and a case id with note text and a RecordStatus.
 */
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables {
   public class CaseReportNoteStruc {
      public int ScenarioId { get; set; }
      public int caseId { get; set; }
      public string Note { get; set; }
      public RecordStatus Status { get; set; }
   }
}
