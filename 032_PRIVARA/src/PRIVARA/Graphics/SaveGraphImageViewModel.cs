/*
 * Drives a dialog that collects where and how to save a graph as an image: a folder, an optional
 * file name, one of four formats, a size in inches and a resolution. One shared instance keeps its
 * values between openings. ShowDialog refills missing or out-of-range values, resets the result
 * flag and shows UcSaveGraphImage. Apply is enabled by CanSaveFile and runs SaveFile, which builds
 * ImageFileFullPath through PrepToSaveToImageFile and then calls the optional SaveGraphAction
 * callback. Only when both succeed does it mark the dialog as saved and close it. The same range
 * checks appear in ShowDialog, CanSaveFile and the indexer, so all three must change together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using PRIVARA.Core;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics {
    public class SaveGraphImageViewModel : NotifiableDataViewModel, IDataErrorInfo {

        #region Construction

        /// <summary>
        /// Width and height limits in inches, used by ShowDialog, CanSaveFile, the indexer and the
        /// Dimensions text "(4.0 to 20.0 inches)".
        /// </summary>
        public const double MinimumImageDimension = 4;
        public const double MaximumImageDimension = 20;
        /// <summary>
        /// Both resolution limits are 96, so every range check accepts exactly 96, and any other
        /// value disables Apply and shows the resolution error.
        /// </summary>
        public const double MinimumImageResolution = 96;
        public const double MaximumImageResolution = 96;

        private static readonly object StopLock = new object();
        /// <summary>
        /// Backing field for Instance, guarded by StopLock; it is volatile so that the unlocked
        /// first read in Instance sees a fully published object.
        /// </summary>
        private static volatile SaveGraphImageViewModel _vm;

        /// <summary>
        /// Keyed by property name; the indexer removes the entry for each property it checks.
        /// </summary>
        private Dictionary<string, string> UIErrorList = new Dictionary<string, string>(20);

        private SaveGraphImageViewModel() {

            // The commands are created first because the property setters below call
            // ApplyCommand.RaiseCanExecuteChanged, which would hit a null reference otherwise.
            this.ApplyCommand = new DelegateCommand(this.SaveFile, this.CanSaveFile);
            this.CancelCommand = new DelegateCommand(this.Close);
            this.FileDialogCommand = new DelegateCommand(this.GetImageFilePath);

            ImageFilePath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            ImageTypeList = new List<Tuple<string, string>>();
            ImageTypeList.Add(new Tuple<string, string>("PNG", "PNG"));
            ImageTypeList.Add(new Tuple<string, string>("BMP", "Bitmap"));
            ImageTypeList.Add(new Tuple<string, string>("JPG", "JPEG"));
            ImageTypeList.Add(new Tuple<string, string>("SVG", "SVG"));
            // Selecting the first entry (PNG) runs UpdateFileName, which leaves the name alone
            // here because ShowImageFileName is still false.
            this.ImageTypeListSelectedValue = ImageTypeList[0];
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// This is the show dialog function as we might not want to save it.
        /// </summary>
        /// <param name="title">Title of the pop-up as we are using Dialog service</param>
        public bool ShowDialog(string title, Func<bool> saveGraphAction = null, bool isBatchSave = false) {
            // Stored for SaveFile; a null callback means Apply succeeds as soon as the path checks
            // pass.
            SaveGraphAction = saveGraphAction;

            // Batch saves hide the file name, so only a folder is asked for and ImageFileFullPath
            // ends at that folder.
            ShowImageFileName = !isBatchSave;
            if (ShowImageFileName && string.IsNullOrWhiteSpace(ImageFileName)) {
                // With no active graph the name becomes "Test Image", which UpdateFileName turns
                // into "Test Image.png" while PNG is selected.
                ImageFileName = GraphManager.ActiveGraph != null ? GraphManager.ActiveGraph.Label : "Test Image";
                UpdateFileName();
            }

            if (string.IsNullOrWhiteSpace(ImageFilePath)) {
                ImageFilePath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            // Cleared so that a caller does not read a path from an earlier opening before
            // SaveFile builds a new one.
            ImageFileFullPath = string.Empty;

            // Values from the previous opening are kept when they are in range; out-of-range
            // values fall back to 9 x 7.5 inches at 96.
            if (ImageWidth < MinimumImageDimension || ImageWidth > MaximumImageDimension) {
                ImageWidth = 9;
            }

            if (ImageHeight < MinimumImageDimension || ImageHeight > MaximumImageDimension) {
                ImageHeight = 7.5;
            }

            if (ImageResolution < MinimumImageResolution || ImageResolution > MaximumImageResolution) {
                ImageResolution = 96;
            }
            // Reset before showing. Only SaveFile sets it true, after the path and the callback
            // both succeed, and the value is returned once the Show call returns.
            _dialogSaved = false;

            DialogService.Instance.Show(new UcSaveGraphImage(), title);

            return _dialogSaved;
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Lazily creates the single shared instance with double-checked locking. Every
        /// UcSaveGraphImage binds to it, so dialog state carries over between uses.
        /// </summary>
        public static SaveGraphImageViewModel Instance {
            get {
                if (_vm == null) {
                    lock (StopLock) {
                        if (_vm == null) {
                            _vm = new SaveGraphImageViewModel();
                        }
                    }
                }
                return _vm;
            }
        }

        public Func<bool> SaveGraphAction {
            get;
            private set;
        }

        public List<Tuple<string, string>> ImageTypeList {
            get;
        }

        private double _imageWidth = 9;
        /// <summary>
        /// Each size setter also refreshes ResolutionDimensions and the enabled state of Apply,
        /// since both depend on all three values.
        /// </summary>
        public double ImageWidth {
            get => this._imageWidth;
            set {
                _imageWidth = value;
                OnPropertyChanged(nameof(ImageWidth));
                OnPropertyChanged(nameof(ResolutionDimensions));
                this.ApplyCommand.RaiseCanExecuteChanged();
            }
        }

        private double _imageHeight = 7.5;
        public double ImageHeight {
            get => this._imageHeight;
            set {
                _imageHeight = value;
                OnPropertyChanged(nameof(ImageHeight));
                OnPropertyChanged(nameof(ResolutionDimensions));
                this.ApplyCommand.RaiseCanExecuteChanged();
            }
        }

        private double _imageResolution = 96;
        public double ImageResolution {
            get => this._imageResolution;
            set {
                _imageResolution = value;
                OnPropertyChanged(nameof(ImageResolution));
                OnPropertyChanged(nameof(ResolutionDimensions));
                this.ApplyCommand.RaiseCanExecuteChanged();
            }
        }

        public string Dimensions => $"({MinimumImageDimension:0.0} to {MaximumImageDimension:0.0} inches)";

        /// <summary>
        /// Pixel size is width and height times resolution, rounded: 9 x 7.5 inches at 96 gives
        /// "(864 px by 720 px)".
        /// </summary>
        public string ResolutionDimensions => $"({(this.ImageWidth * this.ImageResolution):0} px by {(this.ImageHeight * this.ImageResolution):0} px)";

        private Tuple<string, string> _imageTypeListSelectedValue;
        public Tuple<string, string> ImageTypeListSelectedValue {
            get => this._imageTypeListSelectedValue;
            // Changing the format rewrites the file name's extension through UpdateFileName.
            // Setting null is undone there, because UpdateFileName re-selects the first entry.
            set {
                this._imageTypeListSelectedValue = value;
                this.UpdateFileName();
                OnPropertyChanged(nameof(ImageTypeListSelectedValue));
                this.ApplyCommand.RaiseCanExecuteChanged();
            }
        }

        private bool _showImageFileName;
        public bool ShowImageFileName {
            get => this._showImageFileName;
            set {
                this._showImageFileName = value;
                OnPropertyChanged(nameof(ShowImageFileName));
            }
        }

        private string _imageFileName;
        public string ImageFileName {
            get => this._imageFileName;
            set {
                this._imageFileName = value;
                OnPropertyChanged(nameof(ImageFileName));
                this.ApplyCommand.RaiseCanExecuteChanged();
            }
        }


        private string _imageFilePath;
        public string ImageFilePath {
            get => this._imageFilePath;
            set {
                this._imageFilePath = value;
                OnPropertyChanged(nameof(ImageFilePath));
                this.ApplyCommand.RaiseCanExecuteChanged();
            }
        }

        public string ImageFileFullPath {
            get;
            private set;
        }

        private bool _dialogSaved = false;

        #endregion Properties

        #region Commands

        public DelegateCommand ApplyCommand {
            get;
        }

        public DelegateCommand CancelCommand {
            get; set;
        }

        public DelegateCommand FileDialogCommand {
            get; set;
        }

        #endregion Commands

        #region Commands Methods

        /// <summary>
        /// Enables Apply only when a format is chosen, a name is present in single-file mode, a
        /// folder is set and all three sizes are within their limits. These conditions mirror the
        /// indexer's messages.
        /// </summary>
        private bool CanSaveFile() {
            if (ImageTypeListSelectedValue == null) {
                return false;
            }

            if (ShowImageFileName && string.IsNullOrWhiteSpace(ImageFileName)) {
                return false;
            }

            if (string.IsNullOrWhiteSpace(ImageFilePath)) {
                return false;
            }

            if (ImageWidth < MinimumImageDimension || ImageWidth > MaximumImageDimension) {
                return false;
            }

            if (ImageHeight < MinimumImageDimension || ImageHeight > MaximumImageDimension) {
                return false;
            }

            if (ImageResolution < MinimumImageResolution || ImageResolution > MaximumImageResolution) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops without a message when the path is rejected or the callback returns false, leaving
        /// the dialog open for another try.
        /// </summary>
        private void SaveFile() {
            if (!this.PrepToSaveToImageFile()) {
                return;
            }

            // Runs after ImageFileFullPath is set, so the callback can read the final target.
            if (SaveGraphAction != null && !SaveGraphAction()) {
                return;
            }

            _dialogSaved = true;

            this.Close();
        }

        /// <summary>
        /// Opens the folder picker at the current folder, or at Pictures when that folder is empty
        /// or missing. An empty result keeps the old folder.
        /// </summary>
        public void GetImageFilePath() {
            if (string.IsNullOrWhiteSpace(ImageFilePath) || !Directory.Exists(ImageFilePath)) {
                ImageFilePath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            var selectedFolderPath = DialogService.Instance.SelectFolder(ImageFilePath, "Select Folder");
            if (!string.IsNullOrEmpty(selectedFolderPath)) {
                ImageFilePath = selectedFolderPath;
            }
        }

        #endregion Commands Methods

        #region Methods

        /// <summary>
        /// Normalizes the name, then builds ImageFileFullPath as folder plus backslash plus name;
        /// for example, C:\Pics and chart.png give C:\Pics\chart.png. Returns false, leaving the
        /// full path empty, when the folder is missing or the user declines to overwrite.
        /// </summary>
        private bool PrepToSaveToImageFile() {
            this.UpdateFileName();

            this.ImageFileFullPath = string.Empty;

            if (string.IsNullOrEmpty(this.ImageFilePath)) {
                this.ImageFilePath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            var loFilePath = this.ImageFilePath;
            // The separator is added before the existence check and before the name is appended,
            // so a folder typed with or without a trailing backslash behaves the same.
            if (!loFilePath.EndsWith("\\")) {
                loFilePath += "\\";
            }

            if (!Directory.Exists(loFilePath)) {
                DialogService.Instance.ShowMessage("The given directory path does not exist. Please select a valid folder to save to.", "Save Image Error");
                return false;
            }

            // In batch mode the full path is only the folder with a trailing backslash, and no
            // overwrite prompt is shown.
            if (ShowImageFileName) {
                loFilePath += this.ImageFileName;
                if (File.Exists(loFilePath)) {
                    if (!DialogService.Instance.ShowMessage($"The file '{this.ImageFileName}' already exists. Do you want to replace it?", "Overwrite File?", isYesNo: true)) {
                        return false;
                    }
                }
            }
            this.ImageFileFullPath = loFilePath;

            return true;
        }

        /// <summary>
        /// Rebuilds ImageFileName as the base name plus the selected format's lowercase extension:
        /// "Report.png" with JPG selected becomes "Report.jpg". An empty name takes the active
        /// graph's label, or "Untitled" when there is no label. The name is left unchanged while it
        /// is hidden.
        /// </summary>
        private void UpdateFileName() {
            var fileName = string.Empty;
            if (ShowImageFileName) {
                fileName = ImageFileName;
                if (string.IsNullOrEmpty(fileName)) {
                    fileName = GraphManager.ActiveGraph != null && !string.IsNullOrEmpty(GraphManager.ActiveGraph.Label) ? GraphManager.ActiveGraph.Label : "Untitled";
                }
                else {
                    // Strips any existing extension and any folder part, so only one extension
                    // results; "a.b.png" keeps "a.b".
                    fileName = Path.GetFileNameWithoutExtension(fileName);
                }
            }

            if (this.ImageTypeListSelectedValue == null) {
                if (this.ImageTypeList == null || this.ImageTypeList.Count == 0) {
                    return;
                }

                // This setter calls UpdateFileName again; the selection is now non-null, so the
                // nested call does not come back here.
                this.ImageTypeListSelectedValue = this.ImageTypeList[0];
            }

            if (ShowImageFileName) {
                this.ImageFileName = $"{fileName}.{this.ImageTypeListSelectedValue.Item1.ToLower()}";
            }
        }

        #endregion Methods

        #region Methods Overrides

        /// <summary>
        /// This is the close function
        /// </summary>
        public void Close() {
            // Closes the dialog that DialogService holds for this view model; used by Cancel and
            // by a successful save.
            DialogService.Instance.CloseDialogByViewModel(this);
        }


        #endregion Methods Overrides

        #region IDataErrorInfo Members

        /// <summary>
        /// GetErrorCount
        /// </summary>
        public int GetErrorCount() {
            return this.UIErrorList.Count;
        }
        /// <summary>
        /// HasError
        /// </summary>
        public bool HasError(ref string columnName) {
            if (UIErrorList.ContainsKey(columnName)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// RemoveError
        /// </summary>
        void RemoveError(ref string columnName) {
            if (UIErrorList.ContainsKey(columnName)) {
                UIErrorList.Remove(columnName);
            }
        }

        /// <summary>
        /// AddError
        /// </summary>
        void AddError(ref string columnName, ref string errorstr) {
            UIErrorList.Add(columnName, errorstr);
        }
        #endregion

        #region IDataErrorInfo Members
        /// <summary>
        /// This string has nt been used as we are going only wiith the column strings
        /// </summary>
        public string Error {
            get {
                return string.Empty;
            }
        }
        /// <summary>
        /// This is where all the error checking are done
        /// </summary>
        public string this[string columnName] {
            // WPF asks for one bound property at a time; null means valid, and unlisted names
            // always give null.
            get {
                string returnValue = null;

                // Clears any stored entry for the property before it is checked again.
                this.RemoveError(ref columnName);

                switch (columnName) {
                case nameof(ImageFileName):
                    if (ShowImageFileName && string.IsNullOrWhiteSpace(ImageFileName)) {
                        returnValue = "File name cannot be empty.";
                    }
                    break;

                case nameof(ImageWidth):
                    if (ImageWidth < MinimumImageDimension || ImageWidth > MaximumImageDimension) {
                        returnValue = $"Width must be between {MinimumImageDimension:0.0} and {MaximumImageDimension:0.0} inches.";
                    }
                    break;

                case nameof(ImageHeight):
                    if (ImageHeight < MinimumImageDimension || ImageHeight > MaximumImageDimension) {
                        returnValue = $"Height must be between {MinimumImageDimension:0.0} and {MaximumImageDimension:0.0} inches.";
                    }
                    break;

                case nameof(ImageResolution):
                    if (ImageResolution < MinimumImageResolution || ImageResolution > MaximumImageResolution) {
                        // With both limits at 96, this reads "Resolution must be between 96 and
                        // 96."
                        returnValue = $"Resolution must be between {MinimumImageResolution:0} and {MaximumImageResolution:0}.";
                    }
                    break;

                default:
                    break;
                }

                return returnValue;
            }
        }
        #endregion
    }
}
