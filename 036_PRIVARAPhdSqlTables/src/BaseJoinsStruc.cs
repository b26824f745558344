/*
 * Holds one base-query join: the base table's id, label, alias and domain, its sequence, the join
 * type and operator codes, and the left and right join columns, kept both as flat strings and as
 * JoinColumnStruc objects.
 */
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class BaseJoinsStruc
    {
        //snake Class: BaseJoinsStruc
        public JoinColumnStruc leftColumn;
        public JoinColumnStruc rightColumn;

        public int BaseQueryId { get; set; }
        public int BaseTableId { get; set; }
        public string BaseTableLabel { get; set; }
        public string BaseTableAlias { get; set; }
        public string BaseTableDomain { get; set; }
        public int Sequence { get; set; }
        public byte JoinType { get; set; }
        public byte joinOperator { get; set; }
        public string lcDomain { get; set; } 
        public string lcTable { get; set; }
        public string lcAlias { get; set; }
        public string lcColumn { get; set; }
        public string rcAlias { get; set; }
        public string rcColumn { get; set; }

        /// <summary>
        /// Both column objects are created here, so callers can set their properties at once
        /// without a null check.
        /// </summary>
        public BaseJoinsStruc() 
        { 
            leftColumn = new JoinColumnStruc();
            rightColumn = new JoinColumnStruc();
        }
    }


}
