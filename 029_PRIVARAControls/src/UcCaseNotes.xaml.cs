/*
 * Code-behind for a case-notes view that binds to the current case and can put a given note into
 * edit mode on request. The constructor subscribes OnSelectNote to the "SelectNote" local event.
 * When that event carries a CaseNotesCl, the matching grid record's Note cell is activated,
 * scrolled into view and opened for editing with the caret at the end. Dispose and the finalizer
 * both release the local event subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using EcoIface;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using Application = System.Windows.Application;
using DataTable = System.Data.DataTable;
using TextBox = System.Windows.Controls.TextBox;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcCaseNotes.xaml
    /// </summary>
    public partial class UcCaseNotes :  ISearchableFormComponent
    {
        #region "Private Members"

        public localEventCl LclEvent;

        private readonly Func<Object, PhdEventArgs<String>, Boolean> _onSelecteNote;
        #endregion//End of Private Members

        #region "Constructors"

        public UcCaseNotes()
        {
            InitializeComponent();
            // In the designer nothing is subscribed, and LclEvent and _onSelecteNote stay null.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }
            LclEvent = new localEventCl();           
            _onSelecteNote = OnSelectNote;          
            LclEvent.addEventItem("SelectNote", _onSelecteNote);
            DataContext = CurrentCaseCl.Instance;
        }

        ~UcCaseNotes()
        {
           // Only runs if Dispose was not called, since Dispose suppresses finalization.
           LclEvent?.Dispose(); 
        }
      
        #endregion //End of Constructors

        #region "Private Methods"

        /// <summary>
        /// Each failed lookup stops quietly. The presenter is null when the cell has no visual yet,
        /// and the editor must be a XamTextEditor to be positioned. The handler returns false on
        /// every path, including success.
        /// </summary>
        private Boolean OnSelectNote(object sender, PhdEventArgs<string> ea)
        {
            if (!(ea.Data is CaseNotesCl)) { return false; }
            var record = MemosGrid.GetRecordFromDataItem(ea.Data, true);
            if (record == null) { return false; }
            Cell cell = record.Cells["Note"];
            if (cell == null) { return false; }
            cell.IsActive = true;
            MemosGrid.BringCellIntoView(cell);
            CellValuePresenter presenter = CellValuePresenter.FromCell(cell);
            if (presenter == null) {return false;}
            if (!(presenter.Editor is XamTextEditor box)) {return false;}
            // Caret goes after the last character with nothing selected, so typing appends to the
            // note.
            box.SelectionStart = box.TextLength;
            box.SelectionLength = 0;
            box.MaxHeight = 500;
            box.StartEditMode();
            return false;
        }

        #endregion //End of Private Methods
        #region "Public Methods"
        public void Dispose()
        {
            LclEvent?.Dispose();
            LclEvent = null;
            GC.SuppressFinalize(this);
        }
        public void OnFormDeactivated()
        {
        }
        public Boolean ActivateSearch()
        {
            return SearchBox.ActivateSearch();
        }
        #endregion //End of Public Methods

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
