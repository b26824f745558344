/*
 * Edits the corporate classifications as a three-level tree of GridItem rows: classification,
 * category, subcategory. The constructor builds the tree from the classification store, skipping
 * records marked for deletion. A delete removes the row from the tree at once and, when the row
 * and its parents are stored, queues its path for Apply. Apply refuses blank labels and replays
 * the queued deletions on the store. It then adds rows the store lacks and copies edited rows,
 * writes everything with setAll, and reloads the tree from the store.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Loads the corporate classifications as a tree of grid rows (classification, category,
    /// subcategory) and writes the rows added, changed and deleted back on Apply.
    /// </summary>
    public partial class CorpClassificationsEditViewModel
    {
        /// <summary>
        /// Each style is used both as the row's GridName and its DisplayStyle. Apply lowercases
        /// DisplayStyle in its message, e.g. "Every subcategory needs a label."
        /// </summary>
        private const string ClassificationStyle = "Classification", CategoryStyle = "Category", SubCategoryStyle = "SubCategory";
        /// <summary>
        /// Each entry is the path to a deleted row: Item1 is the classification row. Item2 is the
        /// category row, or null when the classification itself went. Item3 is the subcategory row,
        /// or null when a category or classification went.
        /// </summary>
        private readonly List<Tuple<GridItem, GridItem, GridItem>> _deleted = new List<Tuple<GridItem, GridItem, GridItem>>();
        private bool _addMode;
        private GridItem _selectedClassification, _selectedClassificationGridItem;

        public CorpClassificationsEditViewModel()
        {
            Load();
        }

        private static ClassificationClass Data => ClassificationClass.ClassificationClassInstance;

        /// <summary>Set while a row is being added, so the grid starts editing the new row.</summary>
        public bool AddMode
        {
            get => _addMode;
            set { _addMode = value; OnPropertyChanged(nameof(AddMode)); }
        }

        /// <summary>The row being added, until the grid has initialised it.</summary>
        public GridItem NewItem { get; set; }

        public GridItem SelectedClassification
        {
            get => _selectedClassification;
            set { _selectedClassification = value; OnPropertyChanged(nameof(SelectedClassification)); }
        }

        public GridItem SelectedClassificationGridItem
        {
            get => _selectedClassificationGridItem;
            set { _selectedClassificationGridItem = value; OnPropertyChanged(nameof(SelectedClassificationGridItem)); }
        }

        /// <summary>Set by the view before closing; false after Apply found rows it could not store.</summary>
        public bool CheckProductsAreValidOnClose { get; set; }

        /// <summary>
        /// Also clears the queued deletions, so a reload after Apply does not replay them. Null
        /// category or subcategory lists are treated as empty.
        /// </summary>
        private void Load()
        {
            Grids.Clear();
            _deleted.Clear();
            foreach (var classification in Data.getAll().Where(c => c.Status != RecordStatus.Delete))
            {
                var classItem = Row(ClassificationStyle, classification.ClassificationId, classification.Label, classification.Abbr, classification.ClassSortNumber, classification.InUse);
                foreach (var category in (classification.Categories ?? new phdBaseListCl<CorpRsvClassStruc>()).Where(c => c.Status != RecordStatus.Delete))
                {
                    var categoryItem = Row(CategoryStyle, category.RsvClassId, category.Label, category.Abbr, category.RsvClassSortNumber, category.InUse);
                    foreach (var subCategory in (category.SubCategories ?? new phdBaseListCl<CorpRsvCategoryStruc>()).Where(s => s.Status != RecordStatus.Delete))
                        categoryItem.Children.Add(Row(SubCategoryStyle, subCategory.RsvCategoryId, subCategory.Label, subCategory.Abbr, subCategory.RsvCatSortNumber, subCategory.InUse));
                    classItem.Children.Add(categoryItem);
                }
                Grids.Add(classItem);
            }
        }

        /// <summary>
        /// Status is set last so that a loaded row starts Clean. Apply copies an existing row back
        /// only when its status is Change.
        /// </summary>
        private GridItem Row(string style, int id, string label, string abbr, int sortNumber, bool inUse)
        {
            var item = new GridItem(this) { GridName = style, DisplayStyle = style, Id = id, SortNumber = sortNumber, InUse = inUse };
            item.Label = label ?? string.Empty;
            item.Abbr = abbr ?? string.Empty;
            item.Status = RecordStatus.Clean;
            return item;
        }

        /// <summary>Removes a row (with its rows below); a stored one is deleted on Apply.</summary>
        public void DeleteItem(object dataItem)
        {
            // Searches the tree level by level. The ToList copies let a row be removed while its
            // level is being walked.
            if (!(dataItem is GridItem item)) return;
            foreach (var classification in Grids.ToList())
            {
                if (classification == item)
                {
                    Grids.Remove(item);
                    // A row with Id 0 or less was never stored, so removing it from the tree is
                    // enough.
                    if (item.Id > 0) _deleted.Add(Tuple.Create(item, (GridItem)null, (GridItem)null));
                    return;
                }
                foreach (var category in classification.Children.ToList())
                {
                    if (category == item)
                    {
                        classification.Children.Remove(item);
                        // A category under an unstored classification is not queued, since its
                        // parent is itself new. For example, a category with Id 5 under
                        // classification Id 3 queues (3, 5, null).
                        if (item.Id > 0 && classification.Id > 0) _deleted.Add(Tuple.Create(classification, item, (GridItem)null));
                        return;
                    }
                    // Remove returns false when the row is not in this category, so the search
                    // goes on to the next one.
                    if (category.Children.Remove(item))
                    {
                        if (item.Id > 0 && category.Id > 0 && classification.Id > 0) _deleted.Add(Tuple.Create(classification, category, item));
                        return;
                    }
                }
            }
        }

        /// <summary>Stores the edits; false (after telling the user) when a row has no label or the store fails.</summary>
        public bool Apply()
        {
            // Blank labels are checked over all three levels, classifications first. The first
            // blank row found is the one named to the user, and nothing is stored.
            var empty = Grids.Concat(Grids.SelectMany(g => g.Children)).Concat(Grids.SelectMany(g => g.Children).SelectMany(c => c.Children))
                .FirstOrDefault(g => string.IsNullOrWhiteSpace(g.Label));
            if (empty != null)
            {
                CheckProductsAreValidOnClose = false;
                DialogService.Instance.ShowMessage("Every " + empty.DisplayStyle.ToLower() + " needs a label.", "Classifications");
                return false;
            }

            try
            {
                var list = Data.getAll();
                // Deletions are replayed before the adds and updates. A queued path whose
                // classification or category is no longer in the store is skipped.
                foreach (var deleted in _deleted)
                {
                    var classification = list.FirstOrDefault(c => c.ClassificationId == deleted.Item1.Id);
                    if (classification == null) continue;
                    var category = deleted.Item2 == null ? null : classification.Categories?.FirstOrDefault(c => c.RsvClassId == deleted.Item2.Id);
                    // A whole classification is only marked Delete. Categories and subcategories
                    // are removed through the store's delete methods.
                    if (deleted.Item2 == null)
                        classification.Status = RecordStatus.Delete;
                    else if (category != null && deleted.Item3 == null)
                        Data.deleteCategory(classification, category);
                    else if (category != null)
                    {
                        var subCategory = category.SubCategories?.FirstOrDefault(s => s.RsvCategoryId == deleted.Item3.Id);
                        if (subCategory != null) Data.deleteSubcategory(classification, category, subCategory);
                    }
                }

                foreach (var classItem in Grids)
                {
                    // The Id > 0 test keeps a new row (Id 0) from matching a stored record. A row
                    // with no match is added to the store as new.
                    var classification = list.FirstOrDefault(c => c.ClassificationId == classItem.Id && classItem.Id > 0);
                    if (classification == null)
                    {
                        classification = new ClassificationStruc { Label = classItem.Label, Abbr = classItem.Abbr };
                        Data.AddClassification(classification);
                    }
                    else if (classItem.Status == RecordStatus.Change)
                    {
                        classification.Label = classItem.Label;
                        classification.Abbr = classItem.Abbr;
                        // Status is only raised from Clean, so a record already marked (for
                        // example as added) keeps its status.
                        if (classification.Status == RecordStatus.Clean) classification.Status = RecordStatus.Change;
                    }

                    foreach (var categoryItem in classItem.Children)
                    {
                        var category = classification.Categories?.FirstOrDefault(c => c.RsvClassId == categoryItem.Id && categoryItem.Id > 0);
                        if (category == null)
                        {
                            category = new CorpRsvClassStruc { Label = categoryItem.Label, Abbr = categoryItem.Abbr };
                            Data.AddCategory(classification, category);
                            // The category is read back from the classification's list by its
                            // RsvClassId before its subcategories are added to it. First throws
                            // when it is absent, and the catch below turns that into a message.
                            category = classification.Categories.First(c => c.RsvClassId == category.RsvClassId);
                        }
                        else if (categoryItem.Status == RecordStatus.Change)
                        {
                            category.Label = categoryItem.Label;
                            category.Abbr = categoryItem.Abbr;
                            if (category.Status == RecordStatus.Clean) category.Status = RecordStatus.Change;
                        }

                        foreach (var subItem in categoryItem.Children)
                        {
                            var subCategory = category.SubCategories?.FirstOrDefault(s => s.RsvCategoryId == subItem.Id && subItem.Id > 0);
                            if (subCategory == null)
                                Data.AddSubcategory(classification, category, new CorpRsvCategoryStruc { Label = subItem.Label, Abbr = subItem.Abbr });
                            else if (subItem.Status == RecordStatus.Change)
                            {
                                subCategory.Label = subItem.Label;
                                subCategory.Abbr = subItem.Abbr;
                                if (subCategory.Status == RecordStatus.Clean) subCategory.Status = RecordStatus.Change;
                            }
                        }
                    }
                }

                // setAll writes the whole list. Load then rebuilds the tree from the store, so
                // every row is Clean again and the deletion queue is empty.
                Data.setAll();
                Load();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure while applying or writing lands here, and the tree keeps the user's
                // unsaved edits.
                CheckProductsAreValidOnClose = false;
                DialogService.Instance.ShowExceptionError(ex, "Classifications");
                return false;
            }
        }
    }
}
