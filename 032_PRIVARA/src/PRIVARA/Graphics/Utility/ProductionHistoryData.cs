using System.Collections.Generic;
using System.Linq;
using System.Windows;

using PRIVARA.Graphics.ViewModels;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics.Utility
{
	public static class ProductionHistoryData
	{
		#region DAILY PRODUCTION HISTORY

		/// <summary>
		/// Reads the Daily Production column data for plotting based on the given Graph
		/// </summary>
		/// <param name="graph">Graph to read data for</param>
		/// <returns>the column data read, or null if nothing to read or error</returns>
		public static List<ProductionColumnValues> ReadDailyData(GraphViewModel graph)
		{
			// Both overloads funnel through this shared lock so a single-graph read cannot overlap
			// a batch print read.
			lock (BatchPrintGraphViewModel.ThreadLock)
			{
				return ReadDailyData(new List<GraphViewModel> { graph });
			}
		}

		/// <summary>
		/// Reads the Daily Production column data for plotting based on the given Graph List
		/// </summary>
		/// <param name="graphs">List of Graphs to read data for</param>
		/// <returns>the column data read, or null if nothing to read or error</returns>
		public static List<ProductionColumnValues> ReadDailyData(List<GraphViewModel> graphs)
		{
			//Check if Current Case has changed.. If so, no need to read column data
			if (CurrentCaseCl.Instance.CaseId != GraphManager.CurrentCaseId)
			{
				return null;
			}

			if (CurrentCaseCl.Instance.DailyProduction == null)
			{
				return null;
			}

			var corpProductIds = new List<ProductionColumnValues>();

			foreach (var graph in graphs)
			{
				foreach (var product in graph.Products)
				{
					if (!product.PlotDaily)
						continue;

					// Duplicates across graphs are skipped, so a product plotted on several charts
					// is read only once.
					if (corpProductIds.Any(d => d.CorpProductId == product.ProductId))
					{
						continue;
					}

					corpProductIds.Add(new ProductionColumnValues(product.ProductId, null));
				}
			}

			// Null rather than an empty list means no product on any graph asked for daily
			// plotting.
			if (!corpProductIds.Any())
			{
				return null;
			}

			//Get months to read for graphs daily (if at least one positive value exists...)
			int? numMonths = null;
			// Zero or negative DailyMonths leaves numMonths null, which passes no month limit to
			// the read.
			if (GraphSettingsViewModel.Instance.DailyMonths > 0)
			{
				numMonths = GraphSettingsViewModel.Instance.DailyMonths;
			}

			// The third argument is true only when the daily table holds no rows yet. The list is
			// returned only if GetColumnData reports success; otherwise callers get null.
			return CurrentCaseCl.Instance.DailyProduction.GetColumnData(corpProductIds, numMonths, CurrentCaseCl.Instance.DailyProduction.TableDataCount <= 0) ? corpProductIds : null;

		}

		#endregion

		#region WELL TEST HISTORY

		/// <summary>
		/// Reads the Test production column data for plotting based on the given Graph
		/// </summary>
		/// <param name="graph">Graph to read data for</param>
		/// <returns>the column data read, or null if nothing to read or error</returns>
		public static List<ProductionColumnValues> ReadTestData(GraphViewModel graph)
		{
			lock (BatchPrintGraphViewModel.ThreadLock)
			{
				return ReadTestData(new List<GraphViewModel> { graph });
			}

		}

		/// <summary>
		/// Reads the Test production column data for plotting based on the given Graph List
		/// </summary>
		/// <param name="graphs">List of Graphs to read data for</param>
		/// <returns>the column data read, or null if nothing to read or error</returns>
		public static List<ProductionColumnValues> ReadTestData(List<GraphViewModel> graphs)
		{
			//Check if Current Case has changed.. If so, no need to read column data
			if (CurrentCaseCl.Instance.CaseId != GraphManager.CurrentCaseId)
			{
				return null;
			}

			if (CurrentCaseCl.Instance.TestProduction == null)
			{
				return null;
			}

			var corpProductIds = new List<ProductionColumnValues>();

			foreach (var graph in graphs)
			{
				foreach (var product in graph.Products)
				{
					//for well test history, limit to just PhdWin products...
					if (product.ProductType != PRIVARA.Common.Product_TypesEnum.Non_Gas)
						continue;

					// Unlike daily data, a product may appear once per completion, so the same
					// product on two completions gives two entries.
					if (corpProductIds.Any(t => t.CorpProductId == product.ProductId && t.TestCompletionId == product.CompletionId))
					{
						continue;
					}

					corpProductIds.Add(new ProductionColumnValues(product.ProductId, product.CompletionId));
				}
			}

			if (!corpProductIds.Any())
				return null;

			//Get months to read for well test (if at least one positive value exists...)
			int? numMonths = null;
			if (GraphSettingsViewModel.Instance.TestMonths > 0)
			{
				numMonths = GraphSettingsViewModel.Instance.TestMonths;
			}

			// Well-test reads always pass false for the third argument, whatever the table already
			// holds.
			return CurrentCaseCl.Instance.TestProduction.GetColumnData(corpProductIds, numMonths, false) ? corpProductIds : null;
		}

		#endregion

		#region MISC

		/// <summary>
		/// Clears the Production History Data for Graphing saved in Viewer data stores..
		/// This should be done whenever the current phdwin case gets changed
		/// </summary>
		public static void ClearGraphsProductionDataOnCaseChange()
		{
			// Each store is null-checked separately because a case may have daily history without
			// well-test history, or the reverse.
			if (CurrentCaseCl.Instance.DailyProduction != null)
				CurrentCaseCl.Instance.DailyProduction.ClearData();
			if (CurrentCaseCl.Instance.TestProduction != null)
				CurrentCaseCl.Instance.TestProduction.ClearData();
		}

		#endregion
	}
}
