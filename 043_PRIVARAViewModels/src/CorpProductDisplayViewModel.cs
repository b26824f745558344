/*
 * Wraps one stored product display record (stream, interest, product type, colours, line and
 * symbol settings) as a bindable view model, and keeps a collection of these in a shared
 * collection view model. Each property setter writes into the wrapped record, raises change
 * notifications for itself and for any label or flag computed from it, and sets the record status
 * to Change. The product types offered depend on the product currently selected in
 * CorpProductViewModel.Instance, while the interest, line type and symbol lists are static and
 * shared by all instances. Records are read and written through the shared CorpProductDisplayClass
 * instance, and the record status held in the wrapped record decides what each Save call does.
 * Field and record error messages are kept for IDataErrorInfo binding, and the duplicate flag is
 * one source of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Holds a single display record in _workStruc. Because Dirty is stored in that record's
    /// Status, the status moves with the record when it is cast back for saving.
    /// </summary>
    public class CorpProductDisplayCl : PhdBaseCl<CorpProductDisplayCl>, IComparer<CorpProductDisplayCl>, IDataErrorInfo
    {
        /// <summary>
        /// Backing record for every bound field and for the record status. It is replaced by the
        /// explicit cast from CorpProductDisplayStruc and by the result of setById in Save().
        /// </summary>
        private CorpProductDisplayStruc _workStruc;
        /// <summary>
        /// The shared data-access instance, taken in the constructor. It stays null when the
        /// constructor runs in design mode.
        /// </summary>
        private readonly CorpProductDisplayClass _workCl;
        /// <summary>
        /// Built once per instance, on first read, from the product selected at that moment. A
        /// later change of selected product does not rebuild it.
        /// </summary>
        private ObservableCollection<TypeItem> _productTypes;
        /// <summary>
        /// Static caches shared by all instances and filled on first read of InterestTypes,
        /// LineTypes and Symbols.
        /// </summary>
        private static ObservableCollection<InterestItem> _interestTypes;
        private static ObservableCollection<TypeItem> _lineTypes;
        private static ObservableCollection<TypeItem> _symbols;

        /// <summary>
        /// The setters of ProdType, CorpStreamId and StreamInterest raise Header, so the text
        /// refreshes when any of its three labels changes.
        /// </summary>
        public string Header => $"Type: {ProductTypeLabel}   Stream: {StreamLabel}    Interest: {InterestLabel}";

        /// <summary>
        /// The plain setters in this class share one pattern: an unchanged value returns early
        /// without notification, and a changed value is stored, notified and marks the record as
        /// Change.
        /// </summary>
        public int CaseProjectionQualifierId
        {
            get => _workStruc.CaseProjectionQualifierId;
            set
            {
                if (_workStruc.CaseProjectionQualifierId != value)
                {
                    _workStruc.CaseProjectionQualifierId = value;
                    RaisePropertyChanged(nameof(CaseProjectionQualifierId));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CorpProductDisplayId
        {
            get => _workStruc.CorpProductDisplayId;
            set
            {
                if (_workStruc.CorpProductDisplayId != value)
                {
                    _workStruc.CorpProductDisplayId = value;
                    RaisePropertyChanged(nameof(CorpProductDisplayId));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public int CorpProductId
        {
            get => _workStruc.CorpProductId;
            set
            {
                if (_workStruc.CorpProductId != value)
                {
                    _workStruc.CorpProductId = value;
                    RaisePropertyChanged(nameof(CorpProductId));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Besides its own notification, this raises every property derived from the stream id, so
        /// bound labels and flags re-read it.
        /// </summary>
        public int CorpStreamId
        {
            get => _workStruc.CorpStreamId;
            set
            {
                if (_workStruc.CorpStreamId == value) return;
                _workStruc.CorpStreamId = value;

                RaisePropertyChanged(nameof(CorpStreamId));
                RaisePropertyChanged(nameof(StreamLabel));
                RaisePropertyChanged(nameof(Header));
                RaisePropertyChanged(nameof(ProjOverHist));
                // IsNotReference depends on CorpStreamId through CheckIfSymbolsCanBeReferenced, so
                // it must be re-queried here.
                RaisePropertyChanged(nameof(IsNotReference));

                Dirty = RecordStatus.Change;
            }
        }

        public string StreamLabel
        {
            get
            {
                try
                {
                    // If the lookup or the read of Label throws for any reason, the getter returns
                    // the text "Reference" instead.
                    return CorpStreamViewModel.GetById(_workStruc.CorpStreamId, "").Label;
                }
                catch
                {
                    return "Reference";
                }
            }
        }

        public Color PrintColor
        {
            get => _workStruc.PrintColor;
            set
            {
                if (_workStruc.PrintColor == value) return;
                _workStruc.PrintColor = value;

                RaisePropertyChanged(nameof(PrintColor));

                Dirty = RecordStatus.Change;
            }
        }

        public Color ProductColor
        {
            get => _workStruc.ProductColor;
            set
            {
                if (_workStruc.ProductColor == value) return;
                _workStruc.ProductColor = value;

                RaisePropertyChanged(nameof(ProductColor));

                Dirty = RecordStatus.Change;
            }
        }

        public int DisplayAttr
        {
            get => _workStruc.DisplayAttr;
            set
            {
                if (_workStruc.DisplayAttr != value)
                {
                    _workStruc.DisplayAttr = value;
                    RaisePropertyChanged(nameof(DisplayAttr));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public bool HistSym
        {
            get => _workStruc.HistSym;
            set
            {
                if (_workStruc.HistSym != value)
                {
                    _workStruc.HistSym = value;
                    RaisePropertyChanged(nameof(HistSym));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Caches the selected combo item so the getter does not search ProductTypes each time once
        /// a match has been found.
        /// </summary>
        private TypeItem _selectedProductType;
        public TypeItem SelectedProductType
        {
            // Resolves lazily from ProdType. If no item in ProductTypes has that Id, the field
            // stays null and the search is repeated on the next read.
            get { return _selectedProductType ?? (_selectedProductType = ProductTypes.FirstOrDefault(x => x.Id == _workStruc.ProdType)); }
            set
            {
                // A null assignment never clears an existing selection. When nothing is cached it
                // only re-resolves the item from ProdType and leaves ProdType unchanged.
                if (value == null)
                {
                    if (_selectedProductType != null) return;
                    _selectedProductType = ProductTypes.FirstOrDefault(x => x.Id == _workStruc.ProdType);
                }
                else
                {
                    _selectedProductType = value;
                    // Writing through the ProdType setter raises all the notifications that depend
                    // on the product type.
                    ProdType = value.Id;
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this stores the value and raises every dependent notification
        /// even when the value is unchanged. Only a real change marks the record as Change.
        /// </summary>
        public int ProdType
        {
            get { return _workStruc.ProdType;}
            set
            {
                if (_workStruc.ProdType != value)
                {
                    Dirty = RecordStatus.Change;
                }
              
                _workStruc.ProdType = value;
                // SelectedProductType is notified here, but its getter returns the cached item. A
                // direct ProdType write therefore shows the new value only when the cache is null.
                RaisePropertyChanged(nameof(SelectedProductType));
                RaisePropertyChanged(nameof(ProdType));
                RaisePropertyChanged(nameof(ProductTypeLabel));
                RaisePropertyChanged(nameof(Header));
                RaisePropertyChanged(nameof(ProjOverHist));
                RaisePropertyChanged(nameof(HasStreams));
                RaisePropertyChanged(nameof(IsNotReference));
                RaisePropertyChanged(nameof(ShowForecastChecks));
                RaisePropertyChanged("HistorySymbolString");
            }
        }

        public string ProductTypeLabel
        {
            get
            {
                try
                {
                    // Matches ProdType against the Ids in the current ProductTypes list. For
                    // example, a Scalar product offers Daily (1) and Monthly (0), so ProdType 3
                    // finds no item and the label is "None".
                    var item = ProductTypes.FirstOrDefault(x => x.Id == ProdType);
                    if (item != null)
                    {
                        return item.Label;
                    }
                }
                catch 
                {
                    
                }

                return "None";
                
            }
        }

        public int ProductLine
        {
            get => _workStruc.ProductLine;
            set
            {
                if (_workStruc.ProductLine == value) return;
                _workStruc.ProductLine = value;

                RaisePropertyChanged(nameof(ProductLine));

                Dirty = RecordStatus.Change;
            }
        }

        public int ProductPLine
        {
            get => _workStruc.ProductPLine;
            set
            {
                if (_workStruc.ProductPLine == value) return;
                _workStruc.ProductPLine = value;

                RaisePropertyChanged(nameof(ProductPLine));

                Dirty = RecordStatus.Change;
            }
        }

        public int ProductSymbol
        {
            get => _workStruc.ProductSymbol;
            set
            {
                if (_workStruc.ProductSymbol == value) return;
                _workStruc.ProductSymbol = value;

                RaisePropertyChanged(nameof(ProductSymbol));

                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Returns true only when a product is selected, that product is not Cumable_Scalar, no
        /// stream is set (id 0), the interest is Gross, and, unless allowDaily is set, the product
        /// type is not DailySched. For example, CorpStreamId 5 gives false whatever the other
        /// values are.
        /// </summary>
        private bool CheckIfSymbolsCanBeReferenced(bool allowDaily)
        {
            if (CorpProductViewModel.Instance.SelectedProduct == null) return false;

            if (CorpProductViewModel.Instance.SelectedProduct.TypeOf == (int)Product_TypesEnum.Cumable_Scalar)
            {
                return false;
            }

            // have to apply to some type of stream for productions, so dailies have to be rejected
            if (_workStruc.ProdType == (int)GraphProdTypeEnum.DailySched && !allowDaily) return false;
            if (_workStruc.CorpStreamId != 0 || _workStruc.StreamInterest != Stream_InterestEnum.Int_Gross) return false;

            return true;
        }

        /// <summary>
        /// Both flags call the check with allowDaily false, so they always return the same value.
        /// </summary>
        public bool IsNotReference => CheckIfSymbolsCanBeReferenced(false);
        public bool EnableHistorySymbols => CheckIfSymbolsCanBeReferenced(false);
        /// <summary>
        /// True for any product type other than DailySched.
        /// </summary>
        public bool ShowForecastChecks => _workStruc.ProdType != (int)GraphProdTypeEnum.DailySched;
        
        /// <summary>
        /// A getter with side effects. For products that carry no streams (Ratio, Scalar,
        /// TestProduct) or for product types None, Test and DailySched, it resets CorpStreamId to 0
        /// and StreamInterest to Gross before it returns false. Through those setters this marks
        /// the record as Change whenever either value differed.
        /// </summary>
        public bool HasStreams
        {
            get
            {
                try
                {
                    // The product check runs first. For example, a Ratio product returns false
                    // here before its ProdType is looked at.
                    switch ((Product_TypesEnum)CorpProductViewModel.Instance.SelectedProduct.TypeOf)
                    {
                        case Product_TypesEnum.Ratio:
                        case Product_TypesEnum.Scalar:
                        case Product_TypesEnum.TestProduct:
                            CorpStreamId = 0;
                            StreamInterest = Stream_InterestEnum.Int_Gross;
                            return false;
                    }

                    switch ((GraphProdTypeEnum)ProdType)
                    {
                        case GraphProdTypeEnum.None:
                        case GraphProdTypeEnum.Test:
                        case GraphProdTypeEnum.DailySched:
                            CorpStreamId = 0;
                            StreamInterest = Stream_InterestEnum.Int_Gross;
                            return false;
                    }

                }
                catch (Exception ex)
                {
                    LogCl.Instance.GuiLogError(ex);
                    return false;
                }

                // Reached only for stream-capable products whose product type is not one of the
                // three excluded above.
                return true;
            }
        }

        public bool ProjOverHist
        {
            get => _workStruc.ProjOverHist;
            set
            {
                if (_workStruc.ProjOverHist == value) return;
                _workStruc.ProjOverHist = value;

                RaisePropertyChanged(nameof(ProjOverHist));

                Dirty = RecordStatus.Change;
            }
        }

        public bool ProjSym
        {
            get => _workStruc.ProjSym;
            set
            {
                if (_workStruc.ProjSym == value) return;
                _workStruc.ProjSym = value;

                RaisePropertyChanged(nameof(ProjSym));

                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Raises InterestLabel, Header and IsNotReference because all three are computed from the
        /// interest value.
        /// </summary>
        public Stream_InterestEnum StreamInterest
        {
            get => _workStruc.StreamInterest;
            set
            {
                if (_workStruc.StreamInterest == value) return;
                _workStruc.StreamInterest = value;

                RaisePropertyChanged(nameof(StreamInterest));
                RaisePropertyChanged(nameof(InterestLabel));
                RaisePropertyChanged(nameof(ProjOverHist));
                RaisePropertyChanged(nameof(Header));
                RaisePropertyChanged(nameof(IsNotReference));

                Dirty = RecordStatus.Change;
            }
        }

        public string InterestLabel
        {
            get
            {
                var label = string.Empty;
                // An interest value not listed here gives an empty label, and so an empty
                // "Interest:" part in Header.
                switch (_workStruc.StreamInterest)
                {
                    case Stream_InterestEnum.Int_Net: label = "Net"; break;
                    case Stream_InterestEnum.Int_CoWI: label = "WI"; break;
                    case Stream_InterestEnum.Int_Ecl: label = "ECL"; break;
                    case Stream_InterestEnum.Int_ORRI: label = "ORRI"; break;
                    case Stream_InterestEnum.Int_Gross: label = "Gross"; break;
                }

                return label;
            }
        }

        /// <summary>
        /// Record status is kept inside _workStruc rather than in a field of this class, so
        /// LoadList, both Save methods and the casts all read and write the same value.
        /// </summary>
        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set => _workStruc.Status = value;
        }

        /// <summary>
        /// Shared TypeItem instances placed into every ProductTypes list. Their Ids are compared
        /// with ProdType to find the selected item and its label.
        /// </summary>
        private static TypeItem CumTypeItem = new TypeItem
        {
            Label = "Cum",
            Id = 3
        };

        private static TypeItem DailyTypeItem = new TypeItem
        {
            Label = "Daily",
            Id = 1
        };

        private static TypeItem MonthlyTypeItem = new TypeItem
        {
            Label = "Monthly",
            Id = 0
        };

        private static TypeItem TestTypeItem = new TypeItem
        {
            Label = "Test",
            Id = 2
        };

        private static TypeItem NoneTypeItem = new TypeItem
        {
            Label = "None",
            // warning - don't change this, the database is filled with -1 for no prod type reasons
            Id = -1
        };
        
        

        /// <summary>
        /// Chooses the offered product types from the selected product's TypeOf. For example, Gas,
        /// Cash and Non_Gas give Cum, Daily and Monthly; Scalar, Ratio and Pseudo give Daily and
        /// Monthly; TestProduct gives only Test; and any unlisted type gives only None.
        /// </summary>
        public ObservableCollection<TypeItem> ProductTypes
        {
            get
            {
                if (_productTypes == null)
                {
                    _productTypes = new ObservableCollection<TypeItem>();
                    Product_TypesEnum prodType;
                    try
                    {
                        prodType = (Product_TypesEnum)CorpProductViewModel.Instance.SelectedProduct.TypeOf;
                    }
                    catch (Exception ex)
                    {
                        LogCl.Instance.GuiLogError(ex);
                        prodType = Product_TypesEnum.Cash;
                    }
                    switch (prodType)
                    {
                        case Product_TypesEnum.Gas:
                            _productTypes.Add(CumTypeItem);
                            _productTypes.Add(DailyTypeItem);
                            _productTypes.Add(MonthlyTypeItem);
                            break;
                        case Product_TypesEnum.Cumable_Scalar:
                            _productTypes.Add(CumTypeItem);
                            _productTypes.Add(MonthlyTypeItem);
                            break;
                        case Product_TypesEnum.Scalar:
                            _productTypes.Add(DailyTypeItem);
                            _productTypes.Add(MonthlyTypeItem);
                            break;
                        case Product_TypesEnum.Ratio:
                            _productTypes.Add(DailyTypeItem);
                            _productTypes.Add(MonthlyTypeItem);
                            break;
                        case Product_TypesEnum.TestProduct:
                            _productTypes.Add(TestTypeItem);
                            break;
                        case Product_TypesEnum.Cash:
                            _productTypes.Add(CumTypeItem);
                            _productTypes.Add(DailyTypeItem);
                            _productTypes.Add(MonthlyTypeItem);
                            break;
                        case Product_TypesEnum.Non_Gas:
                            _productTypes.Add(CumTypeItem);
                            _productTypes.Add(DailyTypeItem);
                            _productTypes.Add(MonthlyTypeItem);
                            break;
                        case Product_TypesEnum.Pseudo:
                            _productTypes.Add(DailyTypeItem);
                            _productTypes.Add(MonthlyTypeItem);
                            break;

                        default:
                            _productTypes.Add(NoneTypeItem);
                            break;
                    }
                }

                return _productTypes;
            }
        }

        /// <summary>
        /// The list is filled in a local variable and stored in the static field only after all
        /// five items are added, then reused by every instance.
        /// </summary>
        public static ObservableCollection<InterestItem> InterestTypes
        {
            get
            {
                var ret = _interestTypes;
                if (ret == null)
                {
                    ret = new ObservableCollection<InterestItem>();
                    ret.Add(new InterestItem { Label = "ECL", Id = Stream_InterestEnum.Int_Ecl });
                    ret.Add(new InterestItem { Label = "Gross", Id = Stream_InterestEnum.Int_Gross });
                    ret.Add(new InterestItem { Label = "Net", Id = Stream_InterestEnum.Int_Net });
                    ret.Add(new InterestItem { Label = "ORRI", Id = Stream_InterestEnum.Int_ORRI });
                    ret.Add(new InterestItem { Label = "WI", Id = Stream_InterestEnum.Int_CoWI });
                    _interestTypes = ret;
                }
                return ret;
            }
        }

        /// <summary>
        /// The Ids are not contiguous (0 to 3, then 7, 9, 10), so a list position cannot stand in
        /// for the stored Id.
        /// </summary>
        public static ObservableCollection<TypeItem> LineTypes
        {
            get
            {
                var ret = _lineTypes;
                if (ret == null)
                {
                    ret = new ObservableCollection<TypeItem>();
                    ret.Add(new TypeItem { Label = "Thin Solid", Id = 0 });
                    ret.Add(new TypeItem { Label = "Thin Dash", Id = 1 });
                    ret.Add(new TypeItem { Label = "Dotted Line", Id = 2 });
                    ret.Add(new TypeItem { Label = "Dash-Dot", Id = 3 });
                    ret.Add(new TypeItem { Label = "Medium 1", Id = 7 });
                    ret.Add(new TypeItem { Label = "Medium 2", Id = 9 });
                    ret.Add(new TypeItem { Label = "Thick", Id = 10 });
                    _lineTypes = ret;
                }

                return ret;
            }
        }

        /// <summary>
        /// The Ids run 0 to 9 in list order.
        /// </summary>
        public static ObservableCollection<TypeItem> Symbols
        {
            get
            {
                var ret = _symbols;
                if (ret == null)
                {
                    ret = new ObservableCollection<TypeItem>();
                    ret.Add(new TypeItem { Label = "Cross", Id = 0 });
                    ret.Add(new TypeItem { Label = "Diagonal Cross", Id = 1 });
                    ret.Add(new TypeItem { Label = "Circle", Id = 2 });
                    ret.Add(new TypeItem { Label = "Dot", Id = 3 });
                    ret.Add(new TypeItem { Label = "Square", Id = 4 });
                    ret.Add(new TypeItem { Label = "Box", Id = 5 });
                    ret.Add(new TypeItem { Label = "Diamond", Id = 6 });
                    ret.Add(new TypeItem { Label = "Filled Diamond", Id = 7 });
                    ret.Add(new TypeItem { Label = "Triangle", Id = 8 });
                    ret.Add(new TypeItem { Label = "Filled Triangle", Id = 9 });
                    _symbols = ret;
                }

                return ret;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CorpProductDisplayCl()
        {
            // In design mode the constructor returns before _workCl is set. LoadList and Save then
            // fail inside their try blocks and only log the error.
            if (IsDesignMode())
            {
                return;
            }
            _workCl = CorpProductDisplayClass.CorpProductDisplayClassInstance;
        }

        /// <summary>
        /// Cast overload that unboxes the Generic Structure
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public static explicit operator CorpProductDisplayCl(CorpProductDisplayStruc x)
        {
            // A null record is rejected with InvalidOperationException.
            if (x == null) throw new InvalidOperationException();

            // Building through the parameterless constructor gives the new wrapper the shared
            // _workCl. The record keeps whatever status it already had, which is why LoadList then
            // sets it to Clean.
            return new CorpProductDisplayCl { _workStruc = x, IsExpanded = true };
        }

        /// <summary>
        /// Cast overload that converts from the ViewModel to the Generic Structure
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public static explicit operator CorpProductDisplayStruc(CorpProductDisplayCl x)
        {
            if (x == null) throw new InvalidOperationException();

            return x._workStruc;
        }

        public override void LoadList(SortableObservableCollection<CorpProductDisplayCl> pList)
        {
            // The finally block makes sure the loading counter is decremented even when the fetch
            // throws.
            IncrementLoading();
            try
            {
                // The list is cleared before fetching. A failure part-way through leaves only the
                // items added so far, and the error is logged.
                pList.Clear();

                // getAll refreshes _workCl.WorkList, which the loop then wraps item by item.
                _workCl.getAll();

                foreach (CorpProductDisplayStruc item in _workCl.WorkList)
                {
                    var newItem = (CorpProductDisplayCl)item;
                    // Freshly loaded items start Clean, so only later edits are picked up by Save.
                    newItem.Dirty = RecordStatus.Clean;
                    pList.Add(newItem);
                }

            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Loads Data based on parent table(s)
        /// </summary>
        /// <param name="pList"></param>
        /// <param name="prodId"> </param>
        public void LoadList(SortableObservableCollection<CorpProductDisplayCl> pList, int prodId)
        {
            // Fills pList the same way as the single-argument overload, from everything getAll
            // returns.
            IncrementLoading();
            try
            {
                pList.Clear();

                _workCl.getAll();

                foreach (CorpProductDisplayStruc item in _workCl.WorkList)
                {
                    var newItem = (CorpProductDisplayCl)item;
                    newItem.Dirty = RecordStatus.Clean;
                    pList.Add(newItem);
                }

            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Save all dirty items in Collection
        /// </summary>
        /// <param name="pList"></param>
        public override void Save(SortableObservableCollection<CorpProductDisplayCl> pList)
        {
            // Walks the list backwards so that removing a deleted item does not shift the items
            // still to be visited. For example, with three items where the last is marked Delete,
            // index 2 is removed first and indexes 1 and 0 are unaffected.
            try
            {
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    var item = pList[i];
                    if (item.Dirty == RecordStatus.Clean)
                        continue;

                    switch (item.Dirty)
                    {
                        case RecordStatus.Change:
                            // Puts the changed record into WorkList through its indexer keyed by
                            // the record, with Status set to Change.
                            var itemDirty = (CorpProductDisplayStruc)item;
                            itemDirty.Status = RecordStatus.Change;
                            _workCl.WorkList[itemDirty] = itemDirty;
                            break;

                        case RecordStatus.Insert:
                            var itemNew = (CorpProductDisplayStruc)item;
                            itemNew.Status = RecordStatus.Insert;
                            _workCl.WorkList.Add(itemNew);
                            break;

                        case RecordStatus.Delete:
                            var itemDeleted = (CorpProductDisplayStruc)item;
                            itemDeleted.Status = RecordStatus.Delete;
                            _workCl.WorkList[itemDeleted] = itemDeleted;
                            // Deleted items leave the bound list here, while their record stays in
                            // WorkList marked Delete for setAll.
                            pList.Remove(item);
                            break;
                    }
                    // setAll runs inside the loop, once for each non-Clean item, including items
                    // whose status matches none of the cases.
                    _workCl.setAll();
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Saves the current WorkStruct
        /// </summary>
        public override void Save()
        {
            // Saves only this record, chosen by its status. Clean and any other status do nothing.
            try
            {
                switch (Dirty)
                {
                    case RecordStatus.Change:
                        // setById writes the record and returns a record, which replaces
                        // _workStruc.
                        _workStruc = _workCl.setById(_workStruc);
                        break;
                    case RecordStatus.Insert:
                        // The new record is added to WorkList first and then written by setById.
                        _workCl.WorkList.Add(_workStruc);
                        _workStruc = _workCl.setById(_workStruc);
                        break;
                    case RecordStatus.Delete:
                        // The record returned by setById is removed from WorkList, and the
                        // DeletedList is then cleared.
                        _workCl.WorkList.Remove(_workCl.setById(_workStruc));
                        _workCl.WorkList.DeletedList.Clear();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        #region IComparable
        /// <summary>
        /// Null sorts before any item and two nulls compare equal. Otherwise items are ordered by
        /// CorpProductDisplayId, so ids 4 and 9 give a negative result.
        /// </summary>
        public int Compare(CorpProductDisplayCl x, CorpProductDisplayCl y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                return -1;
            }

            if (y != null)
                return x.CorpProductDisplayId.CompareTo(y.CorpProductDisplayId);
            return 1;
        }

        /// <summary>
        /// Orders by the same key as Compare.
        /// </summary>
        public override int CompareTo(CorpProductDisplayCl other)
        {
            return (CorpProductDisplayId.CompareTo(other.CorpProductDisplayId));
        }
        #endregion IComparable

        #region DataErrors

        // for cases of multiple fields that must be unique
        private readonly Dictionary<string, string> _dataErrors = new Dictionary<string, string>();

        /// <summary>
        /// Get the Qty of Elements in DataError Container Collection
        /// </summary>
        /// <returns></returns>
        public int GetErrorCount()
        {
            // Counts field-level entries only. The record-level _dataError is not included.
            return (_dataErrors.Count);
        }


        /// <summary>
        /// The ref parameter is only read, never changed.
        /// </summary>
        public bool HasError(ref string columnName)
        {
            return _dataErrors.ContainsKey(columnName);
        }

        /// <summary>
        /// Returns null when the field has no entry. The IDataErrorInfo indexer uses this, so
        /// bindings see null for a valid field.
        /// </summary>
        public string GetFieldDataError(string fieldName)
        {
            string error;
            _dataErrors.TryGetValue(fieldName, out error);
            return error;
        }


        public string GetRecordDataError()
        {
            return _dataError;
        }

        /// <summary>
        /// Record-level message: the most recent field error that was set. It is cleared only once
        /// every field error has been removed.
        /// </summary>
        private string _dataError;
        public string DataError => _dataError;

        /// <summary>
        /// True when either the record message is non-empty or any field entry exists.
        /// </summary>
        public bool HasDataError => !string.IsNullOrEmpty(_dataError) || (_dataErrors != null && _dataErrors.Count > 0);

        /// <summary>
        /// A null or empty error removes the field's entry, and clears the record message once none
        /// remain. For example, set A to "x", then B to "y", then clear B: the record message stays
        /// "y" because A still has an entry.
        /// </summary>
        public void SetFieldDataError(string fieldName, string error, bool raiseNotification)
        {
            if (string.IsNullOrEmpty(error))
            {
                _dataErrors.Remove(fieldName);
                if (_dataErrors.Count == 0)
                {
                    SetRecordDataError(null, true);
                }
            }
            else
            {
                _dataErrors[fieldName] = error;
                SetRecordDataError(error, true);
            }

            if (raiseNotification)
            {
                // Raising the field's own name makes a bound control re-query the IDataErrorInfo
                // indexer for it.
                RaisePropertyChanged(fieldName);
            }
        }

        /// <summary>
        /// Does nothing when the message is unchanged. Otherwise it stores the message and notifies
        /// HasDataError.
        /// </summary>
        public void SetRecordDataError(string error, bool raiseNotification)
        {
            if (_dataError == error) return;
            _dataError = error;
            RaisePropertyChanged(nameof(HasDataError));
        }

        /// <summary>
        /// Explicit IDataErrorInfo members that expose the record message and the per-field
        /// messages to binding.
        /// </summary>
        string IDataErrorInfo.Error => _dataError;
        string IDataErrorInfo.this[string fieldName] => GetFieldDataError(fieldName);
        #endregion DataErrors

        #region Duplicate Product

        private bool _isDuplicate;
        /// <summary>
        /// The setter stores the flag and revalidates even when the value is unchanged. It raises
        /// no notification for IsDuplicate itself.
        /// </summary>
        public bool IsDuplicate
        {
            get { return _isDuplicate;}
            set
            {
                _isDuplicate = value;
                ValidateIsDuplicate(false);
            }
        }
        
        /// <summary>
        /// Sets or clears the IsDuplicate field error, which also updates the record-level message
        /// through SetFieldDataError.
        /// </summary>
        private void ValidateIsDuplicate(bool raiseNotification)
        {
            string error = null;
            if (_isDuplicate)
            {
                error = "Product is a Duplicate";
            }
            SetFieldDataError(nameof(IsDuplicate), error, raiseNotification);
        }

        #endregion Duplicate Product
    }

    /// <summary>
    /// Label and integer Id pair used for the product type, line type and symbol choice lists.
    /// </summary>
    public class TypeItem
    {
        public string Label { get; set; }
        public int Id { get; set; }
    }

    /// <summary>
    /// Label and interest value pair used for the InterestTypes choice list.
    /// </summary>
    public class InterestItem
    {
        public string Label { get; set; }
        public Stream_InterestEnum Id { get; set; }
    }

    /// <summary>
    /// Shared collection view model for display records. On first access through Instance it loads
    /// every record.
    /// </summary>
    public class CorpProductDisplayViewModel : PhdBaseViewModel<CorpProductDisplayCl>
    {
        /// <summary>
        /// Backing field to hold the singleton.
        /// </summary>
        private static volatile CorpProductDisplayViewModel _csVm;
        /// <summary>
        /// Static lock
        /// </summary>
        private static readonly object StopLock = new object();

        /// <summary>
        /// Gets the singleton.
        /// </summary>
        public static CorpProductDisplayViewModel Instance
        {
            // Double-checked locking on a volatile field. The instance is stored only after Load
            // and MoveCurrentToFirst have finished, so other callers receive a loaded list.
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            var item = new CorpProductDisplayViewModel();
                            item.Load();
                            item.WorkList.MoveCurrentToFirst();
                            _csVm = item;
                        }
                    }
                }
                return _csVm;
            }
        }
        /// <summary>
        /// Clears the current Instance
        /// </summary>
        public static void Clear()
        {
            // Disposes and drops the current instance. The next Instance read builds a new one and
            // loads the records again.
            _csVm?.Dispose(true);
            _csVm = null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CorpProductDisplayViewModel()
        {
            // WorkStruct serves as the loader: Load calls its LoadList to fill _workList.
            WorkStruct = new CorpProductDisplayCl();
            ViewModelName = "CorpProductDisplay";
        }
        /// <summary>
        /// Loads the collection
        /// </summary>
        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }
        /// <summary>
        /// Set and Get methods for item in _workList at index.
        /// If CorpProductDisplayId is not found, a default New Item is created
        /// and returned.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>

        public override CorpProductDisplayCl this[CorpProductDisplayCl index]
        {
            // Linear search by CorpProductDisplayId. On a miss the returned blank item is not
            // added to _workList.
            get
            {
                var corpproductdisplayclass = new CorpProductDisplayCl();

                for (int count = 0; count < _workList.Count; count++)
                {
                    if (_workList[count].CorpProductDisplayId == index.CorpProductDisplayId)
                    {
                        corpproductdisplayclass = _workList[count];
                        break;
                    }
                }
                return (corpproductdisplayclass);
            }
            // Replaces the item whose id matches the index item's id. With no match,
            // FirstOrDefault gives null, IndexOf returns -1 and nothing is written.
            set
            {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpProductDisplayId == index.CorpProductDisplayId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
    }
}
