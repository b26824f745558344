/*
 * Works out where clipboard rows land when pasting into the deck editor grid. FilterPasteData
 * groups the selected rows by parent deck, each with a sorted set of target segment indexes, and
 * skips published segments. It then returns null, cancels the paste, or builds FilteredPasteData
 * items that pair clipboard rows with new or existing segments. Before each clipboard row is
 * paired with a segment, UpdateClipboardDeckColumnNames reorders and retypes its cells into the
 * four deck columns. Segments may be inserted or appended on the deck's ModelDeck while the output
 * is being built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.GlobalEditor;
using Infragistics.Windows.DataPresenter;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Resources;

namespace PRIVARA.ViewModels
{
    public partial class DeckEditorViewModel : PhdBaseCl<DeckEditorViewModel>, IDataGridEditorViewModel, IBasicDataGridEditorViewModel
    {
        public FilteredPasteData FilterPasteData(DataGridClipboardData clipboardData, SortedRowData selectedRows, GridAddRowPositionEnum? addRowPosition)
        {
            try
            {
                // Maps each target deck to the distinct, ascending segment indexes to paste into.
                // A deck row itself contributes index 0.
                var decksToPasteInto = new Dictionary<ProdStreamDeckCl, SortedSet<int>>();
                var clipboardContainsSegments = false;
                var selectedRowsContainLockedSegments = false;
                foreach (var row in selectedRows)
                {
                    var index = 0;
                    ProdStreamDeckCl deck = null;
                    var dataItem = row.DataItem;
                    // A product stream row stands for its first deck. A stream with no decks
                    // matches neither branch below and is ignored.
                    if (dataItem is CaseProductStreamCl productStream)
                    {
                        if (productStream.ProdStreamDeckList?.Any() == true)
                        {
                            dataItem = productStream.ProdStreamDeckList.First();
                        }
                    }

                    if (dataItem is ProdStreamDeckCl rowDeck)
                    {
                        deck = rowDeck;
                    }
                    else if (dataItem is ModelDeckSegmentCl rowSegment)
                    {
                        // Set when any selected row is a segment, including published ones that
                        // are skipped.
                        clipboardContainsSegments = true;
                        if (rowSegment.IsPublished)
                        {
                            selectedRowsContainLockedSegments = true;
                            continue; // Do not allow pasting into published segments
                        }
                        deck = GetParentDeck(rowSegment);
                        // IndexOf gives -1 when the segment is absent, which is clamped to 0. For
                        // Below, the index moves one past the segment, so a segment at 2 gives 3.
                        index = Math.Max(0, deck.ModelDeckSegmentList.IndexOf(rowSegment));
                        if (addRowPosition == GridAddRowPositionEnum.Below)
                        {
                            index++;
                        }
                    }

                    if (deck != null)
                    {
                        // Selecting several rows of the same deck merges their indexes into one
                        // entry, and repeated indexes collapse.
                        if (decksToPasteInto.ContainsKey(deck))
                        {
                            var list = decksToPasteInto[deck];
                            if (!list.Contains(index))
                            {
                                list.Add(index);
                            }
                        }
                        else
                        {
                            decksToPasteInto.Add(deck, new SortedSet<int>() { index });
                        }
                    }
                }

                // Nothing left to paste into. A warning is shown only when published segments were
                // the reason, and the paste is cancelled either way.
                if (!decksToPasteInto.Any())
                {
                    if (selectedRowsContainLockedSegments)
                    {
                        DialogService.Instance.ShowMessage("Cannot modify Segments because the Deck has a model applied. Only Case Specific segments can be modified.", "Deck is Read-Only", false, null, null, PrivaraMessageBoxModes.Warning, null);
                    }
                    return new FilteredPasteData
                    {
                        CancelPaste = true
                    };
                }

                // Plain overwrite into one deck: count the selected indexes plus the existing
                // segments after the last one. With 5 segments and {1,2} selected, availableCells
                // = 2 + (5 - 3) = 4, so a clipboard of up to 4 rows returns null.
                if (!addRowPosition.HasValue && decksToPasteInto.Count == 1 && clipboardContainsSegments)
                {
                    var decksToPasteIntoKvp = decksToPasteInto.First();
                    var deck = decksToPasteIntoKvp.Key;
                    var segmentList = decksToPasteIntoKvp.Value;
                    var availableCells = segmentList.Count;
                    var paddedRows = segmentList.Any() ? segmentList.Last() + 1 : 0;
                    if (paddedRows < deck.ModelDeckSegmentList.Count)
                    {
                        availableCells += deck.ModelDeckSegmentList.Count - paddedRows;
                    }

                    if (availableCells >= clipboardData.RowCount)
                    {
                        return null;
                    }
                }

                if (addRowPosition == GridAddRowPositionEnum.Below)
                {
                    selectedRows.ClearAllCells();
                }
                var output = new FilteredPasteData();
                foreach (var key in decksToPasteInto.Keys)
                {
                    var i = 0;
                    var list = decksToPasteInto[key];
                    if (addRowPosition == GridAddRowPositionEnum.Below)
                    {
                        // Insertion starts at the highest index in the set. For a deck row that
                        // index is 0, so the new segments go at the top of the deck.
                        i = list.Any() ? list.Last() : key.ModelDeckSegmentList.Count;
                        for (int r = 0; r < clipboardData.RowCount; r++)
                        {
                            // i advances only when a segment was created, so a failed insert
                            // leaves that clipboard row unpasted and keeps the position for the
                            // next row.
                            var newSegment = key.ModelDeck.InsertNewSegment(i, false);
                            if (newSegment != null)
                            {
                                UpdateClipboardDeckColumnNames(clipboardData, r);
                                output.Add(new FilteredPasteDataItem(GridEditorType, clipboardData.RowData[r], null) { TargetData = newSegment });
                                i++;
                            }
                        }
                    }
                    else
                    {
                        // Pads the set with consecutive indexes after the last one so every
                        // clipboard row has a target. For example, {1} with 3 clipboard rows
                        // becomes {1,2,3}.
                        if (list.Count < clipboardData.RowCount)
                        {
                            var j = list.Any() ? list.Last() + 1 : 0;
                            for (int r = 0, limit = clipboardData.RowCount - list.Count; r < limit; r++)
                            {
                                list.Add(j++);
                            }
                        }

                        foreach (var r in list)
                        {
                            // Wraps around the clipboard rows, so a selection larger than the
                            // clipboard repeats them. Two rows pasted over 5 indexes use rows
                            // 0,1,0,1,0.
                            if (i >= clipboardData.RowCount)
                            {
                                i = 0;
                            }
                            UpdateClipboardDeckColumnNames(clipboardData, i);
                            var item = new FilteredPasteDataItem(GridEditorType, clipboardData.RowData[i], null);
                            // Appends one segment per index past the end. An index that is still
                            // beyond the list afterwards gets no target and is dropped by the next
                            // check.
                            if (r >= key.ModelDeckSegmentList.Count)
                            {
                                key.ModelDeck.AddNewSegment(false);
                            }
                            if (r < key.ModelDeckSegmentList.Count)
                            {
                                item.TargetData = key.ModelDeckSegmentList[r];
                                output.Add(item);
                                i++;
                            }
                        }
                    }
                }

                return output;
            }
            catch (Exception ex)
            {
                // Failures are logged at Info level, and control falls through to return null.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "DeckEditorViewModel.FilterPasteData", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }

            return null;
        }

        /// <summary>
        /// Rebuilds one clipboard row in place to fit the deck columns. Cells are matched by
        /// position, and a cell whose column name is not a deck column takes the name at its
        /// position. Only the first four cells are kept, and each value is then coerced to suit its
        /// column.
        /// </summary>
        private void UpdateClipboardDeckColumnNames(DataGridClipboardData clipboardData, int rowIndex)
        {
            var deckColumnNames = new [] { DeckAdjustedValue, DeckStartDate, DeckEndDate, DeckMonthsLength };
            var data = clipboardData.RowData[rowIndex].CellData.ToList();
            // The list is cleared and refilled from the copy, so cells beyond the fourth are
            // discarded.
            clipboardData.RowData[rowIndex].CellData.Clear();
            for (int i = 0; i < data.Count && i < deckColumnNames.Length; i++)
            {
                var item = data[i];
                if (!deckColumnNames.Contains(item.ColumnName))
                {
                    item.ColumnName = deckColumnNames[i];
                }

                switch (item.ColumnName)
                {
                    case DeckAdjustedValue:
                        // A text value is reduced to the number extracted from it. Any type that
                        // is neither text nor a number becomes 0.
                        if (DataGridClipboardHelper.IsStringType(item.DataType))
                        {
                            item.CellValue = DataGridClipboardHelper.ExtractNumberInString(item.CellValue as string);
                        }
                        else if (!DataGridClipboardHelper.IsNumberType(item.DataType))
                        {
                            // Default to cost of 0 if empty
                            item.CellValue = 0d;
                        }
                        break;
                    case DeckStartDate:
                    case DeckEndDate:
                        // Dates keep DateTime or text values; anything else is cleared to null.
                        if (!DataGridClipboardHelper.IsDateTimeType(item.DataType) && !DataGridClipboardHelper.IsStringType(item.DataType))
                        {
                            item.CellValue = null;
                        }
                        break;
                    case DeckMonthsLength:
                        // A months value that is neither numeric nor text is replaced with the
                        // text "1".
                        if (!DataGridClipboardHelper.IsNumberType(item.DataType) && !DataGridClipboardHelper.IsStringType(item.DataType))
                        {
                            // Default to 1 month length if empty
                            item.CellValue = "1";
                        }
                        break;
                }

                clipboardData.RowData[rowIndex].CellData.Add(item);
            }
        }

        /// <summary>
        /// Intentionally does nothing when grid data is copied.
        /// </summary>
        public void DataCopiedToClipboard(DataGridClipboardData clipboardData, DataPresenterBase dataPresenter) { }
    }
}
