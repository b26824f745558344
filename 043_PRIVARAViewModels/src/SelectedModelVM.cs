using System.ComponentModel;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// this interface is used by the selected model tree
    /// </summary>
    public interface ISelectedModel
    {
        /// <summary>
        /// Models form a tree through Parent. FirstLevel marks a node at the root.
        /// </summary>
        string Note { get; set; }
        string Label { get; set; }
        ISelectedModel Parent { get; set; }
        SortableObservableCollection<FiscalModelsCl> ChildModels { get; }
        SortableObservableCollection<ModelCashFormulaCl> FormulaList { get; }
        ICollectionView ChildModelsView { get; }
        bool FirstLevel { get; }
        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }
        int Id { get; }

        void Dispose();
    }

    /// <summary>
    /// this interface is used by the Selected Note tree
    /// </summary>
    public interface ISelectedNote
    {
        /// <summary>
        /// Notes form a tree through Parent. IsField marks field nodes.
        /// </summary>
        string Note { get; set; }
        string Label { get; set; }
        ISelectedNote Parent { get; set; }
        bool IsField { get; }
        bool IsSelected { get; set; }
        int Id { get; }
    }
}
