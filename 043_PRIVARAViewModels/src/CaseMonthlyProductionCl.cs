using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <remarks/>
    public class CaseMonthlyProductionCl : PhdBaseCl<CaseMonthlyProductionCl>, IComparer<CaseMonthlyProductionCl>
    {
        /// <summary>
        /// The structure that contains the monthly production record
        /// </summary>
        private CaseMonthlyProductionStruc _workStruc;

        #region Properties

        /// <remarks/>
        public int CaseMonthlyProductionId
        {
            get { return _workStruc.CaseMonthlyProductionId; }
            set
            {
                _workStruc.CaseMonthlyProductionId = value;
                RaisePropertyChanged((nameof(CaseMonthlyProductionId)));
                // Every assignment marks the record ForceUpdate, even when the value is the same
                // as before.
                Dirty = RecordStatus.Change;
            }
        }

        /// <remarks/>
        public int CaseCaseId
        {
            get { return _workStruc.CaseCaseId; }
            set
            {
                _workStruc.CaseCaseId = value;
                RaisePropertyChanged((nameof(CaseCaseId)));
                Dirty = RecordStatus.Change;
            }
        }

        /// <remarks/>
        public int CorpProductId
        {
            get { return _workStruc.CorpProductId; }
            set
            {
                _workStruc.CorpProductId = value;
                RaisePropertyChanged((nameof(CorpProductId)));
                Dirty = RecordStatus.Change;
            }
        }

        /// <remarks/>
        public int CaseProductId
        {
            get { return _workStruc.CaseProductId; }
            set
            {
                _workStruc.CaseProductId = value;
                RaisePropertyChanged((nameof(CaseProductId)));
                Dirty = RecordStatus.Change;
            }
        }

        /// <remarks/>
        public int CorpScenarioId
        {
            get { return _workStruc.CorpScenarioId; }
            set
            {
                _workStruc.CorpScenarioId = value;
                RaisePropertyChanged((nameof(CorpScenarioId)));
                Dirty = RecordStatus.Change;
            }
        }

        /// <remarks/>
        public DateTime ProductionMonth
        {
            get { return _workStruc.ProductionMonth; }
            set
            {
                _workStruc.ProductionMonth = value;
                RaisePropertyChanged((nameof(ProductionMonth)));
                Dirty = RecordStatus.Change;
            }
        }

        /// <remarks/>
        public double ProductionAmount
        {
            get { return _workStruc.ProductionAmount; }
            set
            {
                _workStruc.ProductionAmount = value;
                RaisePropertyChanged((nameof(ProductionAmount)));
                Dirty = RecordStatus.Change;
            }
        }

        public override RecordStatus Dirty
        {
            // The status lives in the wrapped struct, so it travels with the struct when converted
            // back for saving.
            get { return _workStruc.Status;}
            set
            {
                _workStruc.Status = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Flag telling us if we are in design mode. Use only in NG files
        /// </summary>
        public CaseMonthlyProductionCl()
        {
            IsDesignMode();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Convert the struct to the viewmodel
        /// </summary>
        /// <param name="x">The struct that we are converting</param>
        /// <returns>The converted viewmodel</returns>
        public static explicit operator CaseMonthlyProductionCl(CaseMonthlyProductionStruc x)
        {
            // A struct that boxes to null cannot be wrapped, so the conversion refuses it instead
            // of making an empty view.
            if (ReferenceEquals(x,null))
            {
                throw new InvalidOperationException();
            }
            CaseMonthlyProductionCl _tempView = new CaseMonthlyProductionCl();
            // The view takes the struct as its own record, so later property sets edit this view's
            // record only.
            _tempView._workStruc = x;
            return _tempView;
        }

        /// <summary>
        /// Convert the viewmodel to the struct
        /// </summary>
        /// <param name="x">The viewmodel that we are converting</param>
        /// <returns>The converted struct</returns>
        public static explicit operator CaseMonthlyProductionStruc(CaseMonthlyProductionCl x)
        {
            if (ReferenceEquals(x, null))
            {
                throw new InvalidOperationException();
            }
            // Hands back the record with its current Status, which the save logic relies on to
            // choose insert, update or delete.
            return x._workStruc;
        }


        /// <summary>
        /// Converts the records that have been read into the viewmodel list
        /// </summary>
        /// <param name="pList">A structure that we are imposing the Data into</param>
        public override void LoadList(SortableObservableCollection<CaseMonthlyProductionCl> pList)
        {
            // Marks a load in progress, and the finally block always undoes it, so the count stays
            // balanced even when reading fails.
            IncrementLoading();
            try
            {
                // The list is emptied first, so a failed read leaves it empty rather than half old
                // and half new.
                pList.Clear();
                //go read all the records associated with the Case
                CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.getAll();
                foreach (CaseMonthlyProductionStruc _struc in CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.WorkList)
                {
                    CaseMonthlyProductionCl view = (CaseMonthlyProductionCl)_struc;
                    // Freshly read rows are marked unchanged; otherwise the conversion keeps
                    // whatever status the struct carried and the next save would write them back.
                    view.Dirty = RecordStatus.Clean;
                    pList.Add(view);
                }
            }
            catch (Exception x)
            {
                //catch any errors
                LogCl.Instance.GuiLogError(x, sourceFilePath: "C:\\privara_vc\\PHDWin\\PRIVARA.ViewModels\\Generated ViewModels\\CaseMonthlyProductionViewModel.cs");
            }
            finally
            {
                DecrementLoading();
            }
        }
        /// <summary>
        /// Goes through the list of objects and determines what needs to be 
        /// saved and what needs to be removed, then sets them accordingly
        /// </summary>
        /// <param name="pList">The list to check for saving and removal</param>
        public override void Save(SortableObservableCollection<CaseMonthlyProductionCl> pList)
        {
            // Errors are logged, not rethrown, so a failed save leaves the remaining rows unsaved
            // with no error reaching the caller.
            try
            {
                //All the Case records are now synced with the database. We need to see if any changes
                //were made and Save the Save and Remove the Removes.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    //get the individual viewmodel
                    CaseMonthlyProductionCl view = pList[i];
                    //see if we need to save or remove it
                    if (view.Dirty != RecordStatus.Clean)
                    {
                        //we need to convert back to a struct
                        CaseMonthlyProductionStruc structure = (CaseMonthlyProductionStruc)view;
                        //now determine what action is needed
                        switch (view.Dirty)
                        {
                            case RecordStatus.Change:
                                structure.Status = RecordStatus.Change;
                                // Replaces the stored row that has the same key with the edited
                                // copy.
                                CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.WorkList[structure] = structure;
                                break;
                            case RecordStatus.Insert:
                                structure.Status = RecordStatus.Insert;
                                // New rows are added to the store's list and written by the setAll
                                // that follows.
                                CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.WorkList.Add(structure);
                                break;
                            case RecordStatus.Delete:
                                //X We want to remove it from our list
                                //X we need to delete the structure and remove it from the list
                                structure.Status = RecordStatus.Delete;
                                CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.WorkList[structure] = structure;
                                // The row leaves the screen list at once, while the store keeps it
                                // marked for deletion until setAll runs.
                                pList.Remove(view);
                                break;
                        }
                        //hit the save call in the main class
                        CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.setAll();
                        view.Dirty = RecordStatus.Clean;
                    }
                }
            }
            catch (Exception x)
            {
                //catch any errors
                LogCl.Instance.GuiLogError(x, sourceFilePath: "C:\\privara_vc\\PHDWin\\PRIVARA.ViewModels\\Generated ViewModels\\CaseMonthlyProductionViewModel.cs");
            }
        }
        /// <summary>
        /// Determines whether this record needs to be saved or removed,
        /// then sets it accordingly
        /// </summary>
        public override void Save()
        {
            try
            {
                //X We need to convert back to a struct
                CaseMonthlyProductionStruc structure = (CaseMonthlyProductionStruc)this;
                //X Now determine what action is needed
                switch (Dirty)
                {
                    case RecordStatus.Change:
                        //X If we are working then we need to see if it should be updated.
                        structure.Status = RecordStatus.Change;
                        CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.WorkList[structure] = structure;
                        break;
                    case RecordStatus.Insert:
                        //X If we did an add, then we need to add the record to the end of the list
                        //X the structure should already be there
                        structure.Status = RecordStatus.Insert;
                        CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.WorkList.Add(structure);
                        break;
                    case RecordStatus.Delete:
                        //X We want to remove it from our list
                        //X we need to delete the structure and remove it from the list
                        //X Pull the structure
                        structure = CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.WorkList[structure];
                        structure.Status = RecordStatus.Delete;
                        //X Setting the status to Delete will tell the setById method to delete the record
                        //X but we need to pull it out of the list first or it will be deleted both times.
                        CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.WorkList.Remove(CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.setById(structure));
                        //X Remove a deleted row hanging off our delete list, otherwise it will
                        //X get deleted twice.
                        CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.WorkList.DeletedList.Clear();
                        break;
                }

                // Rows with no change never reach the database.
                if (Dirty != RecordStatus.Clean)
                {
                    //X Now save or remove it
                    CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.setAll();
                }
            }
            catch (Exception x)
            {
                //catch any errors
                LogCl.Instance.GuiLogError(x, sourceFilePath: "C:\\privara_vc\\PHDWin\\PRIVARA.ViewModels\\Generated ViewModels\\CaseMonthlyProductionViewModel.cs");
            }
        }

        /// <summary>
        /// This method is required to work with Sortable collections. It will 
        /// compare on the primary keys.
        /// </summary>
        /// <param name="x">The left side of the compare</param>
        /// <param name="y">The right side of the compare</param>
        /// <returns>The results of the comparison</returns>
        public int Compare(CaseMonthlyProductionCl x, CaseMonthlyProductionCl y)
        {
            // Nulls sort first: two nulls are equal, and a null is less than any record.
            if (x != null)
            {
                if (y != null)
                {
                    return x.CaseMonthlyProductionId.CompareTo(y.CaseMonthlyProductionId);
                }

                return 1;
            }
            else
            {
                if (y != null)
                {
                    return -1;
                }
                return 0;
            }
        }
        /// <summary>
        /// This method is required to work with Sortable collections. It will 
        /// compare on the primary keys.
        /// </summary>
        /// <param name="other">The other item to compare to</param>
        /// <returns>The result of the comparison</returns>
        public override int CompareTo(CaseMonthlyProductionCl other)
        {
            // Unlike Compare, this does not check for null; the other record must not be null.
            return CaseMonthlyProductionId.CompareTo(other.CaseMonthlyProductionId);
        }

        /// <summary>
        /// Given a structure and a viewmodel, this method sets the values for the
        /// unique index fields of the table
        /// </summary>
        /// <param name="workStruc">The structure to prime</param>
        /// <param name="cv">The viewmodel holding the data</param>
        public void PrimeUnique(ref CaseMonthlyProductionStruc workStruc, CaseMonthlyProductionCl cv)
        {
            // Only the primary key is copied; the struct's other fields are kept as they are.
            workStruc.CaseMonthlyProductionId = cv.CaseMonthlyProductionId;
        }

        /// <summary>
        /// This method will be used to return the values based on the values displayed
        /// This is important for the Combo Boxes.
        /// If we do not override then it just returns the Class name
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Combo boxes show the production amount, written with the invariant culture so the
            // decimal point does not change with the user's locale.
            return ProductionAmount.ToString(CultureInfo.InvariantCulture)
                ;
        }

        /// <summary>
        /// Converts the records of one product that have been read into the viewmodel list
        /// </summary>
        /// <param name="pList">A structure that we are imposing the Data into</param>
        /// <param name="prodId">The product whose records are read</param>
        protected void LoadList(SortableObservableCollection<CaseMonthlyProductionCl> pList, int prodId)
        {
            IncrementLoading();
            try
            {
                pList.Clear();
                //go read the records associated with the product
                CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.getByPk(new CaseMonthlyProductionStruc { CaseProductId = prodId });
                foreach (CaseMonthlyProductionStruc _struc in CaseMonthlyProductionClass.CaseMonthlyProductionClassInstance.WorkList)
                {
                    CaseMonthlyProductionCl view = (CaseMonthlyProductionCl)_struc;
                    // Same as the full load: rows read from the database start as unchanged.
                    view.Dirty = RecordStatus.Clean;
                    pList.Add(view);
                }
            }
            catch (Exception x)
            {
                //catch any errors
                LogCl.Instance.GuiLogError(x, sourceFilePath: "C:\\privara_vc\\PHDWin\\PRIVARA.ViewModels\\Non-Generated ViewModels\\CaseMonthlyProductionViewModel - NG.cs");
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Loads the records of one product into the list
        /// </summary>
        /// <param name="pList">The list to fill</param>
        /// <param name="prodId">The product whose records are read</param>
        public void Load(SortableObservableCollection<CaseMonthlyProductionCl> pList, int prodId)
        {
            try
            {
                // LoadList already logs its own errors, so this catch only sees errors raised
                // outside it.
                LoadList(pList, prodId);
            }
            catch (Exception x)
            {
                //catch any errors
                LogCl.Instance.GuiLogError(x, sourceFilePath: "C:\\privara_vc\\PHDWin\\PRIVARA.ViewModels\\Non-Generated ViewModels\\CaseMonthlyProductionViewModel - NG.cs");
            }
        }

        #endregion
    }
}
