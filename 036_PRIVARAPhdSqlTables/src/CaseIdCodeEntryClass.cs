/*
 * Reads and writes rows of the Cases.IdCodeEntry table, where each row ties a case id and a corp
 * id code id to one value held as a date, a double or a string. Reads build a select by primary
 * key, by the case/code pair or by foreign keys, run it through the shared PhdAdoClass and merge
 * the rows into the work list. Writes turn pending structs into rows of a seven-column work table
 * and send that table in one IUD_ call, taking the generated id back on insert. Every public read
 * and write holds the per-instance lockObj. The overloads that take an IPhdAdo swap it into
 * PhdAdoClass only for that call.
 */
using System;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables {
    public class CaseIdCodeEntryClass : phdSqlBaseTable <CaseIdCodeEntryStruc> {
		
		/// <summary>
		/// Shared instance, built once through the internal parameterless constructor.
		/// </summary>
		private static readonly CaseIdCodeEntryClass instance = new CaseIdCodeEntryClass();
		
		/// <summary>
		/// When true, fillWorkStruct also reads columns 7 to 9; baseSelect returns only six
		/// columns, so extended reads need a query that yields at least ten.
		/// </summary>
		public bool ReadExtended { get; set; }
		
		/// <summary>
		/// Per-instance lock; overloads that call other locked methods re-enter it on the same
		/// thread, which the C# lock statement allows.
		/// </summary>
		private object lockObj;
		
        #region public interface
								
		public static CaseIdCodeEntryClass CaseIdCodeEntryClassInstance {			
			get { return instance; }
        }
		
		/// <summary>
		/// Each call returns a separate instance bound to dalLabel, with its own lock; the shared
		/// instance is left untouched.
		/// </summary>
		public static CaseIdCodeEntryClass CaseIdCodeEntryClassNewInstance(string dalLabel) {
			return new CaseIdCodeEntryClass(dalLabel);	
		}
		
		public int NextInsertedId { get { return WorkList.NextInsertedId; } }
		
		// constructors
		internal CaseIdCodeEntryClass() {					  
			setupSqlStatements();	
			lockObj = new object();
        }
		
		internal CaseIdCodeEntryClass(string dalLabel):base(dalLabel) {						
			setupSqlStatements();
			lockObj = new object();
        }
		
		// methods		
		public override phdBaseListCl <CaseIdCodeEntryStruc> getAll() {			
			// The cleared struc goes through buildPkWhereClause, so the result depends on the id
			// Clear leaves: a negative id gives no key condition, while zero or more filters on
			// that id.
			CaseIdCodeEntryStruc p = new CaseIdCodeEntryStruc();			
			p.Clear();   
			return getByPk(p);
        }
		
        public virtual phdBaseListCl <CaseIdCodeEntryStruc> getById(CaseIdCodeEntryStruc struc) {
            return getByPk(struc);
        }
		
		public override phdBaseListCl <CaseIdCodeEntryStruc> getByPk(CaseIdCodeEntryStruc struc) {
            phdBaseListCl <CaseIdCodeEntryStruc> retList = new phdBaseListCl <CaseIdCodeEntryStruc>();
            lock (lockObj) {
                // Parameters left from an earlier query are dropped before the new statement is
                // built.
                PhdAdoClass.clearParameters();
                buildPkSelectStatement(buildPkWhereClause(struc));
                try {
                    BaseExecuteReader(retList);
                    MergeLists(retList);
                } catch (PhdDbException e) {
                    // The rethrown exception carries only the message, not the original exception.
                    throw new PhdDbException(e.Message);
                }
            }
			return retList;						
		}
		
		public virtual phdBaseListCl <CaseIdCodeEntryStruc> getByPk(CaseIdCodeEntryStruc struc, string orderBy) {
			phdBaseListCl <CaseIdCodeEntryStruc> retList;
			lock(lockObj) {
				// TempOrderBy is set for the inner call and reset afterwards inside the same lock,
				// so other callers of this instance never see it.
				TempOrderBy = orderBy;
				retList = getByPk(struc);
				TempOrderBy = string.Empty;
			}
			return retList;
		}
		
        /// <summary>
        /// Returns a cleared struc with only the key set, ready for getById or getByPk.
        /// </summary>
        public virtual CaseIdCodeEntryStruc primePkFields (int inCaseIdCodeEntryId) {
            CaseIdCodeEntryStruc dbExtStruc = new CaseIdCodeEntryStruc();
            dbExtStruc.Clear();
            dbExtStruc.CaseIdCodeEntryId = inCaseIdCodeEntryId;			
			return dbExtStruc;			
        }
		
		public override phdBaseListCl <CaseIdCodeEntryStruc> getByCluster(CaseIdCodeEntryStruc struc) {
			phdBaseListCl <CaseIdCodeEntryStruc> retList = new phdBaseListCl <CaseIdCodeEntryStruc>();
            lock (lockObj) {
                PhdAdoClass.clearParameters();
                buildClusterSelectStatement(buildClusterWhereClause(struc));
                try {
                    BaseExecuteReader(retList);
                    MergeLists(retList);
                } catch (PhdDbException e) {
                    throw new PhdDbException(e.Message);
                }
            }
			return retList;			
		}
		
		/// <summary>
		/// Runs the cluster query on the caller's ado; the finally block puts the previous
		/// PhdAdoClass back even when the query fails.
		/// </summary>
		internal virtual phdBaseListCl <CaseIdCodeEntryStruc> getByCluster(IPhdAdo ado, CaseIdCodeEntryStruc struc) {
			lock(lockObj) {
			IPhdAdo tempAdo = PhdAdoClass;
			PhdAdoClass = ado;
			phdBaseListCl <CaseIdCodeEntryStruc> retList;
			try {
				retList = getByCluster(struc);
			} finally {
				PhdAdoClass = tempAdo;
			}
			return retList;			
			}
		}
		
		/// <summary>
		/// Consumes a reader that has already been executed; the ado is swapped in because
		/// fillWorkStruct reads from PhdAdoClass, and each row enters WorkList through AddFromRead.
		/// </summary>
		internal void readRows(IPhdAdo ado) {
			lock(lockObj) {				
				IPhdAdo tempAdo = PhdAdoClass;
				
				PhdAdoClass = ado;
				try {
				while (ado.Read()) {
					fillWorkStruct();
					WorkList.AddFromRead(workStruct);
                }		
				} finally {
					PhdAdoClass = tempAdo;
				}
			}
		}
		
		
		public virtual phdBaseListCl <CaseIdCodeEntryStruc> getByCluster(CaseIdCodeEntryStruc struc, string orderBy) {
			phdBaseListCl <CaseIdCodeEntryStruc> retList;
			lock(lockObj) {
				TempOrderBy = orderBy;
				retList = getByCluster(struc);
				TempOrderBy = string.Empty;
			}
			return retList;
		}
		
        /// <summary>
        /// Only ids above zero become filters, so passing 0 for one drops that condition; for
        /// example (12, 0) selects every entry of case 12.
        /// </summary>
        public virtual CaseIdCodeEntryStruc primeClusterFields (int inCaseCaseId, int inCorpIdCodeId) {
            CaseIdCodeEntryStruc dbExtStruc = new CaseIdCodeEntryStruc();
            dbExtStruc.Clear();
            dbExtStruc.CaseCaseId = inCaseCaseId;
            dbExtStruc.CorpIdCodeId = inCorpIdCodeId;			
			return dbExtStruc;			
        }
		
        public virtual phdBaseListCl <CaseIdCodeEntryStruc> getByFk(CaseIdCodeEntryStruc struc) {
			phdBaseListCl <CaseIdCodeEntryStruc> retList = new phdBaseListCl <CaseIdCodeEntryStruc>();
            lock (lockObj) {
                StringBuilder sb = new StringBuilder();
                PhdAdoClass.clearParameters();
                ClearAll();
                // Fills sb with the foreign key conditions and also appends those column names to
                // TempOrderBy.
                addFkToWhereClause(sb, struc);
                buildFkSelect(sb);
                try {
                    BaseExecuteReader(retList);
                    MergeLists(retList);
                } catch (Exception e) {
                    throw new Exception(e.Message);
                }
                // Clears TempOrderBy, including the column names that addFkToWhereClause appended.
                TempOrderBy = string.Empty;
            }
			return retList;
        }
		
		public virtual phdBaseListCl <CaseIdCodeEntryStruc> getByFk(CaseIdCodeEntryStruc struc, string orderBy) {
			phdBaseListCl <CaseIdCodeEntryStruc> retList;
			lock(lockObj) {
				TempOrderBy = orderBy;
				retList = getByFk(struc);				
				TempOrderBy = string.Empty;
			}
			return retList;
        }
		
		public override CaseIdCodeEntryStruc setById(CaseIdCodeEntryStruc struc) {
			bool createConnection = false;			
			CaseIdCodeEntryStruc retStruc = new CaseIdCodeEntryStruc(); 
			
			string sqlFunction = "IUD_CaseIdCodeEntryTable";				
			lock(lockObj) { 						   	
#region setCommonCode_1 Reusable			
				try {					
					// The connection is opened only if it is not already open; createConnection
					// records this so that finally closes only a connection opened here.
					if (PhdAdoClass.State != ConnectionState.Open) {
						PhdAdoClass.openConnection();
						createConnection = true;
					}
					
					// The work table is emptied first so that it holds only this struc's row.
					PhdAdoClass.ClearRows();					
					// A Clean struc, or one whose CorpIdCodeType is not String, Double or
					// DateTime, adds no row.
					addRowToIUDTable(struc);					
				
					// An insert goes through IUD_TableWithId, whose returned id is kept in
					// LastAutoInc; other statuses go through IUD_Table.
					if (struc.Status == RecordStatus.Insert) {																										
						LastAutoInc = PhdAdoClass.IUD_TableWithId("IUD_CaseIdCodeEntry", sqlFunction);																								
					} else {
						PhdAdoClass.IUD_Table("IUD_CaseIdCodeEntry", sqlFunction);						
					}
											
					// Only an insert gets the new id; the returned struc is marked Clean, so
					// addRowToIUDTable skips it on a later save.
					retStruc = struc;
					if (struc.Status == RecordStatus.Insert) {						
						retStruc.CaseIdCodeEntryId = LastAutoInc;
                    }
					retStruc.Status = RecordStatus.Clean;					
					
				} catch (PhdDbException e) {
					throw new PhdDbException(e.Message);
				} finally {
					if (createConnection) {
						PhdAdoClass.closeConnection();						
                    } 
                }
#endregion setCommonCode_1 Reusable				
            }							
			return retStruc;			
        }	
		
		/// <summary>
		/// Runs the write on the caller's ado with "inTable" as the table parameter, but builds the
		/// row in this instance's PhdAdoClass.WorkTable. No connection is opened or closed here, so
		/// the caller's ado must already be usable.
		/// </summary>
		internal virtual CaseIdCodeEntryStruc setById(IPhdAdo ado, CaseIdCodeEntryStruc struc) {
			CaseIdCodeEntryStruc retStruc = new CaseIdCodeEntryStruc(); 						
			
			lock(lockObj) { 						   	
				try {					
					PhdAdoClass.ClearRows();					
					addRowToIUDTable(struc);					
					
					if (struc.Status == RecordStatus.Insert) {																										
						LastAutoInc = ado.IUD_TableWithId("IUD_CaseIdCodeEntry", "inTable", PhdAdoClass.WorkTable);																								
					} else {						
						ado.IUD_Table("IUD_CaseIdCodeEntry", "inTable", PhdAdoClass.WorkTable, true);						
					}
						
					retStruc = struc;
					if (struc.Status == RecordStatus.Insert) {						
						retStruc.CaseIdCodeEntryId = LastAutoInc;
                    }
					retStruc.Status = RecordStatus.Clean;	
					
				} catch (PhdDbException e) {
					throw new PhdDbException(e.Message);
                }		
			}							
			return retStruc;
        }
		
		/// <summary>
		/// Sends every pending change of the work list in a single IUD_CaseIdCodeEntry call,
		/// opening and closing the connection only when it was not already open.
		/// </summary>
		public override void setAll() {
			bool createConnection = false;								
			string sqlFunction = "IUD_CaseIdCodeEntry";
			
			lock(lockObj) { 						   				
#region setAllCommon Reusable
				try {
					if (PhdAdoClass.State != ConnectionState.Open) {
						PhdAdoClass.openConnection();
						createConnection = true;
                    }																					
					
					PhdAdoClass.ClearRows();						
				
					// Clean rows need no write, and rows marked Delete are skipped here because
					// they are sent from DeletedList below.
					for (int i = 0; i < workList.Count; i++) {						
						if (workList[i].Status != RecordStatus.Delete)	{							
							if (workList[i].Status != RecordStatus.Clean) {	
								addRowToIUDTable(workList[i]);																	
							}
						}
                    }																	
					
					// DeletedList is filled by ListChangeEventHandler when a struc's status
					// becomes Delete.
					for (int i = 0; i < WorkList.DeletedList.Count; i++) {
						addRowToIUDTable(workList.DeletedList[i]);
					}
					
                    PhdAdoClass.IUD_Table("IUD_CaseIdCodeEntry", sqlFunction);												
					
				} catch (PhdDbException e) {			
					// The transaction error flag is set before rethrowing, so the surrounding unit
					// of work can see the failure.
					PhdAdoClass.TransactionError = true;								
					throw new PhdDbException(e.Message);
				} finally {			
					if (createConnection) {
						PhdAdoClass.closeConnection();						
                    }
                }
#endregion setAllCommon Reusable				
            }												
        }		
#endregion public interface


#region private implementation
		
		/// <summary>
		/// Builds one seven-value row in schema order, with the status last in RowAction, and only
		/// the value column matching CorpIdCodeType filled. For example, a Double entry with
		/// DoubleValue 3.5 gives {id, case, code, DBNull, 3.5, DBNull, status}.
		/// </summary>
		protected void addRowToIUDTable(CaseIdCodeEntryStruc struc) {
			if (struc.Status == RecordStatus.Clean) {
                return;
            }
			
			// Inserts pass 0 as the autoColNumber, which is the position of CaseIdCodeEntryId in
			// the schema.
			if (struc.Status == RecordStatus.Insert) {
                switch (struc.CorpIdCodeType) {
                    default:
                        return;
                    case PhdVariantType.String:
                        addRowToTable(new object[] {struc.CaseIdCodeEntryId,struc.CaseCaseId,struc.CorpIdCodeId,DBNull.Value,DBNull.Value,struc.StringValue, struc.Status}, 0);
                        return;
                    case PhdVariantType.Double:
                        addRowToTable(new object[] {struc.CaseIdCodeEntryId,struc.CaseCaseId,struc.CorpIdCodeId,DBNull.Value,struc.DoubleValue,DBNull.Value, struc.Status}, 0);
                        return;
                    case PhdVariantType.DateTime:
                        addRowToTable(new object[] {struc.CaseIdCodeEntryId,struc.CaseCaseId,struc.CorpIdCodeId,struc.DateValue,DBNull.Value,DBNull.Value, struc.Status}, 0);                    
                        return;                                                            
                }			
            }
						
            // Updates and deletes add the same row shape without an auto column.
            switch (struc.CorpIdCodeType) {
                default:
                    return;
                case PhdVariantType.String:
                    addRowToTable(new object[] {struc.CaseIdCodeEntryId,struc.CaseCaseId,struc.CorpIdCodeId,DBNull.Value,DBNull.Value,struc.StringValue, struc.Status});
                    return;
                case PhdVariantType.Double:
                    addRowToTable(new object[] {struc.CaseIdCodeEntryId,struc.CaseCaseId,struc.CorpIdCodeId,DBNull.Value,struc.DoubleValue,DBNull.Value, struc.Status});
                    return;
                case PhdVariantType.DateTime:
                    addRowToTable(new object[] {struc.CaseIdCodeEntryId,struc.CaseCaseId,struc.CorpIdCodeId,struc.DateValue,DBNull.Value,DBNull.Value, struc.Status});                    
                    return;                                                            
            }			
        }		
				
		/// <summary>
		/// An id of zero or more adds a key condition, and a negative id adds nothing. A non-empty
		/// result is wrapped in parentheses.
		/// </summary>
		private string buildPkWhereClause(CaseIdCodeEntryStruc struc) {
			StringBuilder sqlStr = new StringBuilder();						
			if (struc.CaseIdCodeEntryId >= 0 ) {		 
				addFieldToWhereClause <int> ("CaseIdCodeEntryId",sqlStr, struc.CaseIdCodeEntryId);
            }				
						
			if (sqlStr.Length > 0) {
                return " (" + sqlStr.ToString() + ") ";
            } else {
                return string.Empty;
            }			
        }
		
		/// <summary>
		/// Each id adds a condition only when it is above zero; if both are zero, an empty string
		/// comes back.
		/// </summary>
		private string buildClusterWhereClause(CaseIdCodeEntryStruc struc) {
			StringBuilder sqlStr = new StringBuilder();						
			if (struc.CaseCaseId > 0) {		 
				addFieldToWhereClause <int> ("CaseCaseId",sqlStr, struc.CaseCaseId);
            }
			if (struc.CorpIdCodeId > 0) {		 
				addFieldToWhereClause <int> ("CorpIdCodeId",sqlStr, struc.CorpIdCodeId);
            }			
			
			if (sqlStr.Length > 0) {
                return " (" + sqlStr.ToString() + ") ";
            } else {
                return string.Empty;
            }			
        }
				
		private void buildFkSelect(StringBuilder sb) {
            // A builder holding more than one character counts as a where clause. Both branches
            // order by DefaultOrderBy.
            if (sb.Length > 1) {
                SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
            } else {
                SqlStr = baseSelect + DefaultOrderBy;
            }						
        }
						
		/// <summary>
		/// Each id above zero adds a condition and appends its column to TempOrderBy. For example,
		/// TempOrderBy "Label " with CaseCaseId 5 becomes "Label, CaseCaseId".
		/// </summary>
		protected virtual void addFkToWhereClause(StringBuilder sb, CaseIdCodeEntryStruc struc) {			
			if (struc.CaseCaseId > 0) {
				addFieldToWhereClause <int> ("CaseCaseId", sb, struc.CaseCaseId);
                if (TempOrderBy.Length > 0) {
                    TempOrderBy = TempOrderBy.Trim() + ", " + "CaseCaseId";
                } else {
                    TempOrderBy = "CaseCaseId";
                }
            }
			if (struc.CorpIdCodeId > 0) {
				addFieldToWhereClause <int> ("CorpIdCodeId", sb, struc.CorpIdCodeId);
                if (TempOrderBy.Length > 0) {
                    TempOrderBy = TempOrderBy.Trim() + ", " + "CorpIdCodeId";
                } else {
                    TempOrderBy = "CorpIdCodeId";
                }
			}
        }
		
		// setup sql statements
		private void setupSqlStatements() {
            TableId = TableIdCl.TableId("CaseIdCodeEntry");
			TableName = "CaseIdCodeEntry";						
			baseSelect = @"select CaseIdCodeEntryId, CaseCaseId, CorpIdCodeId,
                  DateValue, DoubleValue, StringValue
           from Cases.IdCodeEntry";													 			
			
			DefaultOrderBy = " order by CaseCaseId, CorpIdCodeId";
			PkDefaultOrderBy = " order by " + "CaseIdCodeEntryId";						
															
			// Parameter names @InCaseIdCodeEntryId, @StartCaseIdCodeEntryId and
			// @EndCaseIdCodeEntryId must match whatever code binds these clauses.
			defaultWhere = @"  where (" + "CaseIdCodeEntryId = @InCaseIdCodeEntryId)";
			
			defaultRange = @" where (" + "CaseIdCodeEntryId >= @StartCaseIdCodeEntryId and " + "CaseIdCodeEntryId <= @EndCaseIdCodeEntryId)";
			
			// The row-level SQL strings stay empty; the write paths shown use the IUD_ calls
			// instead.
			InsertRowsSql = string.Empty;
			UpdateRowsSql = string.Empty;
			DeleteRowsSql = string.Empty;				
									
			// The schema is built last, after TableName has been set.
			buildTableSchema();			
        }
				
		protected override void fillWorkStruct() {			
			// Column indices follow the column order of baseSelect.
			workStruct.CaseIdCodeEntryId = PhdAdoClass.GetInt32(0);
			workStruct.CaseCaseId = PhdAdoClass.GetInt32(1);
			workStruct.CorpIdCodeId = PhdAdoClass.GetInt32(2);
			workStruct.DateValue = PhdAdoClass.GetDateTime(3);
			workStruct.DoubleValue = PhdAdoClass.GetDouble(4);
			// StringValue is trimmed when read, so trailing spaces from the database never reach
			// the struc.
			workStruct.StringValue = PhdAdoClass.GetString(5).Trim();
            
            if (ReadExtended) {
                // Index 6 is not read; the extended fields come from indices 7, 8 and 9.
                workStruct.CorpIdCodeType = (PhdVariantType)PhdAdoClass.GetInt32(7);
                workStruct.CorpIdCodeLabel = PhdAdoClass.GetString(8).Trim();
                workStruct.GroupLabel = PhdAdoClass.GetString(9).Trim();
            }
        }
				
		// Structure event handlers
		
		protected override void ListAddEventHandler(object sender, CaseIdCodeEntryStruc data) {
            // New structs take the list's next inserted id before the change event fires.
            data.NextInsertedId = workList.NextInsertedId;
			PhdDbEventArgs <CaseIdCodeEntryStruc> args = new PhdDbEventArgs <CaseIdCodeEntryStruc>(data, "CaseIdCodeEntryList");
			evMgr.Fire(CaseIdCodeEntryEvEnum.CaseIdCodeEntryListChanged, this, args);
			workList.ListDirty = true;
		}
		protected override void ListChangeEventHandler(object sender, CaseIdCodeEntryStruc data) {
			PhdDbEventArgs <CaseIdCodeEntryStruc> args = new PhdDbEventArgs <CaseIdCodeEntryStruc>(data, "CaseIdCodeEntryList");
			evMgr.Fire(CaseIdCodeEntryEvEnum.CaseIdCodeEntryListChanged, this, args);
			// Moving a deleted struc to DeletedList is what lets setAll send its delete.
			if (data.Status == RecordStatus.Delete) {
				WorkList.saveToDeleted(data);
			}
			workList.ListDirty = true;
		}
		protected override void ListDeleteEventHandler(object sender, CaseIdCodeEntryStruc data) {				
			PhdDbEventArgs <CaseIdCodeEntryStruc> args = new PhdDbEventArgs <CaseIdCodeEntryStruc>(data, "CaseIdCodeEntryList");
			// Fires the Deleted event rather than Changed; the list is marked dirty as well.
			evMgr.Fire(CaseIdCodeEntryEvEnum.CaseIdCodeEntryListDeleted, this, args);
			workList.ListDirty = true;
			}
		/// <summary>
		/// These helpers build rows of six or fewer values with no RowAction, unlike the
		/// seven-value rows from addRowToIUDTable.
		/// </summary>
		protected void addDeleteToRowTable(CaseIdCodeEntryStruc struc) {
			addRowToTable(new object[] {struc.CaseIdCodeEntryId});
        }
		protected void addInsertRowToTable(CaseIdCodeEntryStruc struc, int autoColNumber) {
			addRowToTable(new object[] {struc.CaseIdCodeEntryId,struc.CaseCaseId,struc.CorpIdCodeId,struc.DateValue,struc.DoubleValue,struc.StringValue}, autoColNumber);
        }
		protected void addRowToTable(CaseIdCodeEntryStruc struc) {
			addRowToTable(new object[] {struc.CaseIdCodeEntryId,struc.CaseCaseId,struc.CorpIdCodeId,struc.DateValue,struc.DoubleValue,struc.StringValue});				
        }
		
		/// <summary>
		/// The seven columns must stay in the same order as the object arrays built in
		/// addRowToIUDTable.
		/// </summary>
		protected void buildTableSchema() {
			createDataTable("CaseIdCodeEntry");
					buildTableSchema("CaseIdCodeEntryId", "int", true);
					buildTableSchema("CaseCaseId", "int");
					buildTableSchema("CorpIdCodeId", "int");
					buildTableSchema("DateValue", "DateTime");
					buildTableSchema("DoubleValue", "double");
					buildTableSchema("StringValue", "string");
					buildTableSchema("RowAction", "int");
        }
		
		/// <summary>
		/// Always opens and always closes the connection, whatever its state was before the call.
		/// </summary>
		public void ImportData() {
			try {
				PhdAdoClass.openConnection();
				PhdAdoClass.ImportTable(TableName, @"dbo.import_CaseIdCodeEntry");
			} catch (PhdDbException e) {
				throw new PhdDbException(e.Message);
			} finally { 
				PhdAdoClass.closeConnection();
			}
		}
						
#endregion private implementation
	}			
}
