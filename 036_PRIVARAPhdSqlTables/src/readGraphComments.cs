/*
 * Appends one GraphCommentStruc per reader row to a caller-supplied list, reading every column by
 * fixed ordinal. ReadComments reads until the reader is exhausted and never clears or creates the
 * list, so the list must be non-null and any existing entries stay ahead of the new ones.
 */
using System;
using System.Text;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables
{
    public class readGraphComments
    {
        public void ReadComments(IPhdAdo ado, ref phdBaseListCl<GraphCommentStruc> graphComments)
        {
            GraphCommentStruc work = new GraphCommentStruc();
            while (ado.Read())
            {
                    work = fillWorkStruct(ado);
                    graphComments.AddFromRead(work);
            }
        }

        /// <summary>
        /// Builds a new GraphCommentStruc for each row; ordinal 15 is not read, and the comment
        /// text is trimmed.
        /// </summary>
        private GraphCommentStruc fillWorkStruct(IPhdAdo PhdAdoClass)
        {
            GraphCommentStruc workStruc = new GraphCommentStruc();

            workStruc.GraphCommentId = PhdAdoClass.GetInt32(0);
            workStruc.CaseId = PhdAdoClass.GetInt32(1);
            workStruc.GraphId = PhdAdoClass.GetInt32(2);
            workStruc.CorpProductId = PhdAdoClass.GetInt32(3);
            workStruc.IsTableComment = PhdAdoClass.GetBoolean(4);
            workStruc.IsProductLinked = PhdAdoClass.GetBoolean(5);
            workStruc.ProductType = (GraphProdTypeEnum)PhdAdoClass.GetInt32(6);
            workStruc.ZoneId = PhdAdoClass.GetInt32(7);
            workStruc.IsHorizontal = PhdAdoClass.GetBoolean(8);
            workStruc.GridYPos = PhdAdoClass.GetDouble(9);
            workStruc.GridXPos = PhdAdoClass.GetDouble(10);
            workStruc.XAxisDate = PhdAdoClass.GetDateTime(11);
            workStruc.AlignCode = PhdAdoClass.GetInt32(12);
            workStruc.TableStyle = PhdAdoClass.GetInt32(13);
            workStruc.TableWidth = PhdAdoClass.GetDouble(14);
            workStruc.PointerSym = PhdAdoClass.GetBoolean(16);
            workStruc.Comment = PhdAdoClass.GetString(17).Trim();
            workStruc.ScenarioId = PhdAdoClass.GetInt32(18);
            workStruc.QualifierId = PhdAdoClass.GetInt32(19);
            workStruc.CorpStreamId = PhdAdoClass.GetInt32(20);
            workStruc.SomeInterest = (Stream_InterestEnum)PhdAdoClass.GetInt32(21);
            workStruc.Opacity = PhdAdoClass.GetDouble(22);
            return workStruc;
        }
    }
}
