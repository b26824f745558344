/*
 * Manages the chart's annotation layer and product set: a watermark note, end-point labels drawn
 * next to the last visible point of each product series, adding and removing products with their Y
 * axes and event handlers, and tracking the selected product, segment, deck index, case ids and
 * reference line. Each end-point label exists twice: as an EndPointLabelInfo entry in
 * EndPointLabels, which holds the matching keys and computed Bounds, and as a Text annotation in
 * NotesLayer.Annotations. The add and remove methods keep these two in step. DrawEndPointLabels
 * then places all labels in three passes: it clears the old bounds, positions each label, and
 * finally nudges overlapping labels apart. Products must be added through AddProduct and removed
 * through RemoveProduct or RemoveAllProducts, so that their PropertyChanged and collection
 * handlers are attached and later detached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using C1.WPF.Chart;
using C1.WPF.Chart.Annotation;
using PRIVARA.ViewModels;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Enums;
using Font = System.Drawing.Font;
using PRIVARA.ViewModels.Interfaces;
using System.Windows.Controls;
using C1.Chart.Annotation;

namespace BralaNor
{
    public partial class FlexChartControl : NotifiableDataViewModel
    {
        /// <summary>
        /// Describes the watermark as bold black text-only annotation data with X and Y of .5,
        /// centered alignment and a 144-point font; DrawWatermark takes this data and builds the
        /// visible note from it.
        /// </summary>
        private AnnotationData GetWatermarkData()
        {
            return new AnnotationData
            {
                Text = WatermarkText,
                TextColor = Colors.Black,
                Theme = AnnotationDataTheme.TextOnly,
                IsBold = true,
                X = .5,
                Y = .5,
                Alignment = TextAlignment.Center,
                FontSize = 144
            };
        }

        /// <summary>
        /// Updates the watermark text.
        /// </summary>
        /// <param name="data">The annotation data to display.</param>
        private void DrawWatermark(AnnotationData data)
        {
            // The view model is stored in _watermarkAnnotation so that DeleteWatermark can later
            // dispose it and find the chart annotation it owns.
            _watermarkAnnotation = new GraphNoteControlViewModel(this, data, true);
            // The factory defines the data template's visual tree; every GraphNoteControlWrapper
            // created from it gets the watermark view model as its DataContext.
            var factory = new FrameworkElementFactory(typeof(GraphNoteControlWrapper));
            factory.SetValue(FrameworkElement.DataContextProperty, _watermarkAnnotation);

            var template = new DataTemplate
            {
                VisualTree = factory
            };
            // Sealing freezes the template so it can't be altered after it is handed to the chart
            // annotation.
            template.Seal();

            // Wraps the template in a chart annotation anchored by its center at location (.5, .5)
            // with absolute attachment, using the note font and no stroke.
            var tmp = new C1.WPF.Chart.Annotation.Template
            {
                Position = C1.Chart.Annotation.AnnotationPosition.Center,
                Location = new Point(.5, .5),
                Attachment = C1.Chart.Annotation.AnnotationAttachment.Absolute,
                AnnoTemplate = template,
                Style = new ChartStyle
                {
                    StrokeThickness = 0,
                    FontSize = DefaultFontSize,
                    FontFamily = DefaultNoteFont
                }
            };

            // Linking the annotation back to the view model lets DeleteWatermark pass it to
            // DeleteNote after the field is cleared.
            _watermarkAnnotation.Annotation = tmp;
            // Inserting at index 0 puts the watermark ahead of every note already in the layer's
            // collection; an empty collection just takes it with Add.
            if (NotesLayer.Annotations.Any())
            {
                NotesLayer.Annotations.Insert(0, tmp);
            }
            else
            {
                NotesLayer.Annotations.Add(tmp);
            }

            // The refresh is queued at Render priority so it runs after the annotation has been
            // attached; the null check covers DeleteWatermark running before the queued callback
            // does.
            Chart.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                if (_watermarkAnnotation != null)
                {
                    _watermarkAnnotation.Refresh();
                }
            }));
        }

        /// <summary>
        /// Removes the watermark text.
        /// </summary>
        private void DeleteWatermark()
        {
            // The null check turns repeated calls into no-ops. The annotation reference is read
            // before the field is set to null, because afterwards nothing else points to it and
            // DeleteNote could not remove it from the layer.
            if (_watermarkAnnotation != null)
            {
                _watermarkAnnotation.Dispose();
                var tmp = _watermarkAnnotation.Annotation;
                _watermarkAnnotation = null;
                DeleteNote(tmp);
            }
        }

        /// <summary>
        /// Only products whose label flag is on and whose label text is non-empty are passed to
        /// UpdateEndPointLabel; labels already present for the other products are left untouched
        /// here.
        /// </summary>
        public void LoadEndPointLabels()
        {
            foreach (var product in AxisProducts)
            {
                if (product.Product.ShowEndPointLabel && !string.IsNullOrEmpty(product.Product.EndPointLabel))
                {
                    UpdateEndPointLabel(product.Product);
                }
            }
        }

        /// <summary>
        /// Adds an endpoint label for the specified non editable case segment.
        /// </summary>
        /// <param name="productViewModel">The type of data point</param>
        /// <param name="caseSeriesData">The non editable case-segment.</param>
        public void AddNonEditableSegmentEndPointLabel(IGraphProductViewModel productViewModel, CaseSeriesData caseSeriesData)
        {
            // Removing first is what makes this a rebuild: AddEndPointLabel returns early when a
            // matching entry already exists, so without the removal the old text and colour would
            // stay.
            RemoveEndPointLabel(productViewModel, caseSeriesData);
            AddEndPointLabel(productViewModel, caseSeriesData);
        }

        /// <summary>
        /// Updates the end-point labels.
        /// </summary>
        /// <param name="productViewModel">The product</param>
        /// <param name="segmentsRemoved"></param>
        private void UpdateEndPointLabel(IGraphProductViewModel productViewModel, bool segmentsRemoved = false)
        {
            // A product's labels are removed when segmentsRemoved is set, when the label is hidden
            // or has no text, or when both the segment points and the history are non-null and
            // empty. If either collection is null, that third clause is false. Removal covers the
            // product-level label and one case label per non-editable segment.
            if (segmentsRemoved ||
                    (!productViewModel.ShowEndPointLabel || string.IsNullOrEmpty(productViewModel.EndPointLabel)) ||
                    (productViewModel.GraphSegmentDataPoints != null && !productViewModel.GraphSegmentDataPoints.Any() &&
                     productViewModel.HistoryData != null && !productViewModel.HistoryData.Any()))
            {
                RemoveEndPointLabel(productViewModel);
                foreach (var caseSeriesData in productViewModel.NonEditableSegments)
                {
                    RemoveEndPointLabel(productViewModel, caseSeriesData);
                }
            }

            // The product-level label is added only when segment points or history exist. A case
            // label is added for every non-history segment that has its own text. Existing labels
            // that were not removed above are kept as they are, because the add path skips
            // duplicates.
            if (productViewModel.ShowEndPointLabel)
            {
                if ((productViewModel.GraphSegmentDataPoints != null && productViewModel.GraphSegmentDataPoints.Any()) ||
                        (productViewModel.HistoryData != null && productViewModel.HistoryData.Any()))
                {
                    AddEndPointLabel(productViewModel);
                }

                foreach (var caseSeriesData in productViewModel.NonEditableSegments)
                {
                    if (!caseSeriesData.IsHistory && !string.IsNullOrEmpty(caseSeriesData.EndPointLabel))
                    {
                        AddNonEditableSegmentEndPointLabel(productViewModel, caseSeriesData);
                    }
                }
            }

            // A loaded chart, or one being printed, refreshes at once; otherwise the refresh is
            // queued at Loaded priority so it runs once the chart is ready.
            if (ChartIsLoaded || IsPrintGraph)
            {
                Refresh(false);
            }
            else
            {
                DispatcherRefresh(DispatcherPriority.Loaded);
            }
        }

        /// <summary>
        /// Gets the end-point label based off the product and input series information.
        /// </summary>
        /// <param name="productViewModel">The product</param>
        /// <param name="caseSeriesData">The non editable case segment.</param>
        /// <returns>Gets the end-point label based off the product and input series information.</returns>
        private string GetEndPointLabel(IGraphProductViewModel productViewModel, CaseSeriesData caseSeriesData = null)
        {
            // A null product yields null, which AddEndPointLabel and UpdateProductEndPoint treat
            // as "no label".
            if (productViewModel == null)
            {
                return null;
            }

            // For a group case, the first segment's own label wins. Otherwise, when history exists
            // or the case data is history, the label is the trimmed product label followed by the
            // scenario abbreviation in braces. Example: Label "Oil" with abbreviation "P1" gives
            // "Oil {P1}". A group case with only a non-history case segment falls through to null.
            if (productViewModel.IsGroupCase())
            {
                if (productViewModel.GraphSegmentDataPoints.Any())
                {
                    return productViewModel.GraphSegmentDataPoints[0].EndPointLabel;
                }

                if ((productViewModel.HistoryData != null && productViewModel.HistoryData.Any()) || (caseSeriesData != null && caseSeriesData.IsHistory))
                {
                    var scenarioStr = string.Empty;
                    // Without case data, the abbreviation comes from the globally active scenario;
                    // a missing or empty abbreviation becomes "Unknown".
                    var scenarioId = caseSeriesData == null ? PRIVARA.Graphics.GraphManager.ActiveScenario : caseSeriesData.ScenarioId;
                    if (PRIVARA.Graphics.GraphManager.ScenarioAbbrs.ContainsKey(scenarioId))
                    {
                        scenarioStr = PRIVARA.Graphics.GraphManager.ScenarioAbbrs[scenarioId];
                    }

                    if (string.IsNullOrEmpty(scenarioStr))
                    {
                        scenarioStr = "Unknown";
                    }

                    return productViewModel.Label.SafeTrim() + " {" + scenarioStr.SafeTrim() + "}";
                }
            }
            else if (caseSeriesData == null)
            {
                if (productViewModel.GraphSegmentDataPoints.Any())
                {
                    return productViewModel.GraphSegmentDataPoints[0].EndPointLabel;
                }
                if (productViewModel.HistoryData != null && productViewModel.HistoryData.Any())
                {
                    return productViewModel.Label.SafeTrim();
                }
            }
            else
            {
                return caseSeriesData.EndPointLabel;
            }

            return null;
        }

        /// <summary>
        /// Gets the end-point info
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="caseSeriesData">The input series.</param>
        /// <returns>The end-point info. Returns null if no note associated with end-point is found.</returns>
        private EndPointLabelInfo GetEndPointInfo(IGraphProductViewModel product, CaseSeriesData caseSeriesData = null)
        {
            // Case entries match on product plus all six keys: scenario, qualifier, inc/recomp
            // flag, history flag, case id and IsCaseNote. The product-level entry is the one with
            // IsCaseNote false. The first match is returned, and null means there is no entry.
            if (product == null)
            {
                return null;
            }

            if (caseSeriesData != null)
            {
                return EndPointLabels.FirstOrDefault(e => e.Product == product && e.IsCaseNote &&
                                                          e.ScenarioId == caseSeriesData.ScenarioId &&
                                                          e.QualifierId == caseSeriesData.QualifierId &&
                                                          e.IsIncRecomp == caseSeriesData.IsIncRecomp &&
                                                          e.IsHistory == caseSeriesData.IsHistory &&
                                                          e.CaseId == caseSeriesData.CaseId);
            }

            return EndPointLabels.FirstOrDefault(e => e.Product == product && !e.IsCaseNote);
        }

        /// <summary>
        /// Determines whether the endpoint is added.
        /// </summary>
        /// <param name="product">The product</param>
        /// <param name="caseSeriesData">The non editable case segment.</param>
        /// <returns><c>true</c> if endpoint is added; otherwise, <c>false</c>.</returns>
        private bool EndPointIsAdded(IGraphProductViewModel product, CaseSeriesData caseSeriesData = null)
        {
            // Uses the same predicates as GetEndPointInfo; if the two ever differ,
            // AddEndPointLabel could see an entry that RemoveEndPointLabel cannot find, or the
            // reverse.
            if (product == null)
            {
                return false;
            }

            if (caseSeriesData != null)
            {
                return EndPointLabels.Any(e => e.Product == product && e.IsCaseNote &&
                                               e.ScenarioId == caseSeriesData.ScenarioId &&
                                               e.QualifierId == caseSeriesData.QualifierId &&
                                               e.IsIncRecomp == caseSeriesData.IsIncRecomp &&
                                               e.IsHistory == caseSeriesData.IsHistory &&
                                               e.CaseId == caseSeriesData.CaseId);
            }

            return EndPointLabels.Any(e => e.Product == product && !e.IsCaseNote);
        }

        /// <summary>
        /// Adds the label at end of product series
        /// </summary>
        /// <param name="product">The type of data point</param>
        /// <param name="caseSeriesData">The non editable case segment</param>
        private void AddEndPointLabel(IGraphProductViewModel product, CaseSeriesData caseSeriesData = null)
        {
            // Duplicate adds and labels with no text are skipped, so calling this twice for the
            // same product and case leaves a single entry.
            if (EndPointIsAdded(product, caseSeriesData))
            {
                return;
            }

            var endPointLabel = GetEndPointLabel(product, caseSeriesData);
            if (string.IsNullOrEmpty(endPointLabel))
            {
                return;
            }

            // For an inc/recomp case the brush's alpha is scaled by the segment's Opacity, and a
            // new brush is built rather than changing the product's brush. Example: A 255 with
            // Opacity 0.5 gives 127.5, which Convert.ToByte rounds to 128. A product above 255
            // makes Convert.ToByte throw. Brushes that aren't SolidColorBrush keep their colour.
            var label = product.GetYAxisColor(IsPrintGraph);
            if (caseSeriesData != null &&
                caseSeriesData.IsIncRecomp &&
                caseSeriesData.IsIncRecomp)
            {
                if (label is SolidColorBrush color)
                {
                    var newColor = color.Color;
                    newColor.A = Convert.ToByte(newColor.A * caseSeriesData.Opacity);
                    label = new SolidColorBrush(newColor);
                }
            }

            // The text starts anchored Right|Bottom with no location; UpdateProductEndPoint later
            // sets the real location and position when the labels are drawn.
            var endPointInfo = new C1.WPF.Chart.Annotation.Text
            {
                Attachment = C1.Chart.Annotation.AnnotationAttachment.Absolute,
                Position = C1.Chart.Annotation.AnnotationPosition.Right | C1.Chart.Annotation.AnnotationPosition.Bottom,
                Content = endPointLabel,
                Style = new ChartStyle
                {
                    StrokeThickness = 0,
                    FontSize = DefaultFontSize,
                    FontFamily = DefaultFont,
                    Stroke = label
                }
            };
            // The entry and the annotation are registered together; RemoveEndPointLabel removes
            // both, and DrawEndPointLabels works only through the entry list.
            EndPointLabels.Add(new EndPointLabelInfo(product, endPointInfo, caseSeriesData));
            NotesLayer.Annotations.Add(endPointInfo);
        }

        /// <summary>
        /// Adds an endpoint label to the product
        /// </summary>
        /// <param name="product">The product</param>
        /// <param name="opacity">The opacity for the color of the series</param>
        private void AddEndPointLabel(IGraphProductViewModel product, double opacity)
        {
            // This variant handles only the product-level label. It always scales a solid brush's
            // alpha by the opacity passed in, with the same rounding and overflow behaviour as the
            // case variant.
            if (EndPointIsAdded(product))
            {
                return;
            }

            var endPointLabel = GetEndPointLabel(product);
            if (string.IsNullOrEmpty(endPointLabel))
            {
                return;
            }

            var label = product.GetYAxisColor(IsPrintGraph);
            if (label is SolidColorBrush color)
            {
                var newColor = color.Color;
                newColor.A = Convert.ToByte(newColor.A * opacity);
                label = new SolidColorBrush(newColor);
            }

            var endPointInfo = new C1.WPF.Chart.Annotation.Text
            {
                Attachment = C1.Chart.Annotation.AnnotationAttachment.Absolute,
                Position = C1.Chart.Annotation.AnnotationPosition.Right | C1.Chart.Annotation.AnnotationPosition.Bottom,
                Content = endPointLabel,
                Style = new ChartStyle
                {
                    StrokeThickness = 0,
                    FontSize = DefaultFontSize,
                    FontFamily = DefaultFont,
                    Stroke = label
                }
            };

            EndPointLabels.Add(new EndPointLabelInfo(product, endPointInfo));
            NotesLayer.Annotations.Add(endPointInfo);
        }

        /// <summary>
        /// Removes the endpoint label
        /// </summary>
        /// <param name="product">The product</param>
        /// <param name="caseSeriesData">The input series</param>
        private void RemoveEndPointLabel(IGraphProductViewModel product, CaseSeriesData caseSeriesData = null)
        {
            // Does nothing when no matching entry exists. Otherwise it takes the annotation out of
            // the layer before dropping the entry, so no label stays drawn without an entry to
            // track it.
            var endPointInfo = GetEndPointInfo(product, caseSeriesData);
            if (endPointInfo != null)
            {
                if (endPointInfo.Annotaton != null)
                {
                    NotesLayer.Annotations.Remove(endPointInfo.Annotaton);
                }

                EndPointLabels.Remove(endPointInfo);
            }
        }

        /// <summary>
        /// Draws and positions the endpoint labels so they are not overlapping
        /// </summary>
        private void DrawEndPointLabels()
        {
            // Bounds are cleared first so positioning never tests against stale rectangles from a
            // previous draw. Every label is positioned before any overlap correction runs, because
            // the correction compares each label against the others' current bounds. Labels that
            // end up with null bounds are ignored by the overlap passes.
            if (!EndPointLabels.Any())
            {
                return;
            }

            foreach (var item in EndPointLabels)
            {
                item.Bounds = null;
            }

            foreach (var item in EndPointLabels)
            {
                UpdateProductEndPoint(item);
            }

            foreach (var item in EndPointLabels)
            {
                CorrectOverlappingEndPointLabels(item);
            }
        }

        /// <summary>
        /// Updates both the location and style of the input endpoint, and computes the bounds of the draw location.
        /// </summary>
        /// <param name="item">The endpoint</param>
        private void UpdateProductEndPoint(EndPointLabelInfo item)
        {
            // Labels without a product, annotation, visible flag or axis are skipped and keep null
            // bounds.
            if (item.Product == null || item.Annotaton == null || !item.Product.ShowEndPointLabel)
            {
                return;
            }

            var segmentAxis = GetSegmentAxis(item.Product);
            if (segmentAxis == null)
            {
                return;
            }

            // An inc/recomp case label looks up its segment by scenario, qualifier, history flag
            // and case id, and requires IsIncRecomp. Any other case label matches on scenario and
            // qualifier only, so the first segment sharing those two keys drives it.
            CaseSeriesData caseSeriesData = null;
            if (item.IsCaseNote)
            {
                if (item.IsIncRecomp)
                {
                    // For Inc/Recomp surveys, the inc may be hidden.  Let the survey case drive the label.
                    caseSeriesData = item.Product.NonEditableSegments.FirstOrDefault(c =>
                        c.ScenarioId == item.ScenarioId &&
                        c.QualifierId == item.QualifierId &&
                        c.IsHistory == item.IsHistory &&
                        c.CaseId == item.CaseId &&
                        c.IsIncRecomp);
                }
                else
                {
                    caseSeriesData = item.Product.NonEditableSegments.FirstOrDefault(c =>
                        c.ScenarioId == item.ScenarioId &&
                        c.QualifierId == item.QualifierId);
                }
            }

            // When there is no text, the content is blanked and the method returns with Bounds
            // still null, so the label takes no part in overlap correction.
            var endPointLabel = GetEndPointLabel(item.Product, caseSeriesData);
            if (string.IsNullOrEmpty(endPointLabel))
            {
                item.Annotaton.Content = string.Empty;
                return;
            }

            item.Annotaton.Content = endPointLabel;

            // The measured size is used for both the fit test and the stored bounds; an empty size
            // blanks the label.
            var textSize = GetTextWidthHeight(endPointLabel);
            if (textSize.IsEmpty)
            {
                item.Annotaton.Content = string.Empty;
                return;
            }

            // The product-level label flattens the points of all segments, in order, into one
            // SeriesData, or falls back to the history; a case label uses its own case series.
            SeriesData series = null;
            if (caseSeriesData == null)
            {
                if (item.Product.GraphSegmentDataPoints != null && item.Product.GraphSegmentDataPoints.Any())
                {
                    series = new SeriesData();
                    foreach (var segment in item.Product.GraphSegmentDataPoints)
                    {
                        foreach (var p in segment)
                        {
                            series.Add(p);
                        }
                    }
                }
                else if (item.Product.HistoryData != null && item.Product.HistoryData.Any())
                {
                    series = item.Product.HistoryData;
                }
            }
            else
            {
                series = caseSeriesData;

                // When a non-history inc/recomp segment shares this history segment's case id, the
                // method returns after setting the content, leaving Bounds null and the location
                // unchanged.
                if (item.Product.NonEditableSegments.Count > 0 && caseSeriesData.IsIncRecomp && caseSeriesData.IsHistory)
                {
                    // If we have a recomp, don't show the endpoint label for the inc because it runs off the scale
                    if (item.Product.NonEditableSegments.FirstOrDefault(p =>
                            p.IsIncRecomp && !p.IsHistory && p.CaseId == caseSeriesData.CaseId) != null)
                    {
                        return;
                    }
                }
            }

            if (series == null || !series.Any())
            {
                return;
            }

            // Walks the points from last to first and stops at the first one whose label box fits
            // the plot area. The flags record whether later points overflowed at the bottom or the
            // right, and they decide which way the label is placed at the point that fits.
            var drew = false;
            var offRight = false;
            var offBottom = false;
            var position = C1.Chart.Annotation.AnnotationPosition.Right | C1.Chart.Annotation.AnnotationPosition.Bottom;
            for (var i = series.Count - 1; i >= 0; i--)
            {
                var p = series[i].GetPoint();
                // Need to convert the data points to regular points
                var point = DataToPoint(p, segmentAxis);
                // A point can be off the plot area for reasons other than right or bottom
                // overflow; in that case neither flag is set and the walk simply moves on.
                if (PointIsOffPlotArea(point, textSize))
                {
                    if (point.Y + textSize.Height > Chart.PlotRect.Bottom)
                    {
                        offBottom = true;
                    }

                    if (point.X + textSize.Width > Chart.PlotRect.Right)
                    {
                        offRight = true;
                    }
                }
                else
                {
                    drew = true;
                    // When both flags are set, the label flips to the left of the point and moves
                    // up by its height plus 6.
                    if (offRight && offBottom)
                    {
                        position = C1.Chart.Annotation.AnnotationPosition.Left | C1.Chart.Annotation.AnnotationPosition.Bottom;
                        point.Y -= textSize.Height + 6;
                    }
                    else if (offRight)
                    {
                        position = C1.Chart.Annotation.AnnotationPosition.Left | C1.Chart.Annotation.AnnotationPosition.Bottom;
                        point.Y += 14;
                    }
                    else if (offBottom)
                    {
                        position = C1.Chart.Annotation.AnnotationPosition.Bottom;
                        point.Y -= textSize.Height + 6;
                        point.X += 7;
                    }
                    else
                    {
                        // With no overflow, the label is centered vertically on the point and
                        // shifted 7 right. Example: a 40×12 label at point (100, 200) gets
                        // location (107, 194) and bounds (107, 194, 40, 12).
                        point.Y -= textSize.Height / 2;
                        point.X += 7;
                    }

                    item.Annotaton.Position = position;
                    // The bounds start at the adjusted point with the measured size; the overlap
                    // passes rely on these values.
                    item.Bounds = new Rect(point.X, point.Y, textSize.Width, textSize.Height);
                    item.Annotaton.Location = point;
                    break;
                }
            }

            // If no point fits, the label is moved to (-1, -1) with Bounds still null.
            if (!drew)
            {
                item.Annotaton.Location = new Point(-1, -1);
            }
        }

        /// <summary>
        /// Checks the input endpoint and determines whether there are any other endpoints that intercepts with it 
        /// and corrects overlapping endpoints.
        /// </summary>
        /// <param name="item">The input endpoint.</param>
        private void CorrectOverlappingEndPointLabels(EndPointLabelInfo item)
        {
            // Labels without bounds aren't moved. The test rectangle starts at the label's current
            // location with its stored size.
            if (item.Product == null || item.Annotaton == null || !item.Product.ShowEndPointLabel || !item.Bounds.HasValue)
            {
                return;
            }

            var wasChanged = false;
            var point = item.Annotaton.Location;
            var bounds = item.Bounds.Value;
            var testBounds = new Rect(point.X, point.Y, bounds.Width, bounds.Height);
            // This label's Bounds are only written at the end, so the other labels check against
            // its old rectangle. Labels processed later, however, see the corrected bounds of
            // those processed earlier, which makes the result depend on list order.
            foreach (var checkItem in EndPointLabels)
            {

                if (item == checkItem)
                {
                    continue;
                }

                if (!checkItem.Bounds.HasValue)
                {
                    continue;
                }

                // Both rectangles shrink by 1 pixel on each side, so labels that only touch edges
                // don't count as overlapping. A size under 2 pixels becomes Rect.Empty, which
                // intersects nothing.
                var checkBounds = checkItem.Bounds.Value;
                checkBounds.Inflate(-1, -1);
                var inflatedTestBounds = testBounds;
                inflatedTestBounds.Inflate(-1, -1);

                // The loop runs at most 20 steps and tests against every other label, not only
                // checkItem. Each step moves by the shrunk height. Example: a 12-pixel label moves
                // 10 pixels, down if its top is below checkItem's top and up otherwise.
                for (var i = 0; CheckForIntercept(item, inflatedTestBounds) && i < 20; i++)
                {
                    if (inflatedTestBounds.Top > checkBounds.Top)
                    {
                        inflatedTestBounds.Offset(0, inflatedTestBounds.Height);
                        testBounds.Offset(0, inflatedTestBounds.Height);
                    }
                    else
                    {
                        inflatedTestBounds.Offset(0, -inflatedTestBounds.Height);
                        testBounds.Offset(0, -inflatedTestBounds.Height);
                    }

                    point.Y = testBounds.Y;
                    wasChanged = true;
                }
            }

            // The stored bounds and location change only if at least one step was taken.
            if (wasChanged)
            {
                item.Bounds = new Rect(testBounds.X, testBounds.Y, testBounds.Width, testBounds.Height);
                item.Annotaton.Location = point;
            }
        }

        /// <summary>
        /// Checks the input endpoint and determines whether there are any other endpoints that intercepts with it
        /// </summary>
        /// <param name="item">The endpoint.</param>
        /// <param name="testBounds">The test bounds.</param>
        /// <returns><c>true</c> if they interact; otherwise, <c>false</c>.</returns>
        private bool CheckForIntercept(EndPointLabelInfo item, Rect testBounds)
        {
            // Rect.IntersectsWith counts shared edges as an intersection, which is why callers
            // pass a rectangle shrunk by 1 pixel. Labels with null bounds and the item itself are
            // skipped.
            foreach (var checkItem in EndPointLabels)
            {
                if (item == checkItem)
                {
                    continue;
                }

                if (!checkItem.Bounds.HasValue)
                {
                    continue;
                }

                if (testBounds.IntersectsWith(checkItem.Bounds.Value))
                {
                    return true;
                }
            }

            return false;
        }
        //End endpoint label methods

        //Begin Product methods
        public IGraphProductViewModel SelectedProduct
        {
            // The setter keeps the selected segment belonging to the selected product. A null
            // product, or one that differs from the segment's product, clears the segment.
            get => _selectedProduct;
            private set
            {
                _selectedProduct = value;
                if (_selectedProduct == null || (_selectedSegment != null && _selectedSegment.Product != _selectedProduct))
                {
                    _selectedSegment = null;
                }
            }
        }

        /// <summary>
        /// No consistency check is made here; SelectForecast sets this before SelectedProduct so
        /// the product setter keeps a matching segment.
        /// </summary>
        public GraphSegmentData SelectedSegment
        {
            get => _selectedSegment;
            private set => _selectedSegment = value;

        }

        /// <summary>
        /// Gets the number of products on the left axis.
        /// </summary>
        public int LeftProductsCount => AxisProducts.Count(x => x.Position == C1.Chart.Position.Left);

        /// <summary>
        /// Gets the number of products on the right axis.
        /// </summary>
        public int RightProductsCount => AxisProducts.Count(x => x.Position == C1.Chart.Position.Right);

        /// <summary>
        /// Gets the maximum number of products allowed on the left axis.
        /// </summary>
        public int LeftProductsCountMax => 3;

        /// <summary>
        /// Gets the maximum number of products allowed on the right axis.
        /// </summary>
        public int RightProductsCountMax => 3;

        /// <summary>
        /// Highlights any trend data points belonging to the parent product of the segment data if select value is true.  
        /// Otherwise removes the highlight.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="select"></param>
        public void UpdateSeriesOnProductSelection(IGraphProductViewModel product, bool select)
        {
            // Returns early for a null product, for a product with no projection series, or when
            // every series already has the target data type. Otherwise each series is removed and
            // re-inserted with the new type, but only if it is no longer in Chart.Series after
            // removal.
            if (product == null)
            {
                return;
            }

            var seriesList = GetProductProjectionSeries(product);
            if (!seriesList.Any())
            {
                return;
            }

            var positionType = select ? SegmentDataType.SelectedProjection : SegmentDataType.Projections;
            if (seriesList.All(s => _seriesMap.GetDataType(s) == positionType))
            {
                return;
            }

            foreach (var series in seriesList)
            {
                RemoveChartSeries(series);
                if (!Chart.Series.Contains(series))
                {
                    InsertChartSeries(series, positionType);
                }
            }
        }
        /// <summary>
        /// Gets the selected deck index.
        /// </summary>
        public int? SelectedDeckIndex { get; private set; }

        /// <summary>
        /// Updates the selected deck index.
        /// </summary>
        /// <param name="selectedDeckIndex">The index of the deck.</param>
        public void UpdateSelectedDeckIndex(int? selectedDeckIndex)
        {
            // Only stores the index; no refresh happens until SelectForecast or another caller
            // refreshes.
            SelectedDeckIndex = selectedDeckIndex;
        }

        //Begin Segment methods
        /// <summary>
        /// Makes the segment of the associated data point stand out.  If the isSelected is false then it sets it back to its original format.
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="caseId">The case of the series.</param>
        /// <param name="isSelected">Select the case or deselect the case.</param>
        public void SelectCaseId(IGraphProductViewModel product, int caseId, bool isSelected)
        {
            // Choosing a case on a different product first resets the old product's selected case
            // series to dark gray and forgets them. This happens even when the new request is
            // later rejected.
            if (_selectedCaseProduct != null && _selectedCaseProduct != product)
            {
                foreach (var selected in _selectedCaseIds)
                {
                    var series1 = GetCaseSeries(_selectedCaseProduct, selected);
                    if (series1 != null)
                    {
                        series1.Style.Stroke = Brushes.DarkGray;
                        Refresh(false);
                    }
                }

                _selectedCaseIds.Clear();
                _selectedCaseProduct = null;
            }

            // Requests with a null product or a case that can't be selected stop here, without
            // changing the tracked ids.
            if (product == null || !CaseCanBeSelected(caseId, product.ProductId))
            {
                return;
            }

            var series = GetCaseSeries(product, caseId);
            if (series == null)
            {
                return;
            }

            // The brush for both the selected and deselected state comes from GetCaseSegmentBrush.
            series.Style.Stroke = GetCaseSegmentBrush(product, caseId, isSelected);

            Refresh(false);

            // Selecting a case on a new product restarts the id list with that case; on the same
            // product the id is added only once. Deselecting removes the id only when it belongs
            // to the tracked product.
            if (isSelected)
            {
                if (_selectedCaseProduct != product)
                {
                    _selectedCaseIds.Clear();
                    _selectedCaseProduct = product;
                    _selectedCaseIds.Add(caseId);
                }
                else if (!_selectedCaseIds.Contains(caseId))
                {
                    _selectedCaseIds.Add(caseId);

                }
            }
            else if (_selectedCaseProduct == product && _selectedCaseIds.Contains(caseId))
            {
                _selectedCaseIds.Remove(caseId);
                
            }
        }

        /// <summary>
        /// Determines if a deck is selected for the selected segment.
        /// </summary>
        /// <param name="dataPointCount">The data point count</param>
        /// <returns><c>true</c> if a deck index is set and the selected segment type is ProspectiveDecline_Mcf.</returns>
        private bool DeckIsSelected(int dataPointCount)
        {
            // Reads SelectedSegment.SegmentType only when a deck index is set, so a segment must
            // be selected whenever SelectedDeckIndex is non-null.
            return SelectedDeckIndex != null && SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection;
        }

        #region Product and axis methods

        /// <summary>
        /// Only the first product's axis shows grid lines; RemoveProduct restores the same rule
        /// when the first axis goes. The three handlers attached here must be detached by
        /// RemoveProduct or RemoveAllProducts. Series are added before the labels are updated.
        /// </summary>
        public void AddProduct(IGraphProductViewModel productViewModel)
        {
            var axisProduct = InitializeYAxis(productViewModel);
            if (AxisProducts.Any())
            {
                axisProduct.ShowGridLines = false;
            }
                            
            AxisProducts.Add(axisProduct);
            productViewModel.PropertyChanged += OnProductDataPropertyChanged;
            productViewModel.GraphSegmentDataPoints.CollectionChanged += OnProductSegmentsCollectionChanged;
            productViewModel.NonEditableSegments.CollectionChanged += OnNonEditableSegmentsCollectionChanged;

            AddAllSeries(productViewModel, true);
            
            UpdateEndPointLabel(productViewModel);
        }

        /// <summary>
        /// Removes all the products.
        /// </summary>
        public void RemoveAllProducts()
        {
            // Each product's handlers are detached and its series and axis removed before its axis
            // product is disposed. The collection is cleared only after the loop, since changing
            // it during foreach would throw.
            foreach (var item in AxisProducts)
            {
                item.Product.PropertyChanged -= OnProductDataPropertyChanged;
                item.Product.GraphSegmentDataPoints.CollectionChanged -= OnProductSegmentsCollectionChanged;
                item.Product.NonEditableSegments.CollectionChanged -= OnNonEditableSegmentsCollectionChanged;
                RemoveProductSeriesAndAxis(item.Product);
                item.Dispose();
            }

            RemoveAllReferenceLines();
            ClearNotesLayer();
            AxisProducts.Clear();
            // Clearing the segment before the product matches the product setter's rule; the deck
            // index is reset separately.
            SelectedSegment = null;
            SelectedProduct = null;
            SelectedDeckIndex = null;
        }

        /// <summary>
        /// Removes the specified product.
        /// </summary>
        /// <param name="productViewModel">The product.</param>
        public void RemoveProduct(IGraphProductViewModel productViewModel)
        {
            // Unknown products are ignored. After removal, grid lines move to the first remaining
            // axis and are turned off on the rest. Example: axes A (grid), B, C; removing A leaves
            // B with grid lines and C without.
            var yAxisProduct = AxisProducts.FirstOrDefault(x => x.Product == productViewModel);
            if (yAxisProduct != null)
            {
                yAxisProduct.Product.PropertyChanged -= OnProductDataPropertyChanged;
                yAxisProduct.Product.GraphSegmentDataPoints.CollectionChanged -= OnProductSegmentsCollectionChanged;
                yAxisProduct.Product.NonEditableSegments.CollectionChanged -= OnNonEditableSegmentsCollectionChanged;
                AxisProducts.Remove(yAxisProduct);
                var flag = true; ;
                foreach (var item in AxisProducts)
                {
                    item.ShowGridLines = flag;
                    flag = false;
                }

                RemoveProductSeriesAndAxis(productViewModel);
                yAxisProduct.Dispose();
                // Selection is cleared and the chart refreshed only when the removed product held
                // the selected segment or was the selected product.
                if ((SelectedSegment != null && SelectedSegment.Product == productViewModel) || SelectedProduct == productViewModel)
                {
                    SelectedSegment = null;
                    SelectedProduct = null;
                    SelectedDeckIndex = null;
                    Refresh(false);
                }

                RemoveAllReferenceLines();
                // Passing true forces the product-level and case labels of the removed product out
                // of EndPointLabels and the notes layer.
                UpdateEndPointLabel(productViewModel, true);
            }
        }

        /// <summary>
        /// Gets the product based on a given product id.
        /// </summary>
        /// <param name="productId">The id of the product.</param>
        /// <returns>Product view model.</returns>

        public IGraphProductViewModel GetProductById(int productId)
        {
            // A linear search over the axis products; the first product with the id wins, and null
            // means none was found.
            foreach (var item in AxisProducts)
            {
                if (item.Product.ProductId == productId)
                {
                    return item.Product;
                }
            }

            return null;
        }
        /// <summary>
        /// Updates the value and location of the segment labels.
        /// </summary>
        /// <param name="segmentData">The segment data to update.</param>
        public void UpdateSegmentData(GraphSegmentData segmentData)
        {
            // The segment's series are rebuilt by removing and adding them again; the false
            // argument is passed unchanged to both calls.
            if (segmentData == null)
            {
                return;
            }

            RemoveSeries(segmentData, false);
            AddSeries(segmentData, false);
        }

        /// <summary>
        /// Highlights the segment of the input type of the input product.
        /// </summary>
        /// <param name="segment">The segment to highlight.</param>
        /// <param name="product">The product to highlight products if input segment is null.</param>
        /// <param name="deckIndex">The index of the selected deck.</param>
        public void SelectForecast(GraphSegmentData segment, IGraphProductViewModel product = null, int? deckIndex = null)
        {
            // A segment takes priority over the product argument, and choosing one clears any
            // reference line selection. With neither argument, both selections are cleared.
            IGraphProductViewModel selectedProduct;
            if (segment != null)
            {
                if (ReferenceLineIsSelected)
                {
                    ClearReferenceLineSelection();
                }
                selectedProduct = segment?.Product;
                // The segment is assigned before SelectedProduct so that the product setter,
                // seeing a matching product, keeps it.
                SelectedSegment = segment;
            }
            else if (product != null)
            {
                SelectedSegment = null;
                selectedProduct = product;
            }
            else
            {
                SelectedSegment = null;
                selectedProduct = null;
            }

            // The deck index is always replaced, including with null when no index is given.
            SelectedDeckIndex = deckIndex;
            // On a product change, the old product's projections are returned to the normal type
            // and the new product's are highlighted; a null product makes either call return
            // early.
            if (selectedProduct != SelectedProduct)
            {
                UpdateSeriesOnProductSelection(SelectedProduct, false);
                SelectedProduct = selectedProduct;
                UpdateSeriesOnProductSelection(SelectedProduct, true);
            }

            Refresh(false);
        }

        #endregion
        /// <summary>
        /// Does nothing unless the product's axis is a YAxisProduct. A log scale uses base 10 and
        /// shows minor grid lines only if the axis shows grid lines. A linear scale sets LogBase to
        /// NaN and turns the minor grid off. Limits and units are applied as given.
        /// </summary>
        public void SetProductAxisAttributes(IGraphProductViewModel productViewModel, bool isLog, double min, double max, double minorUnit, double majorUnit)
        {
            if (!(GetProductAxis(productViewModel) is YAxisProduct yAxis))
            {
                return;
            }

            if (isLog)
            {
                yAxis.LogBase = 10.0;
                yAxis.MinorGrid = yAxis.ShowGridLines;
            }
            else
            {
                yAxis.LogBase = double.NaN;
                yAxis.MinorGrid = false;
            }

            yAxis.Min = min;
            yAxis.Max = max;
            yAxis.MinorUnit = minorUnit;
            yAxis.MajorUnit = majorUnit;
        }

        /// <summary>
        /// Gets whether a reference line is selected or not.
        /// </summary>
        public bool ReferenceLineIsSelected => _selectedReferenceLine != null;

        /// <summary>
        /// Gets the selected reference line type.
        /// </summary>
        public ReferenceLineType? SelectedReferenceLineType
        {
            // Returns null when no reference line is selected or when its series name is missing
            // from _referenceLineNames; otherwise returns Item2 of the first tuple whose Item1
            // equals that name.
            get
            {
                if (_selectedReferenceLine == null)
                {
                    return null;
                }

                if (!_referenceLineNames.Any(r => r.Item1 == _selectedReferenceLine.SeriesName))
                {
                    return null;
                }

                return _referenceLineNames.First(r => r.Item1 == _selectedReferenceLine.SeriesName).Item2;
            }
        }
    }
}
