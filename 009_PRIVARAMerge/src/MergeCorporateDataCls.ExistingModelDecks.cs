/*
 * Merges model decks from a source database into a target database. Add_Existing_MdlAttbDkSegVals
 * walks the matched source/target deck pairs and compares deck values, link dates, units and
 * segments. For each pair it either records the pair as unchanged in
 * PhdMerge.TempMerge_CorpModelDeckId or calls Add_Existing_ModelDeckVals to build a new target
 * deck. That method chains Add_Corp_Exist_ModelLinkDateVals, Add_Corp_Exist_ModelDeckVals and the
 * segment and attribute copiers, passing each new target id forward. A final T-SQL batch then
 * copies published source decks that have no target id in PhdMerge.TempMerge_CorpModelDeckIDAdded.
 * Source tables are reached through the sSourceServerDBName prefix, while target tables are
 * unqualified.
 */
using System.Collections.Generic;
using System.Data;
using System;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.Merge
{
	public partial class MergeCorporateDataCls
	{
		#region "Add_Existing_MdlAttbDkSegVals"
		/// <summary>
		/// Compares the existing model decks of the source with their matched target decks and
		/// re-creates the decks whose attributes, link dates or segments differ.
		/// Afterwards all published source decks that are still unmatched are copied to the target.
		/// </summary>
		/// <param name="phdAdoSource">Source Identity</param>
		/// <param name="phdAdoTarget">Target Identity</param>
		/// <param name="sSourceServerDBName">SourceDB Name prefix used to qualify the source tables in queries</param>
		/// <param name="s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs">Count in [0,0], source ModelDeckIds in column 1 and target ModelDeckIds in column 2</param>
		/// <returns>True on success</returns>
		/// <exception cref="Exception">Thrown when any step of the merge fails.</exception>
		public static bool Add_Existing_MdlAttbDkSegVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
														string sSourceServerDBName, string[,] s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs)
		{
			// sQuery is reused for every statement below, and each query text is built by
			// concatenating ids taken from the array and from earlier result rows.
			string sQuery = string.Empty;

			string sSegVal_Src, sSegVal_Trg, sSegVal_Src_Len, sSegVal_Trg_Len;
			// These four lists hold the segment values and lengths of one pair in Sequence order;
			// they are recreated for each pair before the segment queries run.
			List<string> sSegVal_Src_Lst = new List<string>();
			List<string> sSegVal_Trg_Lst = new List<string>();
			List<string> sSegVal_Src_Len_Lst = new List<string>();
			List<string> sSegVal_Trg_Len_Lst = new List<string>();

			// Set when a deck-level value (cap, flags, qualifier, units or segments) differs for
			// the current pair; it is reset at the top of each pair iteration.
			bool bIsMdlDk_Attr_valuesAdded = false;
			// Set only inside the link-date comparison, and reset only when the source link date
			// row is found, so otherwise it keeps the value left by the previous pair.
			bool bIsLinkDate_valuesAdded = false;
			try
			{
				// The source and target value variables live outside the pair loop. When a query
				// returns no rows, the values from the previous pair (or the initial empty
				// strings) stay in place and take part in the comparison.
				string sCapVal_Src = string.Empty, sDoNotApplyCap_Src = string.Empty, sCorpQualifierTypeId_Src = string.Empty,
					sLinkDateId_Src = string.Empty, sFixedEscalation_Src = string.Empty, sUntilMajorCap_Src = string.Empty;
				string sNUnitId_Src = string.Empty, sDUnitId_Src = string.Empty, sDeckTypeId_Src = string.Empty, sProductID_Src = string.Empty;

				string sSrcMdlDkId;

				string sTrg_LinkDateIdSrcStr = string.Empty;
				string sLinkDate_Src = string.Empty, sLinkDate_Trg = string.Empty;

				string sCapVal_Trg = string.Empty, sDoNotApplyCap_Trg = string.Empty, sCorpQualifierTypeId_Trg = string.Empty,
					sLinkDateId_Trg = string.Empty, sFixedEscalation_Trg = string.Empty, sUntilMajorCap_Trg = string.Empty;
				string sNUnitId_Trg = string.Empty, sDUnitId_Trg = string.Empty;

				string sToMatch_MdlDkId = string.Empty;

				int iLoopIndex, iLoopIndex2;

				DataTable dt_Src_Mdl = new DataTable();
				dt_Src_Mdl.Columns.Add("CapValue", typeof(string));
				dt_Src_Mdl.Columns.Add("DoNotApplyCap", typeof(string));
				dt_Src_Mdl.Columns.Add("CorpQualifierTypeId", typeof(string));
				dt_Src_Mdl.Columns.Add("FixedEscalation", typeof(string));
				dt_Src_Mdl.Columns.Add("LinkDateId", typeof(string));
				dt_Src_Mdl.Columns.Add("UntilMajorCap", typeof(string));
				dt_Src_Mdl.Columns.Add("UnitId", typeof(string));
				dt_Src_Mdl.Columns.Add("DUnitId", typeof(string));

				DataTable dt_Trg_Mdl = new DataTable();
				dt_Trg_Mdl.Columns.Add("CapValue", typeof(string));
				dt_Trg_Mdl.Columns.Add("DoNotApplyCap", typeof(string));
				dt_Trg_Mdl.Columns.Add("CorpQualifierTypeId", typeof(string));
				dt_Trg_Mdl.Columns.Add("FixedEscalation", typeof(string));
				dt_Trg_Mdl.Columns.Add("LinkDateId", typeof(string));
				dt_Trg_Mdl.Columns.Add("UntilMajorCap", typeof(string));
				dt_Trg_Mdl.Columns.Add("UnitId", typeof(string));
				dt_Trg_Mdl.Columns.Add("DUnitId", typeof(string));

				// Cell [0,0] holds the pair count as text, and row 0 also carries the first pair
				// in columns 1 and 2. For example, a count of "2" reads [0,1]/[0,2] and then
				// [1,1]/[1,2]. A count of 0 goes straight to the bulk copy, and non-numeric text
				// throws inside Convert.ToInt32, which the catch wraps.
				if (Convert.ToInt32(s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[0, 0]) > 0)
				{
					for (iLoopIndex = 0; iLoopIndex < Convert.ToInt32(s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[0, 0]); iLoopIndex++)
					{
						bIsMdlDk_Attr_valuesAdded = false;
						sSrcMdlDkId = s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[iLoopIndex, 1];

						// The source query joins attributes to the deck for the source id and also
						// returns DeckTypeId and ProductId, which then filter the target lookup
						// and both segment queries.
						sQuery = "SELECT distinct MdlDk.CapValue,MdlDk.DoNotApplyCap,MdlDk.CorpQualifierTypeId,MdlDk.LinkDateId,MdlDk.FixedEscalation,MdlDk.UntilMajorCap,MdlAtb.NUnitId,MdlAtb.DUnitId,MdlAtb.DeckTypeId,MdlAtb.ProductId From " +
							sSourceServerDBName + "Model.Attributes MdlAtb Inner Join " + sSourceServerDBName + "Model.Deck MdlDk ON MdlAtb.ModelDeckId = MdlDk.ModelDeckId " +
							"WHERE MdlDk.ModelDeckId = " + s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[iLoopIndex, 1];
						dt_Src_Mdl = phdAdoSource.LoadDataTable(sQuery, "Model.Attributes");

						if (dt_Src_Mdl.Rows.Count > 0)
						{
							iLoopIndex2 = 0;
							// iLoopIndex2 is not advanced in this loop, so every pass reads row 0
							// and the values kept are those of the first row.
							foreach (DataRow drow in dt_Src_Mdl.Rows)
							{
								sCapVal_Src = dt_Src_Mdl.Rows[iLoopIndex2][0].ToString().TrimEnd();
								sDoNotApplyCap_Src = dt_Src_Mdl.Rows[iLoopIndex2][1].ToString().TrimEnd();
								// Bit columns arrive as "True"/"False" text and are mapped to
								// "1"/"0" so source and target compare alike; any other text,
								// including the empty string from a database null, becomes "0".
								if (sDoNotApplyCap_Src == "True")
								{
									sDoNotApplyCap_Src = "1";
								}
								else
								{
									sDoNotApplyCap_Src = "0";
								}
								sCorpQualifierTypeId_Src = dt_Src_Mdl.Rows[iLoopIndex2][2].ToString().TrimEnd();
								sLinkDateId_Src = dt_Src_Mdl.Rows[iLoopIndex2][3].ToString().TrimEnd();

								// The link date value is looked up separately; whether it is empty
								// later decides whether this pair is compared and acted on at all.
								sQuery = "SELECT distinct LinkDate from " + sSourceServerDBName + "Corp.LinkDate where LinkDateId = " + sLinkDateId_Src;
								sLinkDate_Src = Get_ValueStrfromTable(phdAdoSource, sQuery);

								sFixedEscalation_Src = dt_Src_Mdl.Rows[iLoopIndex2][4].ToString().TrimEnd();
								if (sFixedEscalation_Src == "True")
								{
									sFixedEscalation_Src = "1";
								}
								else
								{
									sFixedEscalation_Src = "0";
								}
								sUntilMajorCap_Src = dt_Src_Mdl.Rows[iLoopIndex2][5].ToString().TrimEnd();
								if (sUntilMajorCap_Src == "True")
								{
									sUntilMajorCap_Src = "1";
								}
								else
								{
									sUntilMajorCap_Src = "0";
								}
								sNUnitId_Src = dt_Src_Mdl.Rows[iLoopIndex2][6].ToString().TrimEnd();
								sDUnitId_Src = dt_Src_Mdl.Rows[iLoopIndex2][7].ToString().TrimEnd();
								sDeckTypeId_Src = dt_Src_Mdl.Rows[iLoopIndex2][8].ToString().TrimEnd();
								sProductID_Src = dt_Src_Mdl.Rows[iLoopIndex2][9].ToString().TrimEnd();
							}
						}
						// The target id is kept so the unchanged-pair mapping row can be written
						// with it.
						sToMatch_MdlDkId = s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[iLoopIndex, 2];

						// The target lookup is restricted to the source deck's DeckTypeId and
						// ProductId. A target deck with a different type or product returns no
						// rows, and the target variables keep their previous values.
						sQuery = "SELECT distinct MdlDk.CapValue, MdlDk.DoNotApplyCap,MdlDk.CorpQualifierTypeId,MdlDk.LinkDateId,MdlDk.FixedEscalation,MdlDk.UntilMajorCap,MdlAtb.NUnitId,MdlAtb.DUnitId from " +
							"Model.Attributes MdlAtb Inner Join Model.Deck MdlDk ON MdlAtb.ModelDeckId = MdlDk.ModelDeckId " +
						"WHERE MdlDk.ModelDeckId = " + s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[iLoopIndex, 2] +
						" AND MdlAtb.DeckTypeId = " + sDeckTypeId_Src + " AND MdlAtb.ProductId = " + sProductID_Src;

						dt_Trg_Mdl = phdAdoTarget.LoadDataTable(sQuery, "Model.Attributes");
						if (dt_Trg_Mdl.Rows.Count > 0)
						{
							iLoopIndex2 = 0;
							foreach (DataRow drow in dt_Trg_Mdl.Rows)
							{
								sCapVal_Trg = dt_Trg_Mdl.Rows[iLoopIndex2][0].ToString().TrimEnd();
								sDoNotApplyCap_Trg = dt_Trg_Mdl.Rows[iLoopIndex2][1].ToString().TrimEnd();
								if (sDoNotApplyCap_Trg == "True")
								{
									sDoNotApplyCap_Trg = "1";
								}
								else
								{
									sDoNotApplyCap_Trg = "0";
								}
								sCorpQualifierTypeId_Trg = dt_Trg_Mdl.Rows[iLoopIndex2][2].ToString().TrimEnd();
								sLinkDateId_Trg = dt_Trg_Mdl.Rows[iLoopIndex2][3].ToString().TrimEnd();

								// The target link date is resolved the same way; if it comes back
								// empty, the detailed link-date comparison is skipped.
								sQuery = "SELECT distinct LinkDate from Corp.LinkDate where LinkDateId = " + sLinkDateId_Trg;
								sLinkDate_Trg = Get_ValueStrfromTable(phdAdoTarget, sQuery);

								sFixedEscalation_Trg = dt_Trg_Mdl.Rows[iLoopIndex2][4].ToString().TrimEnd();
								if (sFixedEscalation_Trg == "True")
								{
									sFixedEscalation_Trg = "1";
								}
								else
								{
									sFixedEscalation_Trg = "0";
								}
								sUntilMajorCap_Trg = dt_Trg_Mdl.Rows[iLoopIndex2][5].ToString().TrimEnd();
								if (sUntilMajorCap_Trg == "True")
								{
									sUntilMajorCap_Trg = "1";
								}
								else
								{
									sUntilMajorCap_Trg = "0";
								}
								sNUnitId_Trg = dt_Trg_Mdl.Rows[iLoopIndex2][6].ToString().TrimEnd();
								sDUnitId_Trg = dt_Trg_Mdl.Rows[iLoopIndex2][7].ToString().TrimEnd();
							}
						}
						DataTable dt_Src = new DataTable();
						DataTable dt_Trg = new DataTable();
						// Only these four deck values are compared up front; UntilMajorCap and
						// DUnitId are compared later, and only when link dates and these values
						// already match.
						if (sCapVal_Src != sCapVal_Trg)
						{
							bIsMdlDk_Attr_valuesAdded = true;
						}
						if (sDoNotApplyCap_Src != sDoNotApplyCap_Trg)
						{
							bIsMdlDk_Attr_valuesAdded = true;
						}
						if (sCorpQualifierTypeId_Src != sCorpQualifierTypeId_Trg)
						{
							bIsMdlDk_Attr_valuesAdded = true;
						}
						if (sFixedEscalation_Src != sFixedEscalation_Trg)
						{
							bIsMdlDk_Attr_valuesAdded = true;
						}

						// The whole decision block, including any recreation and the
						// unchanged-pair record, runs only when the source deck has a non-empty
						// link date; a pair without one gets neither.
						if (!string.IsNullOrEmpty(sLinkDate_Src))
						{
							sTrg_LinkDateIdSrcStr = "";
							string sLinkDate_LinkType_SRC = string.Empty, sLinkDate_Offset_SRC = string.Empty;
							string sLinkDate_ProductId_SRC = string.Empty, sLinkDate_LinkSegment_SRC = string.Empty;
							string sLinkDate_CumVal_SRC = string.Empty, sLinkDate_TypeOf_SRC = string.Empty;

							string sLinkDate_LinkDate_TRG = string.Empty;
							string sLinkDate_LinkType_TRG = string.Empty, sLinkDate_Offset_TRG = string.Empty;
							string sLinkDate_ProductId_TRG = string.Empty, sLinkDate_LinkSegment_TRG = string.Empty;
							string sLinkDate_CumVal_TRG = string.Empty, sLinkDate_TypeOf_TRG = string.Empty;
							// Reads the full source link date row through the source prefix; only
							// the first returned row is used.
							sQuery = "SELECT LinkDate, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf " +
									"FROM " + sSourceServerDBName + "Corp.LinkDate where LinkDateId = " + sLinkDateId_Src;
							dt_Src = phdAdoTarget.LoadDataTable(sQuery, "Corp.LinkDate");
							if (dt_Src.Rows.Count > 0)
							{
								bIsLinkDate_valuesAdded = false;
								foreach (DataRow drow in dt_Src.Rows)
								{
									sTrg_LinkDateIdSrcStr = dt_Src.Rows[0][0].ToString().TrimEnd();
									sLinkDate_LinkType_SRC = dt_Src.Rows[0][1].ToString().TrimEnd();
									sLinkDate_Offset_SRC = dt_Src.Rows[0][2].ToString().TrimEnd();
									sLinkDate_ProductId_SRC = dt_Src.Rows[0][3].ToString().TrimEnd();
									sLinkDate_LinkSegment_SRC = dt_Src.Rows[0][4].ToString().TrimEnd();
									sLinkDate_CumVal_SRC = dt_Src.Rows[0][5].ToString().TrimEnd();
									sLinkDate_TypeOf_SRC = dt_Src.Rows[0][6].ToString().TrimEnd();
								}
								// With an empty target link date no fields are compared and the
								// link-date flag stays false, so the outcome rests on the deck
								// values alone.
								if (!string.IsNullOrEmpty(sLinkDate_Trg))
								{
									sQuery = "SELECT LinkDate, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf " +
											"FROM Corp.LinkDate where LinkDateId = " + sLinkDateId_Trg;
									dt_Trg = phdAdoTarget.LoadDataTable(sQuery, "Corp.LinkDate");
									if (dt_Trg.Rows.Count > 0)
									{
										foreach (DataRow drow in dt_Trg.Rows)
										{
											sLinkDate_LinkDate_TRG = dt_Trg.Rows[0][0].ToString().TrimEnd();
											sLinkDate_LinkType_TRG = dt_Trg.Rows[0][1].ToString().TrimEnd();
											sLinkDate_Offset_TRG = dt_Trg.Rows[0][2].ToString().TrimEnd();
											sLinkDate_ProductId_TRG = dt_Trg.Rows[0][3].ToString().TrimEnd();
											sLinkDate_LinkSegment_TRG = dt_Trg.Rows[0][4].ToString().TrimEnd();
											sLinkDate_CumVal_TRG = dt_Trg.Rows[0][5].ToString().TrimEnd();
											sLinkDate_TypeOf_TRG = dt_Trg.Rows[0][6].ToString().TrimEnd();
										}
										// For LinkType "0" only the LinkDate value is compared.
										// For example, equal dates with different offsets leave
										// the flag false.
										if (sLinkDate_LinkType_SRC == "0")
										{
											if (sTrg_LinkDateIdSrcStr != sLinkDate_LinkDate_TRG)
											{
												bIsLinkDate_valuesAdded = true;
											}
											else
											{
												bIsLinkDate_valuesAdded = false;
											}
										}
										else
										{
											// For other link types, product ids 0 and 1 are
											// compared as numbers. Any other id is compared by its
											// Label in each database, so source id 5 and target id
											// 12 with the same label count as equal. Both ids must
											// be non-empty, and non-numeric text throws.
											if (!string.IsNullOrEmpty(sLinkDate_ProductId_SRC) && !string.IsNullOrEmpty(sLinkDate_ProductId_TRG))
											{
												if (Convert.ToInt32(sLinkDate_ProductId_SRC) == 0)
												{
													if (Convert.ToInt32(sLinkDate_ProductId_TRG) != Convert.ToInt32(sLinkDate_ProductId_SRC))
													{
														bIsLinkDate_valuesAdded = true;
													}
												}
												else if (Convert.ToInt32(sLinkDate_ProductId_SRC) == 1)
												{
													if (Convert.ToInt32(sLinkDate_ProductId_TRG) != Convert.ToInt32(sLinkDate_ProductId_SRC))
													{
														bIsLinkDate_valuesAdded = true;
													}
												}
												else
												{
													sQuery = "Select Label from " + sSourceServerDBName + "Corp.Product where CorpProductId = " + sLinkDate_ProductId_SRC;
													string sProd_SRC_Str = Get_ValueStrfromTable(phdAdoSource, sQuery);
													// Both labels are wrapped as N'...' in the same way,
													// so the wrapping itself never creates a difference.
													sProd_SRC_Str = "N'" + sProd_SRC_Str.TrimEnd() + "'";

													sQuery = "Select Label from Corp.Product where CorpProductId = " + sLinkDate_ProductId_TRG;
													string sProd_TRG_Str = Get_ValueStrfromTable(phdAdoTarget, sQuery);
													sProd_TRG_Str = "N'" + sProd_TRG_Str.TrimEnd() + "'";

													if (sProd_SRC_Str != sProd_TRG_Str)
													{
														bIsLinkDate_valuesAdded = true;
													}
												}
											}
											// The remaining link date fields are compared as
											// trimmed text, and any mismatch flags the link date.
											if (sLinkDate_LinkType_SRC != sLinkDate_LinkType_TRG)
											{
												bIsLinkDate_valuesAdded = true;
											}
											if (sLinkDate_Offset_SRC != sLinkDate_Offset_TRG)
											{
												bIsLinkDate_valuesAdded = true;
											}
											if (sLinkDate_CumVal_TRG != sLinkDate_CumVal_SRC)
											{
												bIsLinkDate_valuesAdded = true;
											}
											if (sLinkDate_TypeOf_SRC != sLinkDate_TypeOf_TRG)
											{
												bIsLinkDate_valuesAdded = true;
											}
										}
									}
								}
							}
							// Decision priority: a link-date difference recreates the deck and
							// copies the source link date by id. Otherwise a deck-value difference
							// recreates the deck with an empty link date id, so the link date is
							// resolved from the deck itself. With neither, the unit and segment
							// checks below decide.
							if (bIsLinkDate_valuesAdded == true)
							{
								Add_Existing_ModelDeckVals(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSrcMdlDkId, sLinkDateId_Src);
							}
							else if (bIsMdlDk_Attr_valuesAdded == true)
							{
								sLinkDateId_Src = "";
								Add_Existing_ModelDeckVals(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSrcMdlDkId, sLinkDateId_Src);
							}
							else
							{
								// UntilMajorCap and DUnitId are only examined in this branch,
								// after the link date and the four deck values have matched.
								if (sUntilMajorCap_Src != sUntilMajorCap_Trg)
								{
									bIsMdlDk_Attr_valuesAdded = true;
								}
								if (sDUnitId_Src != sDUnitId_Trg)
								{
									bIsMdlDk_Attr_valuesAdded = true;
								}

								// Fresh lists per pair stop segments from an earlier pair from
								// being counted again.
								sSegVal_Src_Lst = new List<string>(); sSegVal_Trg_Lst = new List<string>();
								sSegVal_Src_Len_Lst = new List<string>(); sSegVal_Trg_Len_Lst = new List<string>();

								DataTable ds_seg_Src = new DataTable();
								ds_seg_Src.Columns.Add("Sequence", typeof(string));
								ds_seg_Src.Columns.Add("SegmentValue", typeof(string));
								DataTable ds_seg_Trg = new DataTable();
								ds_seg_Trg.Columns.Add("Sequence", typeof(string));
								ds_seg_Trg.Columns.Add("SegmentValue", typeof(string));

								// Source segments are ordered by Sequence so that list index i
								// lines up with index i of the target list built the same way.
								sQuery = "SELECT distinct MdlDkSeg.SegmentValue,MdlDkSeg.Sequence,MdlDkSeg.Length from " + sSourceServerDBName + "Model.Attributes MdlAtb " +
								"Inner Join " + sSourceServerDBName + "Model.Deck MdlDk ON MdlAtb.ModelDeckId = MdlDk.ModelDeckId " +
									"Inner Join " + sSourceServerDBName + "Model.DeckSegment MdlDkSeg ON MdlDk.ModelDeckId = MdlDkSeg.ModelDeckId WHERE MdlAtb.ModelDeckId = " + s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[iLoopIndex, 1] +
									" AND MdlAtb.DeckTypeId = " + sDeckTypeId_Src + " AND MdlAtb.ProductId = " + sProductID_Src + " Order by MdlDkSeg.Sequence";

								ds_seg_Src = phdAdoSource.LoadDataTable(sQuery, "Model.DeckSegment");

								if (ds_seg_Src.Rows.Count > 0)
								{
									iLoopIndex2 = 0;
									foreach (DataRow drow in ds_seg_Src.Rows)
									{
										sSegVal_Src = ds_seg_Src.Rows[iLoopIndex2][0].ToString().TrimEnd();
										sSegVal_Src_Len = ds_seg_Src.Rows[iLoopIndex2][2].ToString().TrimEnd();

										sSegVal_Src_Lst.Add(sSegVal_Src);
										sSegVal_Src_Len_Lst.Add(sSegVal_Src_Len);
										iLoopIndex2++;
									}
								}
								// The target segments are filtered by the source deck's DeckTypeId
								// and ProductId as well, so both lists cover the same type and
								// product.
								sQuery = "SELECT distinct MdlDkSeg.SegmentValue,MdlDkSeg.Sequence,MdlDkSeg.Length from " +
										"Model.Attributes MdlAtb Inner Join Model.Deck MdlDk ON MdlAtb.ModelDeckId = MdlDk.ModelDeckId " +
									"Inner Join Model.DeckSegment MdlDkSeg ON MdlDk.ModelDeckId = MdlDkSeg.ModelDeckId WHERE MdlAtb.ModelDeckId = " + s2DArr_EXIST_MdlAttb_MdlDkSrcTrgIDs[iLoopIndex, 2] +
										" AND MdlAtb.DeckTypeId = " + sDeckTypeId_Src + " AND MdlAtb.ProductId = " + sProductID_Src + " Order by MdlDkSeg.Sequence";

								ds_seg_Trg = phdAdoTarget.LoadDataTable(sQuery, "Model.DeckSegment");

								if (ds_seg_Trg.Rows.Count > 0)
								{
									iLoopIndex2 = 0;
									foreach (DataRow drow in ds_seg_Trg.Rows)
									{
										sSegVal_Trg = ds_seg_Trg.Rows[iLoopIndex2][0].ToString().TrimEnd();
										sSegVal_Trg_Len = ds_seg_Trg.Rows[iLoopIndex2][2].ToString().TrimEnd();

										sSegVal_Trg_Lst.Add(sSegVal_Trg);
										sSegVal_Trg_Len_Lst.Add(sSegVal_Trg_Len);

										iLoopIndex2++;
									}
								}

								// Recomputes the flag from the two unit values, giving the same
								// result as the checks above before the segment tests.
								bIsMdlDk_Attr_valuesAdded = (sUntilMajorCap_Src != sUntilMajorCap_Trg) || (sDUnitId_Src != sDUnitId_Trg);

								// Counts are compared first, and the element-wise loop runs only
								// when they are equal, so indexing the target list at iCnt stays
								// in range. For example, source [A,B] against target [A,C] flags
								// at index 1.
								if (sSegVal_Src_Lst.Count != sSegVal_Trg_Lst.Count)
								{
									bIsMdlDk_Attr_valuesAdded = true;
								}
								if (bIsMdlDk_Attr_valuesAdded == false)
								{
									for (int iCnt = 0; iCnt < sSegVal_Src_Lst.Count; iCnt++)
									{
										sSegVal_Src = sSegVal_Src_Lst[iCnt];
										sSegVal_Trg = sSegVal_Trg_Lst[iCnt];
										if (sSegVal_Src != sSegVal_Trg)
										{
											bIsMdlDk_Attr_valuesAdded = true;
											break;
										}
									}
								}
								if (bIsMdlDk_Attr_valuesAdded == false)
								{
									// Segment lengths are checked the same way, and only after all
									// segment values have matched.
									if (sSegVal_Src_Len_Lst.Count != sSegVal_Trg_Len_Lst.Count)
									{
										bIsMdlDk_Attr_valuesAdded = true;
									}
									if (bIsMdlDk_Attr_valuesAdded == false)
									{
										for (int iCnt = 0; iCnt < sSegVal_Src_Len_Lst.Count; iCnt++)
										{
											sSegVal_Src = sSegVal_Src_Len_Lst[iCnt];
											sSegVal_Trg = sSegVal_Trg_Len_Lst[iCnt];
											if (sSegVal_Src != sSegVal_Trg)
											{
												bIsMdlDk_Attr_valuesAdded = true;
												break;
											}
										}
									}
								}

								// Clearing the link date id makes any recreation from this branch
								// resolve the link date from the source deck's own LinkDateId.
								sLinkDateId_Src = "";
								if (bIsMdlDk_Attr_valuesAdded == true)
								{
									Add_Existing_ModelDeckVals(phdAdoSource, phdAdoTarget, sSourceServerDBName,
																								sSrcMdlDkId, sLinkDateId_Src);
								}
								else
								{
									// No difference was found, so the existing target deck is
									// recorded as the match, with IsNewModelDeckIdAdded 0.
									sQuery = "Insert into PhdMerge.TempMerge_CorpModelDeckId(ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded) " +
											"Values(" + sSrcMdlDkId + "," + sToMatch_MdlDkId + ",0)";
									phdAdoTarget.ExecuteNonQuery(sQuery);
								}
							}
						}
					}
				}
				//Insert Model.Deck and Model.Attributes values of the published decks that were not matched
				sQuery = "DROP TABLE IF EXISTS PhdMerge.TempMerge_ModelDeck " +
						"CREATE TABLE PhdMerge.TempMerge_ModelDeck(SrcModelDeckId int, TrgModelDeckId int, PRIMARY KEY(SrcModelDeckId));\r\n" +
					"DECLARE @trgLinkDateId int;\r\n" +
					"DECLARE @trgModelDeckId int;\r\n" +
					"DECLARE @srcModelDeckId int;\r\n" +
						"DECLARE deckCursor CURSOR FOR " +
						"SELECT smd.ModelDeckId FROM  " + sSourceServerDBName + "Model.Deck smd " +
						"LEFT JOIN PhdMerge.TempMerge_CorpModelDeckIDAdded tdma on tdma.ModelDeckIdSrc = smd.ModelDeckId " +
						"WHERE smd.IsPublished = 1 and tdma.ModelDeckIdTrg is null " +
					"OPEN deckCursor " +
					"FETCH NEXT FROM deckCursor INTO @srcModelDeckId \r\n" +

						"WHILE @@FETCH_STATUS = 0 " +
						"BEGIN " +
							"INSERT INTO Corp.LinkDate(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf) " +
							"SELECT 0, LinkDate, LinkTime, LinkType, Offset, tp.CorpProdIdTrg, LinkSegment, CumVal, TypeOf " +
							"FROM  " + sSourceServerDBName + "Corp.LinkDate slk " +
							"INNER JOIN  " + sSourceServerDBName + "Model.Deck smd ON smd.LinkDateId = slk.LinkDateId AND smd.ModelDeckId = @srcModelDeckId " +
							"INNER JOIN PhdMerge.TempMerge_CorpProd tp ON slk.ProductId = tp.CorpProdIdSrc " +

							"SET @trgLinkDateId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() END;" +

							"INSERT INTO Model.Deck(IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, IsEnergy) " +
							"SELECT smd.IsPublished, smd.Action, smd.CapValue, smd.DoNotApplyCap, smd.CorpQualifierTypeId, @trgLinkDateId, smd.FixedEscalation, smd.UntilMajorCap, smd.IsEnergy " +
							"FROM  " + sSourceServerDBName + "Model.Deck smd " +
							"WHERE smd.ModelDeckId = @srcModelDeckId " +

							"SET @trgModelDeckId = SCOPE_IDENTITY();" +

							"INSERT INTO PhdMerge.TempMerge_ModelDeck(SrcModelDeckId, TrgModelDeckId) " +
							"VALUES(@srcModelDeckId, @trgModelDeckId); " +

							"INSERT INTO Model.Attributes(ModelDeckId, CurrencyId, Label, ProductId, DeckTypeId, NUnitId, DUnitId) " +
							"SELECT @trgModelDeckId, sma.CurrencyId, sma.Label, sma.ProductId, sma.DeckTypeId, sma.NUnitId, sma.DUnitId " +
							"FROM " + sSourceServerDBName + "Model.Attributes sma " +
							"WHERE sma.ModelDeckId = @srcModelDeckId \r\n" +

							"INSERT INTO PhdMerge.TempMerge_CorpModelDeckId (ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded) " +
							"VALUES (@srcModelDeckId, @trgModelDeckId, 1); " +

							"FETCH NEXT FROM deckCursor INTO @srcModelDeckId \r\n" +
						"END " +

					"CLOSE deckCursor " +
					"DEALLOCATE deckCursor \r\n" +

					"INSERT INTO Model.DeckSegment(ModelDeckId, Sequence, Length, SegmentValue) " +
					"SELECT tmd.TrgModelDeckId, smds.Sequence, smds.Length, smds.SegmentValue " +
					"FROM  " + sSourceServerDBName + "Model.DeckSegment smds " +
					"INNER JOIN PhdMerge.TempMerge_ModelDeck tmd ON smds.ModelDeckId = tmd.SrcModelDeckId " +
					"DROP TABLE IF EXISTS PhdMerge.TempMerge_ModelDeck";

				// The batch rebuilds PhdMerge.TempMerge_ModelDeck and opens a cursor over
				// published source decks that have no ModelDeckIdTrg in
				// PhdMerge.TempMerge_CorpModelDeckIDAdded. For each deck it copies the link date
				// with ProductId mapped through PhdMerge.TempMerge_CorpProd. @trgLinkDateId
				// becomes NULL when no row was inserted, for example when the product has no
				// mapping. It then inserts the deck, captures its identity, and records it in both
				// mapping tables before copying the attributes. All segments are copied afterwards
				// in one set insert joined on the temporary map, and the table is dropped.
				phdAdoTarget.ExecuteNonQuery(sQuery);

				// Reaching here means every pair and the bulk batch ran without an exception;
				// false is never returned.
				return true;		//Success
			}
			catch (Exception ex)
			{
				// Any failure is rethrown with the method name and the original exception as
				// inner. This method opens no transaction, so statements already executed for
				// earlier pairs stay in place.
				throw new Exception("Error in Add_Existing_MdlAttbDkSegVals().", ex);
			}
		}
		#endregion

		#region "Add_Existing_ModelDeckVals"
		/// <summary>
		/// Creates a new target model deck from a single source model deck,
		/// together with its link date, segment values and attributes.
		/// </summary>
		/// <param name="phdAdoSource">Source Identity</param>
		/// <param name="phdAdoTarget">Target Identity</param>
		/// <param name="sSourceServerDBName">SourceDB Name prefix used to qualify the source tables in queries</param>
		/// <param name="sSRCMdlDkID">Source ModelDk</param>
		/// <param name="sLinkDateIdSRC">Source LinkDateId to copy; empty to resolve the link date from the deck</param>
		/// <returns>True on success</returns>
		public static bool Add_Existing_ModelDeckVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
														string sSourceServerDBName, string sSRCMdlDkID, string sLinkDateIdSRC)
		{
			try
			{
				string sOutModelDeckId = "";
				string sTRGLinkDate = "";

                // With a source link date id, that link date row is copied first and its result
                // becomes the deck's target link date. With an empty id,
                // Add_Corp_Exist_ModelDeckVals resolves the link date from the deck through
                // AddGet_LinkDate.
                if (!string.IsNullOrEmpty(sLinkDateIdSRC))
				{
					sTRGLinkDate = Add_Corp_Exist_ModelLinkDateVals(phdAdoSource, phdAdoTarget, sSourceServerDBName, sLinkDateIdSRC);
				}
				else
				{
					sTRGLinkDate = "";
				}
				sOutModelDeckId = Add_Corp_Exist_ModelDeckVals(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSRCMdlDkID, sTRGLinkDate);
				// An empty deck id means the source deck row was not found, and the segment and
				// attribute copies are skipped. Otherwise both copiers receive the new target id
				// so they attach to the new deck.
				if (!string.IsNullOrEmpty(sOutModelDeckId))
				{
					Add_Corp_ExistModel_DeckSegment(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSRCMdlDkID, sOutModelDeckId);
					Add_TRG_Exist_ModelAttributes(phdAdoSource, phdAdoTarget, sSourceServerDBName, sSRCMdlDkID, sOutModelDeckId);
				}
				return true;
			}

			catch (Exception ex)
			{
				throw new Exception("Error in Add_Existing_ModelDeckVals().", ex);
			}
		}
		#endregion

		#region "Add_Corp_Exist_ModelLinkDateVals"
		/// <summary>
		/// Copies the Corp.LinkDate values of a single modeldeck to the target.
		/// </summary>
		public static string Add_Corp_Exist_ModelLinkDateVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget, string sSourceServerDBName, string sLinkDateIdSRC)
		{
			string sLinkDate, sLinkType, sOffset, sProductId, sLinkSegment, sCumVal, sTypeOfSrc, sTypeOf;
			string sQuery = "";
			string sOutModelDk = "";
			try
			{
				// An empty result tells the caller that no source link date row was found.
				sOutModelDk = "";	 
				int iLoopIndex;

				DataTable ds_PhdDataset = new DataTable();
				sQuery = "SELECT LinkDateId,CaseCaseId , LinkDate, LinkType, Offset, ProductId, LinkSegment, CumVal, TypeOf " +
						"FROM " + sSourceServerDBName + "Corp.LinkDate where LinkDateId = " + sLinkDateIdSRC;
				ds_PhdDataset = phdAdoSource.LoadDataTable(sQuery, "Corp.LinkDate");
				iLoopIndex = 0;
				if (ds_PhdDataset.Rows.Count > 0)
				{
					// This value is read from the target before the insert and is returned as the
					// result, which the caller uses as the target LinkDateId.
					Int32 iNewID = Get_MaxIDfromTable("LinkDateId", "Corp.LinkDate", phdAdoTarget);
					foreach (DataRow drow in ds_PhdDataset.Rows)
					{
						// Column 1 is CaseCaseId; despite the variable name, it is written back
						// into CaseCaseId unquoted.
						sTypeOfSrc = ds_PhdDataset.Rows[iLoopIndex][1].ToString().TrimEnd();
						sLinkDate = ds_PhdDataset.Rows[iLoopIndex][2].ToString().TrimEnd();
						sLinkType = ds_PhdDataset.Rows[iLoopIndex][3].ToString().TrimEnd();
						sOffset = ds_PhdDataset.Rows[iLoopIndex][4].ToString().TrimEnd();
						sProductId = ds_PhdDataset.Rows[iLoopIndex][5].ToString().TrimEnd();
						// Product ids 0 and 1 are kept as they are, and any other id is translated
						// to the target's CorpProductId by matching Label. An empty ProductId
						// throws inside Convert.ToInt32.
						if (Convert.ToInt32(sProductId) == 0)
						{
							sProductId = "0";
						}
						else if (Convert.ToInt32(sProductId) == 1)
						{
							sProductId = "1";
						}
						else
						{
							sQuery = "Select Label from " + sSourceServerDBName + "Corp.Product where CorpProductId = " + sProductId;
							string sCorpProdSRCStr = Get_ValueStrfromTable(phdAdoSource, sQuery);
							// Apostrophes are doubled so the label fits inside the N'...' literal;
							// for example, O'Brien becomes N'O''Brien'.
							sCorpProdSRCStr = "N'" + sCorpProdSRCStr.TrimEnd().Replace("'", "''") + "'";

							sQuery = "Select CorpProductId from Corp.Product where Label = " + sCorpProdSRCStr;
							sProductId = Get_ValueStrfromTable(phdAdoTarget, sQuery);
						}

						sLinkSegment = ds_PhdDataset.Rows[iLoopIndex][6].ToString().TrimEnd();
						sCumVal = ds_PhdDataset.Rows[iLoopIndex][7].ToString().TrimEnd();
						sTypeOf = ds_PhdDataset.Rows[iLoopIndex][8].ToString().TrimEnd();

						// The insert lists LinkType before LinkDate, and the values follow that
						// same order. Text values are quoted with doubled apostrophes, while
						// CaseCaseId and LinkType are inserted unquoted.
						sQuery = "Insert into Corp.LinkDate(CaseCaseId, LinkType, LinkDate, Offset, ProductId, LinkSegment, CumVal, TypeOf)" +
								"Values(" + sTypeOfSrc + "," + sLinkType + ",'" + sLinkDate.Replace("'", "''") + "','" + sOffset.Replace("'", "''") + "','" + sProductId.Replace("'", "''") + "', '" +
									sLinkSegment.Replace("'", "''") + "','" + sCumVal.Replace("'", "''") + "','" + sTypeOf.Replace("'", "''") + "')";

						phdAdoTarget.ExecuteNonQuery(sQuery);
						// Each row overwrites the result, so the same pre-insert value is returned
						// however many rows were read.
						sOutModelDk = iNewID.ToString();
					}
				}
				return sOutModelDk;
			}

			catch (Exception ex)
			{
				throw new Exception("Error in Add_Corp_Exist_ModelLinkDateVals().", ex);
			}
		}
		#endregion

		#region "Add_Corp_Exist_ModelDeckVals"
		/// <summary>
		/// Copies the Model.Deck values of a single modeldeck to the target.
		/// </summary>
		public static string Add_Corp_Exist_ModelDeckVals(IPhdAdo phdAdoSource, IPhdAdo phdAdoTarget,
										string sSourceServerDBName, string sSRCMdlDkID, string sTRGLinkDate)
		{
			string sModelDecIdSrc, sIsPublished, sAction, sCapVal, sDoNotApplyCap, sCorpQualifierTypeId,
			sTrgLinkDateIdStr, sNewLinkDateId, sFixedEscalation, sUntilMajorCap, sIsEnergy;

			string sQuery = "";
			string sOutModelDk = "";

			try
			{
				// An empty return tells Add_Existing_ModelDeckVals to skip copying segments and
				// attributes.
				sOutModelDk = "";
				DataTable dtModelDeckSrc = new DataTable();
				dtModelDeckSrc.Columns.Add("ModelDeckId", typeof(int));
				dtModelDeckSrc.Columns.Add("IsPublished", typeof(string));
				dtModelDeckSrc.Columns.Add("Action", typeof(string));
				dtModelDeckSrc.Columns.Add("CapValue", typeof(string));
				dtModelDeckSrc.Columns.Add("DoNotApplyCap", typeof(string));
				dtModelDeckSrc.Columns.Add("CorpQualifierTypeId", typeof(string));
				dtModelDeckSrc.Columns.Add("LinkDateId", typeof(string));
				dtModelDeckSrc.Columns.Add("FixedEscalation", typeof(string));
				dtModelDeckSrc.Columns.Add("UntilMajorCap", typeof(string));
				dtModelDeckSrc.Columns.Add("IsEnergy", typeof(string));

				int iLoopIndex;
				DataTable dt_ModelDeckSrc = new DataTable();
				sQuery = "SELECT ModelDeckId, IsPublished, Action, CapValue, DoNotApplyCap, CorpQualifierTypeId, LinkDateId, FixedEscalation, UntilMajorCap, IsEnergy " +
						"FROM " + sSourceServerDBName + "Model.Deck where ModelDeckId in(" + sSRCMdlDkID + ")";
				dt_ModelDeckSrc = phdAdoSource.LoadDataTable(sQuery, "Model.Deck");
				dt_ModelDeckSrc = phdAdoSource.LoadDataTable(sQuery, "Model.Deck");

				iLoopIndex = 0;
				if (dt_ModelDeckSrc.Rows.Count > 0)
				{
					// Read from the target before the insert; this value is returned as the new
					// deck id and also stored in the mapping row.
					Int32 iNewID = Get_MaxIDfromTable("ModelDeckId", "Model.Deck", phdAdoTarget);
					foreach (DataRow drow in dt_ModelDeckSrc.Rows)
					{
						// The source id read from the row, rather than the parameter text, is what
						// the mapping row records.
						sModelDecIdSrc = dt_ModelDeckSrc.Rows[iLoopIndex][0].ToString().TrimEnd();
						sIsPublished = dt_ModelDeckSrc.Rows[iLoopIndex][1].ToString().TrimEnd();
						// Bit columns are mapped "True" to "1" and anything else to "0", the same
						// as in the comparison code.
						if (sIsPublished == "True")
						{
							sIsPublished = "1";
						}
						else
						{
							sIsPublished = "0";
						}

						sAction = dt_ModelDeckSrc.Rows[iLoopIndex][2].ToString().TrimEnd();
						sCapVal = dt_ModelDeckSrc.Rows[iLoopIndex][3].ToString().TrimEnd();
						sDoNotApplyCap = dt_ModelDeckSrc.Rows[iLoopIndex][4].ToString().TrimEnd();
						if (sDoNotApplyCap == "True")
						{
							sDoNotApplyCap = "1";
						}
						else
						{
							sDoNotApplyCap = "0";
						}

						sCorpQualifierTypeId = dt_ModelDeckSrc.Rows[iLoopIndex][5].ToString().TrimEnd();
						sTrgLinkDateIdStr = dt_ModelDeckSrc.Rows[iLoopIndex][6].ToString().TrimEnd();
						// A caller-supplied target link date id is used as given. An empty one
						// makes AddGet_LinkDate derive it from the source deck's LinkDateId.
						if (string.IsNullOrEmpty(sTRGLinkDate))
						{
							sNewLinkDateId = AddGet_LinkDate(phdAdoSource, phdAdoTarget, sTrgLinkDateIdStr, sSourceServerDBName);
						}
						else
						{
							sNewLinkDateId = sTRGLinkDate;
						}

						sFixedEscalation = dt_ModelDeckSrc.Rows[iLoopIndex][7].ToString().TrimEnd();
						if (sFixedEscalation == "True")
						{
							sFixedEscalation = "1";
						}
						else
						{
							sFixedEscalation = "0";
						}

						sUntilMajorCap = dt_ModelDeckSrc.Rows[iLoopIndex][8].ToString().TrimEnd();
						if (sUntilMajorCap == "True")
						{
							sUntilMajorCap = "1";
						}
						else
						{
							sUntilMajorCap = "0";
						}

						sIsEnergy = dt_ModelDeckSrc.Rows[iLoopIndex][9].ToString().TrimEnd();
						if (sIsEnergy == "True")
						{
							sIsEnergy = "1";
						}
						else
						{
							sIsEnergy = "0";
						}

						// Action is inserted unquoted; every other value, including the 0/1 flags
						// and the link date id, is inserted as a quoted literal with apostrophes
						// doubled where they are escaped.
						sQuery = "Insert into Model.Deck(IsPublished,Action,CapValue,DoNotApplyCap,CorpQualifierTypeId,LinkDateId," +
							"FixedEscalation,UntilMajorCap,IsEnergy) " +
							"Values(" + sIsPublished + "," + sAction + ",'" + sCapVal.Replace("'", "''") + "', '" + sDoNotApplyCap + "','" + sCorpQualifierTypeId.Replace("'", "''") + "','" +
							sNewLinkDateId.Replace("'", "''") + "','" + sFixedEscalation + "','" + sUntilMajorCap + "','" + sIsEnergy + "')";

						phdAdoTarget.ExecuteNonQuery(sQuery);
						sOutModelDk = iNewID.ToString();

						//Record the mapping of the source ModelDeckId to the new target ModelDeckId
						sQuery = "Insert into PhdMerge.TempMerge_CorpModelDeckId(ModelDeckIdSrc, ModelDeckIdTrg, IsNewModelDeckIdAdded) " +
								"Values(" + sModelDecIdSrc + "," + sOutModelDk + ",1)";
						// The mapping row is flagged 1 to mark a newly created target deck, in
						// contrast to the 0 written for a reused match.
						phdAdoTarget.ExecuteNonQuery(sQuery);
					}
				}
				// Returns the id string, or an empty string when the source deck row was missing.
				return sOutModelDk;//Returning the Id without using the ouput attribute here
			}
			catch (Exception ex)
			{
				throw new Exception("Error in Add_Corp_Exist_ModelDeckVals().", ex);
			}
		}
		#endregion
	}
}
