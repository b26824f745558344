/*
 * Data access for saved sort or filter items. Load and LoadLabels fill its state. Items are added,
 * copied and deleted by integer id, and a current item id is stored and read back. GetEditor
 * builds an editor for an id from a data provider and the available fields, and SaveItem takes
 * such an editor and returns an int. Label helpers test uniqueness and produce unique labels.
 */
using System.Collections.Generic;
using PRIVARA.ViewModels.SortFilter.Data;
using PRIVARA.ViewModels.SortFilter.Shared;

namespace PRIVARA.ViewModels.SortFilter.Contracts
{
    public interface ISortFilterData
    {
        void Load();
        int SaveItem(ISortFilterEditor editor);
        SavedItemViewModel AddNewItem();
        SavedItemViewModel CopyItem(int id, string newLabel = "");
        void DeleteItem(int id);
        void SetCurrentItemId(int id);
        int GetCurrentItemId();
        void LoadLabels();
        IList<KeyValuePair<int, string>> GetItemOptions();
        IList<SavedGroupViewModel> GetSavedItems();
        ISortFilterEditor GetEditor(int id, SortFilterDataProvider data, AvailableFieldsViewModel fields);
        bool IsLabelUnique(int id, string label);
        string GetUniqueLabel(string value);
        IList<FieldGroupViewModel> GetFieldGroups();
    }
}
