/*
 * Plain data holder pairing a case id with its case name.
 */
namespace PRIVARA.PhdSql.CaseList.Report_Groups {
    public class duplicateUnitCases {
        public int caseId { get; set; }
        public string caseName { get; set; }
    }
}
