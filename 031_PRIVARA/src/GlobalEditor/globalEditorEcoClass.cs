/*
 * Updates economic settings by calling GlbEdit stored procedures with the global editor's temp
 * table name: case life, start and kill link dates, and extended or minimum life. Each public
 * method creates a DAL under the shared label, sets a procedure and its parameters, then calls
 * execQuery. execQuery opens the connection and runs the procedure asynchronously without a
 * transaction; it then closes the connection and destroys the DAL. The two date setters share
 * readLinkDate and setupLinkDateCall and differ only in the column label they pass.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace PRIVARA.GlobalEditor {
    using Constants;
    using Common;
    using PhdSql.Tables.Corp;
    using PhdSql.Framework.Dal;
    using PhdSql.CreateDal;

    public class GlobalEditorEcoClass {
	    private IPhdAdo ado;
        private const string DalLabel = "GEEcoCall";
	
	    public void SetCaseLife(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {	   
	        var conn = phdSqlDalCl.GetDefaultConnStr();
	        ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
	
	        ado.clearParameters();
	        ado.AddInputParameter("tName", glbEditor.TempTableName);
	        ado.AddInputParameter("inCaseLifeId", option.GeActionSteps[0].StepResult.ItemId);
	        ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
	        ado.AddInputParameter("inAppId", TableIdCl.AppId);
	        ado.CmdType = CommandType.StoredProcedure;
	        ado.CmdText = "glbEdit.updateCaseEco";
	
            execQuery();	        
        }
	
	    public void setKillDate(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
	        var conn = phdSqlDalCl.GetDefaultConnStr();
	        ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
	        // The DAL must exist before setupLinkDateCall, which writes its parameters into the
	        // ado field.
	        var ld = readLinkDate(option.GeActionSteps[0].StepResult);
	        setupLinkDateCall(glbEditor.TempTableName, ld, "KillDateLinkId");
	        execQuery();	        
        }

	    public void SetStartDate(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) {
            var conn = phdSqlDalCl.GetDefaultConnStr();
	        ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
	        var ld = readLinkDate(option.GeActionSteps[0].StepResult);
	        setupLinkDateCall(glbEditor.TempTableName, ld, "StartDateLinkId");
	        execQuery();	        
        }
	    
	    public void SetExtendedLife(StandardEditorOption option, GlobalEditors glbEditor, BackgroundWorker bg) { 
            var conn = phdSqlDalCl.GetDefaultConnStr();
	        ado = phdSqlDalCl.CreatePhdSqlDal(DalLabel, conn);
	        ado.clearParameters();
            ado.AddInputParameter("tName", glbEditor.TempTableName);
	        // Only the exact label "Extended Life" sends 0. Any other label sends 1.
	        if (option.Label == "Extended Life") {
                ado.AddInputParameter("@inExtOrMin", 0);
	        }
            else {
                ado.AddInputParameter("@inExtOrMin", 1);
            }
            // The text is cut at its first '.' before parsing. For example, a value that reads
            // "12.75" becomes 12 and "-3.9" becomes -3, while an empty or non-numeric value sends
            // 0.
            var myLifeVal = System.Convert.ToString(option.GeActionSteps[0].StepResult.ItemValue);
            var pos = myLifeVal.IndexOf('.');
            if (pos >= 0) {
                myLifeVal = myLifeVal.Substring(0, pos);
            }
            if (int.TryParse(myLifeVal, out var lifeVal)) {
                ado.AddInputParameter("inLifeValue", lifeVal);
            }
            else {
                ado.AddInputParameter("inLifeValue", 0);
            }            
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.setExtMinLife";
	        execQuery();
	    }
	
	    /// <summary>
	    /// A null step result gives a cleared struct with the fixed date and Link_Seg type shown.
	    /// Otherwise the step's value must be a CorpLinkDateStruc, or the cast throws.
	    /// </summary>
	    private CorpLinkDateStruc readLinkDate(GeStepItem item) {
	        CorpLinkDateStruc ld;
            if (item == null) {
	            ld = new CorpLinkDateStruc();
	            ld.Clear();
	            ld.LinkDate = new DateTime(1799, 12, 31);
	            ld.LinkType = Link_DatesEnum.Link_Seg;
            }
            else {
                ld = (CorpLinkDateStruc) item.ItemValue;
            }
            return ld;
        }

        /// <summary>
        /// Sends every link-date field plus the column label. One procedure serves both dates,
        /// which differ only by inColumnLabel.
        /// </summary>
        private void setupLinkDateCall(string tName, CorpLinkDateStruc ld, string ldTypeLabel) {
	        ado.clearParameters();
	        ado.AddInputParameter("tName", tName);
	        ado.AddInputParameter("inCaseId", ld.CaseCaseId);
	        ado.AddInputParameter("LinkDate", ld.LinkDate);
	        ado.AddInputParameter("LinkType", (int) ld.LinkType);
	        ado.AddInputParameter("OffSet", ld.Offset);
	        ado.AddInputParameter("ProductId", ld.ProductId);
	        ado.AddInputParameter("LinkSegment", ld.LinkSegment);
	        ado.AddInputParameter("CumVal", ld.CumVal);
            ado.AddInputParameter("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter("inColumnLabel", ldTypeLabel);
	        ado.AddInputParameter("inAppId", TableIdCl.AppId);	
	        ado.CmdType = CommandType.StoredProcedure;
	        ado.CmdText = "GlbEdit.setStartKillDate";	        
        }

	    /// <summary>
	    /// There is no transaction here, unlike in the delete and copy classes. The DAL is
	    /// destroyed only after a successful run, because an exception leaves before that line.
	    /// </summary>
	    private void execQuery() {
	        try {
	            ado.openConnection();
	            ado.AsyncNonQuery();
            }
	        catch (Exception e){
	            throw new Exception(e.ExceptionInfo(true));
	        }
	        finally {
	            if (ado.State != ConnectionState.Closed)
	                ado.closeConnection();
	        }
            PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal(DalLabel);
        }
	}
}
