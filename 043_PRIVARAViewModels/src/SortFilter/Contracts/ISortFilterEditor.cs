/*
 * Editor for one saved sort or filter item; it reports property changes and raises
 * OperationCompleted, with OperationInProgress showing work underway. It keeps a dirty flag reset
 * by ClearDirty, an editable label, and protection levels for the item and its model.
 */
using System;
using System.ComponentModel;
using PRIVARA.Common;

namespace PRIVARA.ViewModels.SortFilter.Contracts
{
    public interface ISortFilterEditor : INotifyPropertyChanged
    {
        event EventHandler OperationCompleted;
        bool OperationInProgress { get; }
        int Id { get; }
        string ModelLabel { get; }
        string SelectedGroup { get; }
        string EditedPRIVARALabel { get; set; }
        bool EditLabel { get; set; }
        ProtectionLevels ProtectionLevel { get; set; }
        ProtectionLevels ModelProtectionLevel { get; set; }
        bool IsDirty { get; }
        void ClearDirty();
        void ValidateAttributes();
        void ClearAttributesEvents();
    }
}
