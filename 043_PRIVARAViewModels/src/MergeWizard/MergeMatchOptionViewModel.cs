/*
 * Models one node in a tree of merge options and keeps its three-state value
 * IsAttributeOverWrittenDuringMerge consistent with its parent, its children and certain named
 * siblings. Each value change raises PropertyChanged, and the node's own OnOptionsChanged handler
 * turns that into CascadeChanges. CascadeChanges pushes a definite value down to every child
 * through UpdateFromParent. It then recomputes the parent as true, false or null from all of the
 * parent's children through UpdateParent. It also enables or disables a fixed partner sibling for
 * the options labelled GraphMerge, GeneralInfo and Fiscalmodellinks. Private flags are set around
 * each nested assignment to tell the receiving node where the change came from, so a pushed value
 * is not recomputed back up and a recomputed value is not pushed back down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Core.Extensions;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.MergeWizard
{
    /// <summary>
    /// Parent and ChildOptions are assigned separately by callers and nothing here links them. The
    /// cascade finds siblings and recomputes through Parent, so a child's Parent must hold the
    /// collection the child sits in.
    /// </summary>
    public class MergeMatchOptionViewModel : INotifyPropertyChanged
    {
        #region propertry
        /// <summary>
        /// Starts true; null is the mixed state a parent holds when its children disagree.
        /// </summary>
        private bool? _IsAttributeOverWrittenDuringMerge = true;
        public bool? IsAttributeOverWrittenDuringMerge
        {
            get
            {
                // Reading while disabled silently resets the stored value to false without a
                // notification, so a disabled option always reports false.
                if (!_isEnabled)
                {
                    _IsAttributeOverWrittenDuringMerge = false;
                }
                return _IsAttributeOverWrittenDuringMerge;
            }
            set
            {
                // Assigning the value already held does nothing and raises no notification.
                if (!(_IsAttributeOverWrittenDuringMerge == value))
                {
                    // An option without children has no mixed state, so null flips the stored
                    // value instead: true becomes false and false becomes true. A stored null
                    // never gets here, because it would equal the incoming null.
                    if (value == null && ChildOptions.Count <= 0)
                    {
                        _IsAttributeOverWrittenDuringMerge = !_IsAttributeOverWrittenDuringMerge;
                    }
                    else
                    {
                        // A parent leaving the mixed state turns false into true while any child
                        // is still true or null. For example, with children {true, false}, a
                        // stored null and an incoming false, the result is true; false stands only
                        // when every child is already false.
                        if (ChildOptions.Count > 0 && value == false && _IsAttributeOverWrittenDuringMerge == null)
                        {
                            if (ChildOptions.Any(x => !(x.IsAttributeOverWrittenDuringMerge == false)))
                            {
                                value = true;
                            }
                        }

                        _IsAttributeOverWrittenDuringMerge = value;
                    }

                    // This notification starts the cascade, so any direction flag must already be
                    // set before the assignment.
                    OnPropertyChanged("IsAttributeOverWrittenDuringMerge");
                }
            }
        }

        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get
            {
                // Same silent reset as in the value getter, so reading IsEnabled alone clears a
                // disabled option's value.
                if (!_isEnabled)
                {
                    _IsAttributeOverWrittenDuringMerge = false;
                }
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                // Enabling sets the value to true and disabling sets it to false. When that
                // changes the value, the full value cascade runs before IsEnabled is announced.
                IsAttributeOverWrittenDuringMerge = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        #endregion

        #region Constructor
        public MergeMatchOptionViewModel()
        {
            _childOptions = new SortableObservableCollection<MergeMatchOptionViewModel>();
            // Routes every notification this instance raises into the cascade handler.
            PropertyChanged = OnOptionsChanged;
        }

        #endregion

        #region Events

        private void OnOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsEnabled and the empty name raised by BaseChanged are ignored. IsEnabled's effect
            // on the value already arrives as its own IsAttributeOverWrittenDuringMerge
            // notification.
            if (e.PropertyName == "IsEnabled" || e.PropertyName == string.Empty)
            {
                return;
            }

            if (e.PropertyName == "IsAttributeOverWrittenDuringMerge")
            {
                CascadeChanges();
            }
        }

        /// <summary>
        /// The order of branches matters: a recomputation coming from below is handled first, then
        /// the push down to children, then sibling enabling, and finally the recomputation of this
        /// node's parent.
        /// </summary>
        private void CascadeChanges()
        {
            // This node was just recomputed by one of its children, so the change travels only
            // further up to the grandparent and never back down to the children.
            if (CascadeUp && Parent != null)
            {
                Parent.CascadeUp = true;
                UpdateParent(Parent);
                Parent.CascadeUp = false;
                return;
            }

            // Set while this node is pushing its value down; any notification arriving on this
            // node during that push returns here.
            if (UpdateOff)
            { 
                return;
            }

            // A mixed (null) value is never pushed down, so children keep their own values.
            if (ChildOptions.Any() && this._IsAttributeOverWrittenDuringMerge != null)
            {
                UpdateOff = true;
                // A root recomputed from below still has CascadeUp set here. It is cleared and the
                // push is skipped, so children are not overwritten with a value derived from them.
                if (CascadeUp)
                {
                    CascadeUp = false;
                }
                else
                {
                    // Example: checking a parent sets each child to true through UpdateFromParent,
                    // and each child repeats this for its own children.
                    this.ChildOptions.ForEach(x => x.UpdateFromParent((bool)this._IsAttributeOverWrittenDuringMerge));
                }
                UpdateOff = false;
            }

            if (Parent == null) return;

            // Reached when the parent pushed this value down. Sibling enabling goes through
            // SetEnabledFromParent so the sibling does not recompute the parent either, and this
            // node skips UpdateParent because the parent already decided the value.
            if (parentalUpdate)
            {
                // Fixed pairs by resource label: GraphNotes follows GraphMerge, TestData follows
                // GeneralInfo, and NewFiscalmodellinks follows Fiscalmodellinks. The sibling is
                // enabled only while its partner holds true; null counts as false.
                if (this.OptionLabel == UIResources.GraphMerge)
                {
                    var ChildOption = Parent._childOptions.FirstOrDefault(x => x.OptionLabel == UIResources.GraphNotes);
                    if (ChildOption != null)
                       ChildOption.SetEnabledFromParent(IsAttributeOverWrittenDuringMerge.GetValueOrDefault());
                }
                if (this.OptionLabel == UIResources.GeneralInfo)
                {
                    var ChildOption = Parent._childOptions.FirstOrDefault(x => x.OptionLabel == UIResources.TestData);
                    if (ChildOption != null)
                        ChildOption.SetEnabledFromParent(IsAttributeOverWrittenDuringMerge.GetValueOrDefault());
                }
                if (this.OptionLabel == UIResources.Fiscalmodellinks)
                {
                    var ChildOption = Parent._childOptions.FirstOrDefault(x => x.OptionLabel == UIResources.NewFiscalmodellinks);
                    if (ChildOption != null)
                        ChildOption.SetEnabledFromParent(IsAttributeOverWrittenDuringMerge.GetValueOrDefault());
                }
                
               parentalUpdate = false;

                return;
            }

            // Same pairs as above, but setting IsEnabled directly lets the sibling's own value
            // change recompute the parent as well.
            if (this.OptionLabel == UIResources.GraphMerge)
            {
                var ChildOption = Parent._childOptions.FirstOrDefault(x => x.OptionLabel == UIResources.GraphNotes);
                if (ChildOption != null)
                    ChildOption.IsEnabled = IsAttributeOverWrittenDuringMerge.GetValueOrDefault();
            }
            if (this.OptionLabel == UIResources.GeneralInfo)
            {
                var ChildOption = Parent._childOptions.FirstOrDefault(x => x.OptionLabel == UIResources.TestData);
                if (ChildOption != null)
                    ChildOption.IsEnabled = IsAttributeOverWrittenDuringMerge.GetValueOrDefault();
            }
            if (this.OptionLabel == UIResources.Fiscalmodellinks)
            {
                var ChildOption = Parent._childOptions.FirstOrDefault(x => x.OptionLabel == UIResources.NewFiscalmodellinks);
                if (ChildOption != null)
                    ChildOption.IsEnabled = IsAttributeOverWrittenDuringMerge.GetValueOrDefault();
            }
            // A change that did not come from the parent ends by recomputing the parent from all
            // its children.
            UpdateParent(Parent);
        }

        /// <summary>
        /// Worked cases: children {true, true} make the parent true, {false, false} make it false,
        /// and {true, false} make it null. The parent is assigned only when its value differs. The
        /// CascadeUp wrapping makes the parent's own cascade move upward instead of pushing the
        /// derived value back onto its children.
        /// </summary>
        private void UpdateParent(MergeMatchOptionViewModel parent)
        {
            if (parent.ChildOptions.All(x => x.IsAttributeOverWrittenDuringMerge == true))
            {
                if (parent.IsAttributeOverWrittenDuringMerge != true)
                {
                    parent.CascadeUp = true;
                    parent.IsAttributeOverWrittenDuringMerge = true;
                    parent.CascadeUp = false;
                }
            }
            else if (parent.ChildOptions.All(x => x.IsAttributeOverWrittenDuringMerge == false))
            {
                if (parent.IsAttributeOverWrittenDuringMerge != false)
                {
                    parent.CascadeUp = true;
                    parent.IsAttributeOverWrittenDuringMerge = false;
                    parent.CascadeUp = false;
                }
            }
            else if (parent.IsAttributeOverWrittenDuringMerge != null)
            {
                parent.CascadeUp = true;
                parent.IsAttributeOverWrittenDuringMerge = null;
                parent.CascadeUp = false;
            }
        }

        /// <summary>
        /// Used for sibling enabling during a push from the parent; parentalUpdate keeps the
        /// sibling from recomputing the parent in the middle of that push.
        /// </summary>
        private void SetEnabledFromParent(bool state)
        {
            parentalUpdate = true;
            IsEnabled = state;
            parentalUpdate = false;
        }

        /// <summary>
        /// Called by the parent for each child; parentalUpdate makes the child skip UpdateParent
        /// and is reset afterwards.
        /// </summary>
        protected void UpdateFromParent(bool state)
        {
            parentalUpdate = true;
            IsAttributeOverWrittenDuringMerge = state;
            parentalUpdate = false;
        }

        #endregion


        #region Properties

        public string OptionLabel { get; set; }

        #region Parent

        public MergeMatchOptionViewModel Parent { get; set; }

        #endregion

        #region ChildOptions 

        /// <summary>
        /// Created in the constructor and again lazily by the getter, so ChildOptions never returns
        /// null, even after Dispose sets it to null.
        /// </summary>
        private SortableObservableCollection<MergeMatchOptionViewModel> _childOptions;

        public SortableObservableCollection<MergeMatchOptionViewModel> ChildOptions
        {
            get
            {
                if (_childOptions == null)
                {
                    _childOptions = new SortableObservableCollection<MergeMatchOptionViewModel>();
                }
                return _childOptions;
            }
            set { _childOptions = value; }
        }
        #endregion

        #endregion

        #region NotifyPropertyChanged Members

        #region PropertyChanged

        public virtual event PropertyChangedEventHandler PropertyChanged;

        #region Fire the PropertyChanged event

        protected void OnPropertyChanged(string propertyName)
        {
            // A NullReferenceException from a handler is dropped. Any other exception is logged at
            // error level for the GUI subsystem with the current source line number and does not
            // reach the caller.
            var handler = PropertyChanged;
            if (handler != null)
            {
                try
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
                catch (NullReferenceException)
                {
                }
                catch (Exception ex)
                {
                    Constants.LogCl.Instance.LogMsg(Constants.LogSubsysEnum.GUI, Constants.LogLevelEnum.Error, 0, 0, "PhdBaseCl.RaisePropertyChanged", new System.Diagnostics.StackFrame(true).GetFileLineNumber(), ex.Message);
                }
            }
        }

        #endregion

        #endregion

        #region BaseChange

        /// <summary>
        /// The empty property name tells bindings that every property may have changed;
        /// OnOptionsChanged ignores it, so no cascade runs.
        /// </summary>
        public virtual void BaseChanged()
        {
            OnPropertyChanged("");
        }
        #endregion

        #endregion
        /// <summary>
        /// Set on a node while it is being recomputed from its children, so its own cascade moves
        /// upward only.
        /// </summary>
        private bool CascadeUp = false;
        /// <summary>
        /// Set while this node pushes its value down to its children.
        /// </summary>
        private bool UpdateOff = false;

        #region Override _isdirty

        /// <summary>
        /// Set while the parent assigns this node; it tells CascadeChanges to skip recomputing the
        /// parent.
        /// </summary>
        private bool parentalUpdate = false;
        #endregion

        #region Dispose
        /// <summary>
        /// Disposes the whole subtree depth-first before this node's collection; afterwards the
        /// getter hands out a fresh empty collection.
        /// </summary>
        public void Dispose()
        {
            var options = this.ChildOptions;
            if (options != null)
            {
                options.ForEach(c => c.Dispose());
            }

            this.ChildOptions?.Dispose();
            this.ChildOptions = null;
        }
        #endregion
    }
}
