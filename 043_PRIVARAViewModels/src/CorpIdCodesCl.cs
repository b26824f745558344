/*
 * Wraps one CorpIdCodesStruc record as a bindable ID-code item and moves records between the
 * shared CorpIdCodesClass singleton and a SortableObservableCollection used by the UI. The loaders
 * fill the collection from the singleton's WorkList or from a supplied list, mark every item Clean
 * and make the "Unique ID" entry with id 8 read-only. Property setters write through to the
 * record, raise change notifications and mark the item as changed. Renaming an already-saved item
 * saves it at once and fires the IdCode.Changed event. The record's Status field holds the edit
 * state, which the Dirty property mirrors into the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Utilities.Extensions;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources;
using PRIVARA.ViewModels.Classes;



namespace PRIVARA.ViewModels
{


	/// <summary>
    /// Instantiates Class as ViewModel
    /// </summary>
    [UsedImplicitly]
    public class CorpIdCodesCl : PhdBaseCl<CorpIdCodesCl>, IComparer<CorpIdCodesCl>
    {
        #region Class Member Declarations
        /// <summary>
        /// Backing record read and written by every data property; only the explicit conversion
        /// from CorpIdCodesStruc sets it.
        /// </summary>
        private CorpIdCodesStruc _workStruc;
        /// <summary>
        /// Set only by the loaders, for the "Unique ID" entry; it is kept on this item and not on
        /// the record, so it is not saved.
        /// </summary>
        public bool IsReadOnly { get; set; } = false;

        #endregion

        #region 
        /// <summary>
        /// Converts a list the caller already holds instead of querying, so the caller decides
        /// which records appear. Exceptions are logged and not rethrown, so the list may be only
        /// partly filled after a failure.
        /// </summary>
        public void LoadList(SortableObservableCollection<CorpIdCodesCl> pList, phdBaseListCl<CorpIdCodesStruc> pIdCodes)
        {
            // Paired with DecrementLoading in the finally block, so the loading count stays
            // balanced even when conversion or logging throws.
            IncrementLoading();
            try
            {
                pList.Clear();

                // Translate table items into ViewModel items
                foreach (var item in pIdCodes.Select(workClass => (CorpIdCodesCl)workClass))
                {
                    item.Dirty = RecordStatus.Clean;

                    // Label returns the display form with underscores turned into spaces, so a
                    // stored "Unique_ID" also matches here; both the label and the id must match.
                    if (item.Label == "Unique ID" && item.CorpIdCodeId == 8)
                    {
                        item.IsReadOnly = true;
                    }

                    pList.Add(item);
                }
            } catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally {
                DecrementLoading();
            }
            
        }

        /// <summary>
        /// Runs getByLevel first and then reads the singleton's WorkList, so the items shown are
        /// whatever that call leaves in WorkList for the given level.
        /// </summary>
        public void LoadList(SortableObservableCollection<CorpIdCodesCl> pList, IdCodeLevelEnum pLevel)
        {
            IncrementLoading();
            try
            {
                pList.Clear();
                CorpIdCodesClass.CorpIdCodesClassInstance.getByLevel(pLevel);

                foreach (var item in CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.Select(workClass => (CorpIdCodesCl)workClass))
                {
                    item.Dirty = RecordStatus.Clean;

                    if (item.Label == "Unique ID" && item.CorpIdCodeId == 8)
                    {
                        item.IsReadOnly = true;
                    }
                    
                    pList.Add(item);
                }
            } catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally {
                DecrementLoading();
            }
            
                
        }





        //  NECESSARY PROPERTIES - DO NOT DELETE!
        //==========================================

        [System.ComponentModel.Bindable(true)]
        public string Blank => string.Empty;



        /// <summary>
        /// Like the other simple setters, this acts only on a real change: it writes the record,
        /// notifies bindings and marks the item Change.
        /// </summary>
        public int CorpIdCodeId
        {
            get => _workStruc.CorpIdCodeId;
            set
            {
                if (_workStruc.CorpIdCodeId != value)
                {
                    _workStruc.CorpIdCodeId = value;
                    RaisePropertyChanged(nameof(CorpIdCodeId));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public IdCodeLevelEnum IdCodeLevel
        {
            get => _workStruc.IdCodeLevel;
            set
            {
                if (_workStruc.IdCodeLevel != value)
                {
                    _workStruc.IdCodeLevel = value;
                    RaisePropertyChanged(nameof(IdCodeLevel));
                    // LevelLabel is computed from IdCodeLevel, so bindings to it must be told
                    // separately.
                    RaisePropertyChanged(nameof(LevelLabel));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Any level other than the three listed gives an empty string.
        /// </summary>
        public string LevelLabel
        {
            get
            {
                var retVal = string.Empty;
                switch (IdCodeLevel)
                {
                    case IdCodeLevelEnum.CorpId:
                        retVal = "Corporate";
                        break;

                    case IdCodeLevelEnum.ProjectId:
                        retVal = "Project";
                        break;

                    case IdCodeLevelEnum.CaseId:
                        retVal = "Case";
                        break;

                }
                return retVal;
            }

        }

        /// <summary>
        /// The record stores spaces as underscores and backslashes as '#'; the getter converts back
        /// and trims, so a stored "Unique_ID " shows as "Unique ID".
        /// </summary>
        public string Label
        {
            get => _workStruc.Label.Trim().Replace("_", " ").Replace("#", "\\");
            set
            {

                // A null value is treated as empty, so the Trim and Replace calls below cannot
                // fail.
                value = value ?? string.Empty;

                //No need to do anything if they are the same
                if (string.CompareOrdinal(_workStruc.Label, value.Trim().Replace(" ", "_").Replace("\\", "#")) == 0)
                    return;


                //Cache the existing label
                var existingLabel = _workStruc.Label;

                /**************************  VALIDATE THE ITEM IS BEING CHANGED TO AN ITEM WITHIN _ALLOWABLE_PROJECT_UIDS  **********/
                if (!string.IsNullOrEmpty(existingLabel) && !CorpIdCodesViewModel.Instance.ValidateLabel(value))
                {
                    // A rename that the view-model rejects is dropped without notice and without
                    // raising PropertyChanged. The check is skipped when the old label is empty,
                    // so a new item can take any first label.
                    return;
                }

                // Stored in the encoded form; for example, "Case Ref" is stored as "Case_Ref".
                _workStruc.Label = value.Trim().Replace(" ", "_").Replace("\\", "#");

                //No need to do anything else if the item has NOT ALREADY been saved to the database
                if (string.IsNullOrEmpty(existingLabel) || Dirty == RecordStatus.Insert)
                    return;

                // Saved so that a failed save can put the item back in its earlier state.
                var existingStatus = Dirty;
                // Forces the Change path in Save(), so the rename is written through setById as an
                // update.
                Dirty = RecordStatus.Change;

                try
                {
                    // Save() rethrows after logging, which brings control to the catch below; the
                    // event fires only when the save succeeds.
                    Save();
                    EventMgr.Fire(PRIVARA.Common.Events.EventList.IdCode.Changed, this, new PhdEventArgs<string>("IdCodeChanged", this));
                }
                catch (Exception ex)
                {
                    string message;
                    // A database error whose message contains "SpecialChars" gets a rename prompt;
                    // any other error shows the raw message and exception type.
                    if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains("SpecialChars"))
                    {
                        message =
                            $"The ID Code name '{value}' contains special characters. ID Codes cannot contain characters such as apostrophe characters. Please rename the ID Code.";
                    }
                    else
                    {
                        message =
                            $"There was an error saving the ID Code to the database.\nPlease contact support for further assistance. \n\nError Details:\n{ex.Message}\n{ex.GetType()}";
                    }
                    DialogService.Instance.ShowMessage(message, "ERROR", false, null, null, PrivaraMessageBoxModes.Warning);

                    // Turns off the view-model's close-time product check before the old label and
                    // status are restored.
                    CorpIdCodesViewModel.Instance.CheckProductsAreValidOnClose = false;
                    //Restore the existing label since the save did not work. This will also prevent the
                    //OnClose method from reverting any changes
                    _workStruc.Label = existingLabel;
                    Dirty = existingStatus;
                }
                // Reached only for items that were already saved, whether or not the save worked,
                // so bindings reread either the new label or the restored one.
                RaisePropertyChanged(nameof(Label));




            }
        }

        /// <summary>
        /// Raw stored form with underscores and '#', without the display conversion.
        /// </summary>
        public string UnfilteredLabel => _workStruc.Label;

        public bool DoNotDelete
        {
            get => _workStruc.DoNotDelete;
            set
            {
                if (_workStruc.DoNotDelete != value)
                {
                    _workStruc.DoNotDelete = value;
                    RaisePropertyChanged(nameof(DoNotDelete));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public string GroupLabel
        {
            get => _workStruc.GroupLabel;
            set
            {
                if (_workStruc.GroupLabel != value)
                {
                    _workStruc.GroupLabel = value;
                    RaisePropertyChanged(nameof(GroupLabel));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Exposes the variant type as an int; the setter casts any int to PhdVariantType without
        /// checking its range.
        /// </summary>
        public int TypeIdCode
        {
            get => (int)_workStruc.TypeIdCode;
            set
            {
                if (_workStruc.TypeIdCode == (PhdVariantType)value)
                    return;

                _workStruc.TypeIdCode = (PhdVariantType)value;
                RaisePropertyChanged(nameof(TypeIdCode));
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Only three variant types have names: Double shows as "Number" and DateTime as "Date".
        /// Any other type gives an empty string.
        /// </summary>
        public string TypeLabel
        {
            get
            {
                var retVal = string.Empty;

                switch ((int)_workStruc.TypeIdCode)
                {
                    case (int)PhdVariantType.String:
                        retVal = "String";
                        break;
                    case (int)PhdVariantType.Double:
                        retVal = "Number";
                        break;
                    case (int)PhdVariantType.DateTime:
                        retVal = "Date";
                        break;
                }

                return retVal;
            }
        }



        //  NECESSARY DATAENTRY PROPERTY
        //=====================================

        public override RecordStatus Dirty
        {
            // The record's Status is the real state; each read first copies it into base.Dirty so
            // the two cannot drift apart.
            get
            {
                if (base.Dirty != _workStruc.Status)
                    base.Dirty = _workStruc.Status;

                return _workStruc.Status;
            }
            set
            {
                if (base.Dirty != _workStruc.Status)
                    base.Dirty = _workStruc.Status;

                // Clean is written to both places directly, without passing through the base
                // setter's rules.
                if (value == RecordStatus.Clean)
                {
                    _workStruc.Status = RecordStatus.Clean;
                    base.Dirty = _workStruc.Status;
                    return;
                }


                // Other states pass through the base setter first, and whatever it keeps is copied
                // back to the record.
                base.Dirty = value;
                _workStruc.Status = base.Dirty;
            }
        }

        #endregion

        #region CTOR
        public CorpIdCodesCl() { }
        /// <summary>
        /// A null record throws InvalidOperationException, so the loaders' Select never yields a
        /// null item.
        /// </summary>
        public static explicit operator CorpIdCodesCl(CorpIdCodesStruc x)
        {
            if (x == null) throw new InvalidOperationException();

            return new CorpIdCodesCl() { _workStruc = x };
        }
        /// <summary>
        /// Gives back the wrapped record itself; a null item throws the same exception.
        /// </summary>
        public static explicit operator CorpIdCodesStruc(CorpIdCodesCl x)
        {
            if (x == null) throw new InvalidOperationException();

            return x._workStruc;
        }
        #endregion


        #region Data Operations
        /// <summary>
        /// Load data from Table
        /// </summary>
        public override void LoadList(SortableObservableCollection<CorpIdCodesCl> pList)
        {
            // Loads every record through getAll into the shared WorkList and then wraps each one,
            // as the other loaders do.
            IncrementLoading();
            try
            {
                pList.Clear();

                // Load data from table
                CorpIdCodesClass.CorpIdCodesClassInstance.getAll();

                // Translate table items into ViewModel items
                foreach (var item in CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.Select(workClass => (CorpIdCodesCl)workClass))
                {
                    item.Dirty = RecordStatus.Clean;

                    if (item.Label == "Unique ID" && item.CorpIdCodeId == 8)
                    {
                        item.IsReadOnly = true;
                    }

                    pList.Add(item);


                }
            } catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally {
                DecrementLoading();
            }
            
                
        }

        /// <summary>
        /// Save data to the Table
        /// </summary>
        public override void Save(SortableObservableCollection<CorpIdCodesCl> pList)
        {
            // Errors are logged and not rethrown, unlike Save(), so callers get no sign of a
            // failed batch.
            try
            {
                // Walks backwards because deleted items are removed from pList during the loop.
                // With three items, removing index 2 leaves indexes 0 and 1, which are still to be
                // visited, unchanged.
                for (var ix = pList.Count - 1; ix >= 0; ix--)
                {
                    var item = pList[ix];
                    if (item.Dirty != RecordStatus.Clean)
                    {
                        var data = default(CorpIdCodesStruc);
                        data = (CorpIdCodesStruc)item;

                        if (item.Dirty == RecordStatus.Change)
                        {
                            data = CorpIdCodesClass.CorpIdCodesClassInstance.WorkList[data];
                            data = (CorpIdCodesStruc)item;
                            data.Status = RecordStatus.Change;
                            CorpIdCodesClass.CorpIdCodesClassInstance.WorkList[data] = data;
                        }
                        else if (item.Dirty == RecordStatus.Insert)
                        {
                            data = (CorpIdCodesStruc)item;
                            // New records take the singleton's NextInsertedId before they are
                            // added to WorkList.
                            data.NextInsertedId = CorpIdCodesClass.CorpIdCodesClassInstance.NextInsertedId;
                            data.Status = RecordStatus.Insert;
                            CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.Add(data);
                        }

                        // A separate if rather than an else branch; it applies only to items whose
                        // status is Delete, which match neither branch above.
                        if (item.Dirty == RecordStatus.Delete)
                        {
                            data = (CorpIdCodesStruc)item;
                            data.Status = RecordStatus.Delete;
                            CorpIdCodesClass.CorpIdCodesClassInstance.WorkList[data] = data;
                            pList.Remove(item);
                        }

                        // Called once for each dirty item inside the loop, so a batch of n dirty
                        // items makes n setAll calls.
                        CorpIdCodesClass.CorpIdCodesClassInstance.setAll();
                    }
                }
            } catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            
                
        }

        /// <summary>
        /// Saves this one item through setById according to its status, keeps the shared WorkList
        /// in step, and rethrows any error after logging it. The Label setter depends on that
        /// rethrow.
        /// </summary>
        public override void Save()
        {
            try
            {
                if (Dirty == RecordStatus.Clean)
                    return;

                var retVal = 0;
                switch (Dirty)
                {
                    case RecordStatus.Insert:

                        // The record returned by setById replaces the local one, so any values it
                        // sets, such as a new id, appear on this item.
                        _workStruc = CorpIdCodesClass.CorpIdCodesClassInstance.setById(_workStruc);
                        CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.Add(_workStruc);
                        Dirty = RecordStatus.Clean;
                        break;

                    case RecordStatus.Change:

                        // Adds the record if WorkList lacks its id, so the First lookup below
                        // always finds an entry.
                        if (CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.All(x => x.CorpIdCodeId != _workStruc.CorpIdCodeId))
                        {
                            CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.Add(_workStruc);
                        }
                        // IndexOf of an element just found by First is never negative here, so the
                        // check below always passes.
                        retVal = CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.IndexOf(CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.First(x => x.CorpIdCodeId == _workStruc.CorpIdCodeId));

                        if (retVal >= 0)
                            CorpIdCodesClass.CorpIdCodesClassInstance.WorkList[retVal] = CorpIdCodesClass.CorpIdCodesClassInstance.setById(_workStruc);
                        Dirty = RecordStatus.Clean;

                        break;
                }

                // Delete is not a switch case; control gets here only for Delete or any other
                // status the switch did not handle.
                if (Dirty != RecordStatus.Delete)
                    return;


                // Makes sure the record is in WorkList before removing the copy returned by
                // setById.
                if (CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.All(x => x.CorpIdCodeId != _workStruc.CorpIdCodeId))
                {
                    CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.Add(_workStruc);
                }
                CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.Remove(CorpIdCodesClass.CorpIdCodesClassInstance.setById(_workStruc));
                // Clears DeletedList right after the removal, so the removal is not queued again
                // for a later batch save.
                CorpIdCodesClass.CorpIdCodesClassInstance.WorkList.DeletedList.Clear();
            } catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
                throw;
            }
            
                
        }

        /// <summary>
        /// Compares two ID codes by their CorpIdCodeId. A null value sorts before any non-null value.
        /// </summary>
        /// <returns>
        /// A signed number indicating the relative order of <paramref name="x"/> and <paramref name="y"/>.
        /// </returns>
        /// <param name="x">The first ID code to compare, or null.</param>
        /// <param name="y">The second ID code to compare, or null.</param>
        public int Compare(CorpIdCodesCl x, CorpIdCodesCl y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    // If x is null and y is null, they're
                    // equal. 
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // If x is not null...
                if (y == null)
                // ...and y is null, x is greater.
                {
                    return 1;
                }
                else
                // ...and y is not null, compare the 
                // ids of the two items.
                {
                    // Orders by CorpIdCodeId alone, so two different items with the same id
                    // compare as equal.
                    return x.CorpIdCodeId.CompareTo(y.CorpIdCodeId);
                }
            }
        }

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. The return value has the following meanings: Value Meaning Less than zero This object is less than the <paramref name="other"/> parameter.Zero This object is equal to <paramref name="other"/>. Greater than zero This object is greater than <paramref name="other"/>. 
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public override int CompareTo(CorpIdCodesCl other)
        {
            // Expects other to be non-null; unlike Compare, it has no separate null handling.
            return CorpIdCodeId.CompareTo(other.CorpIdCodeId);
        }

        /// <summary>
        /// Copies the primary key onto the given structure
        /// </summary>
        /// <param name="workStruc"></param>
        /// <param name="cv"></param>
        public void PrimeUnique(ref CorpIdCodesStruc workStruc, CorpIdCodesCl cv)
        {
            // Copies only the key field; the other fields of workStruc keep their values, and cv
            // must be non-null.
            workStruc.CorpIdCodeId = cv.CorpIdCodeId;
        }
        #endregion


    }
}
