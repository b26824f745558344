/*
 * Wraps one phase-configuration record as a bindable view model whose data properties read and
 * write the backing struct, raise change notifications and mark the record dirty. A collection of
 * product view models is built from the struct's product list and kept in step with it by
 * collection- and property-change handlers. When a product is checked as major or minor phase,
 * those handlers clear that flag on the other volume products and save the configuration once.
 * They also re-run validation through CaseEco and flag the current case's phase as changed. Saving
 * goes through the ModelPhaseConfigurationClass singleton's WorkList and setById/setAll, and the
 * Dirty status is mirrored into the struct's Status. Constructors wrap setup in
 * IncrementLoading/DecrementLoading, so setters called during load leave Dirty alone and product
 * events are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.ViewModels
{
   /// <summary>
   /// Ordering, through both Compare and CompareTo, is by ModelPhaseConfigurationId only.
   /// </summary>
   public class ModelPhaseConfigurationCl : PhdBaseCl<ModelPhaseConfigurationCl>, IComparer<ModelPhaseConfigurationCl>
   {
      #region Properties

      /// <summary>
      /// Starts true, so a new configuration shows no error until ValidatePhaseConfig reports one.
      /// </summary>
      private bool _isValid = true;
      private string _validationError = string.Empty;

      #region Data fields

      /// <summary>
      /// Backing record for every data property; its Status is also the source of truth for Dirty.
      /// In design mode both constructors return before it is assigned.
      /// </summary>
      private ModelPhaseConfigurationStruc _workStruc;

      public int ModelPhaseConfigurationId
      {
         get
         {
            return _workStruc.ModelPhaseConfigurationId;
         }
         // Each data setter follows the same pattern: an equal value returns with no notification
         // and no status change; otherwise the struct is written, the change is raised and the
         // record is marked Change, which the Dirty setter ignores while Loading is above zero.
         set
         {
            if (_workStruc.ModelPhaseConfigurationId == value)
            {
               return;
            }
            _workStruc.ModelPhaseConfigurationId = value;
            RaisePropertyChanged(nameof(ModelPhaseConfigurationId));
            Dirty = RecordStatus.Change;
         }
      }

      public bool IsDefault
      {
         get
         {
            return _workStruc.IsDefault;
         }
         set
         {
            if (_workStruc.IsDefault == value)
            {
               return;
            }
            _workStruc.IsDefault = value;
            RaisePropertyChanged(nameof(IsDefault));
            Dirty = RecordStatus.Change;
         }
      }

      public string Label
      {
         get
         {
            // A stored null label reads as an empty string.
            return _workStruc.Label != null ? _workStruc.Label : string.Empty;
         }
         set
         {
            // A null value is coerced to empty, so the comparisons below never see null from the
            // caller.
            var val = value ?? string.Empty;
            if (_workStruc.Label == val)
            {
               return;
            }
           
            // The first label is taken as given, with no uniqueness check, and the record is saved
            // at once.
            if (string.IsNullOrEmpty(_workStruc.Label))
            {
               _workStruc.Label = val;
               RaisePropertyChanged(nameof(Label));
               // Only a Clean record is raised to Change, so a new record keeps Insert and Save
               // takes the insert path.
               if (Dirty == RecordStatus.Clean)
               {
                  Dirty = RecordStatus.Change;
               }
               Save();
               return;
            }

            // Renaming goes through GetUniquelabel with the old label. The record is written,
            // marked Change and saved only when the returned label differs from the stored one.
            val = ModelPhaseConfigurationViewModel.GetUniquelabel(val, _workStruc.Label);
            if (val != _workStruc.Label)
            {
               _workStruc.Label = val;
               RaisePropertyChanged(nameof(Label));
               Dirty = RecordStatus.Change;
               Save();
            }
         }
      }

      public string MajorLabel
      {
         get
         {
            return _workStruc.MajorLabel;
         }
         set
         {
            if (_workStruc.MajorLabel == value)
            {
               return;
            }
            _workStruc.MajorLabel = value;
            RaisePropertyChanged(nameof(MajorLabel));
            Dirty = RecordStatus.Change;
         }
      }

      public int MajorPhaseId
      {
         get
         {
            return _workStruc.MajorPhaseId;
         }
         set
         {
            if (_workStruc.MajorPhaseId == value)
            {
               return;
            }
            _workStruc.MajorPhaseId = value;
            RaisePropertyChanged(nameof(MajorPhaseId));
            Dirty = RecordStatus.Change;
         }
      }

      public string MinorLabel
      {
         get
         {
            return _workStruc.MinorLabel;
         }
         set
         {
            if (_workStruc.MinorLabel == value)
            {
               return;
            }
            _workStruc.MinorLabel = value;
            RaisePropertyChanged(nameof(MinorLabel));
            Dirty = RecordStatus.Change;
         }
      }

      public int MinorPhaseId
      {
         get
         {
            return _workStruc.MinorPhaseId;
         }
         set
         {
            if (_workStruc.MinorPhaseId == value)
            {
               return;
            }
            _workStruc.MinorPhaseId = value;
            RaisePropertyChanged(nameof(MinorPhaseId));
            Dirty = RecordStatus.Change;
         }
      }

      /// <summary>
      /// Derived from _isValid and raised by the IsValid setter, so it needs no field of its own.
      /// </summary>
      public Visibility InvalidVisibility => _isValid ? Visibility.Collapsed : Visibility.Visible;

      public bool IsValid
      {
         get
         {
            return _isValid;
         }
         set
         {
            _isValid = value;
            // Setting true also clears the message. Setting false leaves ValidationError for the
            // caller to fill in.
            if (_isValid)
            {
               ValidationError = string.Empty;
            }
            RaisePropertyChanged(nameof(IsValid));
            RaisePropertyChanged(nameof(InvalidVisibility));
         }
      }

      public string ValidationError
      {
         get
         {
            return _validationError;
         }
         set
         {
            _validationError = value;
            RaisePropertyChanged(nameof(ValidationError));
         }
      }

      public PhaseAttributesEnum PhaseAttribute
      {
         get
         {
            return _workStruc.PhaseAttribute;
         }
         set
         {
            if (_workStruc.PhaseAttribute == value)
            {
               return;
            }

            // The struct is updated before validation, so ValidatePhaseConfig passes the new
            // attribute to the engine.
            _workStruc.PhaseAttribute = value;
            ValidatePhaseConfig();

            RaisePropertyChanged(nameof(PhaseAttribute));
            Dirty = RecordStatus.Change;
         }

      }

      #endregion

      #region Products

      /// <summary>
      /// Rebuilds the product collection from _workStruc.Products. Handlers are taken off the old
      /// collection first so it no longer calls back into this object. UpdateCanEditPhase then
      /// fixes the edit flags and the major product. Each product gets its PhaseConfig
      /// back-reference, and its struct form is added to the struct list if it is not already
      /// there.
      /// </summary>
      private void buildProductsList()
      {
         if (_products != null)
         {
            _products.RemoveHandler(ProductsListChanged);
            _products.CollectionChanged -= ProductsCollectionChanged;
         }
         _products = BuildProductsList(_workStruc);

         //If this is the first product in the list set it to the major phase
         UpdateCanEditPhase();
         if (_workStruc.Products == null)
         {
            _workStruc.Products = new phdBaseListCl<ModelPhaseConfigProductsStruc>();
         }
         foreach (var prod in _products)
         {
            prod.PhaseConfig = this;
            var p = (ModelPhaseConfigProductsStruc)prod;
            if (!_workStruc.Products.Contains(p))
            {
               _workStruc.Products.Add(p);
            }
         }
      }


      /// <summary>
      /// Collection behind Products. It is null until built or assigned, and several methods treat
      /// null as "not yet built".
      /// </summary>
      private SortableObservableCollection<ModelPhaseConfigProductsCl> _products;
      public SortableObservableCollection<ModelPhaseConfigProductsCl> Products
      {
         get
         {
            // A lazily created collection here gets no change handlers attached.
            return _products ?? (_products = new SortableObservableCollection<ModelPhaseConfigProductsCl>());
         }
         // Replacing the collection moves both handlers to the new one and merges its products
         // into the struct list. Existing struct entries are not removed.
         set
         {
            if (_products != null)
            {
               _products.RemoveHandler(ProductsListChanged);
               _products.CollectionChanged -= ProductsCollectionChanged;
            }
            _products = value;
            _products.AddPropertyHandler(ProductsListChanged);
            _products.CollectionChanged += ProductsCollectionChanged;
            UpdateCanEditPhase();
            if (_workStruc.Products == null)
            {
               _workStruc.Products = new phdBaseListCl<ModelPhaseConfigProductsStruc>();
            }
            foreach (var prod in _products)
            {
               var p = (ModelPhaseConfigProductsStruc)prod;
               if (!_workStruc.Products.Contains(p))
               {
                  _workStruc.Products.Add(p);
               }
            }
            NotifyOfPropertyChange(nameof(Products));
         }
      }

      /// <summary>
      /// Mirrors adds and removes on the product collection into _workStruc.Products. Replace, Move
      /// and Reset actions return at the default case without touching the struct or the
      /// current-phase flag.
      /// </summary>
      private void ProductsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {

         switch (e.Action)
         {
            case NotifyCollectionChangedAction.Add:
               // An empty add ends the handler before the current-phase check.
               if (e.NewItems.Count <= 0)
               {
                  return;
               }
               {
                  var item = e.NewItems[0];

                  // Validation runs on the collection, which already contains the new items,
                  // before they are copied into the struct.
                  ValidatePhaseConfig();

                  //Update the workstruc too
                  foreach (var item1 in e.NewItems)
                  {
                     var prod = item1 as ModelPhaseConfigProductsCl;
                     // A CorpProductId already in the struct list is skipped, so adding the same
                     // product twice leaves a single entry.
                     if (prod != null && !_workStruc.Products.Any(p => p.CorpProductId == prod.CorpProductId))
                     {
                        var p = (ModelPhaseConfigProductsStruc)prod;
                        p.ProductLabel = prod.Label;
                        p.ProjectionBasisLabel = prod.ProjectionBasisLabel;
                        p.HistoryBasisLabel = prod.HistoryBasisLabel;
                        p.ModelPhaseConfigProductsId = prod.ModelPhaseConfigProductsId;
                        // A product with no stored id, for example 0, is marked Insert so it is
                        // created when saved.
                        if (p.ModelPhaseConfigProductsId <= 0)
                        {
                           p.Status = RecordStatus.Insert;
                        }
                        _workStruc.Products.Add(p);
                     }
                  }
                  // Rehashing also sets the configuration's Status to Change, so the record counts
                  // as modified even though no Dirty notification is raised.
                  UpdateSha256Hash();
               }
               break;

            case NotifyCollectionChangedAction.Remove:
               if (e.OldItems.Count <= 0)
               {
                  return;
               }
               {
                  var item = e.OldItems[0];
                  foreach (var item1 in e.OldItems)
                  {
                     var prod = item1 as ModelPhaseConfigProductsCl;
                     // Only products whose CorpProductId is present in the struct list are marked
                     // Delete and removed from it.
                     if (prod != null && _workStruc.Products.Any(p => p.CorpProductId == prod.CorpProductId))
                     {
                        var p = (ModelPhaseConfigProductsStruc)prod;
                        p.Status = RecordStatus.Delete;
                        _workStruc.Products.Remove(p);
                     }
                  }

                  UpdateSha256Hash();
               }
               break;

            default:
               return;
         }

         // Only the configuration that is current for the case flags the view model.
         if (ModelPhaseConfigurationId != CurrentCaseCl.Instance.ModelPhaseConfig.ModelPhaseConfigurationId)
         {
            return;
         }

         ModelPhaseConfigurationViewModel.Instance.CurrentPhaseChanged = true;
      }

      /// <summary>
      /// Returns true without touching IsValid when there is no interactive scenario, and false
      /// when the product collection has not been built. Otherwise it copies each product into an
      /// engine PhaseConfigProduct, clears every circular flag, resets the error state and asks
      /// CaseEco to validate the label, products and attribute. On failure it stores the engine's
      /// LastError and marks each returned product id as circular.
      /// </summary>
      public bool ValidatePhaseConfig()
      {
         if (CaseEco.Instance.InteractiveScen <= 0)
         {
            return true;
         }

         var valid = false;

         //Products
         if (_products == null)
         {
            return valid;
         }

         var ecoProds = new List<PhaseConfigProduct>();
         foreach (var product in _products)
         {
            ecoProds.Add(new PhaseConfigProduct()
            {
               ModelPhaseConfigProductsId = product.ModelPhaseConfigProductsId,
               CorpProductId = product.CorpProductId,
               IsMajorPhase = product.IsMajorPhase,
               HistoryBasis = (HistoryBasisEnum)product.HistoryBasis,
               ForecastBasis = (ProjectionBasisEnum)product.ProjectionBasis,
               XMLForm = product.XmlForm,
               StringForm = product.FormulaString,
               BinForm = product.BinForm
            });
         }
         // The Select runs only because ToList forces it. It is used purely for the side effect of
         // clearing IsCircular, and its result is discarded.
         _products.Select(c =>
         {
            c.IsCircular = false;
            return c;
         }).ToList();

         IsValid = true;
         ValidationError = string.Empty;

         var prodList = new List<int>();
         // The attribute goes to the engine as its integer value, and prodList is replaced by the
         // engine's out list.
         valid = CaseEco.Instance.ValidatePhaseConfig(Label, ref ecoProds, (int)PhaseAttribute, out prodList);
         if (!valid)
         {
            IsValid = false;
            ValidationError = CaseEco.Instance.LastError;

            foreach (var prod in prodList)
            {
               // Returned ids with no matching product in the collection are ignored.
               var p = _products.FirstOrDefault(x => x.CorpProductId == prod);

               if (p != null)
               {
                  p.IsCircular = true;
               }
            }
         }

         return valid;

      }

      /// <summary>
      /// Checks the product collection when it exists and falls back to the struct list otherwise.
      /// Deleted entries count as absent in both, so a product 7 whose status is Delete returns
      /// false.
      /// </summary>
      public bool ContainsProduct(int productId)
      {
         if (_products != null)
         {
            return _products.Any(x => x.CorpProductId == productId && !(x.Dirty == RecordStatus.Delete));
         }

         return _workStruc.Products != null
            && _workStruc.Products.Any(x => x.CorpProductId == productId && !(x.Status == RecordStatus.Delete));
      }
      #endregion

      /// <summary>
      /// Delegates to the data class, which decides by ModelPhaseConfigurationId.
      /// </summary>
      public bool IsInUse()
      {
         var mpcc = ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance;
         return mpcc.InUse(ModelPhaseConfigurationId);
      }

      #endregion

      #region Constructors
      public ModelPhaseConfigurationCl()
      {
         if (IsDesignMode())
         {
            return;
         }
         // Loading is raised so that the label setters below leave Dirty unchanged and product
         // events are ignored while the list is built.
         IncrementLoading();

         // Starts with an empty product list, so the new configuration has no products.
         _workStruc = new ModelPhaseConfigurationStruc
         {
            Products = new phdBaseListCl<ModelPhaseConfigProductsStruc>()
         };

         buildProductsList();
         // Replaces the struct's default label with an empty string. A null label would differ and
         // still raise a notification, but Dirty stays unchanged while loading.
         MajorLabel = string.Empty;
         MinorLabel = string.Empty;

         DecrementLoading();
      }
      public ModelPhaseConfigurationCl(ModelPhaseConfigurationStruc ws)
      {
         if (IsDesignMode())
         {
            return;
         }
         IncrementLoading();

         _workStruc = ws;

         buildProductsList();
         // Null labels from the stored record are normalised to empty strings. This happens under
         // the loading guard, so the record's status is unchanged.
         MajorLabel = ws.MajorLabel ?? string.Empty;
         MinorLabel = ws.MinorLabel ?? string.Empty;

         DecrementLoading();
      }

      /// <summary>
      /// Both conversions throw InvalidOperationException on null. This one builds a new view model
      /// around the struct, and the reverse returns the backing _workStruc field.
      /// </summary>
      public static explicit operator ModelPhaseConfigurationCl(ModelPhaseConfigurationStruc x)
      {
         if (x == null)
         {
            throw new InvalidOperationException();
         }
         return new ModelPhaseConfigurationCl(x);
      }

      public static explicit operator ModelPhaseConfigurationStruc(ModelPhaseConfigurationCl x)
      {
         if (x == null)
         {
            throw new InvalidOperationException();
         }

         return x._workStruc;
      }

      #endregion

      #region DataAccessLayer

      /// <summary>
      /// Refills pList from the data class: getAll refreshes its WorkList, and each non-null entry
      /// is wrapped and marked Clean. An exception is logged and leaves whatever was added so far,
      /// and the loading counter is always released.
      /// </summary>
      public override void LoadList(SortableObservableCollection<ModelPhaseConfigurationCl> pList)
      {

         IncrementLoading();

         try
         {
            pList.Clear();

            ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.getAll();
            foreach (var ws in ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.WorkList)
            {
               if (ws == null)
               {
                  continue;
               }
               var uom = (ModelPhaseConfigurationCl)ws;
               // Setting Clean applies because the new object's own loading counter is back to
               // zero after its constructor. The counter raised above belongs to this instance.
               uom.Dirty = RecordStatus.Clean;
               pList.Add(uom);
            }
         }
         catch (Exception e)
         {
            LogCl.Instance.LogMsg(
               PRIVARA.Constants.LogSubsysEnum.GUI, LogLevelEnum.Error,
               0,
               0, "ModelPhaseConfigurationCl.Loadlist",
               new StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
         }
         finally
         {
            DecrementLoading();
         }
      }

      /// <summary>
      /// Walks the list backwards so that removing a deleted item does not shift items not yet
      /// visited. For example, with three items, removing index 2 leaves indexes 0 and 1 in place.
      /// setAll runs once for each dirty item, and an exception is logged and stops the loop.
      /// </summary>
      public override void Save(SortableObservableCollection<ModelPhaseConfigurationCl> pList)
      {
         try
         {
            for (var i = pList.Count - 1; i >= 0; i--)
            {
               var p = pList[i];
               if (p.Dirty == RecordStatus.Clean)
               {
                  continue;
               }

               var ws = (ModelPhaseConfigurationStruc)p;
               switch (p.Dirty)
               {
                  //Modified
                  case RecordStatus.Change:
                     // A changed record is not added to WorkList here; only setAll runs for it.
                     break;
                  //New
                  case RecordStatus.Insert:
                     ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.WorkList.Add(ws);
                     break;
                  //Deleted
                  case RecordStatus.Delete:
                     // A deleted record is only dropped from pList here. Its struct is not removed
                     // from WorkList by this method.
                     pList.Remove(p);
                     break;
               }
               ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.setAll();
            }

         }
         catch (Exception e)
         {
            LogCl.Instance.LogMsg(
               PRIVARA.Constants.LogSubsysEnum.GUI, LogLevelEnum.Error,
               0,
               0, "ModelPhaseConfigurationCl.Save",
               new StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
         }

      }

      /// <summary>
      /// Saves this configuration alone, according to its status; Clean does nothing. Each case
      /// replaces _workStruc with the struct returned by setById. The status is then copied into
      /// _dirty directly, skipping the Dirty setter's loading guard.
      /// </summary>
      public override void Save()
      {
         try
         {
            switch (Dirty)
            {
               case RecordStatus.Insert:
                  ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.WorkList.Add(_workStruc);
                  _workStruc = ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.setById(_workStruc);
                  _dirty = _workStruc.Status;
                  break;
               case RecordStatus.Delete:
                  // A delete removes the setById result from WorkList and clears the DeletedList,
                  // then reads the struct back again.
                  ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.WorkList.Remove(
                     ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.setById(_workStruc));
                  ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.WorkList.DeletedList.Clear();
                  _workStruc = ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.setById(_workStruc);
                  _dirty = _workStruc.Status;
                  break;
               case RecordStatus.Change:
                  _workStruc = ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance.setById(_workStruc);
                  _dirty = _workStruc.Status;
                  break;
            }

         }
         catch (Exception e)
         {
            LogCl.Instance.LogMsg(
               LogSubsysEnum.GUI, LogLevelEnum.Error,
               0,
               0, "ModelPhaseConfigurationCl.Save",
               new StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
         }

      }

      #region Implementation of IComparer<in ModelPhaseConfigurationCl>

      /// <summary>
      /// Nulls sort before any instance and two nulls compare equal. For example, x null and y set
      /// gives -1.
      /// </summary>
      public int Compare(ModelPhaseConfigurationCl x, ModelPhaseConfigurationCl y)
      {
         if (x != null)
         {
            if (y != null)
            {
               return x.ModelPhaseConfigurationId.CompareTo(y.ModelPhaseConfigurationId);
            }
            return 1;
         }

         return y != null ? -1 : 0;
      }

      /// <summary>
      /// Same ordering as Compare for non-null arguments.
      /// </summary>
      public override int CompareTo(ModelPhaseConfigurationCl other)
      {
         return ModelPhaseConfigurationId.CompareTo(other.ModelPhaseConfigurationId);
      }

      #endregion


      #endregion

      #region Dispose
      public override void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this); // Turn off finalization...
      }

      /// <summary>
      /// Handlers come off before the products are disposed and the field is nulled. A later
      /// Products read creates a fresh empty collection with no handlers.
      /// </summary>
      protected override void Dispose(bool native)
      {
         if (_products != null)
         {
            _products.RemoveHandler(ProductsListChanged);
            _products.CollectionChanged -= ProductsCollectionChanged;
            _products.ForEach(x => x.Dispose());
            _products = null;
         }
      }
      #endregion

      #region Products


      /// <summary>
      /// Set while this class changes phase flags on products itself, so ProductsListChanged
      /// ignores the events that causes instead of recursing or saving once per product.
      /// </summary>
      private bool _updatingPhaseProperties;

      /// <summary>
      /// Reacts to property changes on products. Events are dropped while loading, during this
      /// class's own phase updates, for display and bookkeeping property names, for empty names,
      /// and while the sending product is loading. Otherwise it flags the current case and routes
      /// major and minor changes to their handlers. Any other change marks that product Change and
      /// saves it immediately.
      /// </summary>
      private void ProductsListChanged(object sender, PropertyChangedEventArgs e)
      {
         if (Loading > 0 || _updatingPhaseProperties ||
             e.PropertyName == "BaseClass" ||
             e.PropertyName == nameof(Dirty) ||
             (e.PropertyName == "CanEditMajorPhase" ||
             e.PropertyName == "CanEditPhase") ||
             (e.PropertyName == "FormulaString" ||
             e.PropertyName == nameof(Label) ||
             e.PropertyName == "IsCircular" ||
             e.PropertyName == "IsSelection" ||
             e.PropertyName == "IsEditFormulaButtonVisible" ||
             e.PropertyName == "CircularVisibility") ||
             string.IsNullOrEmpty(e.PropertyName) ||
             ((IDirty)sender).IsLoading >= 1)
         {
            return;
         }

         var selectedProduct = sender as ModelPhaseConfigProductsCl;
         if (selectedProduct == null)
         {
            return;
         }

         if (ModelPhaseConfigurationId == CurrentCaseCl.Instance.ModelPhaseConfig.ModelPhaseConfigurationId)
         {
            ModelPhaseConfigurationViewModel.Instance.CurrentPhaseChanged = true;
         }

         switch (e.PropertyName)
         {
            case nameof(ModelPhaseConfigProductsCl.IsMajorPhase):
               OnMajorPhasePropertyChange(selectedProduct);
               break;
            case nameof(ModelPhaseConfigProductsCl.IsMinorPhase):
               OnMinorPhasePropertyChange(selectedProduct);
               break;
            default:
               selectedProduct.Dirty = RecordStatus.Change;
               selectedProduct.Save();
               break;
         }
      }

      /// <summary>
      /// On check, copies the product's label and id as the major phase and clears its minor flag
      /// if it was both. It then unchecks major on the other volume products and saves the
      /// configuration once. On uncheck, if no product is major any more, it moves the flag to the
      /// next volume product.
      /// </summary>
      private void OnMajorPhasePropertyChange(ModelPhaseConfigProductsCl selectedProduct)
      {
         if (_products == null)
         {
            return;
         }
         if (selectedProduct.IsMajorPhase == true)
         {
            //Set Major Phase Label and Phase Id
            MajorLabel = selectedProduct.Label;
            MajorPhaseId = selectedProduct.CorpProductId;

            // If this product is both, so set the minor phase to false.
            if (selectedProduct.IsMinorPhase == true)
            {
               // Suppressed so the minor-phase handler does not clear the minor phase and save on
               // its own; the two lines below do that clearing instead.
               _updatingPhaseProperties = true;
               selectedProduct.IsMinorPhase = false;
               _updatingPhaseProperties = false;
               MinorLabel = string.Empty;
               MinorPhaseId = 0;
            }

            //When setting IsMajorPhase, uncheck all the other columns. suppress the events during this update.
            //This way we just save once and not SPU_MORE_Products_Set for each item.
            _updatingPhaseProperties = true;
            foreach (var p in _products.Where(p => !p.NotVolumeProduct).ToList())
            {
               if (p == selectedProduct)
               {
                  continue;
               }
               p.IsMajorPhase = false;
            }
            _updatingPhaseProperties = false;
            Save();
         }
         else // IsMajorPhase == false
         {
            // Major phase must be checked at all times.
            if (!_products.Any(p => p.IsMajorPhase == true))
            {
               //Get the next product in the list after this to be the major one
               selectedProduct = GetNextVolumeProduct(selectedProduct);
               // Null is returned when there are fewer than two volume products, and in that case
               // no product stays major.
               if (selectedProduct != null)
               {
                  selectedProduct.IsMajorPhase = true;
               }
            }
         }
      }

      /// <summary>
      /// Picks the volume product after the given one, wrapping to the first. For volume products
      /// A, B and C, C gives index 3, which is out of range, so A is returned. A product not in the
      /// list has index -1, which becomes 0 and also returns A. Fewer than two volume products
      /// returns null.
      /// </summary>
      private ModelPhaseConfigProductsCl GetNextVolumeProduct(ModelPhaseConfigProductsCl selectedProduct)
      {
         if (_products == null)
         {
            return null;
         }
         var volumeProducts = _products.Where(p => !p.NotVolumeProduct).ToList();
         if (volumeProducts.Count <= 1)
         {
            return null;
         }
         var currentIndex = volumeProducts.IndexOf(selectedProduct);
         currentIndex += 1;
         if (currentIndex < 0 || currentIndex >= volumeProducts.Count)
         {
            currentIndex = 0;
         }
         return volumeProducts[currentIndex];
      }

      /// <summary>
      /// On check, copies the product's label and id as the minor phase, clears its major flag and
      /// unchecks minor on the other volume products, then saves once. On uncheck, the minor phase
      /// is cleared only when no product still has it.
      /// </summary>
      private void OnMinorPhasePropertyChange(ModelPhaseConfigProductsCl selectedProduct)
      {
         if (_products == null)
         {
            return;
         }
         if (selectedProduct.IsMinorPhase == true)
         {
            //Set Minor Phase Label
            MinorLabel = selectedProduct.Label;
            MinorPhaseId = selectedProduct.CorpProductId;

            // If this product is both, so set the major phase to false.
            if (selectedProduct.IsMajorPhase == true)
            {
               // This change is not suppressed. If the product raises it, it reaches
               // OnMajorPhasePropertyChange, which moves the major phase to another volume product
               // when none remains.
               selectedProduct.IsMajorPhase = false;
            }


            //When setting IsMinorPhase, uncheck all the other columns. suppress the events during this update.
            //This way we just save once and not SPU_MORE_Products_Set for each item.
            _updatingPhaseProperties = true;
            foreach (var p in _products.Where(p => !p.NotVolumeProduct).ToList())
            {
               if (p == selectedProduct)
               {
                  continue;
               }
               p.IsMinorPhase = false;
            }
            _updatingPhaseProperties = false;
            Save();
         }
         else // IsMinorPhase == false
         {
            // If nothing is checked, clear the minor phase and the minor label
            if (!_products.Any(p => p.IsMinorPhase == true))
            {
               MinorLabel = string.Empty;
               MinorPhaseId = 0;
               Save();
            }
         }
      }

      /// <summary>
      /// Only volume products take part. With none the method returns, and with one its phase
      /// cannot be edited. With more than one, all can be edited, and if none is major the first
      /// one is checked.
      /// </summary>
      public void UpdateCanEditPhase()
      {
         if (_products == null)
         {
            return;
         }
         var volumeProducts = _products.Where(p => !p.NotVolumeProduct).ToList();
         if (!volumeProducts.Any())
         {
            return;
         }
         if (volumeProducts.Count == 1)
         {
            volumeProducts[0].CanEditPhase = false;
         }
         else
         {
            // Only allow to edit if there are more than one.
            foreach (var p in volumeProducts)
            {
               p.CanEditPhase = true;
            }
         }

         // If no volume product is checked, check one.
         if (!volumeProducts.Any(x => x.IsMajorPhase))
            volumeProducts[0].IsMajorPhase = true;
      }

      /// <summary>
      /// Builds the product view models from the struct list, setting each product's major and
      /// minor flags by comparing its CorpProductId with MajorPhaseId and MinorPhaseId. Products
      /// whose type is neither Gas nor Non_Gas are marked as non-volume. A null struct list is
      /// replaced with an empty one.
      /// </summary>
      private SortableObservableCollection<ModelPhaseConfigProductsCl> BuildProductsList(
         ModelPhaseConfigurationStruc workStruc)
      {
         var oCol = new SortableObservableCollection<ModelPhaseConfigProductsCl>();

         if (workStruc.Products != null)
         {
            IncrementLoading();
            foreach (var p in (List<ModelPhaseConfigProductsStruc>)workStruc.Products)
            {
               var phases = (ModelPhaseConfigProductsCl)p;
               var prodPhaseType = ProductsFunc.ProductType(phases.CorpProductId);
               phases.IsMajorPhase = phases.CorpProductId == MajorPhaseId;
               phases.IsMinorPhase = phases.CorpProductId == MinorPhaseId;

               // Oil/Gas/Liquids/Water/Other
               phases.NotVolumeProduct = prodPhaseType != Product_TypesEnum.Gas
                                         && prodPhaseType != Product_TypesEnum.Non_Gas;

               oCol.Add(phases);
            }
            DecrementLoading();
         }
         else if (workStruc.Products == null) //Create an empty list
         {
            workStruc.Products = new phdBaseListCl<ModelPhaseConfigProductsStruc>();
         }

         // The handlers are attached only after the items have been added, so filling the list
         // does not reach ProductsCollectionChanged.
         oCol.AddPropertyHandler(ProductsListChanged);
         oCol.CollectionChanged += ProductsCollectionChanged;

         return oCol;
      }

      #endregion

      #region DirtyPropogate

      /// <summary>
      /// The struct's Status is authoritative. The getter first brings the base status into line
      /// with it.
      /// </summary>
      public override RecordStatus Dirty
      {
         get
         {
            if (base.Dirty != _workStruc.Status)
            {
               base.Dirty = _workStruc.Status;
            }

            return _workStruc.Status;
         }
         set
         {
            // Status changes are ignored while loading, so property setters called during
            // construction or load leave the status unchanged.
            if (Loading > 0)
            {
               return;
            }
            if (base.Dirty != _workStruc.Status)
            {
               base.Dirty = _workStruc.Status;
            }
            // Both copies are updated, so the base status and the struct's Status always agree
            // after a set.
            base.Dirty = value;
            _workStruc.Status = base.Dirty;
         }
      }
      #endregion

      /// <summary>
      /// Read straight from the stored record; this class never sets it.
      /// </summary>
      public bool DoNotDelete => _workStruc.DoNotDelete;

      /// <summary>
      /// Marks the struct Change directly, bypassing the Dirty setter, so this happens even while
      /// loading. The struct then recomputes its hash.
      /// </summary>
      internal void UpdateSha256Hash()
      {
         _workStruc.Status = RecordStatus.Change;
         _workStruc.UpdateSha256Hash();
      }
   }
}
