/*
 * Merges corporate-level products, streams, id codes, currency and the three-level classification
 * hierarchy from a source database into the target database. It runs T-SQL on the target
 * connection and reaches source tables by putting sSourceServerDBName directly in front of schema
 * names, so that prefix must end in a dot (for example a database name plus "." gives
 * Db.Corp.Stream). Each merge adds only rows whose key (a label or a mapped id) is not yet in the
 * target, and records source-to-target id pairs in PhdMerge.TempMerge_* tables that later steps
 * join on. MergeCorpProduct joins to TempMerge_CorpStream, so MergeCorpStream must have created
 * and filled that table before MergeCorpProduct runs. Four of the five methods catch errors from
 * their main work, log them through MergeCls.MergeLogger and return false, while MergeCorpStream
 * re-enables its trigger and throws.
 */
using System;
using System.Data;
using PRIVARA;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;

namespace PRIVARA.Merge
{
    // merge corporate level data
    public partial class MergeCorporateDataCls
    {
        /// <summary>
        /// Empties the three product map tables, has MergeCorpProductsCls fill them, then copies
        /// display rows for mapped products. The source connection is used only by the two Add_
        /// calls that take it. Returns true when every step succeeds; any exception is logged and
        /// turned into false, so callers must check the result.
        /// </summary>
        private Boolean MergeCorpProduct(IPhdAdo objPhdAdoSource, IPhdAdo objPhdAdoTarget, PhdSqlConnStrCl objPhdSqlConSource, 
            string sSourceServerDBName)
        {
            try
            {
                string sSql = "";

                // check to see if TempMerge_CorpProd exists.
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProd')";
                // A count above zero means the table exists. Its rows are deleted but the table
                // itself is kept; when the table is missing, nothing is deleted and the Add_ calls
                // run anyway.
                if (objPhdAdoTarget.ExecuterScalar<int>(sSql, CommandType.Text) > 0)
                {
                    sSql = "Delete PhdMerge.TempMerge_CorpProd";
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }

                // check to see if TempMerge_CorpProdNewLabels exists.
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProdNewLabels')";
                // Same exists-then-empty step for the new-labels table, so rows from an earlier
                // run are not mixed with this run's rows.
                if (objPhdAdoTarget.ExecuterScalar<int>(sSql, CommandType.Text) > 0)
                {
                    sSql = "Delete PhdMerge.TempMerge_CorpProdNewLabels";
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }

                // check to see if TempMerge_CorpProd_WthDiffTypeOff exists.
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpProd_WthDiffTypeOff')";
                // Same step for the different-TypeOf table; all three tables are emptied before
                // any Add_ call runs.
                if (objPhdAdoTarget.ExecuterScalar<int>(sSql, CommandType.Text) > 0)
                {
                    sSql = "Delete PhdMerge.TempMerge_CorpProd_WthDiffTypeOff";
                    objPhdAdoTarget.ExecuteNonQuery(sSql);
                }

                // add corp products
                MergeCorpProductsCls.Add_CorpProduct(sSourceServerDBName, objPhdAdoTarget);        

                // add Corp Product With Different TypeOf
                MergeCorpProductsCls.Add_CorpProduct_WithDiffTypeOf(sSourceServerDBName, objPhdAdoSource, objPhdAdoTarget);

                // Add Remaining CorpProductIds in Temp Table
                MergeCorpProductsCls.Add_RemainingCorpProdId_InTempTable(sSourceServerDBName, objPhdAdoSource, objPhdAdoTarget);

                // Only products listed in TempMerge_CorpProd get display rows. The three Add_
                // calls above must run first to fill that map. CorpProductId and CorpStreamId are
                // rewritten to the target ids; a stream id with no map entry (0, no stream) is kept.
                sSql = @"MERGE Corp.ProductDisplay AS TARGET USING
                        (SELECT tscp.CorpProdIdTrg, CaseProjectionQualifierId, DisplayAttr, ProdType, ProductColor, ProductLine, 
	                        PrintColor, ProductSymbol, ProductPLine, HistSym, ProjSym, ProjOverHist, ISNULL(tscs.CorpStreamIdTrg, scpd.CorpStreamId), StreamInterest
                        FROM " + sSourceServerDBName +  @"Corp.ProductDisplay scpd
                        INNER JOIN PhdMerge.TempMerge_CorpProd tscp ON tscp.CorpProdIdSrc = scpd.CorpProductId
                        LEFT JOIN PhdMerge.TempMerge_CorpStream tscs ON tscs.CorpStreamIdSrc = scpd.CorpStreamId)
                        AS SOURCE (CorpProductId, CaseProjectionQualifierId, DisplayAttr, ProdType, ProductColor, ProductLine, 
	                        PrintColor, ProductSymbol, ProductPLine, HistSym, ProjSym, ProjOverHist, CorpStreamId, StreamInterest)
                        ON target.CorpProductId = source.CorpProductId
                        WHEN NOT MATCHED THEN
                        INSERT (CorpProductId, CaseProjectionQualifierId, DisplayAttr, ProdType, ProductColor, ProductLine, 
	                        PrintColor, ProductSymbol, ProductPLine, HistSym, ProjSym, ProjOverHist, CorpStreamId, StreamInterest)
                        VALUES (source.CorpProductId, source.CaseProjectionQualifierId, source.DisplayAttr, source.ProdType, source.ProductColor, source.ProductLine, 
	                        source.PrintColor, source.ProductSymbol, source.ProductPLine, source.HistSym, source.ProjSym, source.ProjOverHist, source.CorpStreamId, source.StreamInterest);";

                // The MERGE has no WHEN MATCHED branch, so a target product that already has a
                // display row keeps it unchanged. Example: source product 12 mapped to target 40
                // is inserted only if Corp.ProductDisplay has no row for 40. A source display row
                // whose product has no map entry is dropped by the inner join.
                objPhdAdoTarget.ExecuteNonQuery(sSql);

                return true;
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed here, so the method falls through to return
                // false.
                MergeCls.MergeLogger("MergeCorpProduct: Error merging CorpProduct table.  ", ex);
            }
            return false;
        }//end MergeCorpProduct

        /// <summary>
        /// Rebuilds the stream id map from scratch on each call, so pairs from an earlier run never
        /// remain. Streams are matched by Label: labels missing from the target are inserted, while
        /// existing target streams are left as they are. The map is filled after the merge, so it
        /// pairs both old and newly added target streams. Example: source stream 5 and target
        /// stream 9 both labelled "Net" give the pair (5, 9). Because CorpStreamIdSrc is the
        /// primary key, two target streams sharing a label would give duplicate pairs and fail the
        /// batch. The method returns true or throws; it never returns false.
        /// </summary>
        private Boolean MergeCorpStream(IPhdAdo objPhdAdoTRG, string sSourceServerDBName)
        {
            // The trigger is disabled around the merge because, per the inline note, it prevents
            // the values from being added. If the batch fails, the trigger is enabled again
            // before the error is thrown.
            string sSql = @"
                DROP TABLE IF EXISTS PhdMerge.TempMerge_CorpStream;
                CREATE TABLE PhdMerge.TempMerge_CorpStream (CorpStreamIdSrc int, CorpStreamIdTrg int, PRIMARY KEY(CorpStreamIdSrc));
	
        		DISABLE TRIGGER Corp.StreamDefault_ti ON  Corp.Stream; --Disabling the Trigger, it prevents from adding values

        		MERGE Corp.Stream AS TARGET USING
		            (SELECT Label,Abbr,StreamType,NetInterest,ECLInterest,InputStream,InputInterest,DoNotDelete,AnnualSum 
                    FROM " + sSourceServerDBName + @"Corp.Stream)
                    AS SOURCE (Label,Abbr,StreamType,NetInterest,ECLInterest,InputStream,InputInterest,DoNotDelete,AnnualSum) 
                    ON Target.Label = Source.Label 
		        WHEN NOT MATCHED THEN
			        INSERT(Label,Abbr,StreamType,NetInterest,ECLInterest,InputStream,InputInterest,DoNotDelete,AnnualSum)
			        VALUES(Source.Label, Source.Abbr, Source.StreamType, Source.NetInterest, Source.ECLInterest, Source.InputStream, 
                        Source.InputInterest, Source.DoNotDelete, Source.AnnualSum);
		        
                ENABLE TRIGGER Corp.StreamDefault_ti ON  Corp.Stream;

                INSERT INTO PhdMerge.TempMerge_CorpStream
                    SELECT scs.StreamId, tcs.StreamId
                    FROM " + sSourceServerDBName + @"Corp.Stream scs
                    INNER JOIN Corp.Stream tcs ON tcs.Label = scs.Label";

            try
            {
                // The batch takes no parameters, so any parameters already set on the shared
                // connection object are cleared before it runs.
                objPhdAdoTRG.clearParameters();
                // The whole script goes to the server as one batch. If it fails after the DISABLE
                // statement, the trigger stays off until the catch block turns it back on.
                objPhdAdoTRG.ExecuteNonQuery(sSql);
                return true;
            }
            catch (Exception ex)
            {
                try
                {
                    // Re-enabling the trigger is best effort. An error from it is ignored so that
                    // the original failure is the one reported.
                    objPhdAdoTRG.clearParameters();
                    objPhdAdoTRG.ExecuteNonQuery("ENABLE TRIGGER Corp.StreamDefault_ti ON  Corp.Stream;");
                }
                catch (Exception)
                {
                }
                // The original exception is kept as InnerException so the caller can see the SQL
                // error behind this message.
                throw new Exception("Error in SP Add_CorpStream().", ex);
            }
        }//end MergeCorpStream

        /// <summary>
        /// Empties the id-code map if it exists, then runs four MergeCorpProductsCls steps on the
        /// target connection in a fixed order. Group id codes come first, then plain id codes, then
        /// codes with different values, and finally the remaining ids go into the map. Any
        /// exception stops the sequence, so the later steps are skipped; it is logged and false is
        /// returned.
        /// </summary>
        private Boolean MergeCorpIdCodes(IPhdAdo objPhdAdoTRG, string sSourceServerDBName)
        {
            try
            {
                string sSql = "";

                // check to see if TempMerge_CorpId exists.
                sSql = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = object_id('PhdMerge.TempMerge_CorpId')";
                if (objPhdAdoTRG.ExecuterScalar<int>(sSql, CommandType.Text) > 0)
                {
                    sSql = "Delete PhdMerge.TempMerge_CorpId";
                    objPhdAdoTRG.ExecuteNonQuery(sSql);
                }

                MergeCorpProductsCls.Add_CorpGroupsIdCode(sSourceServerDBName, objPhdAdoTRG);

                // add CorpIdCodes
                MergeCorpProductsCls.Add_CorpIdCodes(sSourceServerDBName, objPhdAdoTRG);

                // add CorpIdCodes with different values
                MergeCorpProductsCls.Add_CorpIdCodes_WithDiffValues(sSourceServerDBName, objPhdAdoTRG);

                // Add Remaining CorpIdCode in Temp Table
                MergeCorpProductsCls.Add_RemainingCorpIdCodes_InTempTable(sSourceServerDBName, objPhdAdoTRG);
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.MergeLogger("Error merging CorpIdCodes Table.  ", ex);
            }
            return false;
        }//end MergeCorpIdCodes

        /// <summary>
        /// Wraps Add_CorpCurrency, defined elsewhere in this class, so that its errors are logged
        /// and reported as false instead of being thrown.
        /// </summary>
        private Boolean MergeCorpCurrency(IPhdAdo objPhdAdoTRG, string sSourceServerDBName)
        {
            try
            {
                Add_CorpCurrency(sSourceServerDBName, objPhdAdoTRG);
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.MergeLogger("Error merging CorpCurrency table.  ", ex);
            }
            return false;
        }//end MergeCorpCurrency

        /// <summary>
        /// Merges Classification, RsvClass and RsvCategory by label and then the two link tables
        /// between them. At each level, labels missing from the target are appended with new sort
        /// numbers and InUse set to 0, and a source-to-target id map is built from label matches. A
        /// link row is copied only when both of its ends appear in the maps and the mapped pair is
        /// not already in the target.
        /// </summary>
        private Boolean MergeCorpClassRsvMM(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName)
        {
            string sSql = "";
            // don't have classId, categoryId or subcategoryId in the target we want to match on label so we need sort order, eg grouped PRMS, 
            // to make a connection

            sSql = "DROP TABLE IF EXISTS PhdMerge.TempMerge_Classification; CREATE TABLE PhdMerge.TempMerge_Classification(SrcClassId int, SrcClassSortNum int, TrgClassId int, TrgClassSortNum int PRIMARY KEY(SrcClassId, TrgClassId))";
            // This statement runs outside the try block, so an error here goes to the caller
            // instead of being logged and returned as false.
            phdAdoTarget.ExecuteNonQuery(sSql);

            // Sort numbers for new rows continue from the target's current maximum, one per
            // missing label, in cursor order. For example, with a max of 7 and three missing
            // labels, the new rows get 8, 9 and 10. If the target table is empty, numbering
            // starts at 1.
            sSql = @"declare	@nextItem int
                declare @nextId int;

                DROP TABLE IF EXISTS PhdMerge.TempMerge_Classification;
                CREATE TABLE PhdMerge.TempMerge_Classification (SrcClassId int, SrcClassSortNum int, TrgClassId int, TrgClassSortNum int PRIMARY KEY(SrcClassId, TrgClassId));

                DROP TABLE IF EXISTS PhdMerge.TempMerge_Category;
                CREATE TABLE PhdMerge.TempMerge_Category (SrcCategoryId int, SrcCatSortNum int, TrgCategoryId int, TrgCatSortNum int PRIMARY KEY(SrcCategoryId, TrgCategoryId));

                DROP TABLE IF EXISTS PhdMerge.TempMerge_Subcategory;
                CREATE TABLE PhdMerge.TempMerge_Subcategory(SrcSubCategoryId int, SrcSubCatSortNum int, TrgSubCategoryId int, TrgSubCatSortNum int PRIMARY KEY(SrcSubCategoryId, TrgSubCategoryId));

                -- Corp.Classification (PRMS Classification)
                set @nextItem = (select isnull(max(ClassSortNumber), 0) from Corp.Classification);

                declare SortNumCur cursor for
	                select scc.ClassificationId
	                from " + sSourceServerDBName + @"Corp.Classification scc
	                left join Corp.Classification tcc on scc.Label = tcc.Label
	                where tcc.Label is null;

                open SortNumCur;
                fetch next from SortNumCur into @nextId;
                while @@FETCH_STATUS = 0
                begin
	                set @nextItem = @nextItem + 1;

	                insert into Corp.Classification (ClassSortNumber, Abbr, Label, InUse)
	                select @nextItem, scc.Abbr, scc.Label, 0 
	                from " + sSourceServerDBName + @"Corp.Classification scc
	                where scc.ClassificationId = @nextId;

	                fetch next from SortNumCur into @nextId;
                end

                close SortNumCur;
                deallocate SortNumCur;

                insert into PhdMerge.TempMerge_Classification(SrcClassId, SrcClassSortNum, TrgClassId, TrgClassSortNum)
                select scl.ClassificationId, scl.ClassSortNumber, tcl.ClassificationId, tcl.ClassSortNumber
                from " + sSourceServerDBName + @"Corp.Classification scl
                inner join Corp.Classification tcl on scl.Label = tcl.Label;

                -- Corp.RsvClass (PRMS Category)
                set @nextItem = (select isnull(max(RsvClassSortNumber), 0) from Corp.RsvClass);

                declare SortNumCur cursor for
	                select scc.RsvClassId
	                from " + sSourceServerDBName + @"Corp.RsvClass scc
	                left join Corp.RsvClass tcc on scc.Label = tcc.Label
	                where tcc.Label is null;

                open SortNumCur;
                fetch next from SortNumCur into @nextId;
                while @@FETCH_STATUS = 0
                begin
	                set @nextItem = @nextItem + 1;

	                insert into Corp.RsvClass (RsvClassSortNumber, Abbr, Label, InUse)
	                select @nextItem, scc.Abbr, scc.Label, 0 
	                from " + sSourceServerDBName + @"Corp.RsvClass scc
	                where scc.RsvClassId = @nextId;

	                fetch next from SortNumCur into @nextId;
                end

                close SortNumCur;
                deallocate SortNumCur;

                insert into PhdMerge.TempMerge_Category
                select scl.RsvClassId, scl.RsvClassSortNumber, tcl.RsvClassId, tcl.RsvClassSortNumber
                from " + sSourceServerDBName + @"Corp.RsvClass scl
                inner join Corp.RsvClass tcl on scl.Label = tcl.Label;

                merge corp.MM_ClassToCategory as target using
                (select smm.ClassificationId, tcl.TrgClassId, smm.RsvClassId, tcat.TrgCategoryId
                from " + sSourceServerDBName + @"corp.MM_ClassToCategory smm
                inner join PhdMerge.TempMerge_Classification tcl on tcl.SrcClassId = smm.ClassificationId
                inner join PhdMerge.TempMerge_Category tcat on tcat.SrcCategoryId = smm.RsvClassId)
                as source(SrcClassId, TrgClassId, SrcCatId, TrgCatId)
                on target.ClassificationId = source.TrgClassId and target.RsvClassId = source.TrgCatId
                when not matched then
                insert (ClassificationId, RsvClassId)
                values (source.TrgClassId, source.TrgCatId);

                -- Corp.RsvCategory (PRMS Subcategory)
                set @nextItem = (select isnull(max(RsvCatSortNumber), 0) from Corp.RsvCategory);

                declare SortNumCur cursor for
	                select scc.RsvCategoryId
	                from " + sSourceServerDBName + @"Corp.RsvCategory scc
	                left join Corp.RsvCategory tcc on scc.Label = tcc.Label
	                where tcc.Label is null;

                open SortNumCur;
                fetch next from SortNumCur into @nextId;
                while @@FETCH_STATUS = 0
                begin
	                set @nextItem = @nextItem + 1;

	                insert into Corp.RsvCategory (RsvCatSortNumber, Abbr, Label, InUse)
	                select @nextItem, scc.Abbr, scc.Label, 0 
	                from " + sSourceServerDBName + @"Corp.RsvCategory scc
	                where scc.RsvCategoryId = @nextId;

	                fetch next from SortNumCur into @nextId;
                end

                close SortNumCur;
                deallocate SortNumCur;

                insert into PhdMerge.TempMerge_Subcategory(SrcSubCategoryId, SrcSubCatSortNum, TrgSubCategoryId, TrgSubCatSortNum)
                select scl.RsvCategoryId, scl.RsvCatSortNumber, tcl.RsvCategoryId, tcl.RsvCatSortNumber
                from " + sSourceServerDBName + @"Corp.RsvCategory scl
                inner join Corp.RsvCategory tcl on scl.Label = tcl.Label;

                merge corp.MM_CategoryToSubCat as target using
                (select smm.RsvClassId, tcat.TrgCategoryId, smm.RsvCategoryId, tsub.TrgSubCategoryId
                from " + sSourceServerDBName + @"corp.MM_CategoryToSubCat smm
                inner join PhdMerge.TempMerge_Category tcat on tcat.SrcCategoryId = smm.RsvClassId
                inner join PhdMerge.TempMerge_SubCategory tsub on tsub.SrcSubCategoryId = smm.RsvCategoryId)
                as source(SrcCategoryId, TrgCategoryId, SrcSubCategoryId, TrgSubCategoryId)
                on target.RsvClassId = source.TrgCategoryId and target.RsvCategoryId = source.TrgSubCategoryId
                when not matched then
                insert (RsvClassId, RsvCategoryId)
                values (source.TrgCategoryId, source.TrgSubCategoryId);
                ";

            try
            {
                // The batch declares, opens, closes and deallocates a cursor named SortNumCur
                // three times, so each deallocate must come before the next declare of the same
                // name. The link merges read maps built earlier in the same batch. For example,
                // source class 3 and target class 11, both labelled "Oil", give the pair (3, 11);
                // with source category 7 mapped to 20, the source link (3, 7) becomes target link
                // (11, 20) unless that link already exists.
                phdAdoTarget.ExecuteNonQuery(sSql);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in the batch is logged and reported as false. Statements that
                // finished before the failing one are not undone by this method.
                MergeCls.MergeLogger("Error merging Corp PRMS: ", ex);
            }
            return false;
        }
    }
}
