namespace PRIVARA.Common
{
    #region ModelDeckTypesEnum
    /// <summary>
    ///     Specifies the type of deck.
    /// </summary>
    public enum ModelDeckTypesEnum
    {
        /// <summary>
        ///     Percent adjustments for shrink.
        /// </summary>
        ShrinkagePercent = 1,

        /// <summary>
        ///     Price of value.
        /// </summary>
        Price = 2,

        /// <summary>
        ///     Price with addition escalation for a rate price profile table.
        /// </summary>
        PriceAddEscalation = 4,

        /// <summary>
        ///     Price with percent escalation for a rate price profile table.
        /// </summary>
        PricePercentEscalation = 3,

        /// <summary>
        ///     Price differential percentage for a rate price profile table.
        /// </summary>
        PricePercentDifferential = 5,

        /// <summary>
        ///     Price differential addition for a rate price profile table.
        /// </summary>
        PriceAddDifferential = 6,

        /// <summary>
        ///     Energy Factor for a rate price profile table.
        /// </summary>
        EnergyFactor = 8,

        /// <summary>
        ///     Expense for a rate price profile table.
        /// </summary>
        Expense = 9,

        /// <summary>
        ///     Percent expense differential for a rate price profile table.
        /// </summary>
        ExpensePercentDifferential = 10,

        /// <summary>
        ///     Addition expense differential for a rate price profile table.
        /// </summary>
        ExpenseAddDifferential = 11,

        /// <summary>
        ///     Percent escalation of shrinkage.
        /// </summary>
        PercentEscalation = 14,

        /// <summary>
        ///     Addition escalation of shrinkage
        /// </summary>
        AddEscalation = 15,

        /// <summary>
        ///     Addition of shrinkage.
        /// </summary>
        ShrinkageAdd = 16
    }
    #endregion
}
