/*
 * Holds the list of model deck segments for the UI and supplies generic WPF commands that step
 * through or save the current item of any PhdBaseViewModel's WorkList. The view model loads its
 * list through a ModelDeckSegmentCl instance, looks items up by ModelDeckSegmentId and reports
 * whether any item has unsaved changes. Each navigation command moves the WorkList's current
 * position and pulls it back if it runs off either end. It then fires an event named from
 * ViewModelName plus "_Changed" that carries the new current item. The save-and-move variants
 * first save a dirty current item.
 */
using System;
using System.Linq;
using PRIVARA.EventManager;
using Caliburn.Micro;
using PRIVARA.Common;
using PRIVARA.Utilities.Extensions;
using System.Data.SqlClient;
using System.Data;
using System.Windows;



using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Common;
using PRIVARA.Constants;
using System.Windows.Input;

namespace PRIVARA.ViewModels
{
    public class ModelDeckSegmentViewModel : PhdBaseViewModel<ModelDeckSegmentCl>
    {
        /// <summary>
        /// True when at least one item in WorkList is not Clean; false for an empty list.
        /// </summary>
        public bool ListDirty
        {
            get
            {
                bool returnValue = (from o in WorkList
                                    where o.Dirty != RecordStatus.Clean
                                    select o).Any();
                return returnValue;
            }
        }

        public ModelDeckSegmentViewModel()
        {

            // This instance serves only to call LoadList. ViewModelName feeds the event names the
            // navigation commands fire, here ModelDeckSegment_Changed.
            WorkStruct = new ModelDeckSegmentCl();
            ViewModelName = "ModelDeckSegment";
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);              
        }

        /// <summary>
        /// Lookup goes by ModelDeckSegmentId, not by reference. The getter returns the first item
        /// with the same id, or a new empty ModelDeckSegmentCl when none matches, so it never
        /// returns null.
        /// </summary>
        public override ModelDeckSegmentCl this[ModelDeckSegmentCl index]
        {
            get
            {
                ModelDeckSegmentCl returnValue = new ModelDeckSegmentCl();

                foreach (var item in _workList.Where(t => t.ModelDeckSegmentId == index.ModelDeckSegmentId))
                {
                    returnValue = item;
                    break;
                }
                return returnValue;
            }
            set
            {
                // For an id not in the list, FirstOrDefault gives null and pos becomes -1, so the
                // set is ignored.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelDeckSegmentId == index.ModelDeckSegmentId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
    }





    #region Commands


    /// <summary>
    /// Saves the current item if it is dirty and then advances. It works with any PhdBaseCl-derived
    /// item type.
    /// </summary>
    public class workListSaveAndMoveNextCommand<t> : System.Windows.Input.ICommand
        where t : PhdBaseCl<t>
    {
        private readonly PhdBaseViewModel<t> _vm;

        public Key GestureKey { get; set; }
     
        public ModifierKeys GestureModifier { get; set; }

        public MouseAction MouseGesture { get; set; }


        public workListSaveAndMoveNextCommand(PhdBaseViewModel<t> vm)
        {
            _vm = vm;
        }
        public bool CanExecute(object parameter)
        {
            // Enabled with two or more items and a current index below Count, so it stays enabled
            // on the last item too.
            return _vm.WorkList.Count > 1 && _vm.WorkList.CurrentItem < _vm.WorkList.Count;
        }

        public event EventHandler CanExecuteChanged
        {
            // Routing through CommandManager.RequerySuggested lets WPF re-evaluate CanExecute by
            // itself after input and focus changes.
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if (_vm.WorkList.Count > 0)
            {
                // The current item is saved only when its Dirty status is not Clean; a CurrentItem
                // of -1 skips the save.
                if (_vm.WorkList.CurrentItem >= 0 &&
                    ((IDirty)_vm.WorkList.GetItemAt(_vm.WorkList.CurrentItem)).Dirty != RecordStatus.Clean)
                {
                    ((t)_vm.WorkList.GetItemAt(_vm.WorkList.CurrentItem)).Save();
                }
                _vm.WorkList.MoveCurrentToNext();
                // If the new position holds no item, step back so the current item stays on a real
                // entry.
                if (_vm.WorkList.GetItemAt(_vm.WorkList.CurrentItem) == null)
                {
                    _vm.WorkList.MoveCurrentToPrevious();
                }
                // The event name is the trimmed ViewModelName plus "_Changed", and the args carry
                // the item that is now current.
                PhdEventArgs<string> pea = new PhdEventArgs<string>(_vm.ViewModelName.Trim() + " Changed", _vm.WorkList.GetItemAt(_vm.WorkList.CurrentItem));
                string Event = _vm.ViewModelName.Trim() + "_Changed";
                _vm.EventMgr.Fire(Event, this, pea);
            }
        }
    }
    public class workListSaveAndMovePrevCommand<t> : System.Windows.Input.ICommand
        where t : PhdBaseCl<t>
    {
        private readonly PhdBaseViewModel<t> _vm;

        public Key GestureKey { get; set; }

        public ModifierKeys GestureModifier { get; set; }

        public MouseAction MouseGesture { get; set; }


        public workListSaveAndMovePrevCommand(PhdBaseViewModel<t> vm)
        {
            _vm = vm;
        }
        public bool CanExecute(object parameter)
        {
            // Enabled only with at least two items and when the current one is not the first.
            return _vm.WorkList.Count > 1 && _vm.WorkList.CurrentItem > 0;
        }

        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if (_vm.WorkList.CurrentItem >= 0 &&
                    ((IDirty)_vm.WorkList.GetItemAt(_vm.WorkList.CurrentItem)).Dirty != RecordStatus.Clean)
            {
                ((t)_vm.WorkList.GetItemAt(_vm.WorkList.CurrentItem)).Save();
            }
            _vm.WorkList.MoveCurrentToPrevious();
            // Moving before the first item yields -1, so the cursor is put back on the first item.
            if (_vm.WorkList.CurrentItem == -1)
            {
                _vm.WorkList.MoveCurrentToNext();
            }
            PhdEventArgs<string> pea = new PhdEventArgs<string>(_vm.ViewModelName.Trim() + " Changed", _vm.WorkList.GetItemAt(_vm.WorkList.CurrentItem));
            string Event = _vm.ViewModelName.Trim() + "_Changed";
            _vm.EventMgr.Fire(Event, this, pea);
        }
    }
    /// <summary>
    /// Moves to the next item without saving, then fires the same _Changed event.
    /// </summary>
    public class workListNextCommand<t> : System.Windows.Input.ICommand
        where t : PhdBaseCl<t>
    {
        private readonly PhdBaseViewModel<t> _vm;

        public Key GestureKey { get; set; }

        public ModifierKeys GestureModifier { get; set; }

        public MouseAction MouseGesture { get; set; }


        public workListNextCommand(PhdBaseViewModel<t> vm)
        {
            _vm = vm;
        }
        public bool CanExecute(object parameter)
        {
            // Disabled on the last item, unlike the save-and-move-next command, which stays
            // enabled there.
            return _vm.WorkList.Count > 1 && _vm.WorkList.CurrentItem < _vm.WorkList.Count - 1;
        }

        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if (_vm.WorkList.Count > 0)
            {
                _vm.WorkList.MoveCurrentToNext();
                if (_vm.WorkList.GetItemAt(_vm.WorkList.CurrentItem) ==null)
                {
                    _vm.WorkList.MoveCurrentToPrevious();
                }
                PhdEventArgs<string> pea = new PhdEventArgs<string>(_vm.ViewModelName.Trim() + " Changed", _vm.WorkList.GetItemAt(_vm.WorkList.CurrentItem));
                string Event = _vm.ViewModelName.Trim() + "_Changed";
                _vm.EventMgr.Fire(Event, this, pea);
            }
        }
    }
    /// <summary>
    /// Moves back without saving; a move before the first item is undone by stepping forward again.
    /// </summary>
    public class workListPrevCommand<t> : System.Windows.Input.ICommand
        where t : PhdBaseCl<t>
    {
        private readonly PhdBaseViewModel<t> _vm;

        public Key GestureKey { get; set; }

        public ModifierKeys GestureModifier { get; set; }

        public MouseAction MouseGesture { get; set; }


        public workListPrevCommand(PhdBaseViewModel<t> vm)
        {
            _vm = vm;
        }
        public bool CanExecute(object parameter)
        {
            return _vm.WorkList.Count > 1 && _vm.WorkList.CurrentItem > 0;
        }

        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if (_vm.WorkList.Count > 0)
            {
                _vm.WorkList.MoveCurrentToPrevious();
                if (_vm.WorkList.CurrentItem == -1)
                {
                    _vm.WorkList.MoveCurrentToNext();
                }
                PhdEventArgs<string> pea = new PhdEventArgs<string>(_vm.ViewModelName.Trim() + " Changed", _vm.WorkList.GetItemAt(_vm.WorkList.CurrentItem));
                string Event = _vm.ViewModelName.Trim() + "_Changed";
                _vm.EventMgr.Fire(Event, this, pea);
            }
        }
    }
    public class workListSaveCommand<t> : System.Windows.Input.ICommand
        where t : PhdBaseCl<t>
    {
        private readonly PhdBaseViewModel<t> _vm;

        public Key GestureKey { get; set; }

        public ModifierKeys GestureModifier { get; set; }

        public MouseAction MouseGesture { get; set; }


        public workListSaveCommand(PhdBaseViewModel<t> vm)
        {
            _vm = vm;
        }
        public bool CanExecute(object parameter)
        {
            // Enabled only while the item at CurrentItem has unsaved changes.
            return _vm.WorkList[_vm.WorkList.CurrentItem].Dirty != RecordStatus.Clean;
        }

        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // Calls the current item's own Save(), which persists that single record without
            // moving.
            _vm.WorkList[_vm.WorkList.CurrentItem].Save();
        }
    }

    #endregion



}
