/*
 * Lets the shared label-uniqueness logic compare, cap at 60 characters, and rewrite a
 * ModelPhaseConfiguration record's Label.
 */
namespace PRIVARA.Merge
{
	using PRIVARA.PhdSql.Tables.Corp;

	public class ModelPhaseConfigurationCompareStrucString : ICompareStrucString<ModelPhaseConfigurationStruc>
	{
		int ICompareStrucString<ModelPhaseConfigurationStruc>.CompareStrucString(ModelPhaseConfigurationStruc x, string y)
		{
			return string.Compare(x.Label, y);
		}

		public int MaxStringLength()
		{
			return 60;
		}

		void ICompareStrucString<ModelPhaseConfigurationStruc>.UpdateStruc(ref ModelPhaseConfigurationStruc x, string newStr)
		{
			x.Label = newStr;
			// A record already pending insert keeps Insert status, so renaming it does not turn it
			// into an update.
			if (x.Status != Common.RecordStatus.Insert)
				x.Status = Common.RecordStatus.Change;
		}
	}
}
