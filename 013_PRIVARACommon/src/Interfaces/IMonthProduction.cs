/*
 * Declares one month of production for a product, case and scenario, with its amount and
 * cumulative to date. RowIndex, ColumnName and IsForecastCell place it as a grid cell.
 */
using System;

namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the monthly production properties
  /// </summary>
  public interface IMonthProduction
  {
    #region properties   


    int CorpProductId     { get; set; }

    DateTime ProductionMonth { get; set; }

    double ProductionAmount { get; set; }

    int CaseId { get; set; }

    int CorpScenarioId { get; set; }

    double CumToDate { get; set; }

    int RowIndex { get; set; }

    string ColumnName { get; set; }

    bool IsForecastCell { get; set; }

    RecordStatus Status { get; set; }

    #endregion
  }
}
