/*
 * Orders ModelPhaseConfiguration records for merge matching by Label ignoring case, then by
 * MajorPhaseId, then by MinorPhaseId, returning zero only when all three agree.
 */
namespace PRIVARA.Merge
{
	using System;
	using System.Collections.Generic;

	using PRIVARA.PhdSql.Tables.Corp;

	public class ModelPhaseConfigurationMergeComparer : IComparer<ModelPhaseConfigurationStruc>
	{
		// Compare for Merge
		int IComparer<ModelPhaseConfigurationStruc>.Compare(ModelPhaseConfigurationStruc sourceStruc, ModelPhaseConfigurationStruc targetStruc)
		{
			int intcomp;

			intcomp = String.Compare(sourceStruc.Label, targetStruc.Label, true);
			if (intcomp != 0)
				return intcomp;

			// For example, labels "Pre" and "pre" tie, and then MajorPhaseId 4 against 9 gives -1.
			if (sourceStruc.MajorPhaseId > targetStruc.MajorPhaseId)
				return 1;
			else if (sourceStruc.MajorPhaseId < targetStruc.MajorPhaseId)
				return -1;

			if (sourceStruc.MinorPhaseId > targetStruc.MinorPhaseId)
				return 1;
			else if (sourceStruc.MinorPhaseId < targetStruc.MinorPhaseId)
				return -1;

			return 0;
		}

	}
}
