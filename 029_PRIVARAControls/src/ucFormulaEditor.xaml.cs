/*
 *   Module Name
 *  UcFormulaEditor
 *
 *   Description
 *  User control to allow the editing of Equations.
 */

#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Documents;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Converters;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Resources;
using PRIVARA.Utilities.Extensions;


#endregion

namespace PRIVARA.Controls
{
	public partial class UcFormulaEditor : UserControl, INotifyPropertyChanged, ISearchableFormComponent, IFormBuilderComponent
	{
		public UcFormulaEditor()
		{
			InitializeComponent();
			FormulaEditControl.IsEnabled = false;
			ValidateButton.IsEnabled = false;
			OverwriteLabel.Content = Keyboard.GetKeyStates(Key.Insert) == KeyStates.Toggled ? "Overwrite Mode" : "Insert Mode";
			if (DesignerProperties.GetIsInDesignMode(this)) return;
			_lclEvent = new localEventCl();
			_onTemplateListChanging = OnTemplateListChanging;
			_lclEvent.removeEventHandler(_onTemplateListChanging);
			_lclEvent.addEventItem("CashTemplates_ListChanged", _onTemplateListChanging);
			_onProductLabelChanging = OnProductLabelChanging;
			_lclEvent.addEventItem(Common.Events.EventList.CorpProducts.LabelChanged, _onProductLabelChanging);
			RevertCommand = new DelegateCommand(ReloadFormula, CanExecute);
			TimestampCommand = new DelegateCommand(AddTimestamp, AddTimestampCanExecute);
			CommentSelectionCommand = new DelegateCommand(CommentSelection, CommentSelectionCanExecute);
			UncommentSelectionCommand = new DelegateCommand(UncommentSelection, UncommentSelectionCanExecute);
			IndentCommand = new DelegateCommand(Indent, () => true);
			OutdentCommand = new DelegateCommand(Outdent, () => true);
			_textForegroundColor = new Infragistics.Controls.Editors.TextDocumentAppearance
			{
				Foreground = Brushes.DarkBlue,
				FontSize = FormulaEditControl.FontSize,
				FontFamily = FormulaEditControl.FontFamily,
			};
			_textErrorForegroundColor = new Infragistics.Controls.Editors.TextDocumentAppearance
			{
				Foreground = Brushes.Red,
				FontSize = FormulaEditControl.FontSize,
				FontFamily = FormulaEditControl.FontFamily,
			};

			TokenList.DataSource = FormulaTokens;
			FilterGrid.DataContext = this;
			UpdateControls();
		}
		public void Dispose()
		{
			if (_lclEvent != null)
			{
				_lclEvent.removeEventHandler(_onTemplateListChanging);
				_lclEvent.Dispose();
				_onTemplateListChanging = null;
				_lclEvent = null;
			}
			DialogWindow.DetachBehaviors(TokenList);
			DialogWindow.RemoveCustomCellValuePresenterStyles(TokenList);
		}

		public void OnFormDeactivated() { TokenList.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges); }
		public bool ActivateSearch() { return FilterBox.ActivateSearch(); }

		ControlTemplate IFormBuilderComponent.Template
		{
			get { return Template; }
			set { Template = value; }
		}


		#region Dependency Properties

		public static readonly DependencyProperty DefaultFormulaTypeProperty =
			DependencyProperty.Register("DefaultFormulaType",
												 typeof(FormulaType),
												 typeof(UcFormulaEditor),
												 new PropertyMetadata(FormulaType.Cash, OnDefaultFormulaTypeChanged));

		public FormulaType DefaultFormulaType
		{
			get { return (FormulaType)GetValue(DefaultFormulaTypeProperty); }
			set { SetValue(DefaultFormulaTypeProperty, value); }
		}

		private static void OnDefaultFormulaTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
#if !DEBUG        
            if (PhdBaseCl<ModelPhaseConfigurationCl>.Loading > 0) return;
#endif
			var uc = d as UcFormulaEditor;
			uc?.ResetTokens();
		}

		private FormulaType Type => DataContext is IFormula ? ((IFormula)DataContext).Type : DefaultFormulaType;

		public static readonly DependencyProperty RevertCommandProperty =
			 DependencyProperty.Register("RevertCommand",
												  typeof(ICommand),
												  typeof(UcFormulaEditor),
												  new PropertyMetadata(default(ICommand)));

		public static readonly DependencyProperty TimestampCommandProperty =
			 DependencyProperty.Register("TimestampCommand",
												  typeof(ICommand),
												  typeof(UcFormulaEditor),
												  new PropertyMetadata(default(ICommand)));

		public static readonly DependencyProperty IndentCommandProperty =
			 DependencyProperty.Register("IndentCommand",
												  typeof(ICommand),
												  typeof(UcFormulaEditor),
												  new PropertyMetadata(default(ICommand)));

		public static readonly DependencyProperty OutdentCommandProperty =
			 DependencyProperty.Register("OutdentCommand",
												  typeof(ICommand),
												  typeof(UcFormulaEditor),
												  new PropertyMetadata(default(ICommand)));

		public static readonly DependencyProperty CommentSelectionCommandProperty =
			 DependencyProperty.Register("CommentSelectionCommand",
												  typeof(ICommand),
												  typeof(UcFormulaEditor),
												  new PropertyMetadata(default(ICommand)));

		public static readonly DependencyProperty UncommentSelectionCommandProperty =
			 DependencyProperty.Register("UncommentSelectionCommand",
												  typeof(ICommand),
												  typeof(UcFormulaEditor),
												  new PropertyMetadata(default(ICommand)));

		public static readonly DependencyProperty TokensColumnIsExpandedProperty =
			DependencyProperty.Register("TokensColumnIsExpanded",
												 typeof(bool),
												 typeof(UcFormulaEditor),
												 new PropertyMetadata(false));

		#endregion

		#region Properties

		[Bindable(true)]
		public ListCollectionView FormulaTokens
		{
			get
			{
				if (_formulaTokens == null)
				{
					_formulaTokens = new FormulaTokenViewModel(Type);
					using (_formulaTokens.WorkList.CollectionView.DeferRefresh())
					{
						_formulaTokens.WorkList.CollectionView.Filter = TokenFilter;
					}
				}
				return _formulaTokens.WorkList.CollectionView;
			}
		}

		public string OriginalFormula { get; set; }

		[Bindable(true)]
		public string FilterString
		{
			get { return _filterString; }

			set
			{
				_filterString = value;
				TokenList.FieldLayouts[0].SortedFields.Clear();
				if (string.IsNullOrEmpty(_filterString))
				{
					var desc = new FieldSortDescription {
						Direction = ListSortDirection.Ascending,
						FieldName = "GroupLabel",
						IsGroupBy = true
					};
					TokenList.FieldLayouts[0].SortedFields.Add(desc);
				}
				RaisePropertyChanged("FilterString");
				FormulaTokens.Refresh();
				RaisePropertyChanged("FormulaTokens");
			}
		}

		private bool TokenFilter(object item)
		{
			FormulaTokenCl token = item as FormulaTokenCl;
			if (token == null) return false;
			if (string.IsNullOrEmpty(_filterString)) return true;
			return token.DisplayLabel.Trim().ToUpper().Contains(_filterString.Trim().ToUpper()) || token.GroupLabel.Trim().ToUpper().Contains(_filterString.Trim().ToUpper());
		}

		public ICommand RevertCommand
		{
			get { return (ICommand)GetValue(RevertCommandProperty); }
			set { SetValue(RevertCommandProperty, value); }
		}

		#endregion

		private readonly List<string> _expandedTokens = new List<string>();
		private FormulaTokenViewModel _formulaTokens;
		private readonly Infragistics.Controls.Editors.TextDocumentAppearance _textForegroundColor;
		private readonly Infragistics.Controls.Editors.TextDocumentAppearance _textErrorForegroundColor;
		private string _filterString;
		private localEventCl _lclEvent;
		Func<object, PhdEventArgs<string>, bool> _onTemplateListChanging;
		Action<object, PhdEventArgs<string>> _onProductLabelChanging;
		IValueConverter _validateBrushConverter;

		private void OnProductLabelChanging(object sender, PhdEventArgs<string> ea)
		{
			_formulaTokens = null;
			ResetTokens();
		}

		private bool OnTemplateListChanging(object sender, PhdEventArgs<string> ea)
		{
			ResetTokens();
			return false;
		}

		public void RefreshTokens()
		{
			CacheExpandedTokens();
			var refresh = _formulaTokens != null;
			TokenList.DataSource = FormulaTokens;
			if (refresh)
			{
				_formulaTokens.Load();
				FormulaTokens.Refresh();
			}
			RaisePropertyChanged("FormulaTokens");
			ExpandCachedTokens();
		}
		public void ResetTokens()
		{
			CacheExpandedTokens();
			if (_formulaTokens == null || Type != _formulaTokens.FormulaType)
			{
				_formulaTokens = null;
				TokenList.DataSource = FormulaTokens;
			}
			_formulaTokens?.LoadFiscalModelTokens();
			FormulaTokens.Refresh();
			RaisePropertyChanged("FormulaTokens");
			ExpandCachedTokens();
		}

		bool CanExecute() { return true; }

		private void ReloadFormula()
		{
			var productId = 0;
			var templateId = 0;
			var formula = DataContext as IFormula;
			if (formula == null) return;
			if (formula is ModelCashFormulaCl)
            {
				var modelFormula = (ModelCashFormulaCl)DataContext;
				productId = modelFormula.CorpProductId;
				templateId = modelFormula.ModelCashTemplateId;
				formula = modelFormula;
            }
			else if (formula is ModelProductFormulaCl)
			{
				var modelFormula = (ModelProductFormulaCl)DataContext;
				productId = modelFormula.CorpProductId;
				formula = modelFormula;
			}

			System.Collections.Generic.Dictionary<int, string> formulas = null;
			if (templateId > 0 && CaseEco.Instance != null && !CaseEco.Instance.GetStringForm(templateId, out formulas))
			{
				LogCl.Instance.Error(LogSubsysEnum.GUI, "Formula Editor - ReloadFormula",
								 CaseEco.Instance.LastError, true);
			}

			if (productId > 0 && formulas != null && formulas.Count > 0)
			{
				formulas.TryGetValue(productId, out var originalFormula);
				formula.Formula = originalFormula ?? string.Empty;
				SetFormulaEditorText();
			}
			else
			{
				formula.Formula = OriginalFormula ?? string.Empty;
				SetFormulaEditorText();
			}
		}

		private void ContentControlDrop(object sender, DragEventArgs e)
		{
			try
			{
				var formats = e.Data.GetFormats();
				if (formats == null || !formats.Any()) return;
				var item = e.Data.GetData(formats[0]);
				var tokens = item as List<FormulaTokenCl>;
				if (tokens == null || !tokens.Any()) return;
				AddToken(tokens[0]);
			}
			catch (Exception ex)
			{
				LogCl.Instance.GuiLogMsg(ex.ExceptionInfo(true), false);
			}
		}

		private void StartDragging(object sender, MouseButtonEventArgs e)
		{
			if (!(DataContext is IFormula) || e.ClickCount > 1) return;
			Dispatcher.BeginInvoke(new Action(() =>
			{
				try
				{
					if (TokenList.SelectedItems.Records.Count <= 0) return;
					var list = TokenList.SelectedItems.Records.OfType<DataRecord>().Select(rec => rec.DataItem as FormulaTokenCl).ToList();
					if (list.Count == 1)
					{
						var token = list[0];
						DataContext.As<IFormula>().EditorDescription = token.Description;
					}
					DragDropArea.Visibility = Visibility.Visible;
					DragDrop.DoDragDrop((DependencyObject)sender, list, DragDropEffects.Copy);
				}
				catch (Exception ex)
				{
					LogCl.Instance.GuiLogError(ex, true);
				}
				finally
				{
					DragDropArea.Visibility = Visibility.Collapsed;
				}
			}), DispatcherPriority.Render);
		}

		public void ShowDescription() { DescriptionEdit.Visibility = Visibility.Visible; }

		private void FormulaEditorDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null) return;
			ResetTokens();
			UpdateControls();
		}

		private void UpdateControls()
		{
			var formula = DataContext as IFormula;
			if (formula == null)
			{
				ErrorRegion.DataContext = null;
				DisableControls();
			}
			else
			{
				EnableControls();
				ErrorRegion.DataContext = formula;
			}
			SetFormulaEditorText();
		}

		public void SetFormulaEditorText()
		{
			var formula = string.Empty;
			var dataFormula = DataContext as IFormula;
			if (dataFormula != null) formula = dataFormula.Formula;
			if (string.IsNullOrWhiteSpace(formula)) formula = string.Empty;
			if (FormulaEditControl.Document == null)
			{
				FormulaEditControl.Document = new Infragistics.Documents.TextDocument { Language = Infragistics.Documents.Parsing.PlainTextLanguage.Instance };
				FormulaEditControl.Document.TextChanging += OnFormulaEditControlTextChanging;
				var color = dataFormula != null && dataFormula.ErrorVisible == Visibility.Visible ? _textErrorForegroundColor : _textForegroundColor;	
				var appearanceMap = new Infragistics.Controls.Editors.ClassificationAppearanceMap();
				appearanceMap.AddMapEntry(Infragistics.Documents.ClassificationType.Undefined, color, false);
				FormulaEditControl.ClassificationAppearanceMap = appearanceMap;
			}
			FormulaEditControl.Document.InitializeText(formula);
		}

		private void DisableControls()
		{
			ValidateButton.IsEnabled = false;
			DescriptionLabel.IsEnabled = false;
			DescriptionEdit.IsEnabled = false;
			TokenList.IsEnabled = false;
			FormulaEditControl.IsEnabled = false;
			MainContent.IsEnabled = false;
		}

		private void EnableControls()
		{
			DescriptionLabel.IsEnabled = true;
			DescriptionEdit.IsEnabled = true;
			TokenList.IsEnabled = true;
			FormulaEditControl.IsEnabled = true;
			ValidateButton.IsEnabled = true;
			MainContent.IsEnabled = true;
		}

		protected bool LoadingFormula { get; set; }


		private void AddToken(FormulaTokenCl token)
		{
			if (token == null) return;
			var tokenText = token.TokenLabel;
			if (!tokenText.StartsWith("\"") || !tokenText.EndsWith("\"")) tokenText = Regex.Replace(tokenText, " ", "_");
			if (token.GroupLabel != "Operators") tokenText = Regex.Replace(tokenText, "/", "#");
			int? moveBack = null;
			if (token.GroupLabel == "Functions" && token.Arguments != 0)
			{
				tokenText += "(  )";
				moveBack = 2;
			}
			else tokenText += " ";
			InsertText(tokenText, moveBack);
		}

		private void DoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				var cell = sender as DataRecordCellArea;
				if (cell == null) return;
				AddToken(cell.Record.DataItem as FormulaTokenCl);
			}
			catch (Exception ex)
			{
				LogCl.Instance.GuiLogMsg(ex.ExceptionInfo(true), false);
			}
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private void OnFormulaEditControlTextChanging(object sender, TextChangingEventArgs e)
		{
			if (!FormulaEditControl.IsInitialized) return;
			string before = e.Before.GetText();
			string after = e.After.GetText();
			if (after == before) return;
			var dataFormula = DataContext as IFormula;
			if (dataFormula == null) return;
			dataFormula.Formula = after;
			RaisePropertyChanged("ControlState");
			try
			{
				if (string.IsNullOrEmpty(after))
				{
					ValidateButton.IsEnabled = false;
					ErrorRegion.IsEnabled = false;
				}
				else
				{
					ValidateButton.IsEnabled = true;
					ErrorRegion.IsEnabled = true;
					dataFormula.Invalidate();
					dataFormula.ResetErrorVisible();
				}
			}
			catch (Exception ex)
			{
				LogCl.Instance.GuiLogMsg(ex.ExceptionInfo(true), false);
			}
		}

		private void FormulaEditControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var formula = e.NewValue as IFormula;
			if (formula == null) return;
			var valueBinding = new Binding("ValidString") { Source = formula };
			ValidateButton.SetBinding(ContentProperty, valueBinding);
			var commandBinding = new Binding("ValidateCommand") { Source = formula };
			ValidateButton.SetBinding(Button.CommandProperty, commandBinding);
			if (_validateBrushConverter == null) _validateBrushConverter = new ValidationBrushConverter();
			var foreBinding = new Binding("Validated") { Source = formula, Converter = _validateBrushConverter };
			ValidateButton.SetBinding(ForegroundProperty, foreBinding);
			formula.ResetErrorVisible();
			ResetEditorErrorState(formula.ErrorVisible == Visibility.Visible);
			UpdateOverwrite();
		}

		/// <summary>
		/// Update layout for error text/state
		/// </summary>
		/// <param name="hasError">Indicates whether the current state is an error</param>
		private void ResetEditorErrorState(bool hasError)
        {
			if (FormulaEditControl.ClassificationAppearanceMap == null) return;
			var currentMap = FormulaEditControl.ClassificationAppearanceMap.GetAppearance(Infragistics.Documents.ClassificationType.Undefined);
			if (currentMap == null) return;
			var expectedMap = hasError ? _textErrorForegroundColor : _textForegroundColor;

			if (currentMap == expectedMap) return;
			FormulaEditControl.ClassificationAppearanceMap.RemoveMapEntry(Infragistics.Documents.ClassificationType.Undefined);
			FormulaEditControl.ClassificationAppearanceMap.AddMapEntry(Infragistics.Documents.ClassificationType.Undefined, expectedMap, false);
		}

		private void FormulaEditControlContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((!(DataContext is ModelCashFormulaCl)) && (!(DataContext is ModelProductFormulaCl))) return;
			if (AddedMenuItem || FormulaEditControl.ContextMenu == null) return;
			FormulaEditControl.ContextMenu.Items.Add(new MenuItem { Header = "Timestamp", Command = TimestampCommand });
			AddedMenuItem = true;
		}

		private void OnFormulaEditorKeyUp(object sender, KeyEventArgs e)
		{
			UpdateOverwrite();
		}

		public ICommand TimestampCommand
		{
			get { return (ICommand)GetValue(TimestampCommandProperty); }
			set { SetValue(TimestampCommandProperty, value); }
		}

		private bool AddTimestampCanExecute() { return true; }


		private void InsertText(string pText, int? moveInsertionBackOffset = null, bool positionAtEnd = false)
		{
			try
			{
				if (FormulaEditControl.ActiveDocumentView == null || FormulaEditControl.ActiveDocumentView.SelectionManager == null) return;
				if ((IFormula)DataContext == null) return;
				var snapshot = FormulaEditControl.ActiveDocumentView.CurrentSnapshot;
				var mgr = FormulaEditControl.ActiveDocumentView.SelectionManager;
				var code = mgr.SelectionEnd.Position - mgr.SelectionStart.Position;
				var offset = mgr.SelectionStart.Position;
				if (!positionAtEnd) snapshot.Document.Delete(offset, code);
				if (positionAtEnd)
				{
					mgr.MoveToEndOfLine();
					offset = mgr.SelectionStart.Position;
				}
				snapshot.Document.Insert(offset, pText);
				if (moveInsertionBackOffset.HasValue)
				{
					if (mgr.SelectionEnd.Position == mgr.SelectionStart.Position)
					{
						mgr.SelectionStart = mgr.SelectionStart.Subtract(moveInsertionBackOffset.Value);
						mgr.SelectionEnd = mgr.SelectionEnd.Subtract(moveInsertionBackOffset.Value);
					}
				}
				FormulaEditControl.Focus();
			}
			catch (Exception ex)
			{
				LogCl.Instance.GuiLogMsg(ex.ExceptionInfo(true), false);
			}

		}

		private void AddTimestamp()
		{
			var pText = "// " + CurrentUser.CurrentUserName + "  " + DateTime.Now.ToString("g", System.Globalization.CultureInfo.InvariantCulture) + " ";
			InsertText(pText, null, true);
		}

		public ICommand IndentCommand
		{
			get { return (ICommand)GetValue(IndentCommandProperty); }
			set { SetValue(IndentCommandProperty, value); }
		}

		public ICommand OutdentCommand
		{
			get { return (ICommand)GetValue(OutdentCommandProperty); }
			set { SetValue(OutdentCommandProperty, value); }
		}

		private void Indent()
		{
			try
			{
				if (FormulaEditControl.ActiveDocumentView == null || FormulaEditControl.ActiveDocumentView.SelectionManager == null) return;
				FormulaEditControl.ActiveDocumentView.SelectionManager.IncreaseIndent();
			}
			catch (Exception ex)
			{
				LogCl.Instance.GuiLogError(ex, true);
			}
		}

		private void Outdent()
		{
			try
			{
				if (FormulaEditControl.ActiveDocumentView == null || FormulaEditControl.ActiveDocumentView.SelectionManager == null) return;
				FormulaEditControl.ActiveDocumentView.SelectionManager.DecreaseIndent();
			}
			catch (Exception ex)
			{
				LogCl.Instance.GuiLogError(ex, true);
			}
		}

		public ICommand CommentSelectionCommand
		{
			get { return (ICommand)GetValue(CommentSelectionCommandProperty); }
			set { SetValue(CommentSelectionCommandProperty, value); }
		}

		private bool CommentSelectionCanExecute() { return true; }

		private void CommentSelection()
		{
			try
			{
				if (FormulaEditControl.ActiveDocumentView == null || FormulaEditControl.ActiveDocumentView.SelectionManager == null) return;
				var mgr = FormulaEditControl.ActiveDocumentView.SelectionManager;
				var lineStart = FormulaEditControl.ActiveDocumentView.CurrentSnapshot.LineIndexFromOffset(mgr.SelectionStart.Position);
				var lineEnd = FormulaEditControl.ActiveDocumentView.CurrentSnapshot.LineIndexFromOffset(mgr.SelectionEnd.Position);
				for (var ii = lineStart; ii <= lineEnd; ++ii)
				{
					var lineInfo = FormulaEditControl.ActiveDocumentView.CurrentSnapshot.LineFromIndex(ii);
					var insertionOffset = lineInfo.OverallOffset;
					lineInfo.Snapshot.Document.Insert(insertionOffset, "//");
				}
			}
			catch (Exception ex)
			{
				LogCl.Instance.GuiLogError(ex, true);
			}
		}

		public ICommand UncommentSelectionCommand
		{
			get { return (ICommand)GetValue(UncommentSelectionCommandProperty); }
			set { SetValue(UncommentSelectionCommandProperty, value); }
		}

		private bool UncommentSelectionCanExecute() { return true; }

		private void UncommentSelection()
		{
			try
			{
				if (FormulaEditControl.ActiveDocumentView == null || FormulaEditControl.ActiveDocumentView.SelectionManager == null) return;
				var mgr = FormulaEditControl.ActiveDocumentView.SelectionManager;
				var lineStart = FormulaEditControl.ActiveDocumentView.CurrentSnapshot.LineIndexFromOffset(mgr.SelectionStart.Position);
				var lineEnd = FormulaEditControl.ActiveDocumentView.CurrentSnapshot.LineIndexFromOffset(mgr.SelectionEnd.Position);
				for (var ii = lineStart; ii <= lineEnd; ++ii)
				{
					var lineInfo = FormulaEditControl.ActiveDocumentView.CurrentSnapshot.LineFromIndex(ii);
					if (lineInfo.Snapshot.GetText(lineInfo.OverallOffset, 2) == "//")
					{
						var insertionOffset = lineInfo.OverallOffset;
						lineInfo.Snapshot.Document.Delete(insertionOffset, 2);
					}
				}
			}
			catch (Exception ex)
			{
				LogCl.Instance.GuiLogError(ex, true);
			}
		}

		private bool AddedMenuItem { get; set; }

		public bool TokensColumnIsExpanded
		{
			get { return (bool)GetValue(TokensColumnIsExpandedProperty); }
			set { SetValue(TokensColumnIsExpandedProperty, value); }
		}

		private void TokenListAssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
		{
			if (e.Item == null) return;
			var token = e.Item as FormulaTokenCl;
			if (token == null) return;
			e.FieldLayout = string.IsNullOrEmpty(token.Group2Label)
								? ((XamDataGrid)sender).FieldLayouts[1]
								: ((XamDataGrid)sender).FieldLayouts[0];
		}

		private void CheckOverwrite(object sender, RoutedEventArgs e) { UpdateOverwrite(); }
		private void UpdateOverwrite()
		{
			OverwriteLabel.Content = Keyboard.GetKeyStates(Key.Insert) == KeyStates.Toggled ? "Overwrite Mode" : "Insert Mode";
		}
		private void OnErrorRegionIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
			ResetEditorErrorState((bool)e.NewValue);
        }

		public void SetFocus() { FormulaEditControl.Focus(); }

		#region Expand/Contract Tokens
		private void ExpandMenuItemClick(object sender, RoutedEventArgs e) { ExpandCollapseTokensList(true); }
		private void ContractMenuItemClick(object sender, RoutedEventArgs e) { ExpandCollapseTokensList(false); }

		private void ExpandCollapseTokensList(bool expand)
		{
			if (TokenList == null || TokenList.Records == null) return;
			if (expand)
			{
				TokenList.Records.ExpandAll(true);
			}
			else
			{
				TokenList.Records.CollapseAll(true);
			}
		}
		#endregion

		#region Track Expanded Tokens

		private void CacheExpandedTokens()
		{
			_expandedTokens.Clear();
			foreach (var rec in TokenList.Records)
			{
				if (rec.RecordType == RecordType.GroupByField || rec.RecordType == RecordType.GroupByFieldLayout)
				{
					if (rec.IsExpanded)
					{
						var group = rec as GroupByRecord;
						if (group != null && group.Value is string)
							_expandedTokens.Add((string)group.Value);
                        else
                        {
							var displayValue = group?.ToString();
							if (!string.IsNullOrEmpty(displayValue))
							{
								if (group.ChildRecords.Count > 0)
									CacheChildExpanded(group);

								var displayValueSplit = displayValue.Split(System.Convert.ToChar("("));
								if (displayValueSplit.Any())
									_expandedTokens.Add(displayValueSplit[0]);
							}
						}
					}
				}
			}
		}

		private void CacheChildExpanded(GroupByRecord group)
		{
			foreach (var rec in group.ChildRecords)
			{
				if (rec.RecordType == RecordType.GroupByField || rec.RecordType == RecordType.GroupByFieldLayout)
				{
					if (rec.IsExpanded)
					{
						var subGroup = rec as GroupByRecord;
						if (subGroup != null && subGroup.Value is string)
							_expandedTokens.Add((string)subGroup.Value);
						else
						{
							var displayValue = subGroup?.ToString();
							if (!string.IsNullOrEmpty(displayValue))
							{
								if (subGroup.ChildRecords.Count > 0)
									CacheChildExpanded(subGroup);

								var displayValueSplit = displayValue.Split(System.Convert.ToChar("("));
								if (displayValueSplit.Any())
									_expandedTokens.Add(displayValueSplit[0]);
							}
						}
					}
				}
			}
		}

		private void ExpandCachedTokens()
		{
			foreach (var rec in TokenList.Records)
			{
				if (rec.RecordType == RecordType.GroupByField || rec.RecordType == RecordType.GroupByFieldLayout)
				{
					var group = rec as GroupByRecord;
					if (group != null && group.Value is string)
					{
						if (_expandedTokens.Contains((string)group.Value))
						{
							group.IsExpanded = true;
							if (group.HasChildren) ExpandCachedChildren(group);
						}
						else
						{
							group.IsExpanded = false;
						}
					}
					else
					{
						var displayValue = group?.ToString();
						if (!string.IsNullOrEmpty(displayValue))
						{
							var displayValueSplit = displayValue.Split(System.Convert.ToChar("("));
							if (displayValueSplit.Any())
							{
								if (_expandedTokens.Contains(displayValueSplit[0]))
								{
									group.IsExpanded = true;
									if (group.HasChildren) ExpandCachedChildren(group);
								}
                                else
                                {
									group.IsExpanded = false;
								}
							}
						}
					}
				}
			}
		}

		private void ExpandCachedChildren(GroupByRecord group)
		{
			foreach (var rec in group.ChildRecords)
			{
				if (rec.RecordType == RecordType.GroupByField || rec.RecordType == RecordType.GroupByFieldLayout)
				{
					var subGroup = rec as GroupByRecord;

					if (subGroup != null && subGroup.Value is string)
					{
						if (_expandedTokens.Contains((string)subGroup.Value))
						{
							subGroup.IsExpanded = true;
							if (subGroup.HasChildren) ExpandCachedChildren(subGroup);
						}
						else
						{
							subGroup.IsExpanded = false;
						}
					}
					else
					{
						var displayValue = subGroup?.ToString();
						if (!string.IsNullOrEmpty(displayValue))
						{
							var displayValueSplit = displayValue.Split(System.Convert.ToChar("("));
							if (displayValueSplit.Any())
							{
								if (_expandedTokens.Contains(displayValueSplit[0]))
								{
									subGroup.IsExpanded = true;
									if (subGroup.HasChildren) ExpandCachedChildren(subGroup);
								}
								else
								{
									subGroup.IsExpanded = false;
								}
							}
						}
					}
				}
			}
		}
        #endregion Track Expanded Tokens
    }
}
