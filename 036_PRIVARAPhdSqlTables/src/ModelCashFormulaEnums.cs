namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// Members take column indexes 0 to 14 in declaration order, so a new column belongs after
	/// AffectEcl.
	/// </summary>
	enum ModelCashFormulaColId
	{
		modelCashFormulaId,
		modelCashTemplateId,
		corpProductId,
		isDisabled,
		interestType,
		convertCurrency,
		sumAcrossCases,
		annualSum,
		reportProduct,
		reportStream,
		productLabel,
		description,
		xMLForm,
		binForm,
        /// <summary>
        /// The only member here that starts with a capital letter.
        /// </summary>
        AffectEcl
	}
	
	/// <summary>enumeration containing event names for ModelCashFormula</summary>
	public enum ModelCashFormulaEvEnum
	{
		/// <summary>ModelCashFormula added event name</summary>
		ModelCashFormulaListAdded,
		/// <summary>ModelCashFormula changed event name</summary>
		ModelCashFormulaListChanged,
		/// <summary>ModelCashFormula deleted event name</summary>
		ModelCashFormulaListDeleted,
	}
}
