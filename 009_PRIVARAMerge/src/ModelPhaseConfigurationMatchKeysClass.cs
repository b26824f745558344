/*
 * Records source-to-target id pairs for ModelPhaseConfiguration records during a merge and answers
 * lookups in both directions by linear search over those pairs. The constructor fetches the
 * CorpProduct matcher from MergeCls. TranslateForeignKeys uses that matcher to rewrite both phase
 * ids, so CorpProduct pairs must already be recorded before it runs. New records are prepared for
 * insert and given unique labels through MergeCls with the label comparer. The collected pairs can
 * be exported as rows of a DataTable tagged with this table's enum value.
 */
namespace PRIVARA.Merge
{
	using System;
	using System.Collections.Generic;
	using System.Data;

	using Common = PRIVARA.Common;
	using Corp = PRIVARA.PhdSql.Tables.Corp;

	public class ModelPhaseConfigurationMatchKeysClass : IMatchKeys<Corp.ModelPhaseConfigurationStruc>
	{
		private MergeCls _mergeCls;
		private IMatchKeys<Corp.CorpProductStruc> _iMatchKeysCorpProduct;
		/// <summary>
		/// Scratch values reused by TranslateForeignKeys: only CorpProductId of the pre value is
		/// set before each lookup, and the post value is overwritten by it.
		/// </summary>
		private Corp.CorpProductStruc preCorpProductStruc, postCorpProductStruc;

		private struct ModelPhaseConfigurationMatchKeys
		{
			public int targetKey;
			public int sourceKey;
		}

		public object GetMatchList()
		{
			return matchList;
		}
		/// <summary>
		/// Pairs are kept in insertion order and duplicates are not rejected, so each lookup
		/// returns the first pair with a matching key.
		/// </summary>
		private List<ModelPhaseConfigurationMatchKeys> matchList = new List<ModelPhaseConfigurationMatchKeys>();

		public ModelPhaseConfigurationMatchKeysClass(MergeCls mergeCls)
		{
			_mergeCls = mergeCls;
			// The cast throws InvalidCastException if the registry returns an object that is not a
			// CorpProduct matcher.
			_iMatchKeysCorpProduct = (IMatchKeys<Corp.CorpProductStruc>)_mergeCls.GetIMatchKeysObject(MergeTableEnum.CorpProduct);
		}

		public bool LoadToDataTable(ref DataTable dt)
		{
			dt.Columns.Add("TableId", typeof(int)).AllowDBNull = false;
			dt.Columns.Add("TargetId", typeof(int)).AllowDBNull = false;
			dt.Columns.Add("SourceId", typeof(int)).AllowDBNull = false;

			for (int i = 0; i < matchList.Count; ++i)
			{
				dt.Rows.Add(new object[] { MergeTableEnum.ModelPhaseConfiguration, matchList[i].targetKey, matchList[i].sourceKey });
			}
			return true;
		}

		public void Add(Corp.ModelPhaseConfigurationStruc sourceStruc, Corp.ModelPhaseConfigurationStruc targetStruc, MatchCrudAction crudAction = MatchCrudAction.Overwrite)
		{
			ModelPhaseConfigurationMatchKeys matchEntry;

			matchEntry.sourceKey = sourceStruc.ModelPhaseConfigurationId;
			matchEntry.targetKey = targetStruc.ModelPhaseConfigurationId;

			matchList.Add(matchEntry);
		}

		public bool GetSourceKey(Corp.ModelPhaseConfigurationStruc targetStruc, out Corp.ModelPhaseConfigurationStruc sourceStruc)
		{
			int idx;

			// Only the id of the out value is filled on a match; on a miss it stays a default
			// struct.
			sourceStruc = new Corp.ModelPhaseConfigurationStruc();

			// First match wins: with pairs (target 7, source 3) and (target 7, source 5), target 7
			// yields source 3.
			idx = matchList.FindIndex(x => x.targetKey == targetStruc.ModelPhaseConfigurationId);
			if (idx >= 0 && idx < matchList.Count)
			{
				// Found it
				sourceStruc.ModelPhaseConfigurationId = matchList[idx].sourceKey;
				return true;
			}
			return false;
		}

		public bool GetTargetKey(Corp.ModelPhaseConfigurationStruc sourceStruc, out Corp.ModelPhaseConfigurationStruc targetStruc)
		{
			int idx;
			targetStruc = new Corp.ModelPhaseConfigurationStruc();
			
			idx = matchList.FindIndex(x => x.sourceKey == sourceStruc.ModelPhaseConfigurationId);
			if (idx >= 0 && idx < matchList.Count)
			{
				// Found it
				targetStruc.ModelPhaseConfigurationId = matchList[idx].targetKey;
				return true;
			}
			return false;
		}

		public void SetInsertFields(ref Corp.ModelPhaseConfigurationStruc struc, out SkipInsertOptions skipInsert)
		{
			skipInsert = SkipInsertOptions.insertRecord;
			struc.Status = Common.RecordStatus.Insert;
			// The id is reset to -1 and IsDefault is cleared; Insert status also stops
			// ModelPhaseConfigurationCompareStrucString.UpdateStruc from changing it to Change.
			struc.ModelPhaseConfigurationId = -1;
			struc.IsDefault = false;
			return;
		}

		// Returns TRUE if there is a database conflict.
		public bool IsDatabaseUniqueConflict(Corp.ModelPhaseConfigurationStruc struc, out string tableFieldName, out string uniqueConflict)
		{
			// Reports no conflict for every record, with both out strings left empty.
			tableFieldName = string.Empty;
			uniqueConflict = string.Empty;
			return false;
		}

		public bool MakeUnique(ref List<Corp.ModelPhaseConfigurationStruc> targetList, ref Corp.ModelPhaseConfigurationStruc struc, out string errorMsg, int targetListUpdateIdx = -1)
		{
			string newLabel = struc.Label;

			// Set before the attempt, so a failed call still returns a message naming the original
			// label.
			errorMsg = struc.Label + " in ModelPhaseConfiguration.";
			// The label is changed on a copy and written back only on success; targetListUpdateIdx
			// is not passed on.
			if (_mergeCls.MakeUnique(this, targetList, new ModelPhaseConfigurationCompareStrucString(), ref newLabel, struc) == false)
			{
				return false;
			}
			struc.Label = newLabel;
			return true;
		}

		public bool TranslateForeignKeys(ref Corp.ModelPhaseConfigurationStruc sourceStruc, out string errorMsg)
		{
			errorMsg = string.Empty;

			// Both phase ids hold CorpProduct ids, so each is mapped from its source key to its
			// target key through the CorpProduct matcher.
			preCorpProductStruc.CorpProductId = sourceStruc.MajorPhaseId;
			if (_iMatchKeysCorpProduct.GetTargetKey(preCorpProductStruc, out postCorpProductStruc) == false)
			{
				errorMsg = "MajorPhaseId (" + sourceStruc.MajorPhaseId.ToString() + ") in ModelPhaseConfiguration not found. No parent record.";
				return false;
			}
			// Major is written back before Minor is checked, so a failure on Minor leaves
			// sourceStruc with only MajorPhaseId translated.
			sourceStruc.MajorPhaseId = postCorpProductStruc.CorpProductId;

			preCorpProductStruc.CorpProductId = sourceStruc.MinorPhaseId;
			if (_iMatchKeysCorpProduct.GetTargetKey(preCorpProductStruc, out postCorpProductStruc) == false)
			{
				errorMsg = "MinorPhaseId (" + sourceStruc.MinorPhaseId.ToString() + ") in ModelPhaseConfiguration not found. No parent record.";
				return false;
			}
			sourceStruc.MinorPhaseId = postCorpProductStruc.CorpProductId;

			return true;
		}

		public bool AfterInsert(ref Corp.ModelPhaseConfigurationStruc insertedStruc, Corp.ModelPhaseConfigurationStruc origStruc)
		{
			return false;	// No Action on success
		}

	}
}
