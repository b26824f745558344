/*
 * Loads and saves case-level overrides of static variables defined on model cash templates,
 * through stored procedures on an IPhdAdo connection. The readers run a procedure that returns two
 * result sets. In the first, each group of rows sharing a model deck id becomes one
 * CaseOverStaticVarStruc holding model segments. In the second, each override row is matched to
 * one of those structs by cash template id and label and appended as an override segment.
 * PrimeOrdinals must run after each ExecuteReader and again after NextResultSet, because every
 * Fill helper reads column positions from static members of CaseOverStaticConst. WriteOverrides
 * pushes edits back, either by copying the whole list or by routing each struct by its
 * RecordStatus to delete, insert or segment-update procedures, which all load the shared segTable
 * first.
 */
using System;
using System.Data;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
	/// <summary>
	/// Holds two working lists of static variable structs, one public and one internal for display,
	/// plus a reusable table-valued parameter and an id generator used when new rows are staged.
	/// </summary>
	public class CaseOverStaticVarClass
	{
		/// <summary>
		/// When true, WriteOverrides replaces every case override with a copy of the current list
		/// instead of applying per-record changes; it is reset to false at both successful exits of
		/// WriteOverrides.
		/// </summary>
		public  bool copyFromSb; // designates conditional copying from the Static Variable Table
		/// <summary>
		/// WriteOverrides tests its own parameter of the same name, not this field, when choosing
		/// the copy path.
		/// </summary>
		public  bool rfCompleted;// designates conditional copying necessary when ref case is completed.

        /// <summary>
        /// Single DataTable reused as the "cases.ModelDeckSegmentType" table parameter;
        /// FillSegmentTable clears and refills it before every write, so its rows belong only to
        /// the most recent call.
        /// </summary>
        private DataTable segTable;
		/// <summary>
		/// Supplies ids for newly staged override models and segments in CopyModelToCase and
		/// FillSegmentTable; it is built once per instance, so values keep advancing across calls.
		/// </summary>
		private SequenceGenerator sg;

		/// <summary>
		/// Main list read by ReadCaseOverVariables(scenId, caseId), ReadCaseOverVariablesAlternate
		/// and readStaticVariableOnly, and written by WriteOverrides.
		/// </summary>
		public phdBaseListCl<CaseOverStaticVarStruc> staticVariables;
		/// <summary>
		/// Filled only by the three-argument ReadCaseOverVariables and created there on first use,
		/// so it is null until that method runs.
		/// </summary>
		internal phdBaseListCl<CaseOverStaticVarStruc> displayStaticVariables;

		private IPhdAdo ado;

		/// <summary>
		/// staticVariables and segTable are created here, so the readers that call Clear or
		/// AddFromRead on staticVariables and the writers that fill segTable can run right after
		/// construction.
		/// </summary>
		public CaseOverStaticVarClass( IPhdAdo ado )
		{
			this.ado = ado;

			staticVariables = new phdBaseListCl<CaseOverStaticVarStruc>();
			CreateSegmentTable();
			sg = new SequenceGenerator( -1, -1 );
		}

		#region Read new model static variable when variables added to Db but not in existing Case
		/// <summary>
		/// Reads one model static variable for the current user's scenario and case; every returned
		/// row is added as a model segment to a single struct, with no grouping by model id. If the
		/// procedure returns no rows, the freshly constructed struct is returned as is.
		/// </summary>
		public CaseOverStaticVarStruc readNewModelStaticVar( int modelcashTemplateId, int corpStaticVariableId, int qualifierId=0 )
		{
			bool bRead = false;
			bool bOpened = false;

			CaseOverStaticVarStruc struc = new CaseOverStaticVarStruc();

			ado.clearParameters();
			ado.AddInputParameter<int>( "inScenId", CurrentUserClass.Instance.ScenarioId );
			ado.AddInputParameter<int>( "inCaseId", CurrentUserClass.Instance.CurrentCaseId );
			ado.AddInputParameter<int>( "inmodelId", modelcashTemplateId );
			ado.AddInputParameter<int>( "inCorpSvarId", corpStaticVariableId);
			ado.AddInputParameter<int>( "inqualifierId", qualifierId);

			ado.CmdType = CommandType.StoredProcedure;
			ado.CmdText = "cases.readNewModelStaticVar";

			try
			{
				// The connection is closed in finally only if this call opened it, so a caller
				// that already holds an open connection keeps it open.
				if ( ado.State != ConnectionState.Open )
				{
					ado.openConnection();
					bOpened = true;
				}

				ado.ExecuteReader();
				// Column positions must be primed after the reader exists and before the first row
				// is read, since fillWorkStruc and FillModelSegments index columns by those
				// positions.
				PrimeOrdinals();
				bRead = ado.Read();

				if ( bRead )
				{
					// The header fields come from the first row only; every row, including the
					// first, then contributes one model segment.
					struc = fillWorkStruc();

					while ( bRead )
					{
						CaseOverSegments seg = FillModelSegments();

						struc.ModelSegments.Add( seg );
						bRead = ado.Read();
					}

				}

			}
			catch ( Exception exc )
			{
				// Any failure, including a missing column in PrimeOrdinals, surfaces as this
				// wrapper with the original exception kept as inner exception.
				throw new Exception( "Unable to locate the newly added Model Static Variable.", exc );
			}
			finally
			{
				if ( bOpened )
				{
					ado.closeConnection();
				}
			}

			return struc;
		}

		#endregion

		#region copy case Overides to another model
		/// <summary>
		/// Drops the current list contents and rereads the overrides for the given scenario, case
		/// and qualifier into the same list object, which is also returned.
		/// </summary>
		public phdBaseListCl<CaseOverStaticVarStruc> copyCaseOverVariables( int scenId, int caseId, int qualifierId)
		{
			// clear staticVariables of the entire list, mark them for deletion.

			if ( staticVariables == null )
			{
				staticVariables = new phdBaseListCl<CaseOverStaticVarStruc>();
			}
			else
			{
				// ReadCaseOverVariablesAlternate appends without clearing, so the old entries must
				// be removed first or the reread rows would be added after them.
				markForDeletion();
			}

			
			ReadCaseOverVariablesAlternate( scenId, caseId, qualifierId);

			return staticVariables;
		}

		/// <summary>
		/// Walks from the end so each RemoveAt only shifts entries already visited; the Delete
		/// status is set on each record just before it leaves the list, and the list ends empty.
		/// </summary>
		private void markForDeletion()
		{
			// mark records for deletion

			for( int i = this.staticVariables.Count-1; i >= 0; i-- )
			{
				this.staticVariables[i].Status = RecordStatus.Delete;
				this.staticVariables.RemoveAt( i );
			}
		}

		#endregion

		// for charge analyiss only
		public phdBaseListCl<CaseOverStaticVarStruc> readStaticVariableOnly(int cashTemplateId, int scenarioId, int caseId)
		{
			CaseOverStaticVarStruc struc = null;

			bool bRead = false;
			bool bOpened = false;

			int tempModelId;
			// Despite the name, this tracks the last model deck id seen, so consecutive first-set
			// rows with the same model deck id go into one struct.
			int lastSvarId = -1;

            CaseOverStaticVarStruc workStruc = new CaseOverStaticVarStruc();

			ado.clearParameters();
			ado.AddInputParameter<int>( "incashTemplateId", cashTemplateId );
			ado.AddInputParameter<int>( "inScenId", scenarioId );
			ado.AddInputParameter<int>( "inCaseId", caseId );
			ado.AddInputParameter<int>( "inQualifierId", 0 );

			ado.CmdType = CommandType.StoredProcedure;
			ado.CmdText = "cases.ReadCaseOverrideStaticVarOnly";

			try
			{
				staticVariables.Clear();
				bOpened = OpenConn( false );
				ado.ExecuteReader();
				PrimeOrdinals();

				bRead = ado.Read();

				while ( bRead )
				{
					// Rows of the first set must arrive grouped by model deck id; for ids 7, 7, 9
					// this produces two structs, the first holding two model segments and the
					// second one.
					tempModelId = ado.GetInt32( CaseOverStaticConst.ModelDeckIdPos );

					if ( tempModelId != lastSvarId )
					{
						struc = fillWorkStruc();

						staticVariables.AddFromRead( struc );
						lastSvarId = tempModelId;
					}

					CaseOverSegments seg = FillModelSegments();
					// struc always refers to the struct created for the current model deck group,
					// because a new group is detected before any segment is added.
					struc.ModelSegments.Add( seg );

					bRead = ado.Read();
				}

				// The second result set holds the case override rows; without it the structs keep
				// only their model data.
				if ( ado.NextResultSet() )
				{
					// read the case over data

					PrimeOrdinals( false );
					// Re-priming with false loads the override column positions and overwrites the
					// shared ModelCashTemplateIdPos and CorpStaticVariableIdPos with this set's
					// positions.
					bRead = ado.Read();

					// read through the second result set.

					while ( bRead )
					{
						int resIndx = -1;

						// Linear search for the struct with the same cash template id and label as
						// the current row; the first match wins, and the row's key is reread on
						// each pass although it does not change within the search.
						for ( int j = 0; j < staticVariables.Count; j++ )
						{
							// need variable label and model Cash Template ids to be unique, not variable id. Duplicated variable ids, but not labels.
							// the variable id is from a list generee for a sintance of a view before a case is even constructed. duplicate values with different
							// contents can be returned if the property is defined in diferent groups.

							workStruc.StaticVariableLabel = ado.GetString( CaseOverStaticConst.CaseOverValuePos + 1).Trim();
							workStruc.ModelCashTemplateId = ado.GetInt32( CaseOverStaticConst.ModelCashTemplateIdPos );
							workStruc.StaticVariableId = ado.GetInt32( CaseOverStaticConst.CorpStaticVariableIdPos );

							if ( workStruc.ModelCashTemplateId == staticVariables[j].ModelCashTemplateId 
								&& workStruc.StaticVariableLabel == staticVariables[j].StaticVariableLabel )
							{
								resIndx = j;
								break;
							}

						}

						// Rows with no matching struct are skipped one at a time in the else
						// branch below.
						if ( resIndx >= 0 )
						{
							struc = staticVariables[resIndx];

							// The link-date fields are copied only from the first override row
							// that reaches a struct whose CaseOverModelId is still zero or less;
							// later rows only add segments.
							if ( struc.CaseOverModelId <= 0 )
							{
								// fill the case override linkDate structure

								struc.CaseOverModelId = ado.GetInt32( CaseOverStaticConst.CaseOverModelIdPos );
								struc.CaseOverLinkDateId = ado.GetInt32( CaseOverStaticConst.CaseOverLinkDateIdPos );
								struc.CaseOverLinkDate.LinkDate = ado.GetDateTime( CaseOverStaticConst.CaseOverLinkDatePos );
								struc.CaseOverLinkDate.CaseCaseId = ado.GetInt32( CaseOverStaticConst.ld_CaseCaseIdPos );
								struc.CaseOverLinkDate.LinkType = ( Link_DatesEnum )ado.GetInt32( CaseOverStaticConst.ld_LinkTypePos );
								struc.CaseOverLinkDate.Offset = ado.GetInt32( CaseOverStaticConst.ld_OffsetPos );
								struc.CaseOverLinkDate.ProductId = ado.GetInt32( CaseOverStaticConst.ld_ProductIdPos );
								struc.CaseOverLinkDate.LinkSegment = ado.GetInt32( CaseOverStaticConst.ld_LinkSegmentPos );
								struc.CaseOverLinkDate.CumVal = ado.GetDouble( CaseOverStaticConst.ld_CumValPos );
							}

							// Consumes consecutive rows while the cash template id and static
							// variable id stay equal to the matched struct's, so one override's
							// segments must be contiguous; the first row whose key differs falls
							// back to the outer loop for a fresh search.
							while ( bRead && struc.ModelCashTemplateId == workStruc.ModelCashTemplateId
								&& struc.StaticVariableId == workStruc.StaticVariableId )
							{
								CaseOverSegments seg = FillCaseoverSegments();
								struc.CaseOverrideSegments.Add( seg );

								bRead = ado.Read();

								if ( bRead )
								{
									// Only the two id fields are refreshed here; the label in
									// workStruc is refreshed at the next outer search.
									workStruc.ModelCashTemplateId = ado.GetInt32( CaseOverStaticConst.ModelCashTemplateIdPos );
									workStruc.StaticVariableId = ado.GetInt32( CaseOverStaticConst.CorpStaticVariableIdPos );
								}
							}
						}
						else
						{
							bRead = ado.Read();
						}
						
					}

				}

			}
			catch ( Exception exc )
			{
				throw new Exception( "Read of case overrides failed.", exc );
			}
			finally
			{
				// Closes only a connection this call opened and only while it is not already
				// closed.
				if ( bOpened && ado.State != ConnectionState.Closed)
				{
					ado.closeConnection();
				}
			}

			return staticVariables;
		}

		/// <summary>
		/// Appends the structs read for the scenario, case and qualifier to staticVariables without
		/// clearing it, then marks the list dirty; copyCaseOverVariables empties the list before
		/// calling this.
		/// </summary>
		public phdBaseListCl<CaseOverStaticVarStruc> ReadCaseOverVariablesAlternate(int scenId, int caseId, int qualifierId)
		{
			CaseOverStaticVarStruc workStruc = new CaseOverStaticVarStruc();
			CaseOverStaticVarStruc struc = null;

			bool bRead = false;
			bool bOpened = false;

			int lastModelPos = -1;

			// SetupRead sets the parameters and procedure name; it has to run before OpenConn and
			// ExecuteReader, which use the command state held by ado.
			SetupRead( scenId, caseId, qualifierId );

			try
			{
                bOpened = OpenConn(false);
                ado.ExecuteReader();
				PrimeOrdinals();

				bRead = ado.Read();

				while ( bRead )
				{
					int svarModelId = ado.GetInt32( CaseOverStaticConst.ModelDeckIdPos );

                    // Starts a new struct whenever the model deck id changes from the previous
                    // row, so the procedure's first set must be ordered by that id.
                    if (svarModelId != lastModelPos)
                    {
                        struc = fillWorkStruc();

						staticVariables.AddFromRead( struc );
                        lastModelPos = svarModelId;
                    }

                    CaseOverSegments seg = FillModelSegments();
                    struc.ModelSegments.Add( seg );

					bRead = ado.Read();
				}


				if ( ado.NextResultSet() )
				{
					// read the case over data

					PrimeOrdinals( false );
					bRead = ado.Read();

					// read through the second result set.

					while ( bRead )
					{
						int resIndx = -1;

						for ( int j = 0; j < staticVariables.Count; j++ )
						{
							// need variable label and model Cash Template ids to be unique, not variable id. Duplicated variable ids, but not labels.
							// the variable id is from a list generee for a sintance of a view before a case is even constructed. duplicate values with different
							// contents can be returned if the property is defined in diferent groups.

							workStruc.StaticVariableLabel = ado.GetString( CaseOverStaticConst.CaseOverValuePos + 1).Trim();
							workStruc.ModelCashTemplateId = ado.GetInt32( CaseOverStaticConst.ModelCashTemplateIdPos );
							workStruc.StaticVariableId = ado.GetInt32( CaseOverStaticConst.CorpStaticVariableIdPos );

							if ( workStruc.ModelCashTemplateId == staticVariables[j].ModelCashTemplateId 
								&& workStruc.StaticVariableLabel == staticVariables[j].StaticVariableLabel )
							{
								resIndx = j;
								break;
							}

						}

						if ( resIndx >= 0 )
						{
							struc = staticVariables[resIndx];

							// A struct already carrying an override model id keeps its link date;
							// only segments are added from further matching rows.
							if ( struc.CaseOverModelId <= 0 )
							{
								// fill the case override linkDate structure

								struc.CaseOverModelId = ado.GetInt32( CaseOverStaticConst.CaseOverModelIdPos );
								struc.CaseOverLinkDateId = ado.GetInt32( CaseOverStaticConst.CaseOverLinkDateIdPos );
								struc.CaseOverLinkDate.LinkDate = ado.GetDateTime( CaseOverStaticConst.CaseOverLinkDatePos );
								struc.CaseOverLinkDate.CaseCaseId = ado.GetInt32( CaseOverStaticConst.ld_CaseCaseIdPos );
								struc.CaseOverLinkDate.LinkType = ( Link_DatesEnum )ado.GetInt32( CaseOverStaticConst.ld_LinkTypePos );
								struc.CaseOverLinkDate.Offset = ado.GetInt32( CaseOverStaticConst.ld_OffsetPos );
								struc.CaseOverLinkDate.ProductId = ado.GetInt32( CaseOverStaticConst.ld_ProductIdPos );
								struc.CaseOverLinkDate.LinkSegment = ado.GetInt32( CaseOverStaticConst.ld_LinkSegmentPos );
								struc.CaseOverLinkDate.CumVal = ado.GetDouble( CaseOverStaticConst.ld_CumValPos );
							}

							// Same contiguous-key rule as the other readers: the inner loop stops
							// at the first row whose cash template id or static variable id
							// differs from the matched struct's.
							while ( bRead && struc.ModelCashTemplateId == workStruc.ModelCashTemplateId
								&& struc.StaticVariableId == workStruc.StaticVariableId )
							{
								CaseOverSegments seg = FillCaseoverSegments();
								struc.CaseOverrideSegments.Add( seg );

								bRead = ado.Read();

								if ( bRead )
								{
									workStruc.ModelCashTemplateId = ado.GetInt32( CaseOverStaticConst.ModelCashTemplateIdPos );
									workStruc.StaticVariableId = ado.GetInt32( CaseOverStaticConst.CorpStaticVariableIdPos );
								}
							}
						}
						else
						{
							bRead = ado.Read();
						}
						
					}

				}
			}
			catch ( Exception exc )
			{
				throw new Exception( "Reading the Case override static variables failed.", exc );
			}
			finally
			{
				// Closes the connection only if OpenConn opened it in this call; no transaction
				// was started, hence false.
				CloseConn( bOpened, false );
			}

            // Set after a successful read only; an exception leaves ListDirty unchanged.
            staticVariables.ListDirty = true;
            return staticVariables;
		}

		/// <summary>
		/// Builds the display list instead of staticVariables, with the same two-pass matching, and
		/// returns it; staticVariables is not touched.
		/// </summary>
		public phdBaseListCl<CaseOverStaticVarStruc> ReadCaseOverVariables( int scenId, int caseId, int qualifierId )
		{
			CaseOverStaticVarStruc workStruc = new CaseOverStaticVarStruc();
			CaseOverStaticVarStruc struc = null;

			bool bRead = false;
			bool bOpened = false;

			int lastModelPos = -1;

			// The display list is created on first call and cleared on later ones, so each call
			// returns only the rows of this read.
			if ( displayStaticVariables == null )
			{
				displayStaticVariables = new phdBaseListCl<CaseOverStaticVarStruc>();
			}
			else
			{
				displayStaticVariables.Clear();
			}

			SetupRead( scenId, caseId, qualifierId );

			try
			{
                bOpened = OpenConn(false);
                ado.ExecuteReader();
				PrimeOrdinals();

				bRead = ado.Read();

				while ( bRead )
				{
					int svarModelId = ado.GetInt32( CaseOverStaticConst.ModelDeckIdPos );

                    if (svarModelId != lastModelPos)
                    {
                        struc = fillWorkStruc();

						displayStaticVariables.AddFromRead( struc );
                        lastModelPos = svarModelId;
                    }

                    CaseOverSegments seg = FillModelSegments();
                    struc.ModelSegments.Add( seg );

					bRead = ado.Read();
				}


				if ( ado.NextResultSet() )
				{
					// read the case over data

					PrimeOrdinals( false );
					bRead = ado.Read();

					// read through the second result set.

					while ( bRead )
					{
						int resIndx = -1;

						// Matching searches displayStaticVariables, so only structs built from
						// this call's first result set can receive overrides.
						for ( int j = 0; j < displayStaticVariables.Count; j++ )
						{
							// need variable label and model Cash Template ids to be unique, not variable id. Duplicated variable ids, but not labels.
							// the variable id is from a list generee for a sintance of a view before a case is even constructed. duplicate values with different
							// contents can be returned if the property is defined in diferent groups.

							workStruc.StaticVariableLabel = ado.GetString( CaseOverStaticConst.CaseOverValuePos + 1).Trim();
							workStruc.ModelCashTemplateId = ado.GetInt32( CaseOverStaticConst.ModelCashTemplateIdPos );
							workStruc.StaticVariableId = ado.GetInt32( CaseOverStaticConst.CorpStaticVariableIdPos );

							if ( workStruc.ModelCashTemplateId == displayStaticVariables[j].ModelCashTemplateId 
								&& workStruc.StaticVariableLabel == displayStaticVariables[j].StaticVariableLabel )
							{
								resIndx = j;
								break;
							}

						}

						if ( resIndx >= 0 )
						{
							struc = displayStaticVariables[resIndx];

							if ( struc.CaseOverModelId <= 0 )
							{
								// fill the case override linkDate structure

								struc.CaseOverModelId = ado.GetInt32( CaseOverStaticConst.CaseOverModelIdPos );
								struc.CaseOverLinkDateId = ado.GetInt32( CaseOverStaticConst.CaseOverLinkDateIdPos );
								struc.CaseOverLinkDate.LinkDate = ado.GetDateTime( CaseOverStaticConst.CaseOverLinkDatePos );
								struc.CaseOverLinkDate.CaseCaseId = ado.GetInt32( CaseOverStaticConst.ld_CaseCaseIdPos );
								struc.CaseOverLinkDate.LinkType = ( Link_DatesEnum )ado.GetInt32( CaseOverStaticConst.ld_LinkTypePos );
								struc.CaseOverLinkDate.Offset = ado.GetInt32( CaseOverStaticConst.ld_OffsetPos );
								struc.CaseOverLinkDate.ProductId = ado.GetInt32( CaseOverStaticConst.ld_ProductIdPos );
								struc.CaseOverLinkDate.LinkSegment = ado.GetInt32( CaseOverStaticConst.ld_LinkSegmentPos );
								struc.CaseOverLinkDate.CumVal = ado.GetDouble( CaseOverStaticConst.ld_CumValPos );
							}

							while ( bRead && struc.ModelCashTemplateId == workStruc.ModelCashTemplateId
								&& struc.StaticVariableId == workStruc.StaticVariableId )
							{
								CaseOverSegments seg = FillCaseoverSegments();
								struc.CaseOverrideSegments.Add( seg );

								bRead = ado.Read();

								if ( bRead )
								{
									workStruc.ModelCashTemplateId = ado.GetInt32( CaseOverStaticConst.ModelCashTemplateIdPos );
									workStruc.StaticVariableId = ado.GetInt32( CaseOverStaticConst.CorpStaticVariableIdPos );
								}
							}
						}
						else
						{
							bRead = ado.Read();
						}
						
					}

				}
			}
			catch ( Exception exc )
			{
				throw new Exception( "Reading the Case override static variables failed.", exc );
			}
			finally
			{
				CloseConn( bOpened, false );
			}

			return displayStaticVariables;
		}

		/// <summary>
		/// Rereads staticVariables for the scenario and case with the qualifier fixed at 0,
		/// replacing its contents; results are left in the field rather than returned.
		/// </summary>
		public void ReadCaseOverVariables( int scenId, int caseId )
		{
			CaseOverStaticVarStruc workStruc = new CaseOverStaticVarStruc();
			CaseOverStaticVarStruc struc = null;

			bool bRead = false;
			bool bOpened = false;

			int lastModelPos = -1;

			if ( staticVariables == null )
			{
				staticVariables = new phdBaseListCl<CaseOverStaticVarStruc>();
			}
			else
			{
				staticVariables.Clear();
			}

			SetupRead( scenId, caseId, 0 );

			try
			{
                bOpened = OpenConn(false);
                ado.ExecuteReader();
				PrimeOrdinals();

				bRead = ado.Read();

				while ( bRead )
				{
					int svarModelId = ado.GetInt32( CaseOverStaticConst.ModelDeckIdPos );

                    if (svarModelId != lastModelPos)
                    {
                        struc = fillWorkStruc();

                        staticVariables.AddFromRead( struc );
                        lastModelPos = svarModelId;
                    }

                    CaseOverSegments seg = FillModelSegments();
                    struc.ModelSegments.Add( seg );

					bRead = ado.Read();
				}

				
				if ( ado.NextResultSet() )
				{
					// read the case over data

					PrimeOrdinals( false );
					bRead = ado.Read();

					// read through the second result set.

					while ( bRead )
					{
						int resIndx = -1;

						// The key is cash template id plus label; two linked instances of the same
						// template can share static variable ids, so the id alone would send
						// overrides to the wrong instance.
						for ( int j = 0; j < staticVariables.Count; j++ )
						{
							// NOTE: NEED modelCashTemplateId and StaticVariableId/StaticVariableLabel as keys. Multiple instances of the same model cash template
							// can be linked to the same case, yielding duplicated static variable ids.

							workStruc.StaticVariableLabel = ado.GetString( CaseOverStaticConst.CaseOverValuePos + 1).Trim();
							workStruc.ModelCashTemplateId = ado.GetInt32( CaseOverStaticConst.ModelCashTemplateIdPos );
							workStruc.StaticVariableId = ado.GetInt32( CaseOverStaticConst.CorpStaticVariableIdPos );

							if ( workStruc.ModelCashTemplateId == staticVariables[j].ModelCashTemplateId 
								&& workStruc.StaticVariableLabel == staticVariables[j].StaticVariableLabel )
							{
								resIndx = j;
								break;
							}

						}

						if ( resIndx >= 0 )
						{
							struc = staticVariables[resIndx];

							if ( struc.CaseOverModelId <= 0 )
							{
								// fill the case override linkDate structure

								struc.CaseOverModelId = ado.GetInt32( CaseOverStaticConst.CaseOverModelIdPos );
								struc.CaseOverLinkDateId = ado.GetInt32( CaseOverStaticConst.CaseOverLinkDateIdPos );
								struc.CaseOverLinkDate.LinkDate = ado.GetDateTime( CaseOverStaticConst.CaseOverLinkDatePos );
								struc.CaseOverLinkDate.CaseCaseId = ado.GetInt32( CaseOverStaticConst.ld_CaseCaseIdPos );
								struc.CaseOverLinkDate.LinkType = ( Link_DatesEnum )ado.GetInt32( CaseOverStaticConst.ld_LinkTypePos );
								struc.CaseOverLinkDate.Offset = ado.GetInt32( CaseOverStaticConst.ld_OffsetPos );
								struc.CaseOverLinkDate.ProductId = ado.GetInt32( CaseOverStaticConst.ld_ProductIdPos );
								struc.CaseOverLinkDate.LinkSegment = ado.GetInt32( CaseOverStaticConst.ld_LinkSegmentPos );
								struc.CaseOverLinkDate.CumVal = ado.GetDouble( CaseOverStaticConst.ld_CumValPos );
							}

							// Segments keep being added while both the cash template id and the
							// static variable id of the next row stay the same as the matched
							// struct's.
							while ( bRead && struc.ModelCashTemplateId == workStruc.ModelCashTemplateId
								&& struc.StaticVariableId == workStruc.StaticVariableId )
							{
								CaseOverSegments seg = FillCaseoverSegments();
								struc.CaseOverrideSegments.Add( seg );

								bRead = ado.Read();

								// it is possible to have two instances of a model cash template linked to the case with seperate case overrides on each instance;
								// unique ids ( modelCashTemplateId and staticVariableId) are needed to override the proper value.

								if ( bRead )
								{
									workStruc.ModelCashTemplateId = ado.GetInt32( CaseOverStaticConst.ModelCashTemplateIdPos );
									workStruc.StaticVariableId = ado.GetInt32( CaseOverStaticConst.CorpStaticVariableIdPos );
								}
							}
						}
						else
						{
							bRead = ado.Read();
						}
						
					}

				}
			}
			catch ( Exception exc )
			{
				throw new Exception( "Reading the Case override static variables failed.", exc );
			}
			finally
			{
				CloseConn( bOpened, false );
			}

		}

		/// <summary>
		/// Saves staticVariables for the scenario and case; it opens no connection itself, so the
		/// connection state seen by ado is whatever the caller left.
		/// </summary>
		internal void WriteOverrides( int scenId, int caseId, int fiscalModelsQualId, bool rfCompleted )
		{
			CaseOverStaticVarStruc struc;

			// Copy path: all existing copied overrides for the case are deleted and every struct
			// in the list is reinserted, whatever its status; the status-based path below is then
			// skipped.
			if ( copyFromSb || rfCompleted )
			{
				deleteCopyOverides(scenId, caseId);
				
				for ( int i = 0; i < staticVariables.Count; i++ )
				{
                    struc = staticVariables[i];
					insertOverrideCopySb( struc );
				}

				copyFromSb = false;
				return;
			}


			// Records already moved to the list's deleted collection are deleted in the database
			// first, walking from the end.
			for ( int ix = staticVariables.DeletedList.Count - 1; ix >= 0; ix-- )
			{
				struc = staticVariables.DeletedList[ix];
				DeleteOverride( struc, scenId, caseId );
			}


			// Structs still in the list with Delete status are deleted and removed; walking
			// backwards keeps the unvisited indexes valid after RemoveAt.
			for ( int i = this.staticVariables.Count-1; i >= 0; i-- )
			{
				struc = staticVariables[i];

				if ( struc.Status == RecordStatus.Delete )
				{
					DeleteOverride( struc, scenId, caseId );
					staticVariables.RemoveAt( i );
				}
			}

			// Cleared only after every deleted record has been sent, so a failure part way leaves
			// the remaining entries for the next save.
			staticVariables.DeletedList.Clear();

			
			// By this point no struct with Delete status remains; Clean structs may still carry
			// segment-level edits, while Insert and Change both go through the full upsert
			// procedure.
			for ( int j = 0; j < staticVariables.Count; j++ )
			{
				struc = staticVariables[j];

				switch ( struc.Status )
				{
					case RecordStatus.Clean:
					{
						ProcessSegments( struc, rfCompleted );
						break;
					}

					case RecordStatus.Insert:
					{
						insertOverride( struc, scenId, caseId, fiscalModelsQualId );
						break;
					}

					case RecordStatus.Change:
					{
						insertOverride( struc, scenId, caseId, fiscalModelsQualId );
						break;
					}
				}

			}

			copyFromSb = false;

		}

		/// <summary>
		/// Removes the case's copied overrides for the current user's fiscal models qualifier
		/// before the copy loop reinserts them.
		/// </summary>
		private void deleteCopyOverides(int scenId, int caseId)
		{
			this.ado.clearParameters();
			this.ado.AddInputParameter<int>( "inScenId", scenId );
			this.ado.AddInputParameter<int>( "inCaseId", caseId );
			this.ado.AddInputParameter<int>( "infiscalModelsQualId", CurrentUserClass.Instance.FiscalModelsQualifierId );

			this.ado.CmdText = "Cases.deleteCopy_CaseOverride";
			this.ado.CmdType = CommandType.StoredProcedure;

			this.ado.ExecuteNonQuery();
		}


		/// <summary>
		/// Applies segment-level edits of a struct whose own status is Clean: deleted segments are
		/// removed from the database and the list, then the whole segment set is upserted if
		/// anything changed.
		/// </summary>
		private void ProcessSegments( CaseOverStaticVarStruc struc, bool rfCompleted )
		{
			bool saveSegment = false;
			var sb = new System.Text.StringBuilder();

			// Reverse order keeps RemoveAt from skipping entries; for segments with ids 12
			// (Delete), 13 (Clean) and 15 (Delete) the text becomes "15, 12" and only 13 stays.
			for ( int i = struc.CaseOverrideSegments.Count - 1; i >= 0; i-- )
			{
				if( struc.CaseOverrideSegments[i].Status == RecordStatus.Delete )
				{
					if ( sb.Length > 0 )
					{
						sb.Append( ", " );
					}
					
					sb.Append( struc.CaseOverrideSegments[i].ModelDeckSegmentId.ToString());
					struc.CaseOverrideSegments.RemoveAt( i );
				}
			}


			if ( sb.Length > 0 )
			{
				DeleteOverrideSegment( sb );
			}

			// A single numeric variable is rewritten only when the struct itself is not Clean; its
			// segment statuses alone do not trigger the write.
			if ( struc.TypeOf == StaticVarTypeEnum.SingleNumeric )
			{
				if ( struc.Status != RecordStatus.Clean )
				{
					updateOverride( struc, rfCompleted );
				}

				return;
			}

			// Stops at the first segment marked Insert or Change; one such segment is enough to
			// resend every segment of the struct.
			for ( int i = 0; i < struc.CaseOverrideSegments.Count; i++ )
			{
				switch ( struc.CaseOverrideSegments[i].Status )
				{
					case RecordStatus.Insert:
					{
						saveSegment = true;
						break;
					}

					case RecordStatus.Change:
					{
						saveSegment = true;
						break;
					}
				}

				if ( saveSegment )
				{
					break;
				}
			}

			if ( saveSegment )
			{
				updateOverride( struc, rfCompleted );
			}

		}

        /// <summary>
        /// Runs a text command deleting model deck segments whose ids are in the given
        /// comma-separated list; both callers pass only lists of integer ids and only when the list
        /// is not empty.
        /// </summary>
        private void DeleteOverrideSegment(System.Text.StringBuilder sb)
        {
            this.ado.clearParameters();
            this.ado.AddInputParameter<string>("dummy", string.Empty);
            this.ado.CmdType = System.Data.CommandType.Text;

            this.ado.CmdText = "delete from Model.DeckSegment where ModelDeckSegmentId in (" + sb.ToString() + "); ";

            this.ado.ExecuteNonQuery();
        }


        /// <summary>
        /// Writes a whole override through "cases.update_CaseOverride": segments marked Delete are
        /// removed first, then link-date fields and the full remaining segment table are sent.
        /// </summary>
        private void insertOverride( CaseOverStaticVarStruc struc, int scenId, int caseId, int fiscalModelsQualId )
		{
			// handle delete of case override segment if any ( there will not be any model deck sg deletions.

			var sb = new System.Text.StringBuilder();

			for ( int i = struc.CaseOverrideSegments.Count - 1; i >= 0; i-- )
			{
				if( struc.CaseOverrideSegments[i].Status == RecordStatus.Delete )
				{
					if ( sb.Length > 0 )
					{
						sb.Append( ", " );
					}
					
					sb.Append( struc.CaseOverrideSegments[i].ModelDeckSegmentId.ToString());
					struc.CaseOverrideSegments.RemoveAt( i );
				}
			}

			if ( sb.Length > 0 )
			{
				DeleteOverrideSegment( sb );
			}

			// The table must be filled after the deleted segments are removed from the list, so
			// those segments are not sent again.
			FillSegmentTable( struc );

			this.ado.clearParameters();
			this.ado.AddInputParameter<int>( "inScenId", scenId );
			this.ado.AddInputParameter<int>( "inCaseId", caseId );
			// The qualifier sent is the current user's fiscal models qualifier, not the
			// fiscalModelsQualId argument.
			this.ado.AddInputParameter<int>( "inQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId );
			this.ado.AddInputParameter<int>( "inModelCashTemplateId", struc.ModelCashTemplateId );
			this.ado.AddInputParameter<int>( "inModelDeckId", struc.CaseOverModelId );
			this.ado.AddInputParameter<int>( "inStaticVariableId", struc.StaticVariableId );
			this.ado.AddInputParameter<int>( "inCaseCaseId", struc.CaseOverLinkDate.CaseCaseId );
			this.ado.AddInputParameter<int>( "inLinkDateId", struc.CaseOverLinkDateId );
			this.ado.AddInputParameter<DateTime>( "@inLinkDate", struc.CaseOverLinkDate.LinkDate );

			if ( struc.CaseOverLinkDate.LinkType == Link_DatesEnum.None )
			{
				struc.CaseOverLinkDate.LinkType = Link_DatesEnum.None;
			}

			this.ado.AddInputParameter<int>( "inLinkType", ( int )struc.CaseOverLinkDate.LinkType );
			this.ado.AddInputParameter<int>( "inOffset", struc.CaseOverLinkDate.Offset );
			this.ado.AddInputParameter<int>( "inProductId", struc.CaseOverLinkDate.ProductId );
			this.ado.AddInputParameter<int>( "inLinkSegment", struc.CaseOverLinkDate.LinkSegment );
			this.ado.AddInputParameter<double>( "inCumVal", struc.CaseOverLinkDate.CumVal );
			this.ado.AddInputParameter<int>( "inTypeOf", ( int )struc.TypeOf );
			this.ado.AddTableParameterByType( "inSegTable", "cases.ModelDeckSegmentType", segTable );

			this.ado.CmdType = CommandType.StoredProcedure;
			this.ado.CmdText = "cases.update_CaseOverride";

			this.ado.ExecuteNonQuery();
		}

		/// <summary>
		/// Inserts one struct as a copied override for the current user's scenario, case and fiscal
		/// models qualifier; a struct with no override segments is skipped and nothing is written
		/// for it.
		/// </summary>
		private void insertOverrideCopySb( CaseOverStaticVarStruc struc )
		{
			FillSegmentTable( struc );
			if ( segTable.Rows.Count <= 0 )  // something wrong - can't have no segments - there has to be at least one - with no data.
			{
				return;
			}

			this.ado.clearParameters();
			this.ado.AddInputParameter<int>( "inScenId", CurrentUserClass.Instance.ScenarioId );
			this.ado.AddInputParameter<int>( "inCaseId", CurrentUserClass.Instance.CurrentCaseId );
			this.ado.AddInputParameter<int>( "inFiscalModelsQualId", CurrentUserClass.Instance.FiscalModelsQualifierId );
			this.ado.AddInputParameter<int>( "inModelCashTemplateId", struc.ModelCashTemplateId );
			this.ado.AddInputParameter<int>( "inStaticVariableId", struc.StaticVariableId );
			this.ado.AddInputParameter<int>( "inCaseCaseId", struc.CaseOverLinkDate.CaseCaseId );
			this.ado.AddInputParameter<DateTime>( "@inLinkDate", struc.CaseOverLinkDate.LinkDate );

			if ( struc.CaseOverLinkDate.LinkType == Link_DatesEnum.None )
			{
				struc.CaseOverLinkDate.LinkType = Link_DatesEnum.None;
			}

			this.ado.AddInputParameter<int>( "inLinkType", ( int )struc.CaseOverLinkDate.LinkType );
			this.ado.AddInputParameter<int>( "inOffset", struc.CaseOverLinkDate.Offset );
			this.ado.AddInputParameter<int>( "inProductId", struc.CaseOverLinkDate.ProductId );
			this.ado.AddInputParameter<int>( "inLinkSegment", struc.CaseOverLinkDate.LinkSegment );
			this.ado.AddInputParameter<double>( "inCumVal", struc.CaseOverLinkDate.CumVal );
			this.ado.AddInputParameter<int>( "inTypeOf", ( int )struc.TypeOf );
			this.ado.AddTableParameterByType( "inSegTable", "cases.ModelDeckSegmentType", segTable );

			this.ado.CmdType = CommandType.StoredProcedure;
			this.ado.CmdText = "cases.copy_CaseOverride";

			this.ado.ExecuteNonQuery();
	
		}

		/// <summary>
		/// Sends the override's link date and full segment table to the upsert procedure, keyed by
		/// the override model id and link-date id read earlier or staged by CopyModelToCase.
		/// </summary>
		private void updateOverride( CaseOverStaticVarStruc struc, bool rfCompleted )
		{
			FillSegmentTable( struc );

			this.ado.clearParameters();
			this.ado.AddInputParameter<int>( "inModelDeckId", struc.CaseOverModelId );
			this.ado.AddInputParameter<int>( "inLinkDateId", struc.CaseOverLinkDateId );
			this.ado.AddInputParameter<int>( "inCaseCaseId", struc.CaseOverLinkDate.CaseCaseId );
			this.ado.AddInputParameter<DateTime>( "inLinkDate", struc.CaseOverLinkDate.LinkDate );
			this.ado.AddInputParameter<int>( "inLinkType", ( int )struc.CaseOverLinkDate.LinkType );
			this.ado.AddInputParameter<int>( "inOffset", struc.CaseOverLinkDate.Offset);
			this.ado.AddInputParameter<int>( "inProductId", struc.CaseOverLinkDate.ProductId );
			this.ado.AddInputParameter<int>( "inLinkSegment", struc.CaseOverLinkDate.LinkSegment );
			this.ado.AddInputParameter<double>( "inCumVal", struc.CaseOverLinkDate.CumVal );
			this.ado.AddTableParameterByType( "inSegTable", "cases.ModelDeckSegmentType", segTable );

			this.ado.CmdType = CommandType.StoredProcedure;
			this.ado.CmdText = "cases.upsert_CaseOverrideSegments";

			this.ado.ExecuteNonQuery();
		}

		/// <summary>
		/// Builds one row per override segment in the column order set by CreateSegmentTable. For
		/// CaseOverModelId 40 with an Insert segment (sequence 1, length 12, value 0.5) and a Clean
		/// segment with id 88 (sequence 2, length 6, value 1.0), the rows are (next generator
		/// value, 40, 1, 12, 0.5) and (88, 40, 2, 6, 1.0).
		/// </summary>
		private void FillSegmentTable( CaseOverStaticVarStruc struc )
		{
			this.segTable.Rows.Clear();

			for ( int j = 0; j < struc.CaseOverrideSegments.Count; j++ )
			{
				DataRow dr = segTable.NewRow();

				// Segments with Insert status get a fresh generator value here even if they
				// already hold one, such as those staged by CopyModelToCase.
				if ( struc.CaseOverrideSegments[j].Status == RecordStatus.Insert )
				{
					dr[0] = this.sg.NextValue;
				}
				else
				{
					dr[0] = struc.CaseOverrideSegments[j].ModelDeckSegmentId;
				}

				dr[1] = struc.CaseOverModelId;
				dr[2] = struc.CaseOverrideSegments[j].modelDeckSequence;
				dr[3] = struc.CaseOverrideSegments[j].modelDecklength;
				dr[4] = struc.CaseOverrideSegments[j].SegmentValue;
				segTable.Rows.Add( dr );
			}
		}

		/// <summary>
		/// Deletes the override identified by static variable id and cash template id within the
		/// scenario and case, for the current user's fiscal models qualifier.
		/// </summary>
		internal void DeleteOverride( CaseOverStaticVarStruc struc, int scenId, int caseId )
		{
			this.ado.clearParameters();
			this.ado.AddInputParameter<int>( "inStaticVariableId", struc.StaticVariableId );
			this.ado.AddInputParameter<int>( "inScenId", scenId );
			this.ado.AddInputParameter<int>( "inCaseId", caseId );
			this.ado.AddInputParameter<int>( "inQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId );
			this.ado.AddInputParameter<int>( "inModelCashTemplateId", struc.ModelCashTemplateId );

			this.ado.CmdType = CommandType.StoredProcedure;
			this.ado.CmdText = "cases.deleteCaseOverride";

			this.ado.ExecuteNonQuery();
		}

		/// <summary>
		/// Stores column positions in static members, so they are shared by every instance and hold
		/// the positions of whichever result set was primed last. The first set needs baseRead true
		/// and the second false, and a missing column name makes GetOrdinal throw.
		/// </summary>
		private void PrimeOrdinals( bool baseRead = true )
		{
			if ( baseRead )
			{
				CaseOverStaticConst.ModelCashTemplateIdPos = ado.GetOrdinal( "ModelCashTemplateId" );
				CaseOverStaticConst.CorpStaticVariableIdPos = ado.GetOrdinal( "CorpStaticVariableId" );
				CaseOverStaticConst.StaticVariableLabelPos = ado.GetOrdinal( "Static Variable Label" );
				CaseOverStaticConst.TypeOfPos = ado.GetOrdinal( "Type Of" );
				CaseOverStaticConst.CanOverridePos = ado.GetOrdinal( "CanOverride" );
				CaseOverStaticConst.xmalPos = ado.GetOrdinal( "xmal" );
				CaseOverStaticConst.ModelDeckIdPos = ado.GetOrdinal( "Model Id" );
				CaseOverStaticConst.LinkDateIdPos = ado.GetOrdinal( "modelLinkDateId" );
				CaseOverStaticConst.LinkDatePos = ado.GetOrdinal( "modelLinkDate" );
				CaseOverStaticConst.modelCaseCaseIdPos = ado.GetOrdinal( "modelCaseCaseid" );
				CaseOverStaticConst.modelLinkTypePos = ado.GetOrdinal( "modellinkType" );
				CaseOverStaticConst.modelOffsetPos = ado.GetOrdinal( "modeloffSet" );
				CaseOverStaticConst.modelProductIdPos = ado.GetOrdinal( "modelproductId" );
				CaseOverStaticConst.modelLinkSegmentPos = ado.GetOrdinal( "modelLinkSegment" );
				CaseOverStaticConst.modelCumValPos = ado.GetOrdinal( "modelCumVal" );
				CaseOverStaticConst.ModelDeckSegmentIdPos = ado.GetOrdinal( "Model Segment Id" );
				CaseOverStaticConst.SequencePos = ado.GetOrdinal( "Model Segment Sequence" );
				CaseOverStaticConst.LengthPos = ado.GetOrdinal( "Model Length" );
				CaseOverStaticConst.SegmentValuePos = ado.GetOrdinal( "Model Value" );

			}
			else
			{
				CaseOverStaticConst.ModelCashTemplateIdPos =  ado.GetOrdinal( "ModelCashTemplateId" );
				CaseOverStaticConst.CorpStaticVariableIdPos = ado.GetOrdinal( "CorpStaticVariableId" );
				CaseOverStaticConst.CaseOverModelIdPos = ado.GetOrdinal( "Case Over ModelId" );
				CaseOverStaticConst.CaseOverLinkDateIdPos = ado.GetOrdinal( "case over LinkDateId" );
				CaseOverStaticConst.CaseOverLinkDatePos = ado.GetOrdinal( "case over LinkDate" );
				CaseOverStaticConst.ld_CaseCaseIdPos = ado.GetOrdinal( "ld_CaseCaseid" );
				CaseOverStaticConst.ld_LinkTypePos = ado.GetOrdinal( "ld_linkType" );
				CaseOverStaticConst.ld_OffsetPos = ado.GetOrdinal( "ld_offSet" );
				CaseOverStaticConst.ld_ProductIdPos = ado.GetOrdinal( "ld_productId" );
				CaseOverStaticConst.ld_LinkSegmentPos = ado.GetOrdinal( "ld_LinkSegment" );
				CaseOverStaticConst.ld_CumValPos = ado.GetOrdinal( "ld_CumVal" );
				CaseOverStaticConst.CaseOverSegmentIdPos = ado.GetOrdinal( "Case Over Segment Id" );
				CaseOverStaticConst.CaseOverSequencePos = ado.GetOrdinal( "Case Over Sequence" );
				CaseOverStaticConst.CaseOverLengthPos = ado.GetOrdinal( "Case Over Length" );
				CaseOverStaticConst.CaseOverValuePos = ado.GetOrdinal( "Case Over Value" );
			}
		}

		/// <summary>
		/// Builds a struct from the current first-set row: identity, type, override flag, xmal text
		/// and model link date are read, the override link date starts empty and both segment lists
		/// start empty.
		/// </summary>
		private CaseOverStaticVarStruc fillWorkStruc()
		{
			CaseOverStaticVarStruc struc = new CaseOverStaticVarStruc();

			struc.ModelCashTemplateId = ado.GetInt32( CaseOverStaticConst.ModelCashTemplateIdPos );
			struc.StaticVariableId = ado.GetInt32( CaseOverStaticConst.CorpStaticVariableIdPos );
			struc.StaticVariableLabel = ado.GetString( CaseOverStaticConst.StaticVariableLabelPos ).Trim();
			// The type column is read as a byte and cast directly to StaticVarTypeEnum.
			struc.TypeOf = ( StaticVarTypeEnum )ado.GetByte( CaseOverStaticConst.TypeOfPos );
			struc.CanOverRide = ado.GetBoolean( CaseOverStaticConst.CanOverridePos );
			struc.xmal = ado.GetString( CaseOverStaticConst.xmalPos ).Trim();
			struc.ModelDeckId = ado.GetInt32( CaseOverStaticConst.ModelDeckIdPos );
			struc.LinkDateId = ado.GetInt32( CaseOverStaticConst.LinkDateIdPos );
			struc.LinkDate = new CorpLinkDateStruc();
			struc.LinkDate.LinkDate = ado.GetDateTime( CaseOverStaticConst.LinkDatePos );
			struc.LinkDate.CaseCaseId = ado.GetInt32( CaseOverStaticConst.modelCaseCaseIdPos );
			struc.LinkDate.LinkType = ( Link_DatesEnum )ado.GetInt32( CaseOverStaticConst.modelLinkTypePos );
			struc.LinkDate.Offset = ado.GetInt32( CaseOverStaticConst.modelOffsetPos );
			struc.LinkDate.ProductId = ado.GetInt32( CaseOverStaticConst.modelProductIdPos );
			struc.LinkDate.LinkSegment = ado.GetInt32( CaseOverStaticConst.modelLinkSegmentPos );
			struc.LinkDate.CumVal = ado.GetDouble( CaseOverStaticConst.modelCumValPos );
			struc.CaseOverLinkDate = new CorpLinkDateStruc();
			struc.ModelSegments = new System.Collections.Generic.List<CaseOverSegments>();
			struc.CaseOverrideSegments = new System.Collections.Generic.List<CaseOverSegments>();

			return struc;
		}

		/// <summary>
		/// Reads one model segment from the first-set columns of the current row.
		/// </summary>
		private CaseOverSegments FillModelSegments()
		{
			CaseOverSegments seg = new CaseOverSegments();
			seg.ModelDeckSegmentId = ado.GetInt32( CaseOverStaticConst.ModelDeckSegmentIdPos );
			seg.modelDeckSequence = ado.GetInt32( CaseOverStaticConst.SequencePos );
			seg.modelDecklength = ado.GetInt32( CaseOverStaticConst.LengthPos );
			seg.SegmentValue = ado.GetDouble( CaseOverStaticConst.SegmentValuePos );
			return seg;
		}

		/// <summary>
		/// Reads one override segment from the second-set columns, so PrimeOrdinals(false) must
		/// have run for the current result set.
		/// </summary>
		private CaseOverSegments FillCaseoverSegments()
		{
			CaseOverSegments seg = new CaseOverSegments();
			seg.ModelDeckSegmentId = ado.GetInt32( CaseOverStaticConst.CaseOverSegmentIdPos );
			seg.modelDeckSequence = ado.GetInt32( CaseOverStaticConst.CaseOverSequencePos );
			seg.modelDecklength = ado.GetInt32( CaseOverStaticConst.CaseOverLengthPos );
			seg.SegmentValue = ado.GetDouble( CaseOverStaticConst.CaseOverValuePos );
			return seg;
		}

		/// <summary>
		/// Shared by the three readers that use "cases.ReadCaseOverrideStaticVar_1"; it clears
		/// earlier parameters so no parameters from a previous command are sent again.
		/// </summary>
		private void SetupRead( int scenId, int caseId, int qualifierId )
		{
			ado.clearParameters();
			ado.AddInputParameter<int>( "inScenId", scenId );
			ado.AddInputParameter<int>( "inCaseId", caseId );
			ado.AddInputParameter<int>( "inqualifierId", qualifierId );

			ado.CmdType = CommandType.StoredProcedure;
			ado.CmdText = "cases.ReadCaseOverrideStaticVar_1";
		}

		/// <summary>
		/// Turns a model-only entry into a new case override: the model link date is copied, ids
		/// are staged from the generator and every model segment is duplicated as an Insert
		/// segment, so WriteOverrides will send the struct to insertOverride.
		/// </summary>
		internal void CopyModelToCase( int ndx )
		{
			// move and copy the model linkDate and segments to the Case Object only Structure
			// so that a unique list of Case overrides can be constructed.

			System.Collections.Generic.List<CaseOverSegments> modelSegs = staticVariables[ndx].ModelSegments;

			staticVariables[ndx].CaseOverLinkDate = new CorpLinkDateStruc();

			staticVariables[ndx].CaseOverLinkDate.CaseCaseId = staticVariables[ndx].LinkDate.CaseCaseId;
			staticVariables[ndx].CaseOverLinkDate.CumVal = staticVariables[ndx].LinkDate.CumVal;
			staticVariables[ndx].CaseOverLinkDate.LinkDate = staticVariables[ndx].LinkDate.LinkDate;
			staticVariables[ndx].CaseOverLinkDate.LinkSegment = staticVariables[ndx].LinkDate.LinkSegment;
			staticVariables[ndx].CaseOverLinkDate.LinkType = staticVariables[ndx].LinkDate.LinkType;
			staticVariables[ndx].CaseOverLinkDate.Offset = staticVariables[ndx].LinkDate.Offset;
			staticVariables[ndx].CaseOverLinkDate.ProductId = staticVariables[ndx].LinkDate.ProductId;
			staticVariables[ndx].CaseOverLinkDate.Status = RecordStatus.Insert;

			// The override link-date id is set to -1 and the struct marked Insert so the save
			// creates a new override.
			staticVariables[ndx].CaseOverLinkDateId = -1;

			staticVariables[ndx].Status = RecordStatus.Insert;
			staticVariables[ndx].CaseOverModelId = sg.NextValue;

			CaseOverSegments segment;

			// Copies are appended to CaseOverrideSegments without clearing it, so calling this
			// twice for the same index duplicates the segments; the model segments themselves are
			// left unchanged.
			for ( int i = 0; i < modelSegs.Count; i++ )
			{
                // "move" model deck segs to the CaseOverride Segment List.

				segment = new CaseOverSegments();
				segment.ModelDeckSegmentId = sg.NextValue;
				segment.modelDecklength = modelSegs[i].modelDecklength;
				segment.modelDeckSequence = modelSegs[i].modelDeckSequence;
				segment.SegmentValue = modelSegs[i].SegmentValue;
				segment.Status = RecordStatus.Insert; // mark for add
				staticVariables[ndx].CaseOverrideSegments.Add( segment );
			}

		}

		/// <summary>
		/// Opens the connection, and optionally begins a transaction, only when it is not already
		/// open, and reports whether this call opened it so CloseConn closes only what it opened.
		/// </summary>
		private bool OpenConn( bool withTrans )
		{
			bool wasOpened = false;

			if ( ado.State != ConnectionState.Open )
			{
				ado.openConnection();

				if ( withTrans )
				{
					ado.BeginTransaction();
				}

				wasOpened = true;
			}

			return wasOpened;
		}

		/// <summary>
		/// Ends the transaction if requested and closes the connection only when this caller opened
		/// it and it is still open.
		/// </summary>
		private void CloseConn( bool opened, bool withTrans )
		{
			if ( opened )
			{
				if ( ado.State == ConnectionState.Open )
				{
					if ( withTrans )
					{
						ado.EndTransaction();
					}
					ado.closeConnection();
				}
			}
		}

		/// <summary>
		/// The five columns and their order must match the "cases.ModelDeckSegmentType" table type
		/// used by the write procedures, since FillSegmentTable fills them by position 0 to 4.
		/// </summary>
		private void CreateSegmentTable()
		{
			segTable = new DataTable();

			DataColumn dc = new DataColumn( "modelDeckSegId", Type.GetType( "System.Int32" ) );
			segTable.Columns.Add( dc );
			dc = new DataColumn( "ModelDeckId", Type.GetType( "System.Int32" ) );
			segTable.Columns.Add( dc );

			dc = new DataColumn( "Sequence", Type.GetType( "System.Int32" ) );
			segTable.Columns.Add( dc );
			dc = new DataColumn( "Length", Type.GetType( "System.Int32" ) );
			segTable.Columns.Add( dc );
			dc = new DataColumn( "SegmentValue", Type.GetType( "System.Double" ) );
			segTable.Columns.Add( dc );
		}
	}
}
