/*
 * Forces a time-based volume projection to match a volume the user types in, either a total
 * ultimate or the volume remaining after a date, by re-solving two parameters of one decline
 * segment. CheckForceVolumes collects the choice and the value, scales it into internal units and
 * calls ForceVolume. ForceVolume converts the target to a total, walks back from the last segment
 * to find the segment the target falls in, copies that segment into the static ult_Group with
 * LoadSegment, and hands it to SolveIt. SolveIt dispatches to a bisection solver picked by curve
 * type and solve pair; the solvers read and write only ult_Group, and ForceVolume then copies the
 * solved values onto the segment, saves it and can drop later segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.GraphPrint;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels;


namespace PRIVARA.Graphics
{
    using PRIVARA.Graphics.Properties;

	public static class SegmentVolumeUtil
	{
		/// <summary>
		/// Chooses the path in CheckForceVolumes: eur forces the total ultimate, and rem forces the
		/// volume remaining after the report date in forecast mode or after the walk date in walk
		/// mode.
		/// </summary>
		public enum ToolbarButtonVolumes
		{
			rem = 1,
			eur = 2
		}

		/// <summary>
		/// Success is the only positive value and BadInput is zero; the negative codes name
		/// specific failures, and SolveIt sets the two decline codes from the sign of the decline
		/// returned by a failed Arps QF/DI solve.
		/// </summary>
		public enum ForceVolResults
		{
			Success = 1,
			BadInput = 0,
			NoSolution = -1,
			ErrorLoadingSegment = -2,
			DeclineLessThanMin = -3,
			DeclineMoreThanMax = -4
		}

		/// <summary>
		/// SolveForTotalEUR targets the whole product total, IsolatedSegmentVol targets the volume
		/// of one segment built from forced parameters, and VolumeRemainingAfterDate targets the
		/// volume after remainDate, which ForceVolume turns into a total before searching.
		/// </summary>
		public enum VolumeTypeEnum
		{
			SolveForTotalEUR = 0,
			IsolatedSegmentVol,
			VolumeRemainingAfterDate
		}

		/// <summary>
		/// Working copy of the one segment being solved: its dates, cumulative bounds, begin and
		/// end rates, decline, minimum decline, b factor, solveFor and curve type. LoadSegment
		/// fills it, the solvers change only the fields they solve for, and ForceVolume writes the
		/// result back to the segment.
		/// </summary>
		struct Ult_Group
		{
			public int segmentIndex;
			public DateTime segmentStartDate;
			public DateTime segmentEndDate;
			public double begCum;
			public double endCum;
			public double Q_beg;
			public double Q_end;
			public double decl;
			public double declMin;
			public double bFactor;
			public int solveFor;

			public Projection_TypesEnum typeCurve;

			/// <summary>
			/// Resets every field, with index -1, default dates, zero numbers and the Arps curve,
			/// so LoadSegment never inherits values from an earlier solve.
			/// </summary>
			public void Clear()
			{
				segmentIndex = -1;
				segmentStartDate = CurrentUser.DefaultDate;
				segmentEndDate = CurrentUser.DefaultDate;
				begCum = 0;
				endCum = 0;
				Q_beg = 0;
				Q_end = 0;
				decl = 0;
				declMin = 0;
				bFactor = 0;
				solveFor = 0;
				typeCurve = Projection_TypesEnum.Proj_ARPS;
			}
		}

		/// <summary>
		/// A single static instance shared by every solver in the class, so the result of a solve
		/// depends on the LoadSegment call made just before SolveIt.
		/// </summary>
		private static Ult_Group ult_Group;

		/// <summary>
		/// Years limit on the end-date searches: SolveDiEdateSEDM uses it as its latest trial date,
		/// SolveDiEdate caps solved years just above it, and the SolveEdateOnly error messages
		/// report it.
		/// </summary>
		private const Int32 maxSolveYears = 200;

		/// <summary>
		/// Runs from a toolbar button. It checks that the selected segment is shown on the graph
		/// and that the product is a time-based volume projection with no scheduled segment. It
		/// then asks which parameter pair to solve and what volume to reach, and calls ForceVolume
		/// on the product's first segment. The graph is redrawn once at the end, and only when a
		/// solve succeeded.
		/// </summary>
		public static void CheckForceVolumes(this GraphViewModel graph, ToolbarButtonVolumes buttonType)
		{
			Boolean doUpdate = false;

			// No selected segment, or one not drawn on the graph, ends the call silently with no
			// message.
			if (graph.SelectedSegment == null || !graph.SelectedSegment.IsSegmentOnGraph)
			{
				return;
			}

			SegmentViewModel segment = graph.SelectedSegment;
			Int32 segIndex = graph.SelectedSegment.SegmentIndex;

			GraphProductViewModel product = segment.GraphProduct;
			SegmentViewModel firstSeg = product.Segments.First();

			// Products that are not volume streams get an error and no change.
			if (!GraphUtil.IsVolumeStream(product.ProductType, product.StreamId, product.StreamCategoryId))
			{
				DialogService.Instance.Error("Force volume is only available for volume based products with projections.", "Error");
				return;
			}

			// Any segment of scheduled type blocks the action, as does a projection basis other
			// than time-based.
			if (product.ProjectionBasis != ProjectionBasisEnum.TimeBased ||
				product.Segments.Any(x => x.SegmentType == Projection_TypesEnum.Proj_ProjSched))
			{
				DialogService.Instance.Error("Force volume is only available for time based projections not including a projected scheduled segment.", "Error");
				return;
			}

			// In walk mode the walk data decides precedence, otherwise the product flag does. The
			// value is passed on as useProjNStead; when it is true the solvers integrate the curve
			// alone, and when it is false they use Find_SegRes, which takes actual volumes up to
			// Eop.
			Boolean projHasPrecedence = false;
			if (GraphManager.GraphMode == GraphModeEnum.Walk)
			{
				projHasPrecedence = graph.WalkData.HasPrecedence;
			}
			else
			{
				projHasPrecedence = product.ProjHasPrecedence;
			}

			// The ultimate before any change. The retry checks below compare against it to detect
			// an attempt that left the ultimate within 0.1 of where it was.
			Double firstULT = product.OrigUlt;

			if (buttonType == ToolbarButtonVolumes.eur)
			{
				// The %1% placeholder becomes a line break in the prompt text.
				String msg = Resources.EurToolbarButtonPrompt.Replace("%1%", "\r\n");

				ThreeButtonMsg dialog = new ThreeButtonMsg(Resources.EurToolbarButtonMsgTitle, msg,
					Resources.AbandonButtonText, Resources.EurToolbarButtonPromptButton2, null, Resources.CancelButtonText);
				Boolean ok = dialog.ShowDialog();

				if (!ok)
				{
					return;
				}

				Double currentProdUlt = 0;
				Double newProdUlt = 0;

				// The first button (AbandonButtonText) solves end date with final rate (ED, QF),
				// the second solves end date with initial decline (ED, DI), and any other button
				// ends the call.
				if (dialog.SelectedButton == Resources.AbandonButtonText)
				{
					currentProdUlt = graph.ProdUltimate;

					String inputMsg = Resources.EurToolbarButtonInputPrompt.Replace("%1", GraphManager.Editor.UnitString);

					InputPromptDouble input =
						new InputPromptDouble(Resources.EurToolbarButtonMsgTitle, inputMsg, currentProdUlt, "N3");
					ok = input.ShowDialog();

					// A cancelled prompt, or a value that is zero or negative, ends the call with
					// no change.
					if (ok && input.DoubleValue > 0)
					{
						currentProdUlt = input.DoubleValue;
					}
					else
					{
						return;
					}

					// The entered value is scaled into internal units before solving; for example,
					// entering 100 with a unit factor of 1000 sets the target to 100000.
					newProdUlt = currentProdUlt * graph.UnitFactorForProdReserves;

					if (firstSeg.ForceVolume(AutoCalculateType.ED, AutoCalculateType.QF, VolumeTypeEnum.SolveForTotalEUR,
						ref newProdUlt, CurrentUser.DefaultDate, segment.SegmentType, CurrentUser.DefaultDate, CurrentUser.DefaultDate,
						0, 0, 0, 0, 0, true, projHasPrecedence) == ForceVolResults.Success &&
						product.Segments.Count > 0)
					{
						// ForceVolume can delete trailing segments, so the selected index is
						// clamped to the new count before it is reused; with four segments, index
						// 3 and two segments removed, the index becomes 1.
						if (segIndex >= product.Segments.Count)
						{
							segIndex = product.Segments.Count - 1;
						}

						segment = product.Segments[segIndex];
						doUpdate = true;
					}
				}

				else if (dialog.SelectedButton == Resources.EurToolbarButtonPromptButton2)
				{
					currentProdUlt = graph.ProdUltimate;

					String inputMsg = Resources.EurToolbarButtonInputPrompt.Replace("%1", GraphManager.Editor.UnitString);

					InputPromptDouble input =
						new InputPromptDouble(Resources.EurToolbarButtonMsgTitle, inputMsg, currentProdUlt, "N3");
					ok = input.ShowDialog();

					if (ok && input.DoubleValue > 0)
					{
						currentProdUlt = input.DoubleValue;
					}
					else
					{
						return;
					}

					newProdUlt = currentProdUlt * graph.UnitFactorForProdReserves;

					if (firstSeg.ForceVolume(AutoCalculateType.ED, AutoCalculateType.DI, VolumeTypeEnum.SolveForTotalEUR,
						ref newProdUlt, CurrentUser.DefaultDate, segment.SegmentType, CurrentUser.DefaultDate, CurrentUser.DefaultDate,
						0, 0, 0, 0, 0, true, projHasPrecedence) == ForceVolResults.Success && product.Segments.Count > 0)
					{
						if (segIndex >= product.Segments.Count)
						{
							segIndex = product.Segments.Count - 1;
						}

						firstSeg = product.Segments.First();
						segment = product.Segments[segIndex];
						doUpdate = true;
					}
					else
					{
						return;
					}
				}
				else
				{
					return;
				}
			}

			else if (buttonType == ToolbarButtonVolumes.rem && GraphManager.GraphMode == GraphModeEnum.Forecast)
			{
				// Forecast-mode remaining volume: the case report date is the date after which the
				// entered volume must be produced.
				String msg = Resources.RemToolbarButtonMsgPrompt.Replace("%1%", "\r\n");

				ThreeButtonMsg dialog = new ThreeButtonMsg(Resources.RemToolbarButtonMsgTitle, msg,
					Resources.AbandonButtonText, Resources.EurToolbarButtonPromptButton2, null, Resources.CancelButtonText);
				Boolean ok = dialog.ShowDialog();

				if (!ok)
				{
					return;
				}

				Double currentProdRemain = 0;
				Double newProdRemain = 0;

				if (dialog.SelectedButton == Resources.AbandonButtonText)
				{
					currentProdRemain = graph.ProdReserves;

					String inputMsg = Resources.RemToolbarButtonInputPrompt.Replace("%1", GraphManager.Editor.UnitString);

					InputPromptDouble input =
						new InputPromptDouble(Resources.RemToolbarButtonMsgTitle, inputMsg, currentProdRemain, "F3");
					ok = input.ShowDialog();

					if (ok && input.DoubleValue > 0)
					{
						currentProdRemain = input.DoubleValue;
					}
					else
					{
						return;
					}

					newProdRemain = currentProdRemain * graph.UnitFactorForProdReserves;

					// The report date goes in as remainDate; ForceVolume adds the volume produced
					// before it to the entered remainder to get the total it solves for.
					if (firstSeg.ForceVolume(AutoCalculateType.ED, AutoCalculateType.QF, VolumeTypeEnum.VolumeRemainingAfterDate,
						ref newProdRemain, GraphManager.CurrentCaseData.ReportDate, segment.SegmentType,
						CurrentUser.DefaultDate, CurrentUser.DefaultDate,
						0, 0, 0, 0, 0, true, projHasPrecedence) == ForceVolResults.Success && product.Segments.Count > 0)
					{
						if (segIndex >= product.Segments.Count)
						{
							segIndex = product.Segments.Count - 1;
						}

						segment = product.Segments[segIndex];
						// This branch redraws the graph straight away instead of setting doUpdate;
						// the effect is the same redraw.
						graph.MoveProjections.UpdateGraphAfterSegmentChange(segment, true, true, true);
					}
				}

				else if (dialog.SelectedButton == Resources.EurToolbarButtonPromptButton2)
				{
					currentProdRemain = graph.ProdReserves;

					String inputMsg = Resources.RemToolbarButtonInputPrompt.Replace("%1", GraphManager.Editor.UnitString);

					InputPromptDouble input =
						new InputPromptDouble(Resources.RemToolbarButtonMsgTitle, inputMsg, currentProdRemain, "N3");
					ok = input.ShowDialog();

					if (ok && input.DoubleValue > 0)
					{
						currentProdRemain = input.DoubleValue;
					}
					else
					{
						return;
					}

					newProdRemain = currentProdRemain * graph.UnitFactorForProdReserves;

					ForceVolResults result = firstSeg.ForceVolume(AutoCalculateType.ED, AutoCalculateType.DI,
						VolumeTypeEnum.VolumeRemainingAfterDate,
						ref newProdRemain, GraphManager.CurrentCaseData.ReportDate, segment.SegmentType, CurrentUser.DefaultDate,
						CurrentUser.DefaultDate,
						0, 0, 0, 0, 0, true, projHasPrecedence);

					if (result == ForceVolResults.Success && product.Segments.Count > 0)
					{
						if (segIndex >= product.Segments.Count)
						{
							segIndex = product.Segments.Count - 1;
						}

						segment = product.Segments[segIndex];
						doUpdate = true;
					}

					// Retry with QF/DI when solving end date and decline failed, or when it
					// reported success but the ultimate barely changed. newProdRemain was turned
					// into a total by the first attempt through the ref parameter, so the retry
					// passes the entered remaining volume again.
					if (result != ForceVolResults.Success || Math.Abs(product.OrigUlt - firstULT) <= 0.1)
					{
						if (product.Segments.Count > 0)
						{
							if (segIndex >= product.Segments.Count)
							{
								segIndex = product.Segments.Count - 1;
							}
							firstSeg = product.Segments.First();
							segment = product.Segments[segIndex];

							newProdRemain = currentProdRemain * graph.UnitFactorForProdReserves;

							if (firstSeg.ForceVolume(AutoCalculateType.QF, AutoCalculateType.DI, VolumeTypeEnum.VolumeRemainingAfterDate,
								ref newProdRemain, GraphManager.CurrentCaseData.ReportDate, segment.SegmentType,
								CurrentUser.DefaultDate, CurrentUser.DefaultDate,
								0, 0, 0, 0, 0, true, projHasPrecedence) == ForceVolResults.Success && product.Segments.Count > 0)
							{
								if (segIndex >= product.Segments.Count)
								{
									segIndex = product.Segments.Count - 1;
								}

								segment = product.Segments[segIndex];
								doUpdate = true;
							}
						}
					}
				}
				else
				{
					return;
				}
			}

			else if (buttonType == ToolbarButtonVolumes.rem && GraphManager.GraphMode == GraphModeEnum.Walk)
			{
				// Walk mode puts the walk date in place of %1 and a line break in place of %2% in
				// the prompt.
				String msg = Resources.RemToolbarButtonMsgPromptWalk.Replace("%1", graph.WalkData.WalkDate.ToShortDateString());
				msg = msg.Replace("%2%", "\r\n");

				ThreeButtonMsg dialog = new ThreeButtonMsg(Resources.RemToolbarButtonMsgTitleWalk, msg,
					Resources.AbandonButtonText, Resources.EurToolbarButtonPromptButton2, null, Resources.CancelButtonText);
				Boolean ok = dialog.ShowDialog();

				if (!ok)
				{
					return;
				}

				Double currentProdRemain = 0;
				Double newProdRemain = -1;

				if (dialog.SelectedButton == Resources.AbandonButtonText)
				{
					currentProdRemain = graph.ProdReserves;

					String inputMsg = Resources.RemToolbarButtonInputPrompt.Replace("%1", GraphManager.Editor.UnitString);

					InputPromptDouble input =
						new InputPromptDouble(Resources.RemToolbarButtonMsgTitleWalk, inputMsg, currentProdRemain, "F3");
					ok = input.ShowDialog();

					if (ok && input.DoubleValue > 0)
					{
						currentProdRemain = input.DoubleValue;
					}
					else
					{
						return;
					}

					newProdRemain = currentProdRemain * graph.UnitFactorForProdReserves;

					// The walk date is used as remainDate, so the entered volume is measured after
					// that date rather than after the report date.
					if (firstSeg.ForceVolume(AutoCalculateType.ED, AutoCalculateType.QF, VolumeTypeEnum.VolumeRemainingAfterDate,
						ref newProdRemain, graph.WalkData.WalkDate, segment.SegmentType,
						CurrentUser.DefaultDate, CurrentUser.DefaultDate,
						0, 0, 0, 0, 0, true, projHasPrecedence) == ForceVolResults.Success && product.Segments.Count > 0)
					{
						if (segIndex >= product.Segments.Count)
						{
							segIndex = product.Segments.Count - 1;
						}

						segment = product.Segments[segIndex];
						doUpdate = true;
					}
				}

				else if (dialog.SelectedButton == Resources.EurToolbarButtonPromptButton2)
				{
					currentProdRemain = graph.ProdReserves;

					String inputMsg = Resources.RemToolbarButtonInputPrompt.Replace("%1", GraphManager.Editor.UnitString);

					InputPromptDouble input =
						new InputPromptDouble(Resources.RemToolbarButtonMsgTitleWalk, inputMsg, currentProdRemain, "F3");
					ok = input.ShowDialog();

					if (ok && input.DoubleValue > 0)
					{
						currentProdRemain = input.DoubleValue;
					}
					else
					{
						return;
					}

					newProdRemain = currentProdRemain * graph.UnitFactorForProdReserves;

					ForceVolResults result = firstSeg.ForceVolume(AutoCalculateType.ED, AutoCalculateType.DI,
						VolumeTypeEnum.VolumeRemainingAfterDate, ref newProdRemain, graph.WalkData.WalkDate, segment.SegmentType,
						CurrentUser.DefaultDate, CurrentUser.DefaultDate,
						0, 0, 0, 0, 0, true, projHasPrecedence);

					if (result == ForceVolResults.Success && product.Segments.Count > 0)
					{
						if (segIndex >= product.Segments.Count)
						{
							segIndex = product.Segments.Count - 1;
						}

						segment = product.Segments[segIndex];
						doUpdate = true;
					}

					// The same QF/DI retry as the forecast branch, using the walk date.
					if (result != ForceVolResults.Success || Math.Abs(product.OrigUlt - firstULT) <= 0.1)
					{
						if (product.Segments.Count > 0)
						{
							if (segIndex >= product.Segments.Count)
							{
								segIndex = product.Segments.Count - 1;
							}
							firstSeg = product.Segments.First();
							segment = product.Segments[segIndex];

							newProdRemain = currentProdRemain * graph.UnitFactorForProdReserves;

							if (firstSeg.ForceVolume(AutoCalculateType.QF, AutoCalculateType.DI, VolumeTypeEnum.VolumeRemainingAfterDate,
								ref newProdRemain, graph.WalkData.WalkDate, segment.SegmentType,
								CurrentUser.DefaultDate, CurrentUser.DefaultDate,
								0, 0, 0, 0, 0, true, projHasPrecedence) == ForceVolResults.Success && product.Segments.Count > 0)
							{
								if (segIndex >= product.Segments.Count)
								{
									segIndex = product.Segments.Count - 1;
								}

								segment = product.Segments[segIndex];
								doUpdate = true;
							}
						}
					}
				}
			}

			// Redraws once, using the segment re-read from the possibly shortened list, so the
			// index refers to a segment that still exists.
			if (doUpdate)
			{
				graph.MoveProjections.UpdateGraphAfterSegmentChange(segment, true, true, true);
			}
		}

		/// <summary>
		/// Returns a ForceVolResults code. resultVol is passed by ref because for
		/// VolumeRemainingAfterDate it is rewritten in place into a total. The segment it is called
		/// on matters only in isolated mode; the other modes start their search from the product's
		/// last segment. On success it updates and saves one segment and may remove the segments
		/// after it.
		/// </summary>
		public static ForceVolResults ForceVolume(this SegmentViewModel segment, AutoCalculateType solve1,
		                                          AutoCalculateType solve2, VolumeTypeEnum volumeType, ref Double resultVol, DateTime remainDate,
												  Projection_TypesEnum forceTypeCurve, DateTime forceStartDate, DateTime forceEndDate,
												  Double forceQi, Double forceQf, Double forceDi, Double forceDmin, Double forceN, Boolean showErrMsg, Boolean useProjNStead)
		{
			// Every early validation exit returns this BadInput value.
			ForceVolResults result = ForceVolResults.BadInput;

			// Unsupported solve pairs are rejected before the product is touched.
			if (ValidateSolveVar(solve1, solve2) != ForceVolResults.Success)
			{
				return result;
			}

			ForecastProductViewModel product = segment.ForecastProduct;

			if (product == null || !product.HasSegments)
			{
				return result;
			}

			// A target of zero counts as bad input, as does a product that is not a volume stream.
			if (!GraphUtil.IsVolumeStream(product.ProductType, product.StreamId, product.StreamCategoryId) ||
				Utils.NumberEqualsZero(resultVol))
			{
				return result;
			}

			if (product.ProjectionBasis != ProjectionBasisEnum.TimeBased)
			{
				return result;
			}

			Projection_TypesEnum segType = segment.SegmentType;

			// Only Arps, linear-time, scheduled and SEDM segments can be forced.
			if (segType != Projection_TypesEnum.Proj_ARPS &&
				segType != Projection_TypesEnum.Proj_LinTim &&
				segType != Projection_TypesEnum.Proj_ProjSched &&
				segType != Projection_TypesEnum.Proj_SEDM)
			{
				return result;
			}

			Double totalProdVol = 0;

			Int32 lastDelSeg = -1;
			Double newTotalProdVol = 0;
			Double segTotVol = 0;
			Double segmentVol = 0;
			DateTime beginDate;
			DateTime endDate;

			// A remaining-volume request needs a real date; the default date means none was
			// supplied.
			if (volumeType == VolumeTypeEnum.VolumeRemainingAfterDate && remainDate == CurrentUser.DefaultDate)
			{
				return result;
			}

			// In isolated mode the target is the segment volume itself, and lastDelSeg is set to
			// the segment count so the removal check at the end never passes. In the other modes
			// the search starts from the last segment.
			if (volumeType == VolumeTypeEnum.IsolatedSegmentVol)
			{
				segmentVol = resultVol;
				lastDelSeg = product.Segments.Count;
			}
			else
			{
				segment = product.Segments.Last();
			}

			// Both MinFormDate and MaxFormDate must be set. beginDate is used again below as the
			// start of volume sums when projection precedence applies.
			beginDate = product.MinFormDate;
			endDate = product.MaxFormDate;

			if (beginDate == CurrentUser.DefaultDate || endDate == CurrentUser.DefaultDate)
			{
				return result;
			}

			switch (volumeType)
			{
				case VolumeTypeEnum.IsolatedSegmentVol:
					{
						// Isolated mode loads the forced parameters into ult_Group and solves that
						// segment for the whole target.
						if (!LoadSegment(segment, volumeType, forceTypeCurve, forceStartDate, forceEndDate, forceQi, forceQf, forceDi, forceDmin, forceN))
						{
							result = ForceVolResults.ErrorLoadingSegment;
							return result;
						}

						if (!segment.SolveIt(useProjNStead, solve1, solve2, segmentVol, showErrMsg, volumeType, ref result))
						{
							return result;
						}

						result = ForceVolResults.Success;
					}
					break;
				case VolumeTypeEnum.SolveForTotalEUR:
				case VolumeTypeEnum.VolumeRemainingAfterDate:

					// USE THIS SECTION TO CALCULATE THE NEW SEGMENT VOLUME

					// CHANGE SEGMENT VOLUME TO NEW VOLUME WHEN totalProdVol INDICATES VOLUME UP TO REMAINDER DATE
					if (volumeType == VolumeTypeEnum.VolumeRemainingAfterDate)
					{
						if (remainDate == CurrentUser.DefaultDate)
						{
							if (showErrMsg)
							{
								DialogService.Instance.Error(Resources.NoVolumeSupplied, "Error");
								return ForceVolResults.BadInput;
							}
						}
						else
						{
							// Sums the volume, including pre-cum, up to one second before
							// remainDate, and adds it to the entered remainder. For example, 40000
							// produced before the report date plus 60000 entered makes resultVol
							// 100000.
							ProductsUtil.GetVolumeParametric(product, SpecialDatesEnum.IncludesPreCum,
															 SpecialDatesEnum.SpecifiedDate, CurrentUser.DefaultDate, remainDate.AddSeconds(-1),
															 useProjNStead, ref totalProdVol);
							newTotalProdVol = totalProdVol + resultVol;
							resultVol = newTotalProdVol;
						}
					}

					// Volume up to Eop is already fixed. When projection precedence applies and
					// beginDate is earlier than Eop, the cut-off moves to one second before
					// beginDate.
					endDate = product.Eop;
					if (useProjNStead && beginDate != CurrentUser.DefaultDate && beginDate < product.Eop)
					{
						endDate = beginDate.AddSeconds(-1);
					}

					// The volume through the cut-off is taken from actual data (the precedence
					// argument is false). A target not above it cannot be reached by changing
					// projections, so it is rejected; for example, 120000 already produced against
					// a target of 100000 gives BadInput.
					if (endDate != CurrentUser.DefaultDate)
					{
						Boolean ok = false;
						ok = ProductsUtil.GetVolumeParametric(product, SpecialDatesEnum.IncludesPreCum,
															  SpecialDatesEnum.SpecifiedDate, CurrentUser.DefaultDate, endDate, false, ref segTotVol);

						if (segTotVol >= resultVol && ok)
						{
							if (showErrMsg)
							{
								if (volumeType == VolumeTypeEnum.SolveForTotalEUR)
								{
									DialogService.Instance.Error(Resources.TotalEurLessThanScheduled, "Error");
								}
								else
								{
									DialogService.Instance.Error(Resources.RemainingVolumeLessThanScheduled, "Error");
								}
							}

							return ForceVolResults.BadInput;
						}
					}

					// Walks back from the last segment, computing the cumulative volume before
					// each segment's start, and stops at the first segment whose starting
					// cumulative is below the target. lastDelSeg ends at the first segment lying
					// entirely beyond the target. For example, with starting cumulatives of 0,
					// 50000 and 90000 and a target of 70000, index 2 is passed over, index 1 is
					// chosen and solved for 20000, and segment 2 is removed afterwards.
					Int32 segI;
					lastDelSeg = segment.SegmentIndex + 1;
					for (segI = segment.SegmentIndex; segI >= 0; segI--)
					{
						SegmentViewModel seg = product.Segments[segI];

						Boolean ok = false;
						// When projection precedence applies and beginDate is valid and earlier
						// than MinHistoryDate, the cumulative is summed from beginDate and leaves
						// out pre-cum.
						if (useProjNStead && GraphUtil.DateIsValid(beginDate) && beginDate < product.MinHistoryDate)
						{
							ok = ProductsUtil.GetVolumeParametric(product, SpecialDatesEnum.SpecifiedDate,
																  SpecialDatesEnum.SpecifiedDate, beginDate, seg.SegmentDate.AddSeconds(-1), useProjNStead,
																  ref totalProdVol);
						}
						else
						{
							ok = ProductsUtil.GetVolumeParametric(product, SpecialDatesEnum.IncludesPreCum,
																  SpecialDatesEnum.SpecifiedDate, CurrentUser.DefaultDate, seg.SegmentDate.AddSeconds(-1), useProjNStead,
																  ref totalProdVol);
						}

						// A failed volume call never stops the search, so that segment is treated
						// as lying beyond the target.
						if (resultVol > totalProdVol && ok)
						{
							break;
						}

						lastDelSeg = seg.SegmentIndex;
					}

					// If no segment starts below the target, the loop leaves segI at -1 and the
					// call returns BadInput.
					if (segI < 0 || segI >= product.Segments.Count)
					{
						return result;
					}

					segment = product.Segments[segI];

					// The part of the total that the found segment itself must produce; the break
					// condition above makes it positive.
					segmentVol = resultVol - totalProdVol;

					if (!LoadSegment(segment, volumeType, forceTypeCurve, forceStartDate, forceEndDate, forceQi, forceQf, forceDi, forceDmin, forceN))
					{
						result = ForceVolResults.ErrorLoadingSegment;
						return result;
					}

					// On failure SolveIt may already have set a specific code through the ref
					// result, and that code is returned unchanged.
					if (segment.SolveIt(useProjNStead, solve1, solve2, segmentVol, showErrMsg, volumeType, ref result))
					{
						result = ForceVolResults.Success;
					}
					else
					{
						return result;
					}

					break;
			}

			// Checked after solving, so a negative isolated target returns NoSolution without
			// anything being written to the segment.
			if (segmentVol <= 0)
			{
				result = ForceVolResults.NoSolution;
				return result;
			}

			// USE THIS SECTION TO UPDATE THE SEGMENT ENDPOINTS FOR NO VOLUME SOLUTIONS

			if (result == ForceVolResults.Success)
			{
				// Copies the solved state back. Fields a solver did not change keep the values
				// LoadSegment read, so the segment keeps its original values there. The segment is
				// saved before any later segments are removed.
				segment.BegQ = ult_Group.Q_beg;
				segment.EndQ = ult_Group.Q_end;
				segment.BFactor = ult_Group.bFactor;
				segment.Decline = ult_Group.decl;
				segment.MinDecline = ult_Group.declMin;
				segment.SetSegmentDates(ult_Group.segmentStartDate, ult_Group.segmentEndDate);
				segment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
				// Removal happens only when lastDelSeg lies after the solved segment and inside
				// the list; it then removes every segment from lastDelSeg onward.
				if (lastDelSeg > segment.SegmentIndex && lastDelSeg >= 0 && lastDelSeg < product.Segments.Count)
				{
					SegmentUtils.RemoveAllSegFrom(product, lastDelSeg);
				}
			}

			return result;
		}

		/// <summary>
		/// Fills ult_Group for one solve and returns false when it cannot. Isolated mode takes
		/// dates, rates, decline, minimum decline and b factor from the forced arguments and sets
		/// the cumulative bounds to zero. The other modes read them from the segment.
		/// </summary>
		private static Boolean LoadSegment(this SegmentViewModel segment, VolumeTypeEnum volumeType, Projection_TypesEnum forceTypeCurve, DateTime forceStartDate, DateTime forceEndDate,
												  Double forceQi, Double forceQf, Double forceDi, Double forceDmin, Double forceN)
		{
			ult_Group.Clear();

			ult_Group.segmentIndex = segment.SegmentIndex;

			// In isolated mode, a forced curve type other than the four supported ones fails the
			// load.
			if (volumeType == VolumeTypeEnum.IsolatedSegmentVol)
			{
				if (forceTypeCurve == Projection_TypesEnum.Proj_ARPS ||
					forceTypeCurve == Projection_TypesEnum.Proj_LinTim ||
					forceTypeCurve == Projection_TypesEnum.Proj_ProjSched ||
					forceTypeCurve == Projection_TypesEnum.Proj_SEDM)
				{
					ult_Group.segmentStartDate = forceStartDate;
					ult_Group.segmentEndDate = forceEndDate;
					ult_Group.begCum = 0;
					ult_Group.endCum = 0;
					ult_Group.typeCurve = forceTypeCurve;
				}
				else
				{
					return false;
				}

				ult_Group.Q_beg = forceQi;
				ult_Group.Q_end = forceQf;
				ult_Group.decl = forceDi;
				ult_Group.declMin = forceDmin;
				ult_Group.bFactor = forceN;
				ult_Group.solveFor = 0;
			}
			else
			{
				ult_Group.segmentStartDate = segment.SegmentDate;
				ult_Group.segmentEndDate = segment.SegmentEnd;
				ult_Group.begCum = segment.BegCum;
				ult_Group.endCum = segment.EndCum;
				ult_Group.Q_beg = segment.BegQ;
				ult_Group.typeCurve = segment.SegmentType;

				// A nonzero forceQf replaces the segment's end rate; every caller in this file
				// passes 0, so the segment's own EndQ is used.
				if (Utils.NumberNotEquals(forceQf, 0, 1e-12))
				{
					ult_Group.Q_end = forceQf;
				}
				else
				{
					ult_Group.Q_end = segment.EndQ;
				}

				ult_Group.decl = segment.Decline;
				ult_Group.declMin = segment.MinDecline;
				ult_Group.bFactor = segment.BFactor;
				ult_Group.solveFor = segment.SolveFor;
			}

			// A b factor of exactly 1 is replaced by GraphConst.hyperBFactor before any solver
			// sees it.
			if (Utils.NumberEquals(ult_Group.bFactor, 1, 1e-12))
			{
				ult_Group.bFactor = GraphConst.hyperBFactor;
			}

			// An end cumulative of -1 fails the load; isolated mode sets endCum to 0, so this only
			// applies to segments read from the product.
			if (Utils.NumberEquals(ult_Group.endCum, -1, 1e-12))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Validates that the solve vars for segment in force volume are valid
		/// </summary>
		/// <param name="solve1"></param>
		/// <param name="solve2"></param>
		/// <returns></returns>
		private static ForceVolResults ValidateSolveVar(AutoCalculateType solve1, AutoCalculateType solve2)
		{
			ForceVolResults result = ForceVolResults.BadInput;

			// Accepted pairs are QF with DI or ED, QI with DI, DI with QI, QF or ED, and ED with
			// QF or DI. Order matters: DI then QI passes while QF then QI does not.
			switch (solve1)
			{
				case AutoCalculateType.QF:
					switch (solve2)
					{
						case AutoCalculateType.DI:
						case AutoCalculateType.ED:
							result = ForceVolResults.Success;
							break;
						default:
							result = ForceVolResults.BadInput;
							break;
					}
					break;
				case AutoCalculateType.QI:
					switch (solve2)
					{
						case AutoCalculateType.DI:
							result = ForceVolResults.Success;
							break;
						default:
							result = ForceVolResults.BadInput;
							break;
					}
					break;
				case AutoCalculateType.DI:
					switch (solve2)
					{
						case AutoCalculateType.QI:
						case AutoCalculateType.QF:
						case AutoCalculateType.ED:
							result = ForceVolResults.Success;
							break;
						default:
							result = ForceVolResults.BadInput;
							break;
					}
					break;
				case AutoCalculateType.ED:
					switch (solve2)
					{
						case AutoCalculateType.QF:
						case AutoCalculateType.DI:
							result = ForceVolResults.Success;
							break;
						default:
							result = ForceVolResults.BadInput;
							break;
					}
					break;
				default:
					result = ForceVolResults.BadInput;
					break;
			}

			return result;
		}

		/// <summary>
		/// Dispatches on curve type and solve pair. Scheduled segments go to ForceVolProjSched, and
		/// any other curve type outside Arps, linear-time and SEDM fails. All solvers work on
		/// ult_Group, so LoadSegment must have run first.
		/// </summary>
		private static Boolean SolveIt(this SegmentViewModel segment, Boolean useProjNStead, AutoCalculateType solve1, AutoCalculateType solve2,
									   Double segVol2SolveFor, Boolean showErrMsg, VolumeTypeEnum volumeType, ref ForceVolResults result)
		{
			ForecastProductViewModel product = segment.ForecastProduct;

			if (product == null)
			{
				return false;
			}

			Boolean solveOk = false;

			if (ult_Group.typeCurve != Projection_TypesEnum.Proj_ARPS &&
				ult_Group.typeCurve != Projection_TypesEnum.Proj_LinTim &&
				ult_Group.typeCurve != Projection_TypesEnum.Proj_SEDM)
			{
				if (ult_Group.typeCurve == Projection_TypesEnum.Proj_ProjSched)
				{
					return segment.ForceVolProjSched(useProjNStead, segVol2SolveFor);
				}
				return false;
			}

			//clean up for all solution types

			solveOk = false;
			Double fnDi = 0;
			Double fnQf = 0;

			// The pairs ED/QF and QF/ED both reach SolveQfEdate, ED/DI and DI/ED both reach
			// SolveDiEdate, and QI/DI and DI/QI both reach SolveQiDi.
			switch (solve1)
			{
				case AutoCalculateType.QF:
					switch (solve2)
					{
						case AutoCalculateType.DI:
							// This pair reads the segment's own dates, begin rate, b factor and
							// minimum decline rather than ult_Group, and writes only the solved
							// decline and end rate into ult_Group.
							solveOk = ParametricFunctions.GetArpsQfDiVol(segment.SegmentDate, segment.SegmentEnd,
																	   segment.BegQ, segment.BFactor, segVol2SolveFor,
																	   segment.MinDecline, ref fnDi, ref fnQf);

							if (solveOk)
							{
								ult_Group.decl = fnDi;
								ult_Group.Q_end = fnQf;
							}
							else
							{
								// On failure the sign of the returned decline picks the code:
								// below zero gives DeclineLessThanMin, above zero gives
								// DeclineMoreThanMax, and exactly zero gives NoSolution.
								if (fnDi < 0)
								{
									result = ForceVolResults.DeclineLessThanMin;
								}
								else if (fnDi > 0)
								{
									result = ForceVolResults.DeclineMoreThanMax;
								}
								else
								{
									result = ForceVolResults.NoSolution;
								}
							}

							break;
						case AutoCalculateType.ED:
							solveOk = SolveQfEdate(product, useProjNStead, segVol2SolveFor, showErrMsg, volumeType);
							break;
					}

					break;
				case AutoCalculateType.QI:
					switch (solve2)
					{
						case AutoCalculateType.DI:
							solveOk = SolveQiDi(product, useProjNStead, segVol2SolveFor);
							break;
						default:
							solveOk = false;
							break;
					}

					break;
				case AutoCalculateType.DI:
					switch (solve2)
					{
						case AutoCalculateType.QI:
							solveOk = SolveQiDi(product, useProjNStead, segVol2SolveFor);
							break;
						case AutoCalculateType.QF:
							solveOk = ParametricFunctions.GetArpsQfDiVol(segment.SegmentDate, segment.SegmentEnd,
				                                                       segment.BegQ, segment.BFactor, segVol2SolveFor,
				                                                       segment.MinDecline, ref fnDi, ref fnQf);
							if (solveOk)
							{
								ult_Group.decl = fnDi;
								ult_Group.Q_end = fnQf;
							}
							else
							{
								if (fnDi < 0)
								{
									result = ForceVolResults.DeclineLessThanMin;
								}
								else if (fnDi > 0)
								{
									result = ForceVolResults.DeclineMoreThanMax;
								}
								else
								{
									result = ForceVolResults.NoSolution;
								}
							}

							break;
						case AutoCalculateType.ED:
							solveOk = SolveDiEdate(product, useProjNStead, segVol2SolveFor, showErrMsg, volumeType);
							break;
					}

					break;
				case AutoCalculateType.ED:
					switch (solve2)
					{
						case AutoCalculateType.QF:
							solveOk = SolveQfEdate(product, useProjNStead, segVol2SolveFor, showErrMsg, volumeType);
							break;
						case AutoCalculateType.DI:
							solveOk = SolveDiEdate(product, useProjNStead, segVol2SolveFor, showErrMsg, volumeType);
							break;
					}

					break;
			}

			return solveOk;
		}

		/// <summary>
		/// Holds the end rate fixed and bisects the decline. Each trial computes the initial rate
		/// that reaches Q_end over the segment dates, then the segment volume, and moves the
		/// bracket until the volume is within 1% of the target. SEDM curves go to their own solver.
		/// </summary>
		private static Boolean SolveQiDi(this ForecastProductViewModel product, Boolean useProjNStead, Double segVol2SolveFor)
		{
			if (ult_Group.typeCurve == Projection_TypesEnum.Proj_SEDM)
			{
				return SolveQiDiSEDM(product, useProjNStead, segVol2SolveFor, false, VolumeTypeEnum.IsolatedSegmentVol);
			}

			// Convergence tolerance: the nominal decline equivalent of an effective 1e-8.
			const double MIN_CTL = 1e-8;
			Double mtl = GraphUtil.ConvertTanEffectiveToNominalDecline(MIN_CTL);
			Boolean solveOk = false;
			Double solveVol = 0;
			// The first volume uses a zero decline and qi equal to Q_end, which is a flat rate,
			// and it decides which side of zero the decline must lie on.
			Double low_qi = ult_Group.Q_end;
			Double max_di = 0;
			Double min_di = 0;
			Double high_di = 0;
			Projection_TypesEnum type = ult_Group.typeCurve;

			//set up initial equations
			switch (type)
			{
				case Projection_TypesEnum.Proj_ARPS:
					if (useProjNStead)
					{
						ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate, ult_Group.segmentEndDate, low_qi,
													   ult_Group.Q_end, high_di, ult_Group.bFactor, ult_Group.declMin, ref solveVol);
					}
					else
					{
						solveVol = Find_SegRes(product, ult_Group.segmentEndDate, ult_Group.segmentStartDate, low_qi,
											   ult_Group.Q_end, ult_Group.bFactor, high_di, false, 1, ult_Group.segmentStartDate,
											   ult_Group.declMin);
					}

					break;
				case Projection_TypesEnum.Proj_LinTim:
					ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate, ult_Group.segmentEndDate, low_qi,
													 ult_Group.Q_end, ref solveVol);
					break;
				default:
					return false;
			}

			// If a flat rate already gives enough volume, the decline must be negative, so the
			// bracket runs from MIN_VALID_DECL to the nominal of -0.1 and starts at -20. Otherwise
			// it runs from 0 to MAX_VALID_DECL and starts at the nominal of 30.
			if (solveVol >= segVol2SolveFor)
			{
				max_di = GraphUtil.ConvertTanEffectiveToNominalDecline(-0.1);
				min_di = GlobalConst.MIN_VALID_DECL;
				high_di = GraphUtil.ConvertTanEffectiveToNominalDecline(-20);
			}
			else
			{
				max_di = GlobalConst.MAX_VALID_DECL;
				min_di = 0;
				high_di = GraphUtil.ConvertTanEffectiveToNominalDecline(30);
			}

			const Int32 SOLVE_ITERATIONS = 50;
			for (Int32 cc = 1; cc <= SOLVE_ITERATIONS; cc++)
			{
				Double low_di_n = high_di;
				Boolean ok = false;

				switch (type)
				{
					case Projection_TypesEnum.Proj_ARPS:
						ok = ParametricFunctions.GetArpsQi(ult_Group.segmentStartDate, ult_Group.segmentEndDate,
														   ult_Group.Q_end, ult_Group.bFactor, high_di, ult_Group.declMin,
														   ref low_qi);
						break;
					case Projection_TypesEnum.Proj_LinTim:
						ok = ParametricFunctions.GetLinTimQi(ult_Group.segmentEndDate, ult_Group.segmentStartDate,
															 ult_Group.Q_end, high_di, ref low_qi);
						break;
				}

				// A failed or non-positive qi pulls the bracket toward zero: a positive trial
				// becomes the upper bound and a negative one the lower bound.
				if (!ok || low_qi <= 0)
				{
					if (high_di > 0)
					{
						max_di = high_di;
					}
					else
					{
						min_di = high_di;
					}
				}
				else
				{
					switch (type)
					{
						case Projection_TypesEnum.Proj_ARPS:
							if (useProjNStead)
							{
								ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate,
															   ult_Group.segmentEndDate, low_qi, ult_Group.Q_end, high_di,
															   ult_Group.bFactor, ult_Group.declMin, ref solveVol);
							}
							else
							{
								solveVol = Find_SegRes(product, ult_Group.segmentEndDate,
													   ult_Group.segmentStartDate, low_qi, ult_Group.Q_end,
													   ult_Group.bFactor, high_di, false, 1, ult_Group.segmentStartDate,
													   ult_Group.declMin);
							}
							break;
						case Projection_TypesEnum.Proj_LinTim:
							ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate, ult_Group.segmentEndDate, low_qi,
															 ult_Group.Q_end, ref solveVol);
							break;
					}


					// A zero volume is treated like too much decline.
					if (Utils.NumberEqualsZero(solveVol))
					{
						max_di = high_di;
					}
					else
					{
						// With Q_end fixed, a larger decline means a higher qi and more volume, so
						// too little volume raises the lower bound and too much lowers the upper
						// bound.
						if (solveVol < segVol2SolveFor)
						{
							min_di = high_di;
						}
						else
						{
							max_di = high_di;
						}
					}

					// The next trial is the midpoint of the bracket; the loop stops once it moves
					// by less than mtl.
					high_di = Math.Abs((max_di - min_di) / 2) + min_di;
					if (Math.Abs(low_di_n - high_di) < mtl)
					{
						break;
					}
				}

				// Acceptance is tested on every pass, relative to the computed volume. For
				// example, a target of 10000 against 9950 gives a gap of 50, below 99.5, so the
				// result is stored; later passes can overwrite it.
				if (Math.Abs(solveVol - segVol2SolveFor) < (solveVol * 0.01))
				{
					solveOk = true;
					ult_Group.decl = high_di;
					ult_Group.Q_beg = low_qi;
				}
			}
			return solveOk;
		}

		/// <summary>
		/// Holds the initial rate fixed and bisects the decline for the end rate and volume. After
		/// a decline within 1% is found, it bisects the end rate between the rates one day either
		/// side of the end date to get closer still.
		/// </summary>
		private static Boolean SolveQfDi(this ForecastProductViewModel product, Boolean useProjNStead,
		                                 Double segVol2SolveFor, Boolean showErrMsg, VolumeTypeEnum volumeType)
		{
			const double MIN_CTL = 1e-8;

			if (ult_Group.typeCurve == Projection_TypesEnum.Proj_SEDM)
			{
				return SolveQfDiSEDM(product, useProjNStead, segVol2SolveFor, showErrMsg, volumeType);
			}

			// Without both history dates, the solve uses the parametric curve alone.
			if (product.MinHistoryDate <= CurrentUser.DefaultDate || product.MaxHistoryDate <= CurrentUser.DefaultDate)
			{
				useProjNStead = true;
			}

			Boolean solveOk = false;
			Double currSegVol = 0;
			Double mtl = GraphUtil.ConvertTanEffectiveToNominalDecline(MIN_CTL);
			Double newDi = 0;
			// The first volume uses a zero decline at the initial rate, which is a flat line;
			// enough volume means a positive decline is needed, otherwise a negative one.
			Double low_qf = ult_Group.Q_beg;
			Double max_di = 0;
			Double min_di = 0;
			Double high_di = 0;
			Double newQf = 0;
			Double totalVol = 0;
			Double diff = 0;

			Projection_TypesEnum type = ult_Group.typeCurve;

			switch (type)
			{
				case Projection_TypesEnum.Proj_ARPS:
					if (useProjNStead)
					{
						ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate, ult_Group.segmentEndDate,
													   ult_Group.Q_beg, low_qf, high_di, ult_Group.bFactor, ult_Group.declMin,
													   ref currSegVol);
					}
					else
					{
						currSegVol = Find_SegRes(product, ult_Group.segmentEndDate, ult_Group.segmentStartDate,
												 ult_Group.Q_beg, low_qf, ult_Group.bFactor, high_di, false, 1,
												 ult_Group.segmentStartDate, ult_Group.declMin);
					}

					break;
				case Projection_TypesEnum.Proj_LinTim:
					ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate, ult_Group.segmentEndDate,
													 ult_Group.Q_beg, low_qf, ref currSegVol);
					break;
				default:
					return false;
			}

			if (currSegVol >= segVol2SolveFor)
			{
				max_di = GlobalConst.MAX_VALID_DECL;
				min_di = 0;
				high_di = GraphUtil.ConvertTanEffectiveToNominalDecline(30);
			}
			else
			{
				max_di = GraphUtil.ConvertTanEffectiveToNominalDecline(-0.1);
				min_di = GlobalConst.MIN_VALID_DECL;
				high_di = GraphUtil.ConvertTanEffectiveToNominalDecline(-20);
			}

			const Int32 SOLVE_ITERATIONS = 50;
			for (Int32 cc = 1; cc <= SOLVE_ITERATIONS; cc++)
			{
				Double low_di_n = high_di;
				Boolean ok = false;

				switch (type)
				{
					case Projection_TypesEnum.Proj_ARPS:
						ok = ParametricFunctions.GetArpsQt(ult_Group.segmentEndDate, ult_Group.segmentStartDate,
														   ult_Group.Q_beg, high_di, ult_Group.bFactor, ult_Group.declMin, ref low_qf);
						break;
					case Projection_TypesEnum.Proj_LinTim:
						ok = ParametricFunctions.GetLinTimQt(ult_Group.segmentEndDate, ult_Group.segmentStartDate,
															 ult_Group.Q_beg, high_di, ref low_qf);
						break;
				}

				// An end rate at or below 1 counts as failed and pulls the bracket toward zero.
				if (!ok || low_qf <= 1)
				{
					if (high_di > 0)
					{
						max_di = high_di;
					}
					else
					{
						min_di = high_di;
					}
				}
				else
				{
					switch (type)
					{
						case Projection_TypesEnum.Proj_ARPS:
							if (useProjNStead)
							{
								ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate,
															   ult_Group.segmentEndDate, ult_Group.Q_beg, low_qf, high_di,
															   ult_Group.bFactor, ult_Group.declMin, ref currSegVol);
							}
							else
							{
								currSegVol = Find_SegRes(product, ult_Group.segmentEndDate, ult_Group.segmentStartDate,
														 ult_Group.Q_beg, low_qf, ult_Group.bFactor, high_di, false, 1,
														 ult_Group.segmentStartDate, ult_Group.declMin);
							}

							break;
						case Projection_TypesEnum.Proj_LinTim:
							ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate, ult_Group.segmentEndDate,
															 ult_Group.Q_beg, low_qf, ref currSegVol);
							break;
					}

					if (currSegVol <= 0)
					{
						min_di = high_di;
					}
					else
					{
						// With Q_beg fixed, a larger decline gives less volume, so too little
						// volume lowers the upper bound.
						if (currSegVol < segVol2SolveFor)
						{
							max_di = high_di;
						}
						else
						{
							min_di = high_di;
						}

						if (currSegVol > totalVol)
						{
							totalVol = currSegVol;
						}
					}

					// Stops when the midpoint moves by less than mtl, leaving high_di at the last
					// decline tried.
					newDi = Math.Abs((max_di - min_di) / 2) + min_di;

					if (Math.Abs(low_di_n - newDi) < mtl)
					{
						break;
					}

					high_di = newDi;
				}
			}


			diff = Math.Abs(currSegVol - segVol2SolveFor);
			if (diff < (currSegVol * 0.01))
			{
				solveOk = true;
				ult_Group.decl = high_di;
				ult_Group.Q_end = low_qf;

				Double qfplus = 0;
				Double qfminus = 0;
				// The two one-day-offset rates are assigned by the sign of the decline so that
				// qfplus always holds the lower rate and qfminus the higher one.
				if (high_di > 0)
				{
					switch (type)
					{
						case Projection_TypesEnum.Proj_ARPS:
							ParametricFunctions.GetArpsQt(ult_Group.segmentEndDate.AddDays(1), ult_Group.segmentStartDate,
														  ult_Group.Q_beg, high_di, ult_Group.bFactor, ult_Group.declMin, ref qfplus);
							ParametricFunctions.GetArpsQt(ult_Group.segmentEndDate.AddDays(-1), ult_Group.segmentStartDate,
														  ult_Group.Q_beg, high_di, ult_Group.bFactor, ult_Group.declMin, ref qfminus);
							break;
						case Projection_TypesEnum.Proj_LinTim:
							ParametricFunctions.GetLinTimQt(ult_Group.segmentEndDate.AddDays(1), ult_Group.segmentStartDate,
															ult_Group.Q_beg, high_di, ref qfplus);
							ParametricFunctions.GetLinTimQt(ult_Group.segmentEndDate.AddDays(-1), ult_Group.segmentStartDate,
															ult_Group.Q_beg, high_di, ref qfminus);
							break;
					}
				}
				else
				{
					switch (type)
					{
						case Projection_TypesEnum.Proj_ARPS:
							ParametricFunctions.GetArpsQt(ult_Group.segmentEndDate.AddDays(1), ult_Group.segmentStartDate,
														  ult_Group.Q_beg, high_di, ult_Group.bFactor, ult_Group.declMin, ref qfminus);
							ParametricFunctions.GetArpsQt(ult_Group.segmentEndDate.AddDays(-1), ult_Group.segmentStartDate,
														  ult_Group.Q_beg, high_di, ult_Group.bFactor, ult_Group.declMin, ref qfplus);
							break;
						case Projection_TypesEnum.Proj_LinTim:
							ParametricFunctions.GetLinTimQt(ult_Group.segmentEndDate.AddDays(1), ult_Group.segmentStartDate,
															ult_Group.Q_beg, high_di, ref qfminus);
							ParametricFunctions.GetLinTimQt(ult_Group.segmentEndDate.AddDays(-1), ult_Group.segmentStartDate,
															ult_Group.Q_beg, high_di, ref qfplus);
							break;
					}
				}
				// The end-rate search starts halfway between those two rates.
				newQf = qfplus + (qfminus - qfplus) / 2;

				const int MAX_TIMES = 35;
				for (Int32 cc = 1; cc <= MAX_TIMES; cc++)
				{
					Double temp = newQf;
					switch (type)
					{
						case Projection_TypesEnum.Proj_ARPS:
							if (useProjNStead)
							{
								ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate,
															   ult_Group.segmentEndDate, ult_Group.Q_beg, newQf, high_di,
															   ult_Group.bFactor, ult_Group.declMin, ref currSegVol);
							}
							else
							{
								currSegVol = Find_SegRes(product, ult_Group.segmentEndDate, ult_Group.segmentStartDate,
														 ult_Group.Q_beg, newQf, ult_Group.bFactor, high_di, false, 1,
														 ult_Group.segmentStartDate, ult_Group.declMin);
							}
							break;
						case Projection_TypesEnum.Proj_LinTim:
							ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate,
															 ult_Group.segmentEndDate, ult_Group.Q_beg, newQf, ref currSegVol);
							break;
					}

					// A lower end rate gives more volume for the same decline, so the bound that
					// moves depends on both the volume gap and the sign of the decline.
					if (currSegVol < segVol2SolveFor)
					{
						if (high_di > 0)
						{
							qfminus = newQf;
						}
						else
						{
							qfplus = newQf;
						}
					}
					else
					{
						if (high_di > 0)
						{
							qfplus = newQf;
						}
						else
						{
							qfminus = newQf;
						}
					}

					newQf = qfplus + (qfminus - qfplus) / 2;

					// Stops when the end rate changes by less than 0.00001.
					if (Math.Abs(temp - newQf) < 0.00001)
					{
						break;
					}
				}
				// The refined end rate is kept only if it lands closer to the target than the
				// decline solve did. Otherwise an error is shown for total and isolated modes, but
				// solveOk stays true.
				if (Math.Abs(currSegVol - segVol2SolveFor) < diff)
				{
					ult_Group.Q_end = newQf;
				}
				else if (showErrMsg && (volumeType == VolumeTypeEnum.SolveForTotalEUR || volumeType == VolumeTypeEnum.IsolatedSegmentVol))
				{
					DialogService.Instance.Error(Resources.SolveQfDiError, "Error");
				}
			}

			return solveOk;
		}

		/// <summary>
		/// Returns the SEDM volume between two dates in calcVol, or -1 and false on any failure or
		/// negative result. Exceptions from the volume calls are caught and reported as false.
		/// </summary>
		private static Boolean GetSEDMVolume(this ForecastProductViewModel product, Boolean projPrecedence, DateTime startDate, DateTime endDate, Double qi, Double qf, Double tau, Double n, ref Double calcVol )
		{
			calcVol = -1;
			Boolean ok;

			// With projection precedence the volume comes straight from the parametric SEDM
			// formula.
			if (projPrecedence)
			{
				try
				{
					ok = ParametricFunctions.GetSEDMVol(qi, startDate, endDate, tau, n, ref calcVol);
				}
				catch
				{
					ok = false;
				}
				if (!ok || calcVol < 0)
				{
					calcVol = -1;
					return false;
				}
			}
			else
			{
				// Otherwise a one-segment SEDM description is built and the case economics
				// instance is asked for the product value over the dates.
				phdBaseListCl<GraphSegmentInfoStruc> segInfo = new phdBaseListCl<GraphSegmentInfoStruc>(1);

				// The major-phase product supplies CumXProductId; without one the call fails.
				ForecastProductViewModel majorProd = GraphManager.GetMajorPhaseProduct(product);
				if (majorProd == null)
				{
					return false;
				}

				GraphSegmentInfoStruc seg = new GraphSegmentInfoStruc
				{
					BFactor = n,
					CorpProductId = product.ProductId,
					CorpQualifierId = product.QualifierId,
					CumXProductId = majorProd.ProductId,
					Decline = tau,
					DeclineType = DeclineDisplayFormatEnum.Nominal,
					DeclMin = 0,
					Q_Beg = qi,
					Q_End = qf,
					SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>(),
					SegId = -1,
					SegmentDate = startDate,
					SegmentEnd = endDate,
					CaseProjectionQualifierId = product.CaseProjectionQualifierId,
					TypeCurve = Projection_TypesEnum.Proj_SEDM

				};

				segInfo.Add(seg);

				// Only reached when projPrecedence is false, so History is always the precedence
				// passed here.
				Precedence solvePrec = projPrecedence ? Precedence.Projection : Precedence.History;
				try
				{
					IList<IGraphInfo> list = segInfo.Cast<IGraphInfo>().ToList();
					ok = GraphManager.CaseEcoInstance.GetProductValue(product.CaseId, product.ScenarioId,
												  product.QualifierId, product.ProductId,
												  product.StreamId, (Int32)product.StreamInterest,
												  startDate, endDate,
												  solvePrec, ref list, out calcVol);
				}
				catch
				{
					ok = false;
				}

				if (!ok || calcVol < 0)
				{
					calcVol = -1;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Works in two stages with Q_beg and the dates fixed. Stage one adjusts tau, recomputing
		/// the end rate from it, until the volume is within 1%. Stage two adjusts the end rate
		/// directly, recomputing tau from it, until the volume is within one part per million. Both
		/// stages must succeed before decl and Q_end are written.
		/// </summary>
		private static Boolean SolveQfDiSEDM(this ForecastProductViewModel product, Boolean useProjNStead,
													Double segVol2SolveFor, Boolean showErrMsg, VolumeTypeEnum volumeType)
		{

			const Double MAX_CONV_FACTOR = 2;

			Boolean ok1 = false;
			Boolean ok2 = false;
			Double di = ult_Group.decl;
			Double qf = ult_Group.Q_end;
			Double calcVol = 0;
			Double di_max = -1;
			Double di_min = -1;
			Double newDi = 0;
			Double conFactor = 2;
			Double minConvFactor = 0.5;

			if (ult_Group.typeCurve != Projection_TypesEnum.Proj_SEDM)
			{
				return false;
			}

			// A starting tau of zero or below is replaced by 10.
			if (di <= 0)
			{
				di = 10;
			}

			Boolean firstTime = true;

			for (Int32 cc = 1; cc <= 50; cc++)
			{
				Double lastDi = di;
				Boolean okQt = false;
				try
				{
					okQt = ParametricFunctions.GetSEDMQt(ult_Group.Q_beg, ult_Group.segmentStartDate, ult_Group.segmentEndDate, di, ult_Group.bFactor, ref qf);
				}
				catch
				{
					okQt = false;
				}

				if (!okQt || qf < 0)
				{
					if (firstTime)
					{
						return false;
					}
					di = lastDi;
					// A failed volume call keeps the same tau and doubles conFactor, so later
					// steps shrink; for example, the unbracketed step factor goes from 1.25 or
					// 0.75 to 1.125 or 0.875.
					conFactor *= MAX_CONV_FACTOR;
				}
				else if (!product.GetSEDMVolume(useProjNStead, ult_Group.segmentStartDate, ult_Group.segmentEndDate, ult_Group.Q_beg, qf, di, ult_Group.bFactor, ref calcVol))
				{
					di = lastDi;
					conFactor *= MAX_CONV_FACTOR;
				}
				else
				{
					if (calcVol > segVol2SolveFor)
					{
						di_max = di;
					}
					else
					{
						di_min = di;
					}

					// Bounds start at -1, so a value above zero means it has been set. Before both
					// are set, tau is scaled by 1 ± minConvFactor/conFactor; after that it becomes
					// di_min plus the bracket width divided by conFactor, which is the midpoint
					// when conFactor is 2. Too much volume marks tau as an upper bound.
					if (di_max > 0 && di_min > 0)
					{
						newDi = Math.Abs((di_max - di_min) / conFactor) + di_min;
					}
					else if (calcVol > segVol2SolveFor)
					{
						newDi = (1 - minConvFactor / conFactor) * di;
					}
					else
					{
						newDi = (1 + minConvFactor / conFactor) * di;
					}

					// Stage one succeeds on a volume within 1% of the computed volume, or when tau
					// moves by less than 1e-8.
					if (Math.Abs(calcVol - segVol2SolveFor) < (calcVol * 0.01))
					{
						ok1 = true;
						break;
					}

					if (Math.Abs(lastDi - newDi) < 1e-8)
					{
						ok1 = true;
						break;
					}
				
					di = newDi;
				}
			}

			Boolean ok = false;
			double di_max_bounded = -1, di_min_bounded = -1;
			Double newQf = 0;
			Double OldqfVol = -1;

			// Stage two uses a finer unbracketed step: with 0.05 over 2, the end rate moves by
			// 2.5% until it is bracketed.
			minConvFactor = 0.05;
			conFactor = 2;

			if (ok1)
			{
				for (Int32 cc = 1; cc <= 50; cc++)
				{
					if (!product.GetSEDMVolume(useProjNStead, ult_Group.segmentStartDate, ult_Group.segmentEndDate, ult_Group.Q_beg, qf, di, ult_Group.bFactor, ref calcVol))
					{
						break;
					}

					if (Math.Abs(calcVol - segVol2SolveFor) < (calcVol * 0.000001))
					{
						ok = true;
						break;
					}

					// Stops when the end rate changes by less than 1e-8 between passes; the -1 and
					// 0 starting values keep the first pass from stopping.
					if (Math.Abs(OldqfVol - newQf) < 1e-8)
					{
						ok = true;
						break;
					}

					// Despite their names, these bounds hold end rates: too much volume makes the
					// current end rate an upper bound.
					if (calcVol > segVol2SolveFor)
					{
						di_max_bounded = qf;
					}
					else
					{
						di_min_bounded = qf;
					}

					if (di_max_bounded >= 0 && di_min_bounded >= 0)
					{
						newQf = Math.Abs((di_max_bounded - di_min_bounded) / conFactor) + di_min_bounded;
					}
					else if (calcVol > segVol2SolveFor)
					{
						newQf = (1 - minConvFactor / conFactor) * qf;
					}
					else
					{
						newQf = (1 + minConvFactor / conFactor) * qf;
					}

					OldqfVol = qf;
					qf = newQf;
					Double temp_di = di;
					Boolean okTau;

					try
					{
						okTau = ParametricFunctions.GetSEDMTau(ult_Group.Q_beg, qf, ult_Group.segmentStartDate, ult_Group.segmentEndDate, ult_Group.bFactor, ref di);
					}
					catch
					{
						okTau = false;
					}

					// If tau cannot be recomputed for the new end rate, both are reverted and
					// conFactor doubles, so the next step is smaller.
					if (!okTau || di < 0)
					{
						qf = OldqfVol;
						di = temp_di;
						conFactor *= MAX_CONV_FACTOR;
					}
				}
			}

			if (ok1 && ok)
			{
				ult_Group.decl = di;
				ult_Group.Q_end = qf;
				ok2 = true;
			}
			else if (showErrMsg)
			{

				if (volumeType == VolumeTypeEnum.SolveForTotalEUR || volumeType == VolumeTypeEnum.IsolatedSegmentVol)
				{
					DialogService.Instance.Error(Resources.SolveQfDiError, "Error");
				}
			}

			return ok2;
		}

		/// <summary>
		/// Adds years times DAYS_PER_YEAR to the start date. Zero or negative years, or an invalid
		/// start, give the default date and false, and a date past the DateTime range is caught and
		/// also gives false.
		/// </summary>
		private static Boolean ConvertYearsToEDate(DateTime startDate, double years, out DateTime endDate)
		{
			if (years <= 0 || !GraphUtil.DateIsValid(startDate))
			{
				endDate = CurrentUser.DefaultDate;
				return false;
			}

			Double dy = years * GlobalConst.DAYS_PER_YEAR;

			try
			{
				endDate = startDate.AddDays(dy);
			}
			catch
			{
				endDate = CurrentUser.DefaultDate;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Holds Q_beg and Q_end fixed and solves tau and the end date in two stages. Stage one
		/// adjusts tau, writing the years-based end date into ult_Group on each successful
		/// conversion, while measuring volume to endDatetrial. Stage two bisects endDatetrial
		/// between start and start plus maxSolveYears, recomputing tau so that Q_end is still met
		/// at each trial date.
		/// </summary>
		private static Boolean SolveDiEdateSEDM(this ForecastProductViewModel product, Boolean useProjNStead,
													   Double segVol2SolveFor, Boolean showErrMsg, VolumeTypeEnum volumeType)
		{

			const Double MAX_CONV_FACTOR = 2;
			const Double MIN_CONV_FACTOR = 0.5;

			Boolean ok1 = false;
			Boolean ok2 = false;
			Double years = 0;
			Double di = ult_Group.decl;
			// The trial end date starts three years after the segment start, unless the current
			// end date lies strictly between the start and start plus maxSolveYears.
			DateTime endDatetrial = ult_Group.segmentStartDate.AddYears(3);
			DateTime minDate = ult_Group.segmentStartDate;
			DateTime maxDate = ult_Group.segmentStartDate.AddYears(maxSolveYears);
			Double calcVol = 0;
			Double di_max = -1;
			Double di_min = -1;
			Double newDi = 0;
			Double conFactor = 2;

			if (ult_Group.typeCurve != Projection_TypesEnum.Proj_SEDM)
			{
				return false;
			}

			if (ult_Group.segmentEndDate > minDate && ult_Group.segmentEndDate < maxDate)
			{
				endDatetrial = ult_Group.segmentEndDate;
			}
			if (di <= 0)
			{
				di = 10;
			}

			Boolean firstTime = true;

			for (Int32 cc = 1; cc <= 50; cc++)
			{
				Double lastDi = di;

				Boolean okYears = false;
				try
				{
					// Years needed to fall from Q_beg to Q_end at the trial tau; zero or negative
					// years count as a failure.
					okYears = ParametricFunctions.GetSEDMYears(ult_Group.Q_beg, ult_Group.Q_end, ult_Group.segmentStartDate, di, ult_Group.bFactor, ref years);
				}
				catch
				{
					okYears = false;
				}

				if (!okYears || years <= 0)
				{
					if (firstTime)
					{
						return false;
					}
					di = lastDi;
					conFactor *= MAX_CONV_FACTOR;
				}
				else if (!ConvertYearsToEDate(ult_Group.segmentStartDate, years, out ult_Group.segmentEndDate))
				{
					di = lastDi;
					conFactor *= MAX_CONV_FACTOR;
				}
				else if (!product.GetSEDMVolume(useProjNStead, ult_Group.segmentStartDate, endDatetrial, ult_Group.Q_beg, ult_Group.Q_end, di, ult_Group.bFactor, ref calcVol))
				{
					di = lastDi;
					conFactor *= MAX_CONV_FACTOR;
				}
				else
				{
					if (calcVol > segVol2SolveFor)
					{
						di_max = di;
					}
					else
					{
						di_min = di;
					}

					if (di_max > 0 && di_min > 0)
					{
						newDi = Math.Abs((di_max - di_min) / conFactor) + di_min;
					}
					else if (calcVol > segVol2SolveFor)
					{
						newDi = (1 - MIN_CONV_FACTOR / conFactor) * di;
					}
					else
					{
						newDi = (1 + MIN_CONV_FACTOR / conFactor) * di;
					}

					if (Math.Abs(calcVol - segVol2SolveFor) < (calcVol * 0.01))
					{
						ok1 = true;
						break;
					}

					if (Math.Abs(lastDi - newDi) < 1e-8)
					{
						ok1 = true;
						break;
					}

					di = newDi;
				}
			}

			Boolean ok = false;
			// The first stage-two pass keeps newDate at maxDate and oldDate at minDate so the
			// 5-second stop test cannot fire straight away.
			DateTime newDate = maxDate;
			DateTime oldDate = minDate;

			conFactor = 2;

			if (ok1)
			{
				for (Int32 cc = 1; cc <= 50; cc++)
				{
					if (!product.GetSEDMVolume(useProjNStead, ult_Group.segmentStartDate, endDatetrial, ult_Group.Q_beg, ult_Group.Q_end, di, ult_Group.bFactor, ref calcVol))
					{
						break;
					}

					if (Math.Abs(calcVol - segVol2SolveFor) < (calcVol * 0.000001))
					{
						ok = true;
						break;
					}

					if (Math.Abs((oldDate - newDate).TotalSeconds) < 5)
					{
						ok = true;
						break;
					}

					if (calcVol > segVol2SolveFor)
					{
						maxDate = endDatetrial;
					}
					else
					{
						minDate = endDatetrial;
					}

					// The next trial is minDate plus the span divided by conFactor, rounded to
					// whole seconds; with the start date, a 200-year upper bound and conFactor 2,
					// it lands about 100 years after the start.
					newDate = minDate.AddSeconds(Math.Round(Math.Abs((maxDate - minDate).TotalSeconds / conFactor), 0));

					oldDate = endDatetrial;

					endDatetrial = newDate;
					Double temp_di = di;
					Boolean okTau;

					try
					{
						okTau = ParametricFunctions.GetSEDMTau(ult_Group.Q_beg, ult_Group.Q_end, ult_Group.segmentStartDate, endDatetrial,
															 ult_Group.bFactor, ref di);
					}
					catch
					{
						okTau = false;
					}

					// If tau cannot be found for the new date, the date and tau are reverted and
					// conFactor doubles, so the next step covers a quarter of the span instead of
					// half.
					if (!okTau || di < 0)
					{
						endDatetrial = oldDate;
						di = temp_di;
						conFactor *= MAX_CONV_FACTOR;
					}
				}
			}

			// Writes both tau and the end date only when both stages succeeded.
			if (ok1 && ok)
			{
				ult_Group.decl = di;
				ult_Group.segmentEndDate = endDatetrial;
				ok2 = true;
			}
			else if (showErrMsg)
			{
				if (volumeType == VolumeTypeEnum.SolveForTotalEUR || volumeType == VolumeTypeEnum.IsolatedSegmentVol)
				{
					DialogService.Instance.Error(Resources.SolveQfDiError, "Error");
				}
			}

			return ok2;
		}

		/// <summary>
		/// Mirror of SolveQfDiSEDM with the end rate fixed and the initial rate solved. Stage one
		/// adjusts tau, deriving qi from Q_end for each trial; stage two adjusts qi directly and
		/// recomputes tau from it.
		/// </summary>
		private static Boolean SolveQiDiSEDM(this ForecastProductViewModel product, Boolean useProjNStead,
													Double segVol2SolveFor, Boolean showErrMsg, VolumeTypeEnum volumeType)
		{

			const Double MAX_CONV_FACTOR = 2;

			Boolean ok1 = false;
			Boolean ok2 = false;
			Double di = ult_Group.decl;
			Double qi = 0;
			Double calcVol = 0;
			Double di_max = -1;
			Double di_min = -1;
			Double newDi = 0;
			Double conFactor = 2;
			Double minConvFactor = 0.5;

			if (ult_Group.typeCurve != Projection_TypesEnum.Proj_SEDM)
			{
				return false;
			}

			if (di <= 0)
			{
				di = 10;
			}

			Boolean firstTime = true;

			for (Int32 cc = 1; cc <= 50; cc++)
			{
				Double lastDi = di;
				Boolean okQi = false;
				try
				{
					// Initial rate that decays to Q_end over the segment dates at the trial tau.
					okQi = ParametricFunctions.GetSEDMQi(ult_Group.Q_end, ult_Group.segmentStartDate, ult_Group.segmentEndDate, di, ult_Group.bFactor, ref qi);
				}
				catch
				{
					okQi = false;
				}

				if (!okQi || qi < 0)
				{
					if (firstTime)
					{
						return false;
					}
					di = lastDi;
					conFactor *= MAX_CONV_FACTOR;
				}
				else if (!product.GetSEDMVolume(useProjNStead, ult_Group.segmentStartDate, ult_Group.segmentEndDate, qi, ult_Group.Q_end, di, ult_Group.bFactor, ref calcVol))
				{
					di = lastDi;
					conFactor *= MAX_CONV_FACTOR;
				}
				else
				{
					if (calcVol > segVol2SolveFor)
					{
						di_max = di;
					}
					else
					{
						di_min = di;
					}

					if (di_max > 0 && di_min > 0)
					{
						newDi = Math.Abs((di_max - di_min) / conFactor) + di_min;
					}
					else if (calcVol > segVol2SolveFor)
					{
						newDi = (1 - minConvFactor / conFactor) * di;
					}
					else
					{
						newDi = (1 + minConvFactor / conFactor) * di;
					}

					if (Math.Abs(calcVol - segVol2SolveFor) < (calcVol * 0.01))
					{
						ok1 = true;
						break;
					}

					if (Math.Abs(lastDi - newDi) < 1e-8)
					{
						ok1 = true;
						break;
					}

					di = newDi;
				}
			}

			Boolean ok = false;
			Double newQi = 0;
			Double OldQiVol = -1;
			Double di_max_bounded = -1;
			Double di_min_bounded = -1;

			minConvFactor = 0.05;
			conFactor = 2;

			if (ok1)
			{
				for (Int32 cc = 1; cc <= 50; cc++)
				{
					if (!product.GetSEDMVolume(useProjNStead, ult_Group.segmentStartDate, ult_Group.segmentEndDate, qi, ult_Group.Q_end, di, ult_Group.bFactor, ref calcVol))
					{
						break;
					}

					if (Math.Abs(calcVol - segVol2SolveFor) < (calcVol * 0.000001))
					{
						ok = true;
						break;
					}

					if (Math.Abs(OldQiVol - newQi) < 1e-8)
					{
						ok = true;
						break;
					}

					// These bounds hold initial rates: too much volume makes the current qi an
					// upper bound.
					if (calcVol > segVol2SolveFor)
					{
						di_max_bounded = qi;
					}
					else
					{
						di_min_bounded = qi;
					}

					if (di_max_bounded >= 0 && di_min_bounded >= 0)
					{
						newQi = Math.Abs((di_max_bounded - di_min_bounded) / conFactor) + di_min_bounded;
					}
					else if (calcVol > segVol2SolveFor)
					{
						newQi = (1 - minConvFactor / conFactor) * qi;
					}
					else
					{
						newQi = (1 + minConvFactor / conFactor) * qi;
					}

					OldQiVol = qi;
					qi = newQi;
					Double temp_di = di;
					Boolean okTau;

					try
					{
						okTau = ParametricFunctions.GetSEDMTau(qi, ult_Group.Q_end, ult_Group.segmentStartDate, ult_Group.segmentEndDate, ult_Group.bFactor, ref di);
					}
					catch
					{
						okTau = false;
					}

					// A failed tau recompute reverts qi and tau and halves later step sizes by
					// doubling conFactor.
					if (!okTau || di < 0)
					{
						qi = OldQiVol;
						di = temp_di;
						conFactor *= MAX_CONV_FACTOR;
					}
				}
			}

			// Writes tau and the initial rate only when both stages succeeded; the error text
			// differs from the end-rate solvers.
			if (ok1 && ok)
			{
				ult_Group.decl = di;
				ult_Group.Q_beg = qi;
				ok2 = true;
			}
			else if (showErrMsg)
			{
				if (volumeType == VolumeTypeEnum.SolveForTotalEUR || volumeType == VolumeTypeEnum.IsolatedSegmentVol)
				{
					DialogService.Instance.Error(Resources.SolveQiDiError, "Error");
				}
			}

			return ok2;
		}

		/// <summary>
		/// Holds Q_beg and the decline fixed and bisects the end date. At each trial date the curve
		/// rate becomes the candidate end rate and the volume is computed up to that date. The
		/// result is accepted within 0.5% of the target.
		/// </summary>
		private static Boolean SolveQfEdate(this ForecastProductViewModel product, Boolean useProjNStead, Double segVol2SolveFor,
			Boolean showErrMsg, VolumeTypeEnum volumeType)
		{
			const double FACTOR_EDATE = 20;
			const double FACTOR_SEG_QF = 200;
			Boolean ok = false;
			Int32 maxIter = 50;
			Double finalAbsDiffCalcSegVol = 0;
			// The first trial date is 20 years after the start and the upper bound is 200 years,
			// both counted in DAYS_PER_YEAR days.
			DateTime newEdate = ult_Group.segmentStartDate.AddDays(FACTOR_EDATE*GlobalConst.DAYS_PER_YEAR);
			DateTime minEdate = ult_Group.segmentStartDate;
			DateTime maxEdate = ult_Group.segmentStartDate.AddDays(FACTOR_SEG_QF*GlobalConst.DAYS_PER_YEAR);
			DateTime max_edate = newEdate;
			Double calcSegVol = 0;
			Double max_volume = 0;
			Double largeQt = 0;
			Double smallQt = 0;
			Double qt = 0;

			// A segment starting before Eop cannot end before it, so the lower bound moves to the
			// day after Eop.
			if (minEdate < product.Eop && product.Eop > ult_Group.segmentStartDate)
			{
				minEdate = product.Eop.AddDays(1);
			}
			if (maxEdate <= minEdate)
			{
				return ok;
			}

			if (newEdate < minEdate)
			{
				newEdate = minEdate.AddDays(1);
			}

			for (Int32 i1 = 1; i1 <= maxIter; i1++)
			{
				max_edate = newEdate;

				Boolean ok1 = true;
				// With zero decline the rate stays at Q_beg, so volume grows only with time.
				if (ult_Group.decl != 0d)
				{
					switch (ult_Group.typeCurve)
					{
						case Projection_TypesEnum.Proj_ARPS:
							ok1 = ParametricFunctions.GetArpsQt(newEdate, ult_Group.segmentStartDate, ult_Group.Q_beg, ult_Group.decl, ult_Group.bFactor, ult_Group.declMin, ref qt);
							break;
						case Projection_TypesEnum.Proj_LinTim:
							ok1 = ParametricFunctions.GetLinTimQt(newEdate, ult_Group.segmentStartDate, ult_Group.Q_beg, ult_Group.decl, ref qt);
							break;
						case Projection_TypesEnum.Proj_SEDM:
							ok1 = ParametricFunctions.GetSEDMQt(ult_Group.Q_beg, ult_Group.segmentStartDate, newEdate, ult_Group.decl, ult_Group.bFactor, ref qt);
							break;
					}
				}
				else
				{
					ok1 = true;
					qt = ult_Group.Q_beg;
				}

				// A rate at or below 1, or a failed rate call, means the trial date is too late.
				if (!ok1 || qt <= 1)
				{
					maxEdate = newEdate;
				}
				else
				{
					switch (ult_Group.typeCurve)
					{
						case Projection_TypesEnum.Proj_ARPS:
							if (useProjNStead)
							{
								ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate,
															   newEdate, ult_Group.Q_beg, qt, ult_Group.decl, ult_Group.bFactor,
															   ult_Group.declMin, ref calcSegVol);
							}
							else
							{
								calcSegVol = Find_SegRes(product, newEdate, ult_Group.segmentStartDate, ult_Group.Q_beg, qt,
														 ult_Group.bFactor, ult_Group.decl, false, 1, ult_Group.segmentStartDate,
														 ult_Group.declMin);
							}
							break;
						case Projection_TypesEnum.Proj_LinTim:
							ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate, newEdate, ult_Group.Q_beg, qt,
															 ref calcSegVol);
							break;
						case Projection_TypesEnum.Proj_SEDM:
							if (!product.GetSEDMVolume(useProjNStead, ult_Group.segmentStartDate, newEdate, ult_Group.Q_beg, qt, ult_Group.decl, ult_Group.bFactor, ref calcSegVol))
							{
								calcSegVol = -1;
							}
							break;
					}

					if (calcSegVol <= 0)
					{
						maxEdate = newEdate;
					}
					else
					{
						if (calcSegVol > max_volume)
						{
							max_volume = calcSegVol;
						}

						// Too little volume moves the lower bound to the trial date, and enough
						// volume moves the upper bound there.
						if (calcSegVol < segVol2SolveFor)
						{
							minEdate = newEdate;
						}
						else
						{
							maxEdate = newEdate;
						}
					}
				}

				// The next trial is the midpoint in days; the loop stops once it moves by less
				// than 5 seconds from the date just evaluated.
				if (maxEdate > minEdate)
				{
					Double diffDates = (maxEdate.Subtract(minEdate).TotalDays)/2;
					newEdate = minEdate.AddDays(diffDates);
				}

				if (Math.Abs((max_edate - newEdate).TotalSeconds) < 5)
				{
					break;
				}
			}
			ok = false;

			// Unlike the other solvers, the tolerance here is relative to the target. max_edate
			// and qt hold the last date evaluated and the rate at that date.
			finalAbsDiffCalcSegVol = Math.Abs(calcSegVol - segVol2SolveFor);
			if (finalAbsDiffCalcSegVol < segVol2SolveFor * 0.005)
			{
				ok = true;
				ult_Group.segmentEndDate = max_edate;
				ult_Group.Q_end = qt;

				// With a nonzero decline, the rate is recomputed at the final midpoint date and
				// used if it is not negative.
				if (ult_Group.decl != 0d)
				{
					Boolean okQt = false;
					Double checkQt = -1;
					switch (ult_Group.typeCurve)
					{
						case Projection_TypesEnum.Proj_ARPS:
							okQt = ParametricFunctions.GetArpsQt(newEdate, ult_Group.segmentStartDate, ult_Group.Q_beg, ult_Group.decl, ult_Group.bFactor, ult_Group.declMin, ref checkQt);
							break;
						case Projection_TypesEnum.Proj_LinTim:
							okQt = ParametricFunctions.GetLinTimQt(newEdate, ult_Group.segmentStartDate, ult_Group.Q_beg, ult_Group.decl, ref checkQt);
							break;
						case Projection_TypesEnum.Proj_SEDM:
							okQt = ParametricFunctions.GetSEDMQt(ult_Group.Q_beg, ult_Group.segmentStartDate, newEdate, ult_Group.decl, ult_Group.bFactor, ref checkQt);
							break;
					}

					if (okQt && checkQt >= 0)
					{
						qt = checkQt;
					}

					for (Int32 i1 = 1; i1 >= 35; i1++)
					{
						switch (ult_Group.typeCurve)
						{
							case Projection_TypesEnum.Proj_ARPS:
								if (useProjNStead)
								{
									ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate,
																   newEdate, ult_Group.Q_beg, qt, ult_Group.decl, ult_Group.bFactor,
																   ult_Group.declMin, ref calcSegVol);
								}
								else
								{
									calcSegVol = Find_SegRes(product, newEdate, ult_Group.segmentStartDate, ult_Group.Q_beg, qt,
															 ult_Group.bFactor, ult_Group.decl, false, 1, ult_Group.segmentStartDate,
															 ult_Group.declMin);
								}
								break;
							case Projection_TypesEnum.Proj_LinTim:
								ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate, newEdate, ult_Group.Q_beg, qt,
																 ref calcSegVol);
								break;
							case Projection_TypesEnum.Proj_SEDM:
								if (!product.GetSEDMVolume(useProjNStead, ult_Group.segmentStartDate, newEdate, ult_Group.Q_beg, qt, ult_Group.decl, ult_Group.bFactor, ref calcSegVol))
								{
									calcSegVol = -1;
								}
								break;
						}

						if (calcSegVol < segVol2SolveFor)
						{
							if (ult_Group.decl > 0)
							{
								smallQt = qt;
							}
							else
							{
								largeQt = qt;
							}
						}
						else
						{
							if (ult_Group.decl > 0)
							{
								largeQt = qt;
							}
							else
							{
								smallQt = qt;
							}

							if (calcSegVol > max_volume)
							{
								max_volume = calcSegVol;
							}

							qt = largeQt + (smallQt - largeQt)/2;

							if (Math.Abs(smallQt - largeQt) < 3E-06)
							{
								break;
							}
						}
					}

					if (Math.Abs(calcSegVol - segVol2SolveFor) < finalAbsDiffCalcSegVol)
					{
						ult_Group.Q_end = qt;
					}

					// A solved end date equal to the start becomes a one-day flat segment: end
					// rate equal to the begin rate, end one day later, decline zero.
					if (ult_Group.segmentEndDate == ult_Group.segmentStartDate)
					{
						ult_Group.Q_end = ult_Group.Q_beg;
						ult_Group.segmentEndDate = ult_Group.segmentStartDate.AddDays(1);
						ult_Group.decl = 0d;
					}
				}
			}
			else
			{
				// The failure message depends on the volume mode; isolated mode shows none.
				if (showErrMsg)
				{
					if (volumeType == VolumeTypeEnum.SolveForTotalEUR)
					{
						DialogService.Instance.Error(Resources.QfEDateErrorForTotalEur, "Error");
					}
					else if (volumeType == VolumeTypeEnum.VolumeRemainingAfterDate)
					{
						DialogService.Instance.Error(Resources.QfEDateErrorForVolRemain, "Error");
					}
				}
			}

			return ok;
		}

		/// <summary>
		/// Holds both rates fixed and bisects the decline. Each trial converts the years needed to
		/// go from Q_beg to Q_end into an end date and computes the volume up to that date. Equal
		/// rates are sent to SolveEdateOnly with zero decline, and SEDM curves to their own solver.
		/// </summary>
		private static Boolean SolveDiEdate(this ForecastProductViewModel product, Boolean useProjNStead, Double segVol2SolveFor,
			Boolean showErrMsg, VolumeTypeEnum volumeType)
		{
			if (ult_Group.typeCurve == Projection_TypesEnum.Proj_SEDM)
			{
				return SolveDiEdateSEDM(product, useProjNStead, segVol2SolveFor, showErrMsg, volumeType);
			}

			const double conv2d = 30;
			const double conv2m = 0.1;

			Boolean ok = false;
			Double di = 0;
			Double tol = 0;
			DateTime begDate = ult_Group.segmentStartDate;
			Double hi_di = 0;
			Double lo_di = 0;
			Double diff_di = 0;
			Double q_beg = 0;

			DateTime cryTimeDate = CurrentUser.DefaultDate;

			// A falling rate needs a positive decline, bracketed by 0 and MAX_VALID_DECL and
			// starting at the nominal of 30; a rising rate uses a negative bracket starting at the
			// nominal of -20.
			if (ult_Group.Q_beg > ult_Group.Q_end)
			{
				hi_di = GlobalConst.MAX_VALID_DECL;
				lo_di = 0;
				di = GraphUtil.ConvertTanEffectiveToNominalDecline(conv2d);
			}
			else if (ult_Group.Q_beg == ult_Group.Q_end)
			{
				// With equal rates no decline can change the volume, so only the end date is
				// solved.
				ult_Group.decl = 0;

				ok = SolveEdateOnly(product, useProjNStead, segVol2SolveFor, showErrMsg, volumeType);
				return ok;
			}
			else
			{
				hi_di = GraphUtil.ConvertTanEffectiveToNominalDecline(-conv2m);
				lo_di = GlobalConst.MIN_VALID_DECL;
				di = GraphUtil.ConvertTanEffectiveToNominalDecline(-20);
			}

			Int32 maxTimes = 50;
			for (Int32 n = 1; n <= maxTimes; n++)
			{
				tol = di;
				Double days = 0;
				switch (ult_Group.typeCurve)
				{
					case Projection_TypesEnum.Proj_ARPS:

						if (!ParametricFunctions.GetArpsYears(ult_Group.Q_beg, ult_Group.Q_end,
		                                                      ult_Group.bFactor, di, ult_Group.declMin, ref days))
						{
							days = 0;
						}

						// Despite its name, days holds years. Any result above maxSolveYears is
						// set to maxSolveYears plus one so that the window check below rejects it,
						// and a failed call sets it to zero, which puts the date at the start.
						if (days > maxSolveYears)
						{
							days = maxSolveYears + 1;
						}

						cryTimeDate = ult_Group.segmentStartDate.AddDays(days * GlobalConst.DAYS_PER_YEAR);
						break;
					case Projection_TypesEnum.Proj_LinTim:
						if (!ParametricFunctions.GetLinTimYears(ult_Group.Q_beg, ult_Group.Q_end, di, ref days))
						{
							days = 0;
						}

						if (days > maxSolveYears)
						{
							days = maxSolveYears + 1;
						}

						cryTimeDate = ult_Group.segmentStartDate.AddDays(days * GlobalConst.DAYS_PER_YEAR);
						break;
				}

				// When history comes first and the crossing falls on or before Eop, both signs
				// move the decline toward zero, which pushes the crossing later.
				if (!useProjNStead &&
					cryTimeDate <= product.Eop)
				{
					if (di < 0)
					{
						lo_di = di;
					}
					else
					{
						hi_di = di;
					}
				}
				else if (cryTimeDate <= ult_Group.segmentStartDate ||
				         cryTimeDate.Subtract(begDate).TotalDays > (GlobalConst.DAYS_PER_YEAR*maxSolveYears))
				{
					// A crossing not after the start, or beyond the 200-year window, moves the
					// bracket the other way for falling and rising rates, toward a steeper decline
					// and an earlier crossing.
					if (ult_Group.Q_beg > ult_Group.Q_end)
					{
						lo_di = di;
					}
					else
					{
						hi_di = di;
					}
				}
				else
				{
					Boolean ok1 = false;
					switch (ult_Group.typeCurve)
					{
						case Projection_TypesEnum.Proj_ARPS:
							if (useProjNStead)
							{
								ok1 = ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate,
									cryTimeDate, ult_Group.Q_beg, ult_Group.Q_end, di,
									ult_Group.bFactor, ult_Group.declMin, ref q_beg);
							}
							else
							{
								q_beg = Find_SegRes(product, cryTimeDate, ult_Group.segmentStartDate, ult_Group.Q_beg,
									ult_Group.Q_end, ult_Group.bFactor, di, false, 1, ult_Group.segmentStartDate,
									ult_Group.declMin);

								ok1 = (q_beg > 0) ? true : false;
							}

							break;
						case Projection_TypesEnum.Proj_LinTim:

							ok1 = ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate,
									cryTimeDate, ult_Group.Q_beg, ult_Group.Q_end, ref q_beg);
							break;
					}

					// A failed or zero volume raises the lower bound.
					if (!ok1 || q_beg == 0)
					{
						lo_di = di;
					}
					else if (q_beg < segVol2SolveFor)
					{
						// Too little volume means the rate should reach Q_end later, so a positive
						// decline lowers the upper bound and a negative one raises the lower bound
						// toward zero.
						if (di > 0)
						{
							hi_di = di;
						}
						else
						{
							lo_di = di;
						}
					}
					else
					{
						if (di > 0)
						{
							lo_di = di;
						}
						else
						{
							hi_di = di;
						}
					}
				}

				// Midpoint of the bracket; the loop stops once it moves less than the nominal of
				// an effective 1e-8.
				diff_di = Math.Abs((hi_di - lo_di) / 2) + lo_di;

				if (Math.Abs(tol - diff_di) < GraphUtil.ConvertTanEffectiveToNominalDecline(1e-8))
				{
					break;
				}

				di = diff_di;
			}

			// Despite its name, q_beg holds the last computed volume here; within 1% of it, the
			// decline and crossing date are written.
			if (Math.Abs(q_beg - segVol2SolveFor) < (q_beg * 0.01))
			{
				ok = true;
				ult_Group.decl = di;
				ult_Group.segmentEndDate = cryTimeDate;
			}
			else if (showErrMsg)
			{
				if (volumeType == VolumeTypeEnum.SolveForTotalEUR)
				{
					DialogService.Instance.Error(Resources.SolveDiDateforEurError, "Error");
				}
				else if (volumeType == VolumeTypeEnum.VolumeRemainingAfterDate)
				{
					DialogService.Instance.Error(Resources.SolveDiEdateforRemainingError, "Error");
				}
				else if (volumeType == VolumeTypeEnum.IsolatedSegmentVol)
				{
					DialogService.Instance.Error("A valid solution for End Date and Volume cannot be found within 200 years.", "Error");
				}
			}

			return ok;
		}

		/// <summary>
		/// Keeps every rate and the decline and bisects the end date in whole days, from the day
		/// after Eop (or the start) up to 200 years. MOD_FLAG records that some trial was short of
		/// the target and SIGN_FLAG that some overshot it; an exact match sets both. Either a 1%
		/// match or both flags count as success, after which the dates one day either side are
		/// compared.
		/// </summary>
		private static Boolean SolveEdateOnly(this ForecastProductViewModel product, Boolean useProjNStead, Double segVol2SolveFor,
			Boolean showErrMsg, VolumeTypeEnum volumeType)
		{
			Boolean ok = false;
			Boolean SIGN_FLAG = false;
			Boolean MOD_FLAG = false;

			DateTime cry_if = CurrentUser.DefaultDate;
			DateTime min_edate = ult_Group.segmentStartDate;
			DateTime max_edate = ult_Group.segmentStartDate.AddDays(200 * GlobalConst.DAYS_PER_YEAR);
			DateTime new_edate = ult_Group.segmentStartDate.AddDays(20 * GlobalConst.DAYS_PER_YEAR);
			DateTime stdDate = CurrentUser.DefaultDate;
			Double max_volume = 0;
			Double this_ee_vol = 0;

			if (min_edate < product.Eop)
			{
				min_edate = product.Eop.AddDays(1);
			}
			if (max_edate <= min_edate)
			{
				return ok;
			}


			if (new_edate < min_edate)
			{
				new_edate = min_edate.AddDays(1);
			}

			for (Int32 i1 = 1; i1 <= 35; i1++)
			{
				stdDate = new_edate;
				switch (ult_Group.typeCurve)
				{
					case Projection_TypesEnum.Proj_ARPS:

						if (useProjNStead)
						{
							ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate, new_edate, ult_Group.Q_beg, ult_Group.Q_end,
								ult_Group.decl, ult_Group.bFactor, ult_Group.declMin, ref this_ee_vol);
						}
						else
						{
							this_ee_vol = Find_SegRes(product, new_edate, ult_Group.segmentStartDate, ult_Group.Q_beg,
								ult_Group.Q_end, ult_Group.bFactor, ult_Group.decl, false, 1,
								ult_Group.segmentStartDate, ult_Group.declMin);
						}

						break;
					case Projection_TypesEnum.Proj_LinTim:

						ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate, new_edate, ult_Group.Q_beg,
							ult_Group.Q_end, ref this_ee_vol);

						break;
				}

				// A zero volume means the trial date is too late.
				if (this_ee_vol == 0)
				{
					max_edate = new_edate;
				}
				else
				{
					// Keeps the largest volume seen and the date it occurred, which the
					// isolated-mode error message reports.
					if (this_ee_vol > max_volume)
					{
						max_volume = this_ee_vol;
						cry_if = new_edate;
					}

					if (this_ee_vol == segVol2SolveFor)
					{
						MOD_FLAG = true;
						SIGN_FLAG = true;
						break;
					}
					else if (this_ee_vol < segVol2SolveFor)
					{
						min_edate = new_edate;
						MOD_FLAG = true;
					}
					else
					{
						max_edate = new_edate;
						SIGN_FLAG = true;
					}
				}

				// TimeSpan.Days truncates, so the search moves in whole days; for example, bounds
				// three days apart give a next trial one day after the lower bound, and the loop
				// stops when the trial stops changing.
				new_edate = min_edate.AddDays((max_edate - min_edate).Days / 2);

				if (stdDate == new_edate)
				{
					break;
				}
			}

			// Both flags mean the target lay between two trial dates, which counts as success even
			// when neither trial came within 1%.
			if (Math.Abs(this_ee_vol - segVol2SolveFor) < this_ee_vol * 0.01 || (MOD_FLAG && SIGN_FLAG))
			{
				ok = true;
				ult_Group.segmentEndDate = new_edate;
				Double diffDates0 = Math.Abs(this_ee_vol - segVol2SolveFor);

				// Compares the volume at the solved date with the volumes one day later and one
				// day earlier, and keeps whichever date is closest to the target.
				Double qfplus = 0;
				DateTime cryTimePlus = new_edate.AddDays(1);

				switch (ult_Group.typeCurve)
				{
					case Projection_TypesEnum.Proj_ARPS:

						if (useProjNStead)
						{
							ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate, cryTimePlus, ult_Group.Q_beg,
								ult_Group.Q_end, ult_Group.decl, ult_Group.bFactor, ult_Group.declMin, ref qfplus);
						}
						else
						{
							qfplus = Find_SegRes(product, cryTimePlus, ult_Group.segmentStartDate, ult_Group.Q_beg, ult_Group.Q_end, ult_Group.bFactor, ult_Group.decl, false, 1, ult_Group.segmentStartDate, ult_Group.declMin);
						}


						break;
					case Projection_TypesEnum.Proj_LinTim:

						ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate, cryTimePlus, ult_Group.Q_beg, ult_Group.Q_end, ref qfplus);
						break;
				}
				double diffDates1 = Math.Abs(qfplus - segVol2SolveFor);


				DateTime cryTimeMinus = new_edate.AddDays(-1);
				switch (ult_Group.typeCurve)
				{
					case Projection_TypesEnum.Proj_ARPS:
						if (useProjNStead)
						{
							ParametricFunctions.GetArpsVol(ult_Group.segmentStartDate, cryTimeMinus, ult_Group.Q_beg,
								ult_Group.Q_end, ult_Group.decl, ult_Group.bFactor, ult_Group.declMin, ref qfplus);
						}
						else
						{
							qfplus = Find_SegRes(product, cryTimeMinus, ult_Group.segmentStartDate, ult_Group.Q_beg, ult_Group.Q_end, ult_Group.bFactor, ult_Group.decl, false, 1, ult_Group.segmentStartDate, ult_Group.declMin);
						}

						break;
					case Projection_TypesEnum.Proj_LinTim:
						ParametricFunctions.GetLinTimVol(ult_Group.segmentStartDate, cryTimeMinus, ult_Group.Q_beg, ult_Group.Q_end, ref qfplus);
						break;
				}

				double diffDates2 = Math.Abs(qfplus - segVol2SolveFor);
				if (diffDates2 < diffDates0 && diffDates1 < diffDates0)
				{
					if (diffDates2 < diffDates1)
					{
						ult_Group.segmentEndDate = cryTimeMinus;
					}
					else
					{
						ult_Group.segmentEndDate = cryTimePlus;
					}
				}
				else if (diffDates2 < diffDates0)
				{
					ult_Group.segmentEndDate = cryTimeMinus;
				}
				else if (diffDates1 < diffDates0)
				{
					ult_Group.segmentEndDate = cryTimePlus;
				}

				ok = true;
				// qfplus now holds the volume one day before the solved date; when it misses the
				// target by more than 1% and the target was bracketed, a warning is shown even
				// though the result is kept.
				if (showErrMsg)
				{
					if (Math.Abs(qfplus - segVol2SolveFor) > (qfplus * 0.01))
					{
						if (MOD_FLAG)
						{
							if (SIGN_FLAG)
							{
								DialogService.Instance.Error(Resources.SolveForEDateOnly, "Error");
							}
						}
					}
				}

			}
			else if (showErrMsg)
			{
				// Failure messages give the segment number counted from 1, the year limit and the
				// end rate rounded to three places.
				if (volumeType == VolumeTypeEnum.SolveForTotalEUR)
				{
					string msgstr1 = String.Format("{0} {1} {2} {3} {4} {5} )", Resources.SolveEDateE1, ult_Group.segmentIndex + 1,
												   Resources.SolveEDateE2, maxSolveYears, Resources.SolveEDateE3, Math.Round(ult_Group.Q_end, 3));
					DialogService.Instance.Error(msgstr1, "Error");
				}
				else if (volumeType == VolumeTypeEnum.VolumeRemainingAfterDate)
				{
					string msgstr1 = String.Format("{0} {1} {2} {3} {4} {5} )", Resources.SolveEDateE4, ult_Group.segmentIndex + 1,
												   Resources.SolveEDateE5, maxSolveYears, Resources.SolveEDateE6, Math.Round(ult_Group.Q_end, 3));
					DialogService.Instance.Error(msgstr1, "Error");
				}
				else if (volumeType == VolumeTypeEnum.IsolatedSegmentVol)
				{
					String msg = Resources.SolveEDateE7.Replace("%1", (ult_Group.segmentIndex + 1).ToString()).Replace("%2", maxSolveYears.ToString()).Replace("%3", ult_Group.Q_end.ToString("n3"));
					// The largest volume is divided by 1000 raised to YConversionFactor before it
					// is shown.
					Double dayFactor = Math.Pow(1000, product.YConversionFactor);
					String msg2 = msg.Replace("%4", (max_volume/dayFactor).ToString("n3")).Replace("%5", cry_if.ToString("d"));
					DialogService.Instance.Error(msg2, "Error");
				}
			}

			return ok;

		}

		/// <summary>
		/// Trims a scheduled segment to the target by keeping the leading entries whose running
		/// total reaches it. The cut falls at the first entry that pushes the total past the
		/// target, keeping or dropping that entry depending on which total is closer. For example,
		/// with values 100, 200, 300 and a target of 250, keeping 100 and 200 (total 300) is closer
		/// than keeping only 100, so only 300 is removed. The return is true whether or not
		/// anything was removed.
		/// </summary>
		private static Boolean ForceVolProjSched(this SegmentViewModel segment, Boolean useProjNStead, Double segVol2SolveFor)
		{
			Boolean ok = false;
			Double vol = 0;
			Double curVol;
			Int32 segIndex = -1;
			// If the target is never exceeded, segIndex stays -1 and nothing is removed.
			for (Int32 a = 0; a < segment.ScheduledSegmentList.Count; a++)
			{
				curVol = vol + segment.ScheduledSegmentList[a].ProductValue;
				if (curVol > segVol2SolveFor)
				{
					if (a > 0 && Math.Abs(vol - segVol2SolveFor) < Math.Abs(curVol - segVol2SolveFor))
					{
						segIndex = a;
					}
					else
					{
						segIndex = a + 1;
					}
					break;
				}
				vol = curVol;
			}

			// A cut at index 0, or at or past the end, removes nothing.
			if (segIndex > 0 && segIndex < segment.ScheduledSegmentList.Count)
			{
				Int32 delSegs = segment.ScheduledSegmentList.Count - segIndex;
				if (delSegs > 0)
				{
					for (Int32 d = 0; d < delSegs; d++)
					{
						segment.DeleteScheduledSegment(segment.ScheduledSegmentList.Last());
					}
					ok = true;
				}
			}
			// After trimming, the segment ends one month after its last kept entry, takes that
			// entry's value as its end rate and is saved.
			if (ok)
			{
				ScheduledSegmentViewModel lastSeg = segment.ScheduledSegmentList.Last();
				segment.SetEndDate(lastSeg.ProductDate.AddMonths(1));
				segment.EndQ = lastSeg.ProductValue;
				segment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
			}
			return true;
		}

		/// <summary>
		/// Volume of an Arps segment between two dates. Without projection precedence, the stretch
		/// before Sop is integrated from the curve, the stretch up to Eop comes from actual product
		/// volumes, and the rest is integrated from the rate advanced to where history ends. With
		/// precedence, the whole interval is integrated from the curve.
		/// </summary>
		private static Double Find_SegRes(this ForecastProductViewModel product, DateTime endDate, DateTime startDate, Double Qi, Double Qt,
			Double bFact, Double decl, Boolean convUnits, Double convFact, DateTime segInitDate, Double dMin)
		{
			Double totalVol = 0;
			Double a = 0;
			Double b = 0;
			Double c = 0;

			DateTime d = startDate;
			Double finalVol = 0;

			Double d1 = 0;
			Double r = 0;

			Boolean projPrecedence = product.ProjHasPrecedence;

			// Either date left at its default returns 0.
			if (startDate == CurrentUser.DefaultDate || endDate == CurrentUser.DefaultDate)
			{
				return finalVol;
			}

			// The Arps parameters may be adjusted by ref here before any volume is computed.
			GraphUtil.ValidateArpsParams(ref decl, ref bFact, ref dMin);

			// Rates are divided by convFact unless convUnits is set; every caller in this file
			// passes 1. A zero Qi forces both rates to zero.
			if (convUnits)
			{
				a = Qi;
				b = Qt;
			}
			else if (Qi == 0)
			{
				a = 0;
				b = 0;
			}
			else
			{
				a = Qi / convFact;
				b = Qt / convFact;
			}

			Double initNor;
			Double initDecl;
			Double initBfact;
			// When segInitDate is set, advancing the rate starts from the original parameters at
			// that date; the callers here pass the start date.
			if (segInitDate != CurrentUser.DefaultDate)
			{
				initDecl = decl;
				initBfact = bFact;
				initNor = a;
			}
			else
			{
				initDecl = 0;
				initBfact = 0;
				initNor = 0;
			}

			// Called with nextStart equal to origStartDate, so it only sets startDate and leaves
			// the rate as it is.
			AdvanceQinD(startDate, d, ref startDate, segInitDate, initNor, initDecl, initBfact, ref dMin, ref decl, ref bFact, ref a, ref c);

			// The part before Sop is integrated from the curve, and the rate is then advanced to
			// the end of that part.
			if (startDate < product.Sop && !projPrecedence)
			{
				DateTime endDate1;

				if (endDate < product.Sop)
				{
					endDate1 = endDate;
				}
				else
				{
					endDate1 = product.Sop;
				}


				if (segInitDate != CurrentUser.DefaultDate)
				{
					ParametricFunctions.GetArpsQt(endDate1, segInitDate, initNor, initDecl, bFact, dMin, ref c);
				}
				else
				{
					ParametricFunctions.GetArpsQt(endDate1, startDate, a, decl, bFact, dMin, ref c);
				}

				ParametricFunctions.GetArpsVol(startDate, endDate1, a, c, decl, bFact, dMin, ref finalVol);

				AdvanceQinD(endDate1, d, ref startDate, segInitDate, initNor, initDecl, initBfact, ref dMin, ref decl, ref bFact,
					ref a, ref c);
			}

			// Between the current start and Eop, actual product volume is used; if history reaches
			// endDate, the start jumps there, otherwise the rate is advanced to Eop.
			if (startDate < product.Eop && !projPrecedence)
			{
				if (product.Eop >= endDate)
				{
					ProductsUtil.GetVolume(product, SpecialDatesEnum.SpecifiedDate, SpecialDatesEnum.SpecifiedDate,
						startDate, endDate, false, ref d1);
					startDate = endDate;
				}
				else
				{
					ProductsUtil.GetVolume(product, SpecialDatesEnum.SpecifiedDate, SpecialDatesEnum.SpecifiedDate,
						startDate, product.Eop, false, ref d1);
					AdvanceQinD(product.Eop, d, ref startDate, segInitDate, initNor, initDecl, initBfact, ref dMin, ref decl, ref bFact,
						ref a, ref c);
				}
			}
			else
			{
				d1 = 0;
			}

			// r adds up the curve volume before Sop and the historical volume.
			r = r + finalVol + d1;

			if (startDate >= endDate)
			{
				return r;
			}

			// The remaining stretch after history uses the advanced rate and decline, with the end
			// rate scaled the same way.
			ParametricFunctions.GetArpsVol(startDate, endDate, a, b, decl, bFact, dMin, ref totalVol);

			totalVol = totalVol + r;

			return totalVol;
		}

		/// <summary>
		/// Given initial segment parameters, return rate at a specified date. 
		/// </summary>
		/// <param name="nextStart">Advance to QinD at this time.</param>
		/// <param name="origStartDate">Start time of the original panel.</param>
		/// <param name="startDate"></param>
		/// <param name="segInitDate"></param>
		/// <param name="segInitQi"></param>
		/// <param name="segInitDecl"></param>
		/// <param name="segInitBFact"></param>
		/// <param name="dMin"></param>
		/// <param name="decl"></param>
		/// <param name="bFact"></param>
		/// <param name="Qi_norm"></param>
		/// <param name="testQt"></param>
		private static void AdvanceQinD(DateTime nextStart, DateTime origStartDate, ref DateTime startDate,
			DateTime segInitDate, Double segInitQi, Double segInitDecl, Double segInitBFact,
			ref Double dMin, ref Double decl, ref Double bFact, ref Double Qi_norm, ref Double testQt)
		{
			// temp receives the rate at nextStart and is assigned to Qi_norm only when the date
			// advances.
			Double temp = 0;

			// Only a later date changes the rate. For a non-exponential curve with nonzero
			// decline, the instantaneous decline at that date is also recomputed from the rate
			// taken without the minimum decline.
			if (nextStart > origStartDate)
			{
				DateTime testDate = nextStart;
				if (segInitDate != CurrentUser.DefaultDate)
				{
					ParametricFunctions.GetArpsQt(testDate, segInitDate, segInitQi, segInitDecl, segInitBFact, dMin, ref temp);

					if (!GraphUtil.IsExponential(segInitBFact) && segInitDecl != 0)
					{
						ParametricFunctions.GetArpsQt(testDate, segInitDate, segInitQi, segInitDecl, segInitBFact, 0, ref testQt);
						ParametricFunctions.GetArpsIDecl(testQt, segInitDecl, segInitQi, segInitBFact, ref decl);
					}
				}
				else
				{
					ParametricFunctions.GetArpsQt(testDate, startDate, Qi_norm, decl, bFact, dMin, ref temp);
					if (!GraphUtil.IsExponential(bFact) && decl != 0)
					{
						ParametricFunctions.GetArpsQt(testDate, startDate, Qi_norm, decl, bFact, 0, ref testQt);
						ParametricFunctions.GetArpsIDecl(testQt, decl, Qi_norm, bFact, ref decl);
					}
				}

				// Once the decline crosses dMin (below it for positive b, above it for negative
				// b), the curve switches to exponential at dMin.
				if ((bFact > 0 && (dMin > decl)) || (bFact < 0 && (dMin < decl)))
				{
					decl = dMin;
					bFact = 0;
				}
				Qi_norm = temp;
			}

			// startDate is always moved to nextStart, even when the rate was not advanced.
			startDate = nextStart;
		}
	}
}
