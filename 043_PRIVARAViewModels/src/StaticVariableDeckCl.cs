/*
 * Wraps one static-variable record (a corporate static variable plus its model deck and segments)
 * as a bindable view model for either a cash template or a case override. The backing
 * StaticVarDeckStruc is the single store: properties read and write through it, and explicit
 * conversion operators move between it and this class. UpdateSegments mirrors the deck's segment
 * list into an observable collection. SegmentListChanged and the EditValue setter react to edits
 * by firing events, fixing dates and persisting. Persistence goes to the case
 * (CaseEco.UpdateCaseStaticVariable) when IsCaseOverride is set, otherwise to the template
 * (MctStaticVariablesViewModel.Save then CaseEco.UpdateTemplateStaticVariable).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public class StaticVariableDeckCl : PhdBaseCl<StaticVariableDeckCl>, IComparer<StaticVariableDeckCl>
    {


        #region Instance Properties

        /// <summary>
        /// Backing record for every property here; replaced wholesale by the struct-to-class
        /// conversion operator, and left null when a constructor returns early in design mode.
        /// </summary>
        private PRIVARA.PhdSql.Tables.StaticVarDeckStruc _workStruc;
        private string _interactionKey;
        /// <summary>
        /// Observable mirror of the deck's non-deleted segments, matched to them by Sequence;
        /// SegmentListChanged is attached to it when it is created.
        /// </summary>
        private SortableObservableCollection<ModelDeckSegmentEditorCl> _segments;
        private CorpLinkDateCl _startDate;
        /// <summary>
        /// Cache for FirstSegment; UpdateModelDeck and the ModelDeck setter clear it so it is
        /// re-read from the new deck.
        /// </summary>
        private PRIVARA.PhdSql.Tables.ModelDeckSegmentEditorStruc _firstSegment;

        /// <summary>
        /// A GUID string created on first read and then kept, so repeated reads on the same
        /// instance return the same key.
        /// </summary>
        public string InteractionKey
        {
            get
            {
                if ( string.IsNullOrEmpty( _interactionKey ) ) _interactionKey = Guid.NewGuid( ).ToString( );
                return _interactionKey;
            }
        }

        public bool IsParentRecord
        {
            get { return TypeOf == PRIVARA.Common.StaticVarTypeEnum.MultiNumeric; }
        }

        /// <summary>
        /// Writing the same id again is a no-op; a different id raises change notification and
        /// marks the record as changed through the Dirty override.
        /// </summary>
        public int CorpStaticVariableId
        {
            get { return _workStruc.CorpStaticVariable.CorpStaticVariableId; }
            set
            {
                if ( _workStruc.CorpStaticVariable.CorpStaticVariableId == value ) return;
                _workStruc.CorpStaticVariable.CorpStaticVariableId = value;
                RaisePropertyChanged( "CorpStaticVariableId" );
                Dirty = RecordStatus.Change;
            }
        }

        #endregion


        #region static methods

        public SortableObservableCollection<StaticVariableDeckCl> BuildSegments(
            IEnumerable<PRIVARA.PhdSql.Tables.StaticVarDeckStruc> statVars, MctStaticVariablesCl parent )
        {
            return BuildStatVarList( statVars, parent );
        }

        public SortableObservableCollection<StaticVariableDeckCl> BuildCaseStatVarList(
            IEnumerable<PRIVARA.PhdSql.Tables.StaticVarDeckStruc> statVars, MctStaticVariablesCl parent,
            bool tempValues )
        {
            return BuildStatVarList( statVars, parent, tempValues );
        }

        /// <summary>
        /// Converts each struct through the explicit operator, which builds segments synchronously.
        /// When tempValues is false and the variable is not a case override, the template's copy
        /// from MctStaticVariablesViewModel is used instead if its model deck differs, but it keeps
        /// the incoming CorpStaticVariable. Every item gets the parent, starts expanded, and the
        /// list is sorted by Label ascending.
        /// </summary>
        private SortableObservableCollection<StaticVariableDeckCl> BuildStatVarList(
            IEnumerable<PRIVARA.PhdSql.Tables.StaticVarDeckStruc> statVars, MctStaticVariablesCl parent,
            bool tempValues = true )
        {
            var retVal = new SortableObservableCollection<StaticVariableDeckCl>();
            foreach ( var x in statVars )
            {
                var svd = (StaticVariableDeckCl) x;
                if ( !tempValues && !x.CorpStaticVariable.IsCaseOverride )
                {
                    var workCashVar = MctStaticVariablesViewModel.Instance.GetById(
                        parent.ModelCashTemplateId,
                        x.CorpStaticVariable.CorpStaticVariableId );
                    if ( workCashVar.ModelDeck != null &&
                         workCashVar.ModelDeck.ModelDeckId != x.ModelDeck.ModelDeckId )
                    {
                        svd = workCashVar;
                        // Copies the incoming variable definition onto the template object so the
                        // incoming definition, not the template's, is the one used with the
                        // template's deck.
                        svd.CorpStaticVariable = x.CorpStaticVariable;
                    }
                }

                svd.Parent = parent;
                svd.IsExpanded = true;
                retVal.Add( svd );
            }
            retVal.Sort( x => x.Label, System.ComponentModel.ListSortDirection.Ascending );
            return retVal;
        }

        #endregion


        #region Properties

        public PRIVARA.PhdSql.Tables.Corp.CorpStaticVariableStruc CorpStaticVariable
        {
            get { return _workStruc.CorpStaticVariable; }
            set { _workStruc.CorpStaticVariable = value; }
        }

        public string Label
        {
            get { return _workStruc.CorpStaticVariable.Label; }
            set { _workStruc.CorpStaticVariable.Label = value; RaisePropertyChanged( "Label" ); }
        }

        public PRIVARA.Common.StaticVarTypeEnum TypeOf
        {
            get { return _workStruc.CorpStaticVariable.TypeOf; }
        }

        public string TypeOfLabel
        {
            get
            {
                switch ( _workStruc.CorpStaticVariable.TypeOf )
                {
                    case StaticVarTypeEnum.Date:
                        return "Date";

                    case StaticVarTypeEnum.SingleNumeric:
                        return "Numeric";

                    case StaticVarTypeEnum.MultiNumeric:
                        return "Multi-Segment";

                    case StaticVarTypeEnum.Model:
                        return "Model";
                }
                return "None";
            }
        }

        /// <summary>
        /// The setter is private; from outside, the override flag can only be changed on
        /// CorpStaticVariable itself.
        /// </summary>
        public bool IsCaseOverride
        {
            get { return _workStruc.CorpStaticVariable.IsCaseOverride; }
            private set { _workStruc.CorpStaticVariable.IsCaseOverride = value; }
        }

        public bool IsCashFormula
        {
            get { return _workStruc.CorpStaticVariable.IsCashFormula; }
        }

        /// <summary>
        /// Unlike the ModelDeck setter, this accepts any deck without a publish check and rebuilds
        /// segments on the calling thread.
        /// </summary>
        public void UpdateModelDeck( ModelDeckEditorStruc pMod )
        {
            _workStruc.ModelDeck = pMod;
            _firstSegment = null;
            BuildSegments( false );
        }

        public ModelDeckEditorCl ModelDeck
        {
            get
            {
                return (ModelDeckEditorCl) _workStruc.ModelDeck;
            }
            set
            {
                // Unpublished decks are silently ignored, so the current deck and the cached first
                // segment stay as they were.
                if ( !value.IsPublished ) return;
                _workStruc.ModelDeck = (PRIVARA.PhdSql.Tables.ModelDeckEditorStruc) value;
                _firstSegment = null;
            }
        }

        public void RaiseChangedEvent( string property )
        {
            RaisePropertyChanged( property );
        }

        /// <summary>
        /// Runs with Loading raised so the property changes it causes are ignored by
        /// SegmentListChanged. Existing wrappers are reused when their Sequence matches and
        /// refreshed with UpdateStruc; unmatched segments are wrapped and appended. Segments marked
        /// Delete are skipped.
        /// </summary>
        private void UpdateSegments( bool raiseNotification = true )
        {
            IncrementLoading( );
            try
            {
                // With no segment list on the deck, a fresh empty collection replaces any existing
                // one and no segments are built.
                if ( _workStruc.ModelDeck.Segments == null )
                {
                    _segments = new SortableObservableCollection<ModelDeckSegmentEditorCl>( );
                    _segments.AddHandler( SegmentListChanged );
                    return;
                }
                if ( _segments == null )
                {
                    _segments = new SortableObservableCollection<ModelDeckSegmentEditorCl>( );
                    _segments.AddHandler( SegmentListChanged );
                }
                var totalMonths = 0;
                for ( var i = 0; i < _workStruc.ModelDeck.Segments.Count; i++ )
                {
                    var seg = _workStruc.ModelDeck.Segments[ i ];
                    if ( seg.Status == RecordStatus.Delete ) continue;
                    var isNew = false;
                    var sVar = _segments.FirstOrDefault( x => x != null && x.Sequence == seg.Sequence );
                    if ( sVar == null )
                    {
                        isNew = true;
                        sVar = (ModelDeckSegmentEditorCl) seg;
                        sVar.Parent = _workStruc.ModelDeck;
                        sVar.Deck = this;
                    }
                    // A deck with no start date takes the current case's LaterDate.
                    if ( sVar.Parent.StartDate == null ) sVar.Parent.StartDate = (CorpLinkDateStruc) CurrentCaseCl.Instance.LaterDate;
                    // TotalLength is the number of months before this segment. For example, with
                    // lengths 12, 0 (not last) and a last segment: the first gets 0, the second is
                    // bumped to 12 and gets 12, and the last gets 24.
                    sVar.TotalLength = totalMonths;
                    if ( !sVar.IsLastSequence && sVar.Length < 1 ) sVar.Length = 12;
                    totalMonths = totalMonths + sVar.Length;
                    if ( isNew ) _segments.Add( sVar );
                    else
                    {
                        sVar.UpdateStruc( seg );
                    }
                }
            }
            finally
            {
                DecrementLoading( );
                if ( raiseNotification ) RaisePropertyChanged( "Segments" );
            }
        }

        /// <summary>
        /// By default the rebuild is queued on the UI dispatcher at Render priority and this method
        /// returns before it has run. Pass useDispatcher false to rebuild immediately on the
        /// calling thread.
        /// </summary>
        public void BuildSegments( bool useDispatcher = true, bool raiseNotification = true )
        {
            try
            {
                if ( !useDispatcher )
                {
                    UpdateSegments( raiseNotification );
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Render,
                                                                new DispatcherOperationCallback( a =>
                                                                                                 {
                                                                                                     UpdateSegments(
                                                                                                         raiseNotification );
                                                                                                     return null;
                                                                                                 } ), null );
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// Handles property changes from segments in the collection. While Loading is raised, and
        /// for bookkeeping or display-only property names, it does nothing.
        /// </summary>
        void SegmentListChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( Loading > 0
                 || e.PropertyName == "BaseClass"
                 || string.IsNullOrEmpty( e.PropertyName )
                 || e.PropertyName == "IsLastSequence"
                 || e.PropertyName == "DisplayLinkDate"
                 || e.PropertyName == "TotalMonths"
                 || e.PropertyName == "ModelStartDate"
                 || e.PropertyName == "Dirty"
            )
            {
                return;
            }
            var mds = sender as ModelDeckSegmentEditorCl;
            if ( mds != null )
            {
                // Edits to length, value or dates fire the StaticVariables.Changed event and
                // recompute running segment totals before the change is persisted.
                if ( e.PropertyName == "Length"
                     || e.PropertyName == "ParentStartDate"
                     || e.PropertyName == "SegmentValue"
                     || e.PropertyName == "StartDate"
                     || e.PropertyName == "Months"
                     || e.PropertyName == "IsLastSequence"
                )
                {
                    EventMgr.Fire( PRIVARA.Common.Events.EventList.StaticVariables.Changed, this,
                                   new PhdEventArgs<string>(
                                       "Static Variable Changed", mds ) );
                    FixSegmentDates( );
                }
                var res = false;
                // Case overrides are pushed to the current case; template variables are saved
                // through the template view model, rebuilt on the dispatcher, and then sent to
                // CaseEco. A false result from either CaseEco update logs CaseEco's LastError.
                if ( IsCaseOverride )
                {
                    CurrentCaseCl.Instance.ListChanged( sender, e );
                    res = CaseEco.Instance.UpdateCaseStaticVariable( Parent.ModelCashTemplateId, _workStruc,
                                                                     ActionType.Update );
                }
                else
                {
                    // Replaces the segment's parent deck with the instance returned by setById
                    // before the template is saved.
                    mds.Parent = ModelDeckEditorClass.ModelDeckEditorClassInstance.setById( mds.Parent );

                    LogCl.Instance.GuiLogMsg("After SetById SegmentListChanged");
                    LogCl.Instance.GuiLogMsg("Before Save SegmentListChanged");
                    MctStaticVariablesViewModel.Instance.Save( );
                    LogCl.Instance.GuiLogMsg("After Save SegmentListChanged");
                    BuildSegments( );
                    LogCl.Instance.GuiLogMsg("Before UpdateTemplateStaticVariable");
                    res = CaseEco.Instance.UpdateTemplateStaticVariable( Parent.ModelCashTemplateId, _workStruc,
                                                                         ActionType.Update );
                    LogCl.Instance.GuiLogMsg("After UpdateTemplateStaticVariable");
                }
                if ( !res ) LogCl.Instance.GuiLogError(CaseEco.Instance.LastError, true);
            }
        }

        /// <summary>
        /// Runs with Loading raised so the date notifications it raises are not handled again.
        /// pDate starts at the user's default date. The first segment, and every later segment
        /// while pDate is still not past that default, resets pDate to its own start date and
        /// tMonths to its Months. Every later segment gets TotalLength equal to the running month
        /// total, then adds its own Months.
        /// </summary>
        void FixSegmentDates( )
        {
            IncrementLoading( );
            var pDate = CurrentUserClass.DefaultDate;
            var tMonths = 0;
            for ( var i = 0; i < _segments.Count; i++ )
            {
                var mds = _segments[ i ];
                // A null entry ends the pass; segments after it are left unchanged.
                if ( mds == null ) break;
                if ( mds.Dirty == RecordStatus.Delete ) continue;
                if ( pDate <= CurrentUserClass.DefaultDate )
                {
                    pDate = mds.SegStartDate;
                    tMonths = mds.Months;
                }
                else
                {
                    mds.TotalLength = tMonths;
                    tMonths = tMonths + mds.Months;
                }
                mds.RaiseEventsForDateDisplay( );
            }
            DecrementLoading( );
        }
        
        

        /// <summary>
        /// Built lazily and synchronously on first read. If building leaves no collection, an empty
        /// one is returned without being stored.
        /// </summary>
        public SortableObservableCollection<ModelDeckSegmentEditorCl> Segments
        {
            get
            {
                if ( _segments != null ) return _segments;
                BuildSegments( false );
                return _segments ?? new SortableObservableCollection<ModelDeckSegmentEditorCl>( );
            }
        }

        public CorpLinkDateCl StartDate
        {
            get { return _startDate; }
            set
            {
                if ( _startDate == null )
                {
                    if ( _workStruc.ModelDeck.StartDate == null ) _workStruc.ModelDeck.StartDate = new CorpLinkDateStruc( );
                    _startDate = (CorpLinkDateCl) _workStruc.ModelDeck.StartDate;
                }
                _startDate = value;
            }
        }

        public int ModelCashTemplateId
        {
            get { return Parent.ModelCashTemplateId; }
        }

        public FiscalModelsCl FiscalModel { get; set; }

        /// <summary>
        /// Numeric values use the invariant culture; dates use the current culture's short date
        /// format. A model shows "No Model" when its deck is unpublished or has a blank label.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                var sType = _workStruc.CorpStaticVariable.TypeOf;
                switch ( sType )
                {
                    case StaticVarTypeEnum.SingleNumeric:
                        return
                            FirstSegment.SegmentValue.ToString(CultureInfo.InvariantCulture);

                    case StaticVarTypeEnum.Date:
                        var date = StartDate.HardDate;
                        return date.ToShortDateString( );

                    case StaticVarTypeEnum.Model:
                        if ( !_workStruc.ModelDeck.IsPublished || string.IsNullOrEmpty( _workStruc.ModelDeck.Label ) )
                            return "No Model";
                        return _workStruc.ModelDeck.Label;

                    default:
                        return FirstSegment.SegmentValue.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// The first read creates and caches the first segment. When the deck has no segments, a
        /// new segment seeded from CapValue is added to the deck, so Numeric values always have
        /// somewhere to live. The cache is cleared when UpdateModelDeck or ModelDeck replaces the deck.
        /// </summary>
        private ModelDeckSegmentEditorStruc FirstSegment
        {
            get
            {
                if ( _firstSegment == null )
                {
                    if ( _workStruc == null || _workStruc.ModelDeck == null || _workStruc.ModelDeck.Segments == null )
                    {
                        _firstSegment = new ModelDeckSegmentEditorStruc( );
                    }
                    else
                    {
                        if ( !_workStruc.ModelDeck.Segments.Any( ) )
                        {
                            var ds = new ModelDeckSegmentEditorStruc
                                     {
                                         SegmentValue = _workStruc.ModelDeck.CapValue,
                                         Status = RecordStatus.Insert
                                     };
                            _workStruc.ModelDeck.Segments.Add( ds );
                        }		 
                        _firstSegment = _workStruc.ModelDeck.Segments.FirstOrDefault( );
                    }
                }
                return _firstSegment;
            }
            set { _firstSegment = value; }
        }

        /// <summary>
        /// The getter returns a DateTime, a double, or a string depending on the variable type; the
        /// setter converts the incoming object with Convert and expects an int model deck id for
        /// Model variables. Nothing is persisted when the value is unchanged.
        /// </summary>
        public object EditValue
        {
            get
            {
                switch ( _workStruc.CorpStaticVariable.TypeOf )
                {
                    case StaticVarTypeEnum.Date:
                        return StartDate.HardDate;
                    case StaticVarTypeEnum.SingleNumeric:
                        return FirstSegment.SegmentValue;
                    case StaticVarTypeEnum.Model:
                        if ( !_workStruc.ModelDeck.IsPublished || string.IsNullOrEmpty( _workStruc.ModelDeck.Label ) )
                            return "No Model";
                        return _workStruc.ModelDeck.Label;
                    default:
                        return string.Empty;
                }
            }
            set
            {
                var valChanged = false;
                switch ( _workStruc.CorpStaticVariable.TypeOf )
                {
                    case StaticVarTypeEnum.Date:
                        // A deck without a start date cannot hold a date value, so the assignment
                        // is dropped.
                        if ( _workStruc.ModelDeck.StartDate == null ) return;
                        StartDate.LinkDateType = LinkDateType.DateStaticVariable;
                        if ( StartDate.HardDate == Convert.ToDateTime( value ) ) return;
                        valChanged = true;
                        StartDate.HardDate = Convert.ToDateTime( value );
                        // Keeps the matching segment wrapper's start date in step with the deck's
                        // start date.
                        var mds = Segments.FirstOrDefault(x => x != null && x.Sequence == FirstSegment.Sequence);
                        if ( mds != null )
                        {
                            mds.ParentStartDate.LinkDateType = LinkDateType.DateStaticVariable;
                            mds.SegStartDate = Convert.ToDateTime( value );
                        }
                        break;
                    case StaticVarTypeEnum.SingleNumeric:
                        // A difference below double.Epsilon only happens when the two doubles are
                        // equal, so this acts as an exact-equality test.
                        if ( Math.Abs( FirstSegment.SegmentValue - Convert.ToDouble( value ) ) < double.Epsilon ) return;
                        valChanged = true;
                        FirstSegment.SegmentValue = Convert.ToDouble( value );
                        FirstSegment.Status = RecordStatus.Change;
                        var seg = Segments.FirstOrDefault(x => x != null && x.Sequence == FirstSegment.Sequence);
                        if ( seg != null ) seg.SegmentValue = Convert.ToDouble( value );
                        break;
                    case StaticVarTypeEnum.Model:
                        // Model variables swap in the override deck for the chosen id. The cached
                        // first segment is not cleared here.
                        if ( _workStruc.ModelDeck.ModelDeckId == (int)value ) return;
                        valChanged = true;
                        var z = PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass.CurrentCaseClassInstance.getOverRideModelDeck((int)value);
                        _workStruc.ModelDeck = z;
                        break;
                }
                if ( !valChanged ) return;
                {
                    var res = false;
                    if ( IsCaseOverride )
                    {
                        CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
                        res = CaseEco.Instance.UpdateCaseStaticVariable( Parent.ModelCashTemplateId, _workStruc,
                                                                         ActionType.Update );
                    }
                    else
                    {
                        // The parent is marked changed for the save and then reset to Clean after
                        // it. BuildSegments then queues a rebuild on the dispatcher before the
                        // template update is sent to CaseEco.
                        Parent.Dirty = RecordStatus.Change; 
                        MctStaticVariablesViewModel.Instance.Save();
                        Parent.Dirty = RecordStatus.Clean;
                        BuildSegments( );
                        res = CaseEco.Instance.UpdateTemplateStaticVariable( Parent.ModelCashTemplateId, _workStruc,
                                                                         ActionType.Update );
                    }
                    if ( !res )  LogCl.Instance.GuiLogError(CaseEco.Instance.LastError, true);
                    RaiseChangedEvent( "EditValue" );
                }
            }
        }

        /// <summary>
        /// The status lives on the backing record: the setter passes the value through the base
        /// property and stores what the base then reports, and the getter reads the record.
        /// </summary>
        public override PRIVARA.Common.RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                base.Dirty = value;
                _workStruc.Status = base.Dirty;
            }
        }

        public MctStaticVariablesCl Parent { get; set; }

        #endregion


        #region Ctor

        /// <summary>
        /// In design mode construction stops at once and _workStruc stays null. Otherwise every
        /// constructor ensures a model deck and a start date exist before StartDate is bound to
        /// them.
        /// </summary>
        public StaticVariableDeckCl()
        {
            if ( IsDesignMode( ) ) return;
            _workStruc = new StaticVarDeckStruc( );
            if ( _workStruc.ModelDeck == null ) _workStruc.ModelDeck = new ModelDeckEditorStruc( );
            if ( _workStruc.ModelDeck.StartDate == null ) _workStruc.ModelDeck.StartDate = new CorpLinkDateStruc( );
            StartDate = (CorpLinkDateCl) _workStruc.ModelDeck.StartDate;
        }

        public StaticVariableDeckCl( CorpStaticVariableCl staticVariable )
        {
            if ( IsDesignMode( ) ) return;
            _workStruc = new StaticVarDeckStruc( );
            if ( _workStruc.ModelDeck == null ) _workStruc.ModelDeck = new ModelDeckEditorStruc( );
            if ( _workStruc.ModelDeck.StartDate == null ) _workStruc.ModelDeck.StartDate = new CorpLinkDateStruc( );
            StartDate = (CorpLinkDateCl) _workStruc.ModelDeck.StartDate;
            _workStruc.CorpStaticVariable = (CorpStaticVariableStruc) staticVariable;
        }

        public StaticVariableDeckCl( StaticVarTypeEnum type )
        {
            if ( IsDesignMode( ) ) return;
            _workStruc = new StaticVarDeckStruc
                         {
                             CorpStaticVariable = new CorpStaticVariableStruc
                                                  {
                                                      TypeOf = type
                                                  }
                         };
            if ( _workStruc.ModelDeck == null ) _workStruc.ModelDeck = new ModelDeckEditorStruc( );
            if ( _workStruc.ModelDeck.StartDate == null ) _workStruc.ModelDeck.StartDate = new CorpLinkDateStruc( );
            StartDate = (CorpLinkDateCl) _workStruc.ModelDeck.StartDate;
            // New variables created by type start dated at the current user's default date.
            StartDate.HardDate = CurrentUser.DefaultDate;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Renumbers segments by position from 1. Every segment except the last that has a length
        /// below 1 is given 12; with three segments, sequences 1 and 2 can be bumped, sequence 3
        /// cannot. The first and last segments then get BaseChanged.
        /// </summary>
        public void SegmentsChanged( )
        {
            LogCl.Instance.GuiLogMsg("Starting SegmentsChanged");
            if ( Segments == null ) return;
            if ( Segments.Any( ) )
            {
                var totMonths = Segments.Count;
                LogCl.Instance.GuiLogMsg("Before Cycling SegmentsChanged");
                for ( var i = 0; i < Segments.Count; i++ )
                {
                    var seg = Segments[ i ];
                    seg.Sequence = i + 1;
                    if ( seg.Sequence < totMonths && seg.Length < 1 ) seg.Length = 12;
                }
                LogCl.Instance.GuiLogMsg("After Cycling SegmentsChanged");
                Segments.First( ).BaseChanged( );
                Segments.Last( ).BaseChanged( );
                LogCl.Instance.GuiLogMsg("After BaseChanged SegmentsChanged");
            }
            LogCl.Instance.GuiLogMsg("Ending SegmentsChanged");
            RaisePropertyChanged( "Segments" );
        }

        /// <summary>
        /// The parameterless constructor runs first, then the initializer swaps in the given record
        /// and binds StartDate to its (possibly just created) start date. Segments are then built
        /// synchronously, so the result is ready to bind.
        /// </summary>
        public static explicit operator StaticVariableDeckCl( PRIVARA.PhdSql.Tables.StaticVarDeckStruc x )
        {
            if ( x.ModelDeck.StartDate == null ) x.ModelDeck.StartDate = new CorpLinkDateStruc( );
            // _workStruc is assigned before StartDate in the initializer, so the StartDate setter
            // sees the given record rather than the one made by the constructor.
            var retVal = new StaticVariableDeckCl { _workStruc = x, StartDate = (CorpLinkDateCl) x.ModelDeck.StartDate };
            retVal.BuildSegments( false );
            return retVal;
        }

        public static explicit operator PRIVARA.PhdSql.Tables.StaticVarDeckStruc( StaticVariableDeckCl x )
        {
            // A null wrapper cannot be unwrapped, so the conversion throws instead of returning
            // null.
            if ( x == null ) throw new InvalidOperationException( );
            return x._workStruc;
        }

        public static explicit operator StaticVariableDeckCl( CorpStaticVariableCl x )
        {
            if ( x == null ) throw new InvalidOperationException( );
            // Variables converted from a corporate definition are flagged Insert, marking them as
            // new records.
            return new StaticVariableDeckCl( x ) { Dirty = RecordStatus.Insert };
        }

        public static explicit operator CorpStaticVariableCl( StaticVariableDeckCl x )
        {
            if ( x == null ) throw new InvalidOperationException( );
            return (CorpStaticVariableCl) x._workStruc.CorpStaticVariable;
        }

        /// <summary>
        /// Orders by CorpStaticVariableId; a null sorts before any non-null item, and two nulls are
        /// equal.
        /// </summary>
        public int Compare( StaticVariableDeckCl x, StaticVariableDeckCl y )
        {
            if ( x != null )
            {
                if ( y != null ) return x.CorpStaticVariableId.CompareTo( y.CorpStaticVariableId );
                return 1;
            }
            if ( y != null ) return -1;
            return 0;
        }

        /// <summary>
        /// Orders by CorpStaticVariableId; other is dereferenced with no null check.
        /// </summary>
        public override int CompareTo( StaticVariableDeckCl other )
        {
            return CorpStaticVariableId.CompareTo( other.CorpStaticVariableId );
        }

        /// <summary>
        /// The segment is numbered one past the current count and added to both the deck record and
        /// the observable list. Renumbering runs with Loading raised so the segment change handler
        /// ignores it. Case overrides only mark the case changed; template variables are saved and
        /// rebuilt on the dispatcher. The SegmentAdded event then fires with the new segment.
        /// </summary>
        public void AddSegment( ModelDeckSegmentEditorStruc mds )
        {
            LogCl.Instance.GuiLogMsg("Starting AddSegment");
            mds.Status = RecordStatus.Insert;
            var mdsc = (ModelDeckSegmentEditorCl) mds;
            mdsc.Parent = (ModelDeckEditorStruc) ModelDeck;
            mds.Sequence = Segments.Count + 1;
            mdsc.Deck = this;
            _workStruc.ModelDeck.Segments.Add( mds );
            Segments.Add( mdsc );
            IncrementLoading( );
            SegmentsChanged( );
            DecrementLoading( );
            if ( IsCaseOverride )
            {
                CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
            }
            else
            {
                MctStaticVariablesViewModel.Instance.Save( );
                BuildSegments( );
            }
            EventMgr.Fire( PRIVARA.Common.Events.EventList.StaticVariables.SegmentAdded, this,
                           new PhdEventArgs<string>( "Static Variable SegmentAdded", mdsc ) );
            LogCl.Instance.GuiLogMsg("Ending AddSegment");
        }

        /// <summary>
        /// Refreshes the two computed value properties after a model change elsewhere.
        /// </summary>
        public void ModelChanged( )
        {
            RaisePropertyChanged( "EditValue" );
            RaisePropertyChanged( "DisplayValue" );
        }

        /// <summary>
        /// The start date's resolved-date delegate is removed before the start date itself is
        /// disposed, and then the segment collection is disposed.
        /// </summary>
        protected override void Dispose( bool native )
        {
            if ( _startDate != null && _startDate.AfterDateResolved != null )
            {
                _startDate.RemoveResolvedDateDelegate( );
            }
            if ( _startDate != null ) _startDate.Dispose( );
            if ( _segments != null ) _segments.Dispose( );
            base.Dispose( native );
        }

        #endregion
    }
}
