/*
 * Turns a graph's list of start and end rules into concrete x-axis limits, and keeps that list in
 * step with the graph's fixed rate/time or rate/cum settings. ValidateStartEndRules,
 * UpdateRCFixedUnitsRule and UpdateRTFixedUnitsRule add, change or remove entries of
 * GraphData.GraphStartEndList on the shared GraphViewModel, and mark each touched entry with
 * Insert or Change status. EvaluateRules evaluates start rules before end rules, because end rules
 * such as FixedNumberOfYears are counted from the chosen start year, and then writes the earliest
 * start and the span to the latest end into BuildGraphOptions. Each single-rule evaluator clears
 * and fills a StartEndRuleOutputStruc, and the offset helpers, DateToXCum and
 * ValidateRuleValueYear turn case dates, production dates and cumulative volumes into years or cum
 * values.
 */
namespace PRIVARA.Graphics
{
    using PRIVARA.ViewModels.Classes;
    using ViewModels;

    using global::PRIVARA.PhdSql.Tables.CurrentCase;
    using global::PRIVARA.PHD.EcoEngine;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::PRIVARA.Common;
    using global::PRIVARA.PhdSql.Tables;

    /// <summary>
    /// This class is tightly tied to the GraphViewModel class (has a reference to the class, at least), and is for evaluating start and end values of plots
    /// </summary>
    public class GraphStartEndCls
    {
        /// <summary>
        /// The graph whose rule list and settings every method reads and edits; the class holds no
        /// other state, so all calls on an instance work directly on that graph's list.
        /// </summary>
        private readonly GraphViewModel _graph;

        /// <summary>
        /// The reference is stored without a null check, so a null graph only shows up as an
        /// exception in the first method that reads GraphData.
        /// </summary>
        public GraphStartEndCls(GraphViewModel graphClass)
        {
            _graph = graphClass;
        }

        /// <summary>
        /// Validate that the startEndRules are set
        /// </summary>
        public bool ValidateStartEndRules()
        {
            var modified = false;

            // Only a list with zero or one entry is filled in; with two or more entries nothing is
            // changed. A single existing entry may be a start or an end, so the missing side can
            // still be added below.
            if (_graph.GraphData.GraphStartEndList.Count < 2)
            {
                // A result of -1 marks a missing start rule; the bounds check folds any other
                // out-of-range index into that same value.
                var graphStartRuleIdx = _graph.GraphData.GraphStartEndList.FindIndex(x => x.GraphStartOrEnd == GraphStartOrEndEnum.Start);

                if ((graphStartRuleIdx < 0) || (graphStartRuleIdx >= _graph.GraphData.GraphStartEndList.Count))
                {
                    graphStartRuleIdx = -1;
                }

                // Same lookup for the end side, with -1 meaning no end rule yet.
                var graphEndRuleIdx = _graph.GraphData.GraphStartEndList.FindIndex(x => x.GraphStartOrEnd == GraphStartOrEndEnum.End);

                if ((graphEndRuleIdx < 0) || (graphEndRuleIdx >= _graph.GraphData.GraphStartEndList.Count))
                {
                    graphEndRuleIdx = -1;
                }

                // For rate/time and rate/cum styles, the stored RTStartYear and RTNumberYears
                // become rules only when the start year is later than CurrentUser.DefaultDate.Year
                // and at least one year is shown. Example: RTStartYear 2015 with RTNumberYears 10
                // gives a HardDate start of 2015 and a FixedNumberOfYears end of 10, provided 2015
                // passes the year test.
                if ((_graph.GraphStyle == GraphStyleEnum.rateTime) || (_graph.GraphStyle == GraphStyleEnum.rateCum))
                {
                    if ((_graph.GraphData.RTStartYear > CurrentUser.DefaultDate.Year) &&
                        (_graph.GraphData.RTNumberYears >= 1))
                    {
                        if (graphStartRuleIdx == -1)
                        {
                            // New entries are linked to the graph through ParentId and tagged
                            // RecordStatus.Insert.
                            var tempStartEndStruc = new GraphStartEndStruc
                            {
                                ParentId = _graph.GraphData.GraphId,
                                GraphStartEndRule = GraphStartEndRuleEnum.HardDate,
                                GraphRuleOffset = _graph.GraphData.RTStartYear,
                                GraphStartOrEnd = GraphStartOrEndEnum.Start,
                                Status = RecordStatus.Insert,
                            };

                            _graph.GraphData.GraphStartEndList.Add(tempStartEndStruc);
                            modified = true;
                        }

                        if (graphEndRuleIdx == -1)
                        {
                            // Clear runs before the fields are set, so every field not assigned
                            // here holds whatever Clear resets it to.
                            var tempStartEndStruc = new GraphStartEndStruc();
                            tempStartEndStruc.Clear();
                            tempStartEndStruc.ParentId = _graph.GraphData.GraphId;
                            tempStartEndStruc.GraphStartEndRule = GraphStartEndRuleEnum.FixedNumberOfYears;
                            tempStartEndStruc.GraphRuleOffset = _graph.GraphData.RTNumberYears;
                            tempStartEndStruc.GraphStartOrEnd = GraphStartOrEndEnum.End;
                            tempStartEndStruc.Status = RecordStatus.Insert;
                            _graph.GraphData.GraphStartEndList.Add(tempStartEndStruc);
                            modified = true;
                        }
                    }
                }
                else if ((_graph.GraphStyle == GraphStyleEnum.rateCum) &&
                         (_graph.GraphData.RCXMin >= 0) &&
                         (_graph.GraphData.RCXMax > _graph.GraphData.RCXMin))
                {
                    if (graphStartRuleIdx == -1)
                    {
                        var tempStartEndStruc = new GraphStartEndStruc
                        {
                            ParentId = _graph.GraphData.GraphId,
                            GraphStartEndRule = GraphStartEndRuleEnum.FixedCumValue,
                            GraphRuleOffset = _graph.GraphData.RCXMin,
                            GraphStartOrEnd = GraphStartOrEndEnum.Start,
                            Status = RecordStatus.Insert,
                        };

                        _graph.GraphData.GraphStartEndList.Add(tempStartEndStruc);
                        modified = true;
                    }

                    if (graphEndRuleIdx == -1)
                    {
                        var tempStartEndStruc = new GraphStartEndStruc();
                        tempStartEndStruc.Clear();
                        tempStartEndStruc.ParentId = _graph.GraphData.GraphId;
                        tempStartEndStruc.GraphStartEndRule = GraphStartEndRuleEnum.FixedCumValue;
                        tempStartEndStruc.GraphRuleOffset = _graph.GraphData.RCXMax;
                        tempStartEndStruc.GraphStartOrEnd = GraphStartOrEndEnum.End;
                        tempStartEndStruc.Status = RecordStatus.Insert;
                        _graph.GraphData.GraphStartEndList.Add(tempStartEndStruc);
                        modified = true;
                    }
                }

                // Added rules are pushed to the current case's graph definition only when that
                // definition is not itself marked Insert. If GetCurrentCaseClassData returns null,
                // the null-conditional call skips the push.
                if (modified)
                {
                    if (_graph.GraphData.GraphDefinitionData.Status != RecordStatus.Insert)
                    {
                        var currentCaseData = _graph.CaseData.GetCurrentCaseClassData();

                        currentCaseData?.Graph.setStartEnd(_graph.GraphData.GraphDefinitionData);
                    }
                }
            }

            // Returns true on every path, whether or not rules were added, so the result says
            // nothing about changes.
            return true;
        }

        /// <summary> Updates the chart's start/end rules for specified (rate/cum) units, only if such rules are already defined. </summary>
        /// <remarks>
        /// Chart updates never insert new start/end rules unless no other start/end rules are currently defined, and
        /// never change rules unless the rules are rate/cum -- if the rules are defined in any other units (years,
        /// percent, etc) then they are left alone.  In addition, never delete rules, except that we do remove existing
        /// start/end rules for rate/cum, which will ignore these this unit change.
        /// </remarks>
        public bool UpdateRCFixedUnitsRule(double RCXMin, double RCXMax, bool insertRuleIfNoneExists, bool deleteNonFixedRules = false)
        {
            // If fit to window is true, no fixed unit changes are made outside of creation.
            if (_graph.GraphData.FitToWindow)
            {
                // With FitToWindow set, the method returns true at once and leaves every rule as
                // it is, with no updates and no insertions.
                return true;
            }

            // seenStart and seenEnd record whether a start or an end entry of any rule type
            // exists, not only FixedCumValue ones. They decide whether rules are inserted
            // afterwards and form the return value.
            var seenStart = false;
            var seenEnd = false;
            // Walking from the last index down means RemoveAt only shifts entries that have
            // already been visited.
            for (var i = _graph.GraphData.GraphStartEndList.Count - 1; i >= 0; --i)
            {
                if (i < 0 || _graph.GraphData.GraphStartEndList.Count <= i)
                {
                    break;
                }

                if (_graph.GraphData.GraphStartEndList[i].GraphStartOrEnd == GraphStartOrEndEnum.Start)
                {
                    seenStart = true;
                    // A FixedCumValue start is rewritten only when its offset differs from RCXMin
                    // by Utils.NumberNotEquals. Start rules of other types are kept unchanged, and
                    // no start rule is removed here.
                    if ((_graph.GraphData.GraphStartEndList[i].GraphStartEndRule == GraphStartEndRuleEnum.FixedCumValue) &&
                        Utils.NumberNotEquals(_graph.GraphData.GraphStartEndList[i].GraphRuleOffset, RCXMin))
                    {
                        var tempStartEndStruc = _graph.GraphData.GraphStartEndList[i];
                        // On a logarithmic x axis the stored offset is the base-10 log of RCXMin
                        // divided by 1000 to the power GraphXUnits. Example: RCXMin 5000 with
                        // GraphXUnits 1 gives 5000 / 1000 = 5, stored as log10(5) ≈ 0.699; with
                        // GraphXUnits 0 it is log10(5000) ≈ 3.699.
                        if (_graph.IsXAxisLog())
                        {
                             var RCXOfset = RCXMin / Math.Pow(1000, _graph.GraphXUnits);

                            tempStartEndStruc.GraphRuleOffset = Math.Log10(RCXOfset);
                        }
                        else
                        {
                             tempStartEndStruc.GraphRuleOffset = RCXMin;
                         }
                        // The entry is read, changed, marked Change and written back at the same
                        // index.
                        tempStartEndStruc.Status = RecordStatus.Change;
                        _graph.GraphData.GraphStartEndList[i] = tempStartEndStruc;
                    }
                }
                else if (_graph.GraphData.GraphStartEndList[i].GraphStartOrEnd == GraphStartOrEndEnum.End)
                {
                    seenEnd = true;
                    // An end offset takes RCXMax as given, with no log conversion.
                    if ((_graph.GraphData.GraphStartEndList[i].GraphStartEndRule == GraphStartEndRuleEnum.FixedCumValue) &&
                        Utils.NumberNotEquals(_graph.GraphData.GraphStartEndList[i].GraphRuleOffset, RCXMax))
                    {
                        var tempStartEndStruc = _graph.GraphData.GraphStartEndList[i];
                        tempStartEndStruc.GraphRuleOffset = RCXMax;
                        tempStartEndStruc.Status = RecordStatus.Change;
                        _graph.GraphData.GraphStartEndList[i] = tempStartEndStruc;

                    }
                    else if (deleteNonFixedRules &&
                        (_graph.GraphData.GraphStartEndList[i].GraphStartEndRule != GraphStartEndRuleEnum.FixedCumValue)) 
                    {
                        _graph.GraphData.GraphStartEndList.RemoveAt(i);
                    }
                }
                else
                {
                    // Entries that are neither Start nor End are dropped whatever the flags say.
                    _graph.GraphData.GraphStartEndList.RemoveAt(i);
                }
            }

            // A FixedCumValue start at RCXMin, with id 0 and status Insert, is added only when the
            // caller allows it and no start entry of any type was found.
            if (!seenStart & insertRuleIfNoneExists)
            {
                var tempStartEndStruc = new GraphStartEndStruc();
                tempStartEndStruc.GraphRuleOffset = RCXMin;
                tempStartEndStruc.GraphStartEndId = 0;
                tempStartEndStruc.GraphStartEndRule = GraphStartEndRuleEnum.FixedCumValue;
                tempStartEndStruc.GraphStartOrEnd = GraphStartOrEndEnum.Start;
                tempStartEndStruc.ParentId = _graph.GraphId;
                tempStartEndStruc.Status = RecordStatus.Insert;
                _graph.GraphData.GraphStartEndList.Add(tempStartEndStruc);
                seenStart = true;
            }

            // The end side follows the same rule, using RCXMax.
            if (!seenEnd & insertRuleIfNoneExists)
            {
                var tempStartEndStruc = new GraphStartEndStruc();
                tempStartEndStruc.GraphRuleOffset = RCXMax;
                tempStartEndStruc.GraphStartEndId = 0;
                tempStartEndStruc.GraphStartEndRule = GraphStartEndRuleEnum.FixedCumValue;
                tempStartEndStruc.GraphStartOrEnd = GraphStartOrEndEnum.End;
                tempStartEndStruc.ParentId = _graph.GraphId;
                tempStartEndStruc.Status = RecordStatus.Insert;
                _graph.GraphData.GraphStartEndList.Add(tempStartEndStruc);
                seenEnd = true;
            }

            // Returns false only when neither a start nor an end entry exists after the pass,
            // which needs insertRuleIfNoneExists to be false.
            return seenStart || seenEnd;
        }

        /// <summary> Updates the chart's start/end rules for specified (rate/time) units, only if such rules are already defined. </summary>
        /// <remarks>
        /// Chart updates never insert new start/end rules unless no other start/end rules are currently defined, and
        /// never change rules unless the rules are rate/time -- if the rules are defined in any other units (years,
        /// percent, etc) then they are left alone.  In addition, never delete rules, except that we do remove existing
        /// start/end rules for rate/time, which will ignore these this unit change.
        /// </remarks>
        public bool UpdateRTFixedUnitsRule(int startYear, int numOfYears, bool insertRuleIfNoneExists, bool deleteNonFixedRules = false)
        {
            // If fit to window is true, no fixed unit changes are made outside of creation.
            if (_graph.GraphData.FitToWindow)
            {
                // As in the rate/cum version, FitToWindow returns true without touching the list.
                return true;
            }

            // seenStart and seenEnd track a HardDate start and a FixedNumberOfYears end. The
            // NonFixed flags are set for any start or end entry, including those fixed ones, and
            // decide whether a missing fixed rule may be added.
            var seenStart = false;
            var seenNonFixedStart = false;
            var seenEnd = false;
            var seenNonFixedEnd = false;

            // Reverse order keeps RemoveAt from skipping entries that have not been visited yet.
            for (var i = _graph.GraphData.GraphStartEndList.Count - 1; i >= 0; --i)
            {
                if (_graph.GraphData.GraphStartEndList[i].GraphStartOrEnd == GraphStartOrEndEnum.Start)
                {
                    seenNonFixedStart = true;
                }

                if (_graph.GraphData.GraphStartEndList[i].GraphStartOrEnd == GraphStartOrEndEnum.End)
                {
                    seenNonFixedEnd = true;
                }

                if ((_graph.GraphData.GraphStartEndList[i].GraphStartOrEnd == GraphStartOrEndEnum.Start) &&
                    (_graph.GraphData.GraphStartEndList[i].GraphStartEndRule == GraphStartEndRuleEnum.HardDate))
                {
                    seenStart = true;
                    // The HardDate offset holds a calendar year and is replaced only when it
                    // differs from startYear. Example: stored 2016 with startYear 2018 becomes
                    // 2018 with status Change.
                    if (Utils.NumberNotEquals(_graph.GraphData.GraphStartEndList[i].GraphRuleOffset, startYear))
                    {
                        var newStruc = _graph.GraphData.GraphStartEndList[i];
                        newStruc.GraphRuleOffset = startYear;
                        newStruc.Status = RecordStatus.Change;
                        _graph.GraphData.GraphStartEndList[i] = newStruc;
                    }
                }
                else if ((_graph.GraphData.GraphStartEndList[i].GraphStartOrEnd == GraphStartOrEndEnum.End) &&
                         (_graph.GraphData.GraphStartEndList[i].GraphStartEndRule == GraphStartEndRuleEnum.FixedNumberOfYears))
                {
                    seenEnd = true;
                    // The FixedNumberOfYears offset is a count of years and is replaced in the
                    // same way by numOfYears.
                    if (Utils.NumberNotEquals(_graph.GraphData.GraphStartEndList[i].GraphRuleOffset, numOfYears))
                    {
                        var newStruc = _graph.GraphData.GraphStartEndList[i];
                        newStruc.GraphRuleOffset = numOfYears;
                        newStruc.Status = RecordStatus.Change;
                        _graph.GraphData.GraphStartEndList[i] = newStruc;
                    }
                }
                else if (deleteNonFixedRules)
                {
                    _graph.GraphData.GraphStartEndList.RemoveAt(i);
                }
            }

            if (!seenStart)
            {
                // A HardDate start is added when the caller asks for it, or when no start entry of
                // any type was present. Example: a list holding only a ReportDate start, with
                // insertRuleIfNoneExists false, keeps its start side unchanged, while an empty
                // list gets both rules whatever the flag.
                if (insertRuleIfNoneExists || !seenNonFixedStart)
                {
                    var tempStartEndStruc = new GraphStartEndStruc();
                    tempStartEndStruc.GraphRuleOffset = startYear;
                    tempStartEndStruc.GraphStartEndId = 0;
                    tempStartEndStruc.GraphStartEndRule = GraphStartEndRuleEnum.HardDate;
                    tempStartEndStruc.GraphStartOrEnd = GraphStartOrEndEnum.Start;
                    tempStartEndStruc.ParentId = _graph.GraphId;
                    tempStartEndStruc.Status = RecordStatus.Insert;
                    _graph.GraphData.GraphStartEndList.Add(tempStartEndStruc);
                    seenStart = true;
                }
            }

            if (!seenEnd)
            {
                // The end side follows the same test, adding a FixedNumberOfYears end of
                // numOfYears.
                if (insertRuleIfNoneExists || !seenNonFixedEnd)
                {
                    var tempStartEndStruc = new GraphStartEndStruc();
                    tempStartEndStruc.GraphRuleOffset = numOfYears;
                    tempStartEndStruc.GraphStartEndId = 0;
                    tempStartEndStruc.GraphStartEndRule = GraphStartEndRuleEnum.FixedNumberOfYears;
                    tempStartEndStruc.GraphStartOrEnd = GraphStartOrEndEnum.End;
                    tempStartEndStruc.ParentId = _graph.GraphId;
                    tempStartEndStruc.Status = RecordStatus.Insert;
                    _graph.GraphData.GraphStartEndList.Add(tempStartEndStruc);
                    seenEnd = true;
                }
            }

            // An empty side always receives a rule, so false requires both sides to hold only
            // non-fixed rules with insertRuleIfNoneExists false.
            return seenStart || seenEnd;
        }

        # region Mainline

        /// <summary>
        /// Rate/time and rate/cum graphs both take the year path below. The start year is found
        /// first because FixedNumberOfYears end rules add their offset to it. Any failed evaluation
        /// returns false and leaves buildGraphOptions unchanged.
        /// </summary>
        public bool EvaluateRules(BuildGraphOptions buildGraphOptions)
        {
            if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                int minValue, maxValue;

                if (!EvaluateStartRulesRT(out minValue)) { return false; }
                if (!EvaluateEndRulesRT(minValue, out maxValue)) { return false; }

                buildGraphOptions.ForceXAxisValues = true;
                buildGraphOptions.RTStartYear      = minValue;
                // The options receive a start year and a span rather than an end year. Example:
                // earliest start 2017 and latest end 2023 give RTStartYear 2017 and
                // RTNumberOfYears 6.
                buildGraphOptions.RTNumberOfYears  = maxValue - minValue;
            }
            else if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                double minValue, maxValue;

                if (!EvaluateStartRulesRC(out minValue)) { return false; }
                if (!EvaluateEndRulesRC(out maxValue)) { return false; }

                buildGraphOptions.ForceXAxisValues = true;
                buildGraphOptions.RCMinX = minValue;
                buildGraphOptions.RCMaxX = maxValue;
            }

            // Graph styles outside the branches return true without setting any options.
            return true;
        }

        #endregion


        #region Start Rate Time Rules

        /// <summary>
        /// Evaluates every start entry as a year and takes the earliest successful one as minValue.
        /// minValue stays -1 whenever false is returned.
        /// </summary>
        private bool EvaluateStartRulesRT(out int minValue)
        {
            minValue = -1;
            var outList = new List<StartEndRuleOutputStruc>(10);
            var tempStartEndInd = new StartEndRuleOutputStruc();

            // A null list fails the whole evaluation. EvaluateEndRulesRT has no such check and is
            // only reached after this one passes.
            if (_graph.GraphData.GraphStartEndList == null) { return false; }

            var inScale = _graph.GraphData.GraphStartEndList.Where(s => s.GraphStartOrEnd == GraphStartOrEndEnum.Start).ToList();

            foreach (var t in inScale)
            {
                // Entries with rule None are skipped, and an entry becomes a candidate only when
                // its evaluator returns true.
                var rule = t.GraphStartEndRule;
                if (rule == GraphStartEndRuleEnum.None)
                    continue;
                if (EvaluateSingleStartRuleRT(rule, t.GraphRuleOffset, ref tempStartEndInd))
                    outList.Add(tempStartEndInd);
            }

            // When no start rule is usable, the fallback is the report date minus three years
            // (ReportDate with offset 3, negated inside the evaluator). If that also fails, the
            // whole start evaluation fails.
            if (outList.Count == 0)
            {
                var defaultRule = GraphStartEndRuleEnum.ReportDate;
                if (EvaluateSingleStartRuleRT(defaultRule, 3, ref tempStartEndInd))
                    outList.Add(tempStartEndInd);
                else
                    return false;
            }

            var foundOne = false;
            var lowestIdx = -1;
            var lowestValue = int.MaxValue;
            // Only successful Year-typed results compete, and strict less-than keeps the first of
            // equal years. Example: candidates 2019 and 2016 give minValue 2016.
            for (var i = 0; i < outList.Count; i++)
            {
                if (!outList[i].Success || outList[i].StartEndRuleResultType != StartEndRuleResultTypeEnum.Year)
                    continue;
                if (outList[i].RuleValueYear < lowestValue)
                {
                    foundOne = true;
                    lowestValue = outList[i].RuleValueYear;
                    lowestIdx = i;
                }
            }

            if (foundOne)
            {
                // minValue takes the lowest year and the candidate is flagged IsLowestOrHighest in
                // outList.
                minValue = lowestValue;
                tempStartEndInd = outList[lowestIdx];
                tempStartEndInd.IsLowestOrHighest = true;
                outList[lowestIdx] = tempStartEndInd;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills the output struct with a start year for one rule type. Offsets are years counted
        /// back from a reference date, so each date-based case passes -ruleOffset to the offset
        /// helpers. The result is true only when a year was set and passed ValidateRuleValueYear;
        /// Success can still be true on a false return when no production dates were found.
        /// </summary>
        public bool EvaluateSingleStartRuleRT(GraphStartEndRuleEnum theRule, double ruleOffset, ref StartEndRuleOutputStruc startEndRuleOutputStruc)
        {
            startEndRuleOutputStruc.Clear();
            startEndRuleOutputStruc.StartEndRuleResultType = StartEndRuleResultTypeEnum.Year;
            startEndRuleOutputStruc.GraphStartEndRule = theRule;
            startEndRuleOutputStruc.Success = true;
            var returnValue = false;

            switch (theRule)
            {
                case GraphStartEndRuleEnum.HardDate:
                    // For HardDate the offset is the year itself, rounded by Math.Round's default
                    // to-even rule, so 2020.5 becomes 2020; the date is January 1 of that year.
                    startEndRuleOutputStruc.RuleValueYear = (int)Math.Round(ruleOffset);
                    startEndRuleOutputStruc.RuleValueDate = new DateTime(startEndRuleOutputStruc.RuleValueYear, 1, 1);
                    returnValue = ValidateRuleValueYear(ref startEndRuleOutputStruc);
                    break;
                case GraphStartEndRuleEnum.ReportDate:
                    // Example: report date 2021-06-30 with offset 3 goes to AddYearOffset as -3,
                    // giving 2018-06-30 and year 2018.
                    AddYearOffset(ref startEndRuleOutputStruc, _graph.CaseData.ReportDate, -ruleOffset,
                        Properties.Resources.GraphStartEndRuleError_InvalidReportDate);
                    returnValue = ValidateRuleValueYear(ref startEndRuleOutputStruc);
                    break;
                case GraphStartEndRuleEnum.MajorSOP:
                    // MajorSOP uses the major phase product's Sop. When that date is not valid it
                    // falls back to minHistDate from GraphManager.GetProdDates, using the case's
                    // active scenario id for report output and GraphManager.ActiveScenario
                    // otherwise.
                    var prodInfo = _graph.MajorPhaseProduct;
                    if (prodInfo == null)
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_NoMajPhase;
                    }
                    else
                    {
                        var tempDate = prodInfo.Sop;
                        if (!GraphUtil.DateIsValid(tempDate))
                        {
                            ProdDates dates;
                            if (_graph.Output == GraphOutputMode.Report
                                ? GraphManager.GetProdDates(_graph.CaseData,
                                    _graph.CaseData.ActiveScenario.CorpScenarioId, 0, prodInfo.ProductId, false, out dates, false)
                                : GraphManager.GetProdDates(_graph.CaseData, GraphManager.ActiveScenario, 0,
                                    prodInfo.ProductId, false, out dates, false))
                            {
                                tempDate = dates.minHistDate;
                            }
                            else
                            {
                                // Without production dates the switch exits with false, so this
                                // rule is not a candidate.
                                break;
                            }
                        }

                        // On a monthly x axis the offset counts whole years; otherwise it counts
                        // days. Example: Sop 2020-03-01 with offset 30 in day mode gives
                        // 2020-01-31 and year 2020.
                        if (XAxisLimitsViewModel.Instance.XAxisIsMonthly)
                        {
                            AddYearOffset(ref startEndRuleOutputStruc, tempDate, -ruleOffset,
                                Properties.Resources.GraphStartEndRuleError_NoSOP);
                        }
                        else
                        {
                            AddDayOffset(ref startEndRuleOutputStruc, tempDate, -ruleOffset,
                                Properties.Resources.GraphStartEndRuleError_NoSOP);
                        }

                        returnValue = ValidateRuleValueYear(ref startEndRuleOutputStruc);
                    }
                    break;
                case GraphStartEndRuleEnum.MinorSOP:
                    // MinorSOP looks up the product for the case's MinorPhaseId and uses its Sop
                    // with no production-date fallback. An invalid Sop leaves Success false with
                    // the NoSOP message.
                    var secondaryPhase = _graph.GetForecastProductById(_graph.CaseData.MinorPhaseId);
                    if (secondaryPhase == null)
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_NoMinorPhase;
                    }
                    else
                    {
                        AddYearOffset(ref startEndRuleOutputStruc, secondaryPhase.Sop, -ruleOffset,
                            Properties.Resources.GraphStartEndRuleError_NoSOP);
                        returnValue = ValidateRuleValueYear(ref startEndRuleOutputStruc);
                    }
                    break;
                case GraphStartEndRuleEnum.CaseStartDate:
                    // CaseStartDate counts the offset in years back from the case start date.
                    AddYearOffset(ref startEndRuleOutputStruc, _graph.CaseData.StartDate, -ruleOffset,
                        Properties.Resources.GraphStartEndRuleError_InvalidCaseStartDate);
                    returnValue = ValidateRuleValueYear(ref startEndRuleOutputStruc);
                    break;
                default:
                    // Any other rule type, including end-only types, fails with the invalid-year
                    // message.
                    returnValue = false;
                    startEndRuleOutputStruc.Success = false;
                    startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_InvalidYear;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Mirrors AddYearOffset with the sign reversed: offset 2 on 2020-05-01 gives 2018-05-01
        /// and year 2018. An invalid date sets Success false with the caller's error text and
        /// leaves year and date as they were.
        /// </summary>
        private void SubtractYearOffset(ref StartEndRuleOutputStruc startEndRuleOutputStruc, DateTime theDate, double ruleOffset, string errorStr)
        {
            if (!GraphUtil.DateIsValid(theDate))
            {
                startEndRuleOutputStruc.Success = false;
                startEndRuleOutputStruc.ErrorStr = errorStr;
                return;
            }

            var tempOffset = (int)Math.Round(ruleOffset);
            startEndRuleOutputStruc.RuleValueDate = theDate.AddYears(-tempOffset);
            startEndRuleOutputStruc.RuleValueYear = theDate.Year - tempOffset;
        }

        /// <summary>
        /// Supplies the major phase product drawn on the x axis and whether projection takes
        /// precedence for it. The precedence flag is computed only for a GraphProductViewModel and
        /// stays false otherwise. A missing product fails with the x-axis product error.
        /// </summary>
        private bool GetXAxisProduct(ref StartEndRuleOutputStruc startEndRuleOutputStruc, out ForecastProductViewModel xAxisProdInfo, out bool xAxisPlottingProjPrecedence)
        {
            xAxisPlottingProjPrecedence = false;
            xAxisProdInfo = _graph.MajorPhaseProduct;
            if (xAxisProdInfo == null)
            {
                startEndRuleOutputStruc.Success = false;
                startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_xAxisProductInfo;
                return false;
            }

            if (xAxisProdInfo is GraphProductViewModel)
            {
                xAxisPlottingProjPrecedence = GraphManager.ProjectionDrawXAxisPrecedence((GraphProductViewModel)xAxisProdInfo, xAxisProdInfo);
            }

            return true;
        }

        /// <summary>
        /// Accepts a year only when it is strictly later than CurrentUser.DefaultDate.Year; an
        /// equal or earlier year fails with the invalid-year message. Success is not consulted, so
        /// a struct already failed by an offset helper is judged on the year it still holds, and
        /// its earlier error text is replaced only if that year fails.
        /// </summary>
        private bool ValidateRuleValueYear(ref StartEndRuleOutputStruc startEndRuleOutputStruc)
        {
            if (startEndRuleOutputStruc.RuleValueYear > CurrentUser.DefaultDate.Year)
            {
                return true;
            }

            startEndRuleOutputStruc.Success = false;
            startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_InvalidYear;
            return false;
        }
        #endregion

        #region Start Rate Cum Rules

        /// <summary>
        /// Rate/cum counterpart of the start pass: each start entry is evaluated as a cumulative
        /// volume, and the smallest successful value becomes minValue. There is no default rule, so
        /// a list with no evaluable start entry returns false with minValue -1.
        /// </summary>
        private bool EvaluateStartRulesRC(out double minValue)
        {
            minValue = -1;
            var outList = new List<StartEndRuleOutputStruc>(10);
            var tempStartEndInd = new StartEndRuleOutputStruc();

            for (int i = 0; i < _graph.GraphData.GraphStartEndList.Count; i++)
            {
                if (_graph.GraphData.GraphStartEndList[i].GraphStartOrEnd != GraphStartOrEndEnum.Start)
                {
                    continue;
                }
                GraphStartEndRuleEnum theRule;
                // Reading the rule is wrapped in try/catch; any exception turns the entry into
                // None, and it is then skipped.
                try
                {
                    theRule = _graph.GraphData.GraphStartEndList[i].GraphStartEndRule;
                }
                catch
                {
                    theRule = GraphStartEndRuleEnum.None;
                }
                if (theRule == GraphStartEndRuleEnum.None)
                {
                    continue;
                }
                if (EvaluateSingleStartRuleRC(theRule, _graph.GraphData.GraphStartEndList[i].GraphRuleOffset, ref tempStartEndInd))
                {
                    outList.Add(tempStartEndInd);
                }
            }

            var foundOne = false;
            var lowestIdx = -1;
            // The search starts from Int32.MaxValue held as a double. Only successful Cum-typed
            // results count, and strict less-than keeps the first of equal values.
            double lowestValue = Int32.MaxValue;
            for (var i = 0; i < outList.Count; i++)
            {
                if (outList[i].Success &&
                    outList[i].StartEndRuleResultType == (int)StartEndRuleResultTypeEnum.Cum)
                {
                    if (outList[i].RuleValueCum < lowestValue)
                    {
                        foundOne = true;
                        lowestValue = outList[i].RuleValueCum;
                        lowestIdx = i;
                    }
                }
            }

            if (foundOne)
            {
                minValue = lowestValue;
                tempStartEndInd = outList[lowestIdx];
                tempStartEndInd.IsLowestOrHighest = true;
                outList[lowestIdx] = tempStartEndInd;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts one start rule into a cumulative x value. Date-based rules take the major phase
        /// cum at that date and lower it by ruleOffset percent through DateToXCum; FixedCumValue
        /// uses the offset directly.
        /// </summary>
        public bool EvaluateSingleStartRuleRC(GraphStartEndRuleEnum theRule, double ruleOffset, ref StartEndRuleOutputStruc startEndRuleOutputStruc)
        {
            startEndRuleOutputStruc.Clear();
            startEndRuleOutputStruc.StartEndRuleResultType = StartEndRuleResultTypeEnum.Cum;
            startEndRuleOutputStruc.GraphStartEndRule = theRule;
            var returnValue = false;
            startEndRuleOutputStruc.Success = true;

            switch (theRule)
            {
                case GraphStartEndRuleEnum.FixedCumValue:
                    // A negative fixed value is clamped to zero, so -50 becomes 0.
                    if (ruleOffset < 0)
                    {
                        ruleOffset = 0;
                    }
                    startEndRuleOutputStruc.RuleValueCum = ruleOffset;
                    returnValue = true;
                    break;
                case GraphStartEndRuleEnum.CaseStartDate:
                    // Checking the date here gives the case-start-date error text instead of the
                    // generic message DateToXCum would set.
                    if (!GraphUtil.DateIsValid(_graph.CaseData.StartDate))
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr =
                            Properties.Resources.GraphStartEndRuleError_InvalidCaseStartDate;
                        return false;
                    }
                    returnValue = DateToXCum(_graph.CaseData.StartDate, ruleOffset,
                        StartEndRuleOffsetTypeEnum.Percent, StartEndRuleOffsetSignEnum.SubtractOffset,
                        ref startEndRuleOutputStruc);
                    break;
                case GraphStartEndRuleEnum.ReportDate:
                    if (!GraphUtil.DateIsValid(_graph.CaseData.ReportDate))
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr =
                            Properties.Resources.GraphStartEndRuleError_InvalidReportDate;
                        return false;
                    }
                    returnValue = DateToXCum(_graph.CaseData.ReportDate, ruleOffset,
                        StartEndRuleOffsetTypeEnum.Percent, StartEndRuleOffsetSignEnum.SubtractOffset,
                        ref startEndRuleOutputStruc);
                    break;
                case GraphStartEndRuleEnum.EaliestSOP:
                    // EaliestSOP uses the date from GraphUtil.FindEarliestSOP for this graph as
                    // its reference.
                    var dt = GraphUtil.FindEarliestSOP(_graph);
                    if (!GraphUtil.DateIsValid(dt))
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_NoSOP;
                        return false;
                    }
                    returnValue = DateToXCum(dt, ruleOffset, StartEndRuleOffsetTypeEnum.Percent,
                        StartEndRuleOffsetSignEnum.SubtractOffset, ref startEndRuleOutputStruc);
                    break;
                default:
                    returnValue = false;
                    startEndRuleOutputStruc.Success = false;
                    startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_InvalidYear;
                    break;
            }

            // Any successful negative cum ends as zero, while failed results keep their value.
            if (startEndRuleOutputStruc.RuleValueCum < 0 && startEndRuleOutputStruc.Success)
            {
                startEndRuleOutputStruc.RuleValueCum = 0;
            }

            return returnValue;
        }

        /// <summary>
        /// Maps a date to a cumulative volume of the major phase product and then applies a volume
        /// or percent offset. GetCumVDateParametric writes the cum at theDate into tempEUR; a false
        /// return or a negative value fails with the invalid-date-for-cum message.
        /// </summary>
        private bool DateToXCum(DateTime theDate,
            double ruleOffset, StartEndRuleOffsetTypeEnum ruleOffsetType, StartEndRuleOffsetSignEnum offsetAddOrSub,
            ref StartEndRuleOutputStruc startEndRuleOutputStruc)
        {
            ForecastProductViewModel prodInfo;
            double tempEUR = 0;

            if (!GraphUtil.DateIsValid(theDate))
            {
                startEndRuleOutputStruc.Success = false;
                startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_InvalidDateForCum;
                return false;
            }

            prodInfo = _graph.MajorPhaseProduct;
            if (prodInfo == null)
            {
                startEndRuleOutputStruc.Success = false;
                startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_xAxisProductInfo;
                return false;
            }

            // Projection precedence is passed to the cum lookup and is false unless the product is
            // a GraphProductViewModel.
            var xAxisPlottingProjPrecedence = prodInfo is GraphProductViewModel
                ? GraphManager.ProjectionDrawXAxisPrecedence((GraphProductViewModel) prodInfo, prodInfo)
                : false;

            if (!ProductsUtil.GetCumVDateParametric(prodInfo, SpecialDatesEnum.SpecifiedDate, theDate,
                xAxisPlottingProjPrecedence, ref tempEUR) ||
                tempEUR < 0)
            {
                startEndRuleOutputStruc.Success = false;
                startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_InvalidDateForCum;
                return false;
            }

            switch (ruleOffsetType)
            {
                // Volume offsets shift the cum by a fixed amount: cum 1000 with offset 200 gives
                // 800 when subtracting and 1200 when adding.
                case StartEndRuleOffsetTypeEnum.Volume:
                    if (offsetAddOrSub == StartEndRuleOffsetSignEnum.SubtractOffset)
                    {
                        startEndRuleOutputStruc.RuleValueCum = tempEUR - ruleOffset;
                    }
                    if (offsetAddOrSub == StartEndRuleOffsetSignEnum.AddOffset)
                    {
                        startEndRuleOutputStruc.RuleValueCum = tempEUR + ruleOffset;
                    }
                    break;
                // Percent offsets scale the cum: 1000 with offset 10 gives 900 when subtracting
                // and 1100 when adding. 150 percent subtracted gives -500, which the clamp below
                // turns into 0. An unlisted offset type leaves RuleValueCum as it was.
                case StartEndRuleOffsetTypeEnum.Percent:
                    if (offsetAddOrSub == StartEndRuleOffsetSignEnum.SubtractOffset)
                    {
                        startEndRuleOutputStruc.RuleValueCum = tempEUR * (1 - (ruleOffset / 100));
                    } 
                    if (offsetAddOrSub == StartEndRuleOffsetSignEnum.AddOffset)
                    {
                        startEndRuleOutputStruc.RuleValueCum = tempEUR * (1 + (ruleOffset / 100));
                    } 
                    break;
            }

            if (startEndRuleOutputStruc.RuleValueCum < 0)
            {
                startEndRuleOutputStruc.RuleValueCum = 0;
            }

            return true;
        }



        #endregion

        #region End Rate Time Rules

        /// <summary>
        /// Evaluates every end entry as a year, using minValue (the start year chosen by
        /// EvaluateStartRulesRT), and takes the latest successful year as maxValue.
        /// </summary>
        private bool EvaluateEndRulesRT(int minValue, out int maxValue)
        {
            maxValue = -1;
            var outList = new List<StartEndRuleOutputStruc>(10);
            var tempStartEndInd = new StartEndRuleOutputStruc();

            var inScale = _graph.GraphData.GraphStartEndList.Where(s => s.GraphStartOrEnd == GraphStartOrEndEnum.End).ToList();

            for (var i = 0; i < inScale.Count; i++)
            {
                var rule = inScale[i].GraphStartEndRule;
                if (rule == GraphStartEndRuleEnum.None)
                    continue;
                if (EvaluateSingleEndRuleRT(rule, inScale[i].GraphRuleOffset, minValue, ref tempStartEndInd))
                    outList.Add(tempStartEndInd);
            }

            // When no end rule is usable, the fallback is FixedNumberOfYears with
            // GraphConst.DefaultGraphNumberYears counted from the start year. If that fails, the
            // whole end evaluation fails.
            if (outList.Count == 0)
            {
                var defaultRule = GraphStartEndRuleEnum.FixedNumberOfYears;
                if (EvaluateSingleEndRuleRT(defaultRule, GraphConst.DefaultGraphNumberYears, minValue, ref tempStartEndInd))
                    outList.Add(tempStartEndInd);
                else
                    return false;
            }

            var foundOne = false;
            var highestIdx = -1;
            var highestValue = Int32.MinValue;
            // FixedNumberOfYears can return true with Success false, so this Success check is what
            // drops it. Strict greater-than keeps the first of equal years. Example: candidates
            // 2030 and 2025 give maxValue 2030.
            for (var i = 0; i < outList.Count; i++)
            {
                if (outList[i].Success && outList[i].StartEndRuleResultType == StartEndRuleResultTypeEnum.Year)
                {
                    if (outList[i].RuleValueYear > highestValue)
                    {
                        foundOne = true;
                        highestIdx = i;
                        highestValue = outList[i].RuleValueYear;
                    }
                }
            }

            if (foundOne)
            {
                tempStartEndInd = outList[highestIdx];
                tempStartEndInd.IsLowestOrHighest = true;
                outList[highestIdx] = tempStartEndInd;
                maxValue = highestValue;
                return true;
            }

            return false;
        }

        /// <summary> Given a specified rule type/offset where end units is years, update the given output struc with the result. </summary>
        /// <remarks>
        /// Also handles specified units, which is basically just copying the offset value to the correct property,
        /// specifically RuleValueYear, where the general rule for Years outputs is that the date will be Dec 31 of the
        /// previous year, but in this case we just offset from graph start year. (Go figure?)
        /// </remarks>
        public bool EvaluateSingleEndRuleRT(GraphStartEndRuleEnum theRule, double ruleOffset, int graphStartYear, ref StartEndRuleOutputStruc startEndRuleOutputStruc)
        {
            // Unlike the start evaluator, offsets here count forward, so ruleOffset reaches
            // AddYearOffset unchanged.
            startEndRuleOutputStruc.Clear();
            startEndRuleOutputStruc.StartEndRuleResultType = StartEndRuleResultTypeEnum.Year;
            startEndRuleOutputStruc.GraphStartEndRule = theRule;
            var returnValue = false;
            startEndRuleOutputStruc.Success = true;

            switch (theRule)
            {
                case GraphStartEndRuleEnum.HardDate:
                    // For a HardDate end the year is the rounded offset and the date is the last
                    // second of that year, so 2030 gives 2030-12-31 23:59:59. The year test is
                    // done inline and uses the same strictly-later-than-default rule as
                    // ValidateRuleValueYear.
                    startEndRuleOutputStruc.RuleValueYear = (int)Math.Round(ruleOffset);
                    startEndRuleOutputStruc.RuleValueDate = new DateTime(startEndRuleOutputStruc.RuleValueYear + 1, 1, 1).AddSeconds(-1);
                    if (startEndRuleOutputStruc.RuleValueYear <= CurrentUser.DefaultDate.Year)
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_InvalidYear;
                    }
                    else
                    {
                        returnValue = true;
                    }
                    break;
                case GraphStartEndRuleEnum.ReportDate:
                    // Example: report date 2021-06-30 with offset 5 gives 2026-06-30 and year
                    // 2026.
                    AddYearOffset(ref startEndRuleOutputStruc, _graph.CaseData.ReportDate, ruleOffset,
                        Properties.Resources.GraphStartEndRuleError_InvalidReportDate);
                    returnValue = ValidateRuleValueYear(ref startEndRuleOutputStruc);
                    break;
                case GraphStartEndRuleEnum.MajorTechEur:
                    // MajorTechEur counts from the major product's MaxFormDate. It falls back to
                    // maxFormDate from GetProdDates, choosing the scenario the same way as
                    // MajorSOP; with no dates the result is false.
                    var majProd = _graph.MajorPhaseProduct;
                    if (majProd == null)
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_NoMajPhase;
                    }
                    else
                    {
                        var tempDate = majProd.MaxFormDate;
                        if (!GraphUtil.DateIsValid(tempDate))
                        {
                            ProdDates dates;
                            if (_graph.Output == GraphOutputMode.Report
                                ? GraphManager.GetProdDates(_graph.CaseData,
                                    _graph.CaseData.ActiveScenario.CorpScenarioId, 0, majProd.ProductId, false,
                                    out dates, false)
                                : GraphManager.GetProdDates(_graph.CaseData, GraphManager.ActiveScenario, 0,
                                    majProd.ProductId, false, out dates, false))
                            {
                                tempDate = dates.maxFormDate;
                            }
                            else
                            {
                                break;
                            }
                        }
                        AddYearOffset(ref startEndRuleOutputStruc, tempDate, ruleOffset,
                            Properties.Resources.GraphStartEndRuleError_NoEUR);
                        returnValue = ValidateRuleValueYear(ref startEndRuleOutputStruc);
                    }
                    break;
                case GraphStartEndRuleEnum.MinorTechEur:
                    // MinorTechEur uses the minor phase product's MaxFormDate directly, with no
                    // production-date fallback.
                    var minProd = _graph.GetForecastProductById(_graph.CaseData.MinorPhaseId);
                    if (minProd == null)
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_NoMinorPhase;
                    }
                    else
                    {
                        AddYearOffset(ref startEndRuleOutputStruc, minProd.MaxFormDate, ruleOffset,
                            Properties.Resources.GraphStartEndRuleError_NoEUR);
                        returnValue = ValidateRuleValueYear(ref startEndRuleOutputStruc);
                    }
                    break;
                case GraphStartEndRuleEnum.FixedNumberOfYears:
                    // FixedNumberOfYears adds the rounded offset to graphStartYear: start 2018
                    // with offset 5 gives 2023, dated January 1 2023. A year not later than the
                    // default year sets Success false while the method still returns true, and the
                    // caller's Success filter then rejects it.
                    startEndRuleOutputStruc.RuleValueYear = graphStartYear + (int)Math.Round(ruleOffset);
                    startEndRuleOutputStruc.RuleValueDate = new DateTime(startEndRuleOutputStruc.RuleValueYear, 1, 1);
                    if (startEndRuleOutputStruc.RuleValueYear <= CurrentUser.DefaultDate.Year)
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_InvalidYear;
                    }
                    returnValue = true;
                    break;
                default:
                    returnValue = false;
                    startEndRuleOutputStruc.Success = false;
                    startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_InvalidYear;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Rounds the offset to whole years and shifts theDate by it, and RuleValueYear becomes
        /// theDate.Year plus the offset. Example: 2019-02-28 with 1.4 gives 2020-02-28 and year
        /// 2020. AddYears turns 29 February into 28 February in non-leap years. An invalid date
        /// sets Success false with the caller's error text and leaves year and date unset by this
        /// call.
        /// </summary>
        private void AddYearOffset(ref StartEndRuleOutputStruc startEndRuleOutputStruc, DateTime theDate, double ruleOffset, string errorStr)
        {
            if (!GraphUtil.DateIsValid(theDate))
            {
                startEndRuleOutputStruc.Success = false;
                startEndRuleOutputStruc.ErrorStr = errorStr;
                return;
            }

            var tempOffset = (int)Math.Round(ruleOffset);
            startEndRuleOutputStruc.RuleValueDate = theDate.AddYears(tempOffset);
            startEndRuleOutputStruc.RuleValueYear = theDate.Year + tempOffset;
        }

        /// <summary>
        /// Same contract counted in days: the offset is rounded to whole days, and the year is read
        /// from the shifted date, so it can differ from theDate.Year when the shift crosses a year
        /// boundary. Example: 2021-01-10 with -15 gives 2020-12-26 and year 2020.
        /// </summary>
        private void AddDayOffset(ref StartEndRuleOutputStruc startEndRuleOutputStruc, DateTime theDate, double ruleOffset, string errorStr)
        {
            if (!GraphUtil.DateIsValid(theDate))
            {
                startEndRuleOutputStruc.Success = false;
                startEndRuleOutputStruc.ErrorStr = errorStr;
                return;
            }

            var tempOffset = (int)Math.Round(ruleOffset);
            startEndRuleOutputStruc.RuleValueDate = theDate.AddDays(tempOffset);
            startEndRuleOutputStruc.RuleValueYear = startEndRuleOutputStruc.RuleValueDate.Year;
        }


        #endregion


        #region End Rate Cum Rules

        /// <summary>
        /// Rate/cum end pass: each end entry becomes a cumulative value, and the largest successful
        /// Cum result becomes maxValue. There is no default rule, so a list with no evaluable end
        /// entry returns false and maxValue stays -1.
        /// </summary>
        private bool EvaluateEndRulesRC(out double maxValue)
        {
            maxValue = -1;
            var outPutStruc = new StartEndRuleOutputStruc();
            var outList = new List<StartEndRuleOutputStruc>(10);

            foreach (var graphStartEndStruc in _graph.GraphData.GraphStartEndList)
            {
                if (graphStartEndStruc.GraphStartOrEnd != GraphStartOrEndEnum.End)
                {
                    continue;
                }
                GraphStartEndRuleEnum theRule;
                // As in the start pass, an exception while reading the rule makes the entry None,
                // and it is skipped.
                try
                {
                    theRule = graphStartEndStruc.GraphStartEndRule;
                }
                catch
                {
                    theRule = GraphStartEndRuleEnum.None;
                }
                if (theRule == GraphStartEndRuleEnum.None)
                {
                    continue;
                }
                if (EvaluateSingleEndRuleRC(theRule, graphStartEndStruc.GraphRuleOffset, ref outPutStruc))
                {
                    outList.Add(outPutStruc);
                }
            }

            var foundOne = false;
            var highestIdx = -1;
            // Starting at Double.MinValue lets any successful value, zero included, win the first
            // comparison.
            var highestValue = Double.MinValue;
            for (var i = 0; i < outList.Count; i++)
            {
                if (outList[i].Success &&
                    outList[i].StartEndRuleResultType == (int)StartEndRuleResultTypeEnum.Cum)
                {
                    if (outList[i].RuleValueCum > highestValue)
                    {
                        foundOne = true;
                        highestIdx = i;
                        highestValue = outList[i].RuleValueCum;
                    }
                }
            }

            if (foundOne)
            {
                outPutStruc = outList[highestIdx];
                outPutStruc.IsLowestOrHighest = true;
                outList[highestIdx] = outPutStruc;
                maxValue = highestValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns one end rule into a cumulative value. Date-based rules raise the cum at their date
        /// by ruleOffset percent through DateToXCum; FixedCumValue uses the offset directly.
        /// </summary>
        public bool EvaluateSingleEndRuleRC(GraphStartEndRuleEnum theRule, double ruleOffset, ref StartEndRuleOutputStruc startEndRuleOutputStruc)
        {
            startEndRuleOutputStruc.Clear();
            startEndRuleOutputStruc.StartEndRuleResultType = StartEndRuleResultTypeEnum.Cum;
            startEndRuleOutputStruc.GraphStartEndRule = theRule;
            bool retValue;
            startEndRuleOutputStruc.Success = true;

            switch (theRule)
            {
                case GraphStartEndRuleEnum.FixedCumValue:
                    // A fixed value equal to GlobalConst.AUTOSCALE_UNITS is replaced through
                    // GraphManager.InitializeMaxRCCumVal, which receives the offset by ref. Other
                    // values pass through without the negative clamp that the start evaluator
                    // applies.
                    if (Utils.NumberEquals(ruleOffset, GlobalConst.AUTOSCALE_UNITS))
                    {
                        GraphManager.InitializeMaxRCCumVal(ref ruleOffset);
                    }
                    startEndRuleOutputStruc.RuleValueCum = ruleOffset;
                    retValue = true;
                    break;
                case GraphStartEndRuleEnum.LatestEOP:
                    // LatestEOP uses GraphUtil.FindLatestEOP as its date. Example: cum 2000 at
                    // that date with offset 25 gives 2500.
                    var dt = GraphUtil.FindLatestEOP(_graph);
                    if (!GraphUtil.DateIsValid(dt))
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_NoEOP;
                        return false;
                    }
                    retValue = DateToXCum(dt, ruleOffset, StartEndRuleOffsetTypeEnum.Percent,
                        StartEndRuleOffsetSignEnum.AddOffset, ref startEndRuleOutputStruc);
                    break;
                case GraphStartEndRuleEnum.ReportDate:
                    if (!GraphUtil.DateIsValid(_graph.CaseData.ReportDate))
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr =
                            Properties.Resources.GraphStartEndRuleError_InvalidReportDate;
                        return false;
                    }
                    retValue = DateToXCum(_graph.CaseData.ReportDate, ruleOffset,
                        StartEndRuleOffsetTypeEnum.Percent, StartEndRuleOffsetSignEnum.AddOffset,
                        ref startEndRuleOutputStruc);
                    break;
                case GraphStartEndRuleEnum.XAxisEUR:
                    ForecastProductViewModel prodInfo;
                    bool xAxisPlottingProjPrecedence;
                    // GetXAxisProduct has already set the failure fields; they are set again here
                    // with the same message.
                    if (!GetXAxisProduct(ref startEndRuleOutputStruc, out prodInfo, out xAxisPlottingProjPrecedence))
                    {
                        startEndRuleOutputStruc.Success = false;
                        startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_xAxisProductInfo;
                        return false;
                    }

                    // A negative OrigUlt gives a flat end cum of 1000; otherwise the ultimate is
                    // raised by the percent offset, so OrigUlt 500 with offset 20 gives 600. Both
                    // branches succeed.
                    if (prodInfo.OrigUlt < 0)
                    {
                        startEndRuleOutputStruc.RuleValueCum = 1000;
                        startEndRuleOutputStruc.Success = true;
                        retValue = true;
                    }
                    else
                    {
                        startEndRuleOutputStruc.RuleValueCum = prodInfo.OrigUlt * (1 + (ruleOffset / 100));
                        retValue = true;
                    }

                    retValue = true;
                    break;
                default:
                    retValue = false;
                    startEndRuleOutputStruc.Success = false;
                    startEndRuleOutputStruc.ErrorStr = Properties.Resources.GraphStartEndRuleError_InvalidYear;
                    break;
            }

            return retValue;
        }

        # endregion
    }
}
