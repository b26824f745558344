/*
 * Describes one side of a join column: its id, column and table labels, domain and alias. It is
 * built empty, or filled in one call by the five-argument constructor.
 */
namespace PRIVARA.PhdSql.Tables
{
    public class JoinColumnStruc
    {
        public int ColumnId { get; set; }
        public string ColumnLabel { get; set; }
        public string TableLabel { get; set; }
        public string Domain { get; set; }
        public string Alias { get; set; }

        public JoinColumnStruc() { }

        public JoinColumnStruc(int id, string cLbl, string tLbl, string dom, string ali)
        {
            ColumnId = id;
            ColumnLabel = cLbl;
            TableLabel = tLbl;
            Domain = dom;
            Alias = ali;
        }
    }
}
