/*
 * Edits the appearance settings of the active graph: background start and end colours, grid line
 * colour, a plot-area image with its opacity and alignment, symbol point size, and the annotation
 * font sizes for viewing and printing. SetUserControl must be called before Loaded or Close, since
 * both use the hosting control. Loaded copies the stored values from
 * GraphManager.ActiveGraph.GraphData into the properties, fixing out-of-range values, and refills
 * the choice lists. While the user types, the indexer checks the two font-size text fields and
 * records failures in UIErrorList, which CanApply reads. Apply runs SaveToDal to write back only
 * the changed values, then closes the hosting popup or window.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Infragistics.Controls.Editors;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Graphics.FontsColors;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Resources.Properties;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities;

namespace PRIVARA.Graphics
{
	public class FontsColorsViewModel: NotifiableDataViewModel, IDataErrorInfo
	{
		#region fieldsProperties
		public DelegateCommand ApplyCommand { get; set; }
		public System.Windows.Input.ICommand NewImageCommand { get; set; }
		public System.Windows.Input.ICommand DeleteImageCommand { get; set; }
		#region graph background parameters
		private Color _gridBeforeColor;
		public Color GridBeforeColor
		{
			get { return _gridBeforeColor; }
			set
			{
				_gridBeforeColor = value;
				OnPropertyChanged("GridBeforeColor");
			}
		}
		private Color _gridAfterColor;
		public Color GridAfterColor
		{
			get { return _gridAfterColor; }
			set
			{
				_gridAfterColor = value;
				OnPropertyChanged("GridAfterColor");
				// Only RGB is compared and alpha is ignored. For example, start (200,200,200) and
				// end (200,200,200) give false. Setting EnableGradient can run ResetGradientBrush,
				// which may assign GridAfterColor again; that recursion ends once the two colours
				// match.
				EnableGradient = !(GridBeforeColor.R == GridAfterColor.R && GridBeforeColor.G == GridAfterColor.G && GridBeforeColor.B == GridAfterColor.B);
			}
		}
		private bool _enableGradient;
		public bool EnableGradient
		{
			get { return _enableGradient; }
			set
			{
				_enableGradient = value;
				OnPropertyChanged("EnableGradient");
				// When the gradient is switched off, this makes the end colour equal the start
				// colour. The GridAfterColor setter then sets EnableGradient to false once more,
				// and ResetGradientBrush finds the colours equal and stops.
				ResetGradientBrush();
			}
		}
		private Color _gridLineColor = Colors.LightGray;
		public Color GridLineColor
		{
			get { return _gridLineColor; }
			set
			{
				_gridLineColor = value;
				OnPropertyChanged("GridLineColor");
			}
		}

		private double _gridImageOpacity = 1d;
		/// <summary>
		/// Opacity is kept in the range (0,1]. Anything else becomes 1; for example 0 or 1.5 become
		/// 1, while 0.4 stays 0.4.
		/// </summary>
		void ValidateOpacity()
		{
			if (_gridImageOpacity <= 0d || _gridImageOpacity > 1d)
				_gridImageOpacity = 1d;
		}
		public double GridImageOpacity
		{
			get
			{
				ValidateOpacity();
				return _gridImageOpacity;
			}
			set
			{
				_gridImageOpacity = value;
				ValidateOpacity();
				OnPropertyChanged("GridImageOpacity");
			}
		}
		#region PlotArea Image
		/// <summary>
		/// One entry of the image drop-down. Id 0 (NoneChoice) is the "none" entry; every other Id
		/// is a stored bitmap id taken from the corporate bitmap table.
		/// </summary>
		public class PlotAreaImage : NotifiableDataViewModel
		{
			private int _id;
			private string _label;
			public int Id
			{
				get
				{
					return _id;
				}
				set
				{
					_id = value;
					OnPropertyChanged("Id");
				}
			}
			public string Label
			{
				get
				{
					return _label;
				}
				set
				{
					_label = value;
					OnPropertyChanged("Label");
				}
			}
		}
		/// <summary>
		/// Index 0 always holds the "none" entry. BuildImageList keeps it, DeleteImage refuses to
		/// remove it, and Loaded and DeleteImage fall back to it.
		/// </summary>
		public ObservableCollection<PlotAreaImage> PlotAreaImageList { get; set; }
		private int _plotAreaBitmapId;
		public int PlotAreaBitmapId
		{
			get
			{
				return _plotAreaBitmapId;
			}
			set
			{
				_plotAreaBitmapId = value;
				OnPropertyChanged("PlotAreaBitmapId");
			}
		}

		#endregion

		#region ImageAlign
		private GraphImageHelper.ImageAlignEnum _plotAreaImageAlignId;
		public ObservableCollection<ImageAlignment> ImageAlignList { get; set; }
		public class ImageAlignment : NotifiableDataViewModel
		{
			private GraphImageHelper.ImageAlignEnum _id;
			private string _label;
			public GraphImageHelper.ImageAlignEnum Id
			{
				get
				{
					return _id;
				}
				set
				{
					_id = value;
					OnPropertyChanged("Id");
				}
			}
			public string Label
			{
				get
				{
					return _label;
				}
				set
				{
					_label = value;
					OnPropertyChanged("Label");
				}
			}
		}
		public GraphImageHelper.ImageAlignEnum ImageAlignId
		{
			get
			{
				return _plotAreaImageAlignId;
			}
			set
			{
				_plotAreaImageAlignId = value;
				OnPropertyChanged("ImageAlignId");
			}
		}
		#endregion

		#region SymPointSize
		private SymbolPointSizeEnum _histSymPointSizeId;
		public class SymbolPointSize : NotifiableDataViewModel
		{
			private SymbolPointSizeEnum _id;
			private string _label;
			public SymbolPointSizeEnum Id
			{
				get
				{
					return _id;
				}
				set
				{
					_id = value;
					OnPropertyChanged("Id");
				}
			}
			public string Label
			{
				get
				{
					return _label;
				}
				set
				{
					_label = value;
					OnPropertyChanged("Label");
				}
			}
		}
		public ObservableCollection<SymbolPointSize> PointSizeList { get; set; }
		public SymbolPointSizeEnum PointSizeId
		{
			get { return _histSymPointSizeId; }
			set
			{
				_histSymPointSizeId = value;
				OnPropertyChanged("PointSizeId");
			}
		}
		#endregion
		#region GraphNote
		/// <summary>
		/// Id of the "none" image entry; SaveToDal tests for the same value with a literal 0.
		/// </summary>
		const int NoneChoice = 0;
		string _graphNoteViewing;
		/// <summary>
		/// Annotation font sizes must lie between 8 and 20 inclusive. A stored size outside that
		/// range is replaced by 12 when the dialog loads.
		/// </summary>
		int _graphNoteSizeDefault = 12;
		int _graphNoteSizeMin = 8;
		int _graphNoteSizeMax = 20;
		/// <summary>
		/// Text bound to the viewing font-size box. Only the indexer turns it into
		/// _graphNoteViewingInt, and only when the text is valid, so an invalid entry leaves the
		/// last valid number in place.
		/// </summary>
		public string GraphNoteViewing
		{
			get { return _graphNoteViewing; }
			set
			{
				_graphNoteViewing = value;
				OnPropertyChanged("GraphNoteViewing");
			}
		}
		string _graphNotePrinting;
		public string GraphNotePrinting
		{
			get { return _graphNotePrinting; }
			set
			{
				_graphNotePrinting = value;
				OnPropertyChanged("GraphNotePrinting");
			}
		}
		/// <summary>
		/// These parsed sizes, not the text properties, are what SaveToDal compares and writes.
		/// </summary>
		int _graphNoteViewingInt;
		int _graphNotePrintingInt;
		#endregion
		public string GraphName
		{
			get
			{
				if (GraphManager.ActiveGraph != null && !string.IsNullOrEmpty(GraphManager.ActiveGraph.GraphData.Label))
					return GraphManager.ActiveGraph.GraphData.Label.Trim();
				return string.Empty;
			}
		}
		#endregion

		#endregion
		#region viewmodel funcs
		#region set up and exit
		private FontsColorsUC _parentUserControl;
		/// <summary>
		/// Maps a property name to its current validation message; a non-empty map disables Apply.
		/// </summary>
		Dictionary<string, string> UIErrorList = new Dictionary<string, string>(20);
		private static readonly object StopLock = new object();
		public FontsColorsViewModel()
		{
			ApplyCommand = new DelegateCommand(Apply, CanApply);
			NewImageCommand = new DelegateCommand(AddImage);
			DeleteImageCommand = new DelegateCommand<PlotAreaImage>(DeleteImage);
			PlotAreaImageList = new ObservableCollection<PlotAreaImage>()
			{
				new PlotAreaImage() { Label = UIResources.FontsColors_NoneForImageList, Id = NoneChoice }
			};
			ImageAlignList = new ObservableCollection<ImageAlignment>();
			PointSizeList = new ObservableCollection<SymbolPointSize>();
		}
		/// <summary>
		/// A single shared instance is created lazily with double-checked locking. Its state
		/// therefore survives between openings of the dialog, and Loaded re-reads every value each
		/// time.
		/// </summary>
		private static volatile FontsColorsViewModel _viewModel;
		public static FontsColorsViewModel Instance
		{
			get
			{
				if (_viewModel == null)
				{
					lock (StopLock)
					{
						if (_viewModel == null)
							_viewModel = new FontsColorsViewModel();
					}
				}
				return _viewModel;
			}
		}
		public void SetUserControl(FontsColorsUC parentUserControl)
		{
			_parentUserControl = parentUserControl;
		}
		public void Loaded()
		{
			if (GraphManager.ActiveGraph == null)
			{
				// With no active graph there is nothing to edit, so the dialog closes at once with
				// a false result.
				Close(false);
				return;
			}
			TranslateColorPicker(_parentUserControl.GridColorPicker);
			TranslateColorPicker(_parentUserControl.GraphBeforeColorPicker);
			TranslateColorPicker(_parentUserControl.GraphAfterColorPicker);
			GridBeforeColor = GraphManager.ActiveGraph.GraphData.GraphStartColor;
			GridAfterColor = GraphManager.ActiveGraph.GraphData.GraphEndColor;
			GridLineColor = GraphManager.ActiveGraph.GraphData.GridColor;
			GridImageOpacity = GraphManager.ActiveGraph.GraphData.GraphOpacity;
			// The image list has to be rebuilt before the stored bitmap id is checked against it
			// below.
			BuildImageList();
			BuildImageAlignList();
			BuildPointSizeList();
			int bitmapId = GraphManager.ActiveGraph.GraphData.GraphBitMapId;
			// A stored id that is 0 or less, or no longer in the list, selects entry 0 ("none").
			// For example, a stored id 7 whose bitmap was deleted gives 0.
			if (bitmapId <= 0 || PlotAreaImageList.All(p => p.Id != bitmapId))
				PlotAreaBitmapId = PlotAreaImageList[0].Id;
			else
				PlotAreaBitmapId = bitmapId;
			try
			{
				// If reading the stored alignment throws, it falls back to None.
				ImageAlignId = (GraphImageHelper.ImageAlignEnum)GraphManager.ActiveGraph.GraphData.GraphAlign;
			}
			catch
			{
				ImageAlignId = GraphImageHelper.ImageAlignEnum.None;
			}

			try
			{
				PointSizeId = GraphManager.ActiveGraph.GraphData.SymbolPointSize;
			}
			catch
			{
				PointSizeId = SymbolPointSizeEnum.Small;
			}

			// Out-of-range stored sizes are reset to the default. For example, 30 becomes 12 and 8
			// stays 8.
			_graphNoteViewingInt = GraphManager.ActiveGraph.GraphData.AnnotationFontSize;
			if (_graphNoteViewingInt < _graphNoteSizeMin ||
				_graphNoteViewingInt > _graphNoteSizeMax)
				_graphNoteViewingInt = _graphNoteSizeDefault;
			_graphNotePrintingInt = GraphManager.ActiveGraph.GraphData.AnnotationPrintFontSize;
			if (_graphNotePrintingInt < _graphNoteSizeMin ||
				_graphNotePrintingInt > _graphNoteSizeMax)
				_graphNotePrintingInt = _graphNoteSizeDefault;
			// The text is set from the numbers just fixed, so validating it later parses back to
			// the same values.
			GraphNoteViewing = _graphNoteViewingInt.ToString();
			GraphNotePrinting = _graphNotePrintingInt.ToString();
		}
		private void BuildImageAlignList()
		{
			ImageAlignList.Clear();
			// Adds one entry for every integer from the helper's minimum to its maximum,
			// inclusive, each labelled by GetImageAlign.
			GraphImageHelper.GetMinMaxImageAlignEnum(out int minEnumValue, out int maxEnumValue);
			for (int id = minEnumValue; id <= maxEnumValue; id++)
			{
				string label;
				AlignmentX horizAlign;
				AlignmentY vertAlign;
				GraphImageHelper.GetImageAlign((GraphImageHelper.ImageAlignEnum)id, out label, out horizAlign, out vertAlign);
				ImageAlignment align = new ImageAlignment() { Label = label, Id = (GraphImageHelper.ImageAlignEnum)id };
				ImageAlignList.Add(align);
			}
		}
		private void BuildImageList()
		{
			// Removes everything except the "none" entry at index 0, then appends the stored
			// bitmaps sorted by label. If loading fails, the error is logged and the list keeps
			// whatever was added before the failure.
			while (PlotAreaImageList.Count > 1)
				PlotAreaImageList.RemoveAt(PlotAreaImageList.Count - 1);
			try
			{
				foreach (CorpBitmapsStruc bitmap in CorpBitmapsClass.CorpBitmapsClassInstance.getAllLabelOnly().OrderBy(p => p.Label).ToList())
				{
					PlotAreaImageList.Add(new PlotAreaImage() { Id = bitmap.CorpBitMapId, Label = bitmap.Label.Trim() });
				}
			}
			catch (Exception ex)
			{
				LogCl.Instance.GraphLogError(ex, true);
			}
		}

		private void BuildPointSizeList()
		{
			PointSizeList.Clear();
			PointSizeList.Add(new SymbolPointSize() { Label = UIResources.PointSizeEnum_Micro, Id = SymbolPointSizeEnum.Micro });
			PointSizeList.Add(new SymbolPointSize() { Label = UIResources.PointSizeEnum_Small, Id = SymbolPointSizeEnum.Small });
			PointSizeList.Add(new SymbolPointSize() { Label = UIResources.PointSizeEnum_Medium, Id = SymbolPointSizeEnum.Medium });
			PointSizeList.Add(new SymbolPointSize() { Label = UIResources.PointSizeEnum_Large, Id = SymbolPointSizeEnum.Large });
		}
		private void TranslateColorPicker(XamColorPicker cp)
		{
			cp.CurrentColorCaption = UIResources.XAMColorPicker_CurrentColorCaption;
			cp.CurrentPaletteCaption = UIResources.XAMColorPicker_CurrentPaletteCaption;
			cp.DerivedColorPalettesCaption = UIResources.XAMColorPicker_DerivedColorPalettesCaption;
			cp.RecentColorPaletteCaption = UIResources.XAMColorPicker_RecentColorPaletteCaption;
			cp.AdvancedButtonCaption = UIResources.XAMColorPicker_AdvancedButtonCaption;
			cp.ShowAdvancedEditorButton = false;  //not implemented in Infragistics
		}

		/// <summary>
		/// Compares each edited value with GraphData and writes only what differs.
		/// needToUpdateGraphDefinition triggers one save of the definition at the end;
		/// needToRebuild marks the graph dirty and rebuilds it. A change to the viewing font size
		/// alone only reloads annotations, and a change to the print size is only saved. Returns
		/// false only when the chosen image's format is rejected, which leaves the dialog open.
		/// </summary>
		public bool SaveToDal()
		{
			bool needToUpdateGraphDefinition = false;
			bool needToRebuild = false;
			bool anyChanges = false;
			if (GraphManager.ActiveGraph == null)
				return true; //should not happen
			// When the gradient is off, this forces the end colour to equal the start colour
			// before the colours are compared and saved.
			ResetGradientBrush();
			//if image then need to save and possibly copy store the image
			if (GraphManager.ActiveGraph.GraphData.GraphBitMapId != _plotAreaBitmapId)
			{
				// The image is checked first, so a rejected format returns before any other
				// GraphData field is changed.
				if (_plotAreaBitmapId == 0)
				{
					//clear the image
					GraphManager.ActiveGraph.GraphData.GraphBitMapId = _plotAreaBitmapId;
					needToUpdateGraphDefinition = true;
					needToRebuild = true;
				}
				else
				{
					GraphImageHelper.ImageFormatEnum imageFormat;
					string displayName;
					if (GraphImageHelper.UpdateImageFormat(_plotAreaBitmapId, out imageFormat, out displayName))
					{
						GraphManager.ActiveGraph.GraphData.GraphBitMapId = _plotAreaBitmapId;
						needToUpdateGraphDefinition = true;
						needToRebuild = true;
					}
					else
					{
						// displayName from UpdateImageFormat replaces %1 in the message.
						string invalidFormatMsg = UIResources.FontsColors_UnknownImageFormatError;
						invalidFormatMsg = invalidFormatMsg.Replace("%1", displayName);
						DialogService.Instance.ShowMessage(invalidFormatMsg, "Image Error", false, null, null, PrivaraMessageBoxModes.Information, null);
						return false;
					}
				}
			}
			if (_gridBeforeColor != GraphManager.ActiveGraph.GraphData.GraphStartColor)
			{
				GraphManager.ActiveGraph.GraphData.GraphStartColor = _gridBeforeColor;
				needToUpdateGraphDefinition = true;
				needToRebuild = true;
			}
			if (GraphManager.ActiveGraph.GraphData.GraphEndColor != _gridAfterColor)
			{
				GraphManager.ActiveGraph.GraphData.GraphEndColor = _gridAfterColor;
				needToUpdateGraphDefinition = true;
				needToRebuild = true;
			}
			if (GraphManager.ActiveGraph.GraphData.GridColor != _gridLineColor)
			{
				GraphManager.ActiveGraph.GraphData.GridColor = _gridLineColor;
				needToUpdateGraphDefinition = true;
				needToRebuild = true;
			}
			// Any non-zero difference in opacity counts as a change.
			if (Math.Abs(GraphManager.ActiveGraph.GraphData.GraphOpacity - _gridImageOpacity) > double.Epsilon)
			{
				GraphManager.ActiveGraph.GraphData.GraphOpacity = _gridImageOpacity;
				needToUpdateGraphDefinition = true;
				needToRebuild = true;
			}
			//if "none" selected for image, also set align to default (not shown on screen)
			if (_plotAreaBitmapId == 0)
			{
				ImageAlignId = GraphImageHelper.ImageAlignEnum.None;
			}
			else if (ImageAlignId == GraphImageHelper.ImageAlignEnum.None)
			{
				// An image whose alignment is None is saved as Center.
				ImageAlignId = GraphImageHelper.ImageAlignEnum.Center;
			}
			if ((int)ImageAlignId != GraphManager.ActiveGraph.GraphData.GraphAlign)
			{
				GraphManager.ActiveGraph.GraphData.GraphAlign = (int)ImageAlignId;
				needToUpdateGraphDefinition = true;
				needToRebuild = true;
			}
			if (PointSizeId != GraphManager.ActiveGraph.GraphData.SymbolPointSize)
			{
				GraphManager.ActiveGraph.GraphData.SymbolPointSize = PointSizeId;
				needToUpdateGraphDefinition = true;
				needToRebuild = true;
			}
			// The viewing size does not need a rebuild; anyChanges makes annotations reload below,
			// but only when no rebuild runs.
			if (GraphManager.ActiveGraph.GraphData.AnnotationFontSize != _graphNoteViewingInt)
			{
				GraphManager.ActiveGraph.GraphData.AnnotationFontSize = _graphNoteViewingInt;
				needToUpdateGraphDefinition = true;
				anyChanges = true;
			}
			// The print size is only saved and triggers no refresh.
			if (GraphManager.ActiveGraph.GraphData.AnnotationPrintFontSize != _graphNotePrintingInt)
			{
				GraphManager.ActiveGraph.GraphData.AnnotationPrintFontSize = _graphNotePrintingInt;
				needToUpdateGraphDefinition = true;
			}
			if (needToUpdateGraphDefinition)
				GraphManager.ActiveGraph.GraphData.SaveGraphDefinitionData(false);
			if (needToRebuild)
			{
				GraphManager.ActiveGraph.MakeDirty();
				GraphManager.ActiveGraph.RebuildIfDirty(false, false);
			}
			else
			{
				if (anyChanges)
					GraphManager.ActiveGraph.LoadAnnotations();
			}
			return true;
		}
		/// <summary>
		/// When the control is hosted in a Popup, the popup is closed and dialogResult is ignored.
		/// Otherwise the nearest ancestor Window receives the result and is closed.
		/// </summary>
		public void Close(bool dialogResult)
		{
			if (_parentUserControl.Parent is Popup)
			{
				((Popup)_parentUserControl.Parent).IsOpen = false;
				return;
			}
			Window w = _parentUserControl.GetAncestorByType<Window>();
			if (w != null)
			{
				//  w.DialogResult and Close() must both be here
				w.DialogResult = dialogResult;
				w.Close();
			}
		}

		#endregion

		/// <summary>
		/// StaysOpen is set to true while the file dialog is shown, and restored afterwards, so a
		/// hosting popup does not close when focus leaves it.
		/// </summary>
		public void AddImage()
		{
			Popup callerPopupWindow = null;
			if (_parentUserControl.Parent is Popup)
			{
				callerPopupWindow = (Popup)_parentUserControl.Parent;
				callerPopupWindow.StaysOpen = true;
			}
			string absPath;
			int bitmapId;
			GraphImageHelper.ImageFormatEnum imageFormat;
			if (GraphImageHelper.GetImageStream(UIResources.FontsColors_PickImageFileDialogTitle, out imageFormat, out absPath, out bitmapId))
			{
				//force refresh
				BuildImageList();
				// Setting -1 first means the property changes twice, so the selection is refreshed
				// even when the new id equals the current one.
				PlotAreaBitmapId = -1;
				PlotAreaBitmapId = bitmapId;
			}
			if (callerPopupWindow != null)
				callerPopupWindow.StaysOpen = false;
		}

		/// <summary>
		/// Null and ids of 0 or less are ignored, so the "none" entry cannot be deleted. If the
		/// deleted image was selected, the selection falls back to entry 0. The entry leaves the
		/// list before the stored bitmap is deleted.
		/// </summary>
		private void DeleteImage(PlotAreaImage img)
		{
			if (img == null)
				return;
			int imgId = img.Id;
			if (imgId <= 0)
				return;
			PlotAreaImageList.Remove(img);
			if (imgId == PlotAreaBitmapId)
				PlotAreaBitmapId = PlotAreaImageList[0].Id;
			GraphImageHelper.DeleteBitmapId(imgId);
		}

		/// <summary>
		/// When the gradient is off and the RGB of the two colours differs, the start colour is
		/// copied to the end colour. That assignment re-enters the EnableGradient setter, as
		/// described there.
		/// </summary>
		private void ResetGradientBrush()
		{
			if (!EnableGradient)
			{
				if (GridBeforeColor.R != GridAfterColor.R || GridBeforeColor.G != GridAfterColor.G || GridBeforeColor.B != GridAfterColor.B)
					GridAfterColor = GridBeforeColor;
			}

		}
		/// <summary>
		/// Apply is allowed only while no field has a recorded error.
		/// </summary>
		public bool CanApply()
		{
			if (GetErrorCount() > 0)
				return false;

			return true;
		}
		public void Apply()
		{
			if (SaveToDal())
				Close(true);
		}
		public int GetErrorCount()
		{
			return UIErrorList.Count;
		}
		public bool HasError(ref string columnName)
		{
			if (UIErrorList.ContainsKey(columnName) == true)
				return true;
			return false;
		}
		private void RemoveError(ref string columnName)
		{
			if (UIErrorList.ContainsKey(columnName) == true)
				UIErrorList.Remove(columnName);
		}
		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so callers must call RemoveError for the
		/// column first.
		/// </summary>
		private void AddError(ref string columnName, ref string errorstr)
		{
			UIErrorList.Add(columnName, errorstr); //notice we don't check for existence, that has to happen first!
		}
		#region IDataErrorInfo implementation
		/// <summary>
		/// whole Class error
		/// </summary>
		public string Error
		{
			get
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// Indexer overides error
		/// </summary>
		public string this[string columnName]
		{
			//error messages should not match *any* of our text box values, since we might use them and it will mess up the display..
			get
			{
				// Each call first clears the column's earlier error, then validates it again and
				// returns the message, or null when valid. Null text is skipped without an error.
				// Blank or non-integer text gives the number-required message; a number outside
				// 8..20 gives the range message with %1=8 and %2=20. For example, "25" is an
				// error, while "14" sets _graphNoteViewingInt to 14. Any other column returns
				// null.
				string msg = null;
				RemoveError(ref columnName);
				switch (columnName)
				{
					case nameof(GraphNoteViewing):
						if (GraphNoteViewing == null)
							break;
						if (string.IsNullOrWhiteSpace(GraphNoteViewing))
						{
							msg = UIResources.FontsColors_NumberRequired;
							AddError(ref columnName, ref msg);
						}
						else if (!int.TryParse(_graphNoteViewing, out int vInt))
						{
							msg = UIResources.FontsColors_NumberRequired;
							AddError(ref columnName, ref msg);
						}
						else if (vInt < _graphNoteSizeMin || vInt > _graphNoteSizeMax)
						{
							msg = UIResources.FontsColors_FontSizeRangeValidation;
							msg = msg.Replace("%1", _graphNoteSizeMin.ToString());
							msg = msg.Replace("%2", _graphNoteSizeMax.ToString());
							AddError(ref columnName, ref msg);
						}
						else
							_graphNoteViewingInt = vInt;
						break;
					// Same checks as above, storing a valid value into _graphNotePrintingInt.
					case nameof(GraphNotePrinting):
						if (GraphNotePrinting == null)
							break;
						if (string.IsNullOrWhiteSpace(GraphNotePrinting))
						{
							msg = UIResources.FontsColors_NumberRequired;
							AddError(ref columnName, ref msg);
						}
						else if (!int.TryParse(_graphNotePrinting, out int pInt))
						{
							msg = UIResources.FontsColors_NumberRequired;
							AddError(ref columnName, ref msg);
						}
						else if (pInt < _graphNoteSizeMin || pInt > _graphNoteSizeMax)
						{
							msg = UIResources.FontsColors_FontSizeRangeValidation;
							msg = msg.Replace("%1", _graphNoteSizeMin.ToString());
							msg = msg.Replace("%2", _graphNoteSizeMax.ToString());
							AddError(ref columnName, ref msg);
						}
						else
							_graphNotePrintingInt = pInt;
						break;
				}
				return msg;
			}
		}
		#endregion
		#endregion viewmodel funcs
	}
}
