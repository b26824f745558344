/*
 * Holds one project row's id, label, note, start date and status as ProjectManager's ReadRow
 * returns them and SetRow writes them back.
 */
using System;

namespace PRIVARA.PhdSql.CaseList
{
    public class PMStruc
    {
        public int ProjectId { get; set; }
        public string ProjectLabel { get; set; }
        public string ProjectNote { get; set; }
        public DateTime StartDate { get; set; }
        public PRIVARA.Common.RecordStatus Status { get; set; }
    }
}
