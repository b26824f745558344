/*
 * Stores picture files as rows of the corporate bitmap table and turns stored rows into WPF image
 * brushes sized to a plot area. GetImageStream lets the user pick a file, checks its format with
 * System.Drawing, and saves the bytes through SetMemoryStream. GetImageBrush goes the other way:
 * GetMemoryStream loads the bytes, GetDecoder picks a WPF decoder, and the fit, tile or positioned
 * variants either return the decoded brush or paint it over a background into a
 * RenderTargetBitmap. The format is kept as the integer TypeOf; when it reads as Unknown it is
 * detected from the bytes and written back. Every table access goes through the shared
 * CorpBitmapsClass instance, with its add, change and delete events switched off first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
    using PRIVARA.Graphics.Properties;

    /// <summary>
    /// Holds only static members and keeps no state of its own; the table singleton is the only
    /// thing shared between calls.
    /// </summary>
    public static class GraphImageHelper
    {
        #region public methods

        /// <summary>
        /// Get the current image format enum as stored in the database and check for unknowns.
        /// If unknown then determine ImageFormatEnum and update database to avoid future loads of the same image.
        /// </summary>
        /// <param name="bitmapId"></param>
        /// <param name="imageFormatEnum"></param>
        /// <param name="label"></param>
        /// <returns></returns>

        public static bool UpdateImageFormat(int bitmapId, out ImageFormatEnum imageFormatEnum, out string label)
        {
            // Out parameters are given defaults before anything can fail, so every false return
            // leaves Unknown and an empty label. Nothing later assigns label, so callers always
            // get the empty string.
            imageFormatEnum = ImageFormatEnum.Unknown;
            label = String.Empty;
            try
            {
                // The three event flags are set on the shared instance and are not restored here,
                // so they stay off for any later user of the same instance.
                var cbc = CorpBitmapsClass.CorpBitmapsClassInstance;
                cbc.AddEventsOff = true;
                cbc.ChangeEventsOff = true;
                cbc.DeleteEventsOff = true;
                var cbs = new CorpBitmapsStruc();
                cbs.CorpBitMapId = bitmapId;
                var list = cbc.getByPk(cbs);
                // A primary-key lookup should give exactly one row; none, or more than one, counts
                // as failure.
                if (list == null || list.Count != 1)
                {
                    return false;
                }
                // Without image bytes there is nothing to detect a format from.
                if (list[0].Image == null)
                {
                    return false;
                }
                try
                {
                    imageFormatEnum = (ImageFormatEnum)list[0].TypeOf;
                }
                catch
                {
                    imageFormatEnum = ImageFormatEnum.Unknown;
                }
                // Only an Unknown stored type costs a decode; a known type is returned as stored
                // without touching the bytes.
                if (imageFormatEnum == ImageFormatEnum.Unknown)
                {
                    var theStream = new MemoryStream(list[0].Image);
                    cbs = list[0];
                    // GetImageFormat rewinds the stream itself. Bytes it cannot decode throw, and
                    // the outer catch turns that into false.
                    imageFormatEnum = GetImageFormat(theStream);
                    // Bytes that decode but are none of the five supported formats stay Unknown
                    // and are not written back.
                    if (imageFormatEnum == ImageFormatEnum.Unknown)
                    {
                        return false;
                    }
                    // Writing the detected type back means the next load of this bitmap skips
                    // detection.
                    cbs.TypeOf = (int)imageFormatEnum;
                    list[0] = cbs;
                    cbc.setById(cbs);
                }
                else
                {
                    imageFormatEnum = (ImageFormatEnum)list[0].TypeOf;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get a memory stream by corpBitmapId from the Database and set the format type enum as a return parameter.
        /// If the ImageFormat field in the Database is unknown, then determine ImageFormatEnum and update database to avoid future loads of the same image.
        /// </summary>
        /// <param name="bitmapId"></param>
        /// <param name="imageFormatEnum"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        /// <remarks>the file name is also returned</remarks>
        public static MemoryStream GetMemoryStream(int bitmapId, out ImageFormatEnum imageFormatEnum, out string fileName)
        {
            // Same lookup and detection as UpdateImageFormat, but it returns the image bytes as a
            // stream and the stored DefaultOutPath instead of a success flag.
            imageFormatEnum = ImageFormatEnum.Unknown;
            fileName = string.Empty;
            MemoryStream ms;
            try
            {
                var cbc = CorpBitmapsClass.CorpBitmapsClassInstance;
                cbc.AddEventsOff = true;
                cbc.ChangeEventsOff = true;
                cbc.DeleteEventsOff = true;
                var cbs = new CorpBitmapsStruc { CorpBitMapId = bitmapId };
                var list = cbc.getByPk(cbs);
                if (list == null || list.Count != 1)
                {
                    return null;
                }
                cbs = list[0];
                // A row with no image bytes makes the MemoryStream constructor throw, and the
                // outer catch turns that into a null result.
                ms = new MemoryStream(cbs.Image);
                try
                {
                    cbs = list[0];
                    imageFormatEnum = (ImageFormatEnum)cbs.TypeOf;
                }
                catch
                {
                    imageFormatEnum = ImageFormatEnum.Unknown;
                }
                // Unlike UpdateImageFormat, this path writes the detected value back even when it
                // is still Unknown. It still returns the stream, so the caller's GetDecoder call
                // then yields null.
                if (imageFormatEnum == ImageFormatEnum.Unknown)
                {
                    cbs = list[0];
                    // After detection the stream is no longer at the start. GetDecoder rewinds it
                    // before decoding, so callers that go through GetDecoder are unaffected.
                    imageFormatEnum = GetImageFormat(ms);
                    cbs.TypeOf = (int)imageFormatEnum;
                    list[0] = cbs;
                    cbc.setById(cbs);
                }
                cbs = list[0];
                // The out name is the stored DefaultOutPath field, which GetImageStream fills with
                // the original file name and extension.
                fileName = cbs.DefaultOutPath;
            }
            catch
            {
                return null;
            }
            return ms;
        }

        /// <summary>
        /// Marks one table row for deletion by passing setById a record that carries only the id
        /// and a Delete status. Returns false only when the save throws.
        /// </summary>
        public static bool DeleteBitmapId(int corpBitmapId)
        {
            // Negative ids are treated as "no bitmap" and report success without touching the
            // table. Zero still goes through to setById.
            if (corpBitmapId < 0)
            {
                return true;
            }
            try
            {
                var cbs = new CorpBitmapsStruc
                {
                    CorpBitMapId = corpBitmapId,
                    Status = RecordStatus.Delete,
                };
                var cbc = CorpBitmapsClass.CorpBitmapsClassInstance;
                cbc.AddEventsOff = true;
                cbc.ChangeEventsOff = true;
                cbc.DeleteEventsOff = true;
                cbc.setById(cbs);
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion public methods

        #region private methods data

        /// <summary>
        /// Saves a record through the table singleton and hands back the id from LastAutoInc after
        /// the save. corpBitmapId stays 0 when the method returns early.
        /// </summary>
        private static void SetMemoryStream(CorpBitmapsStruc cbs, out int corpBitmapId)
        {
            corpBitmapId = 0;
            var cbc = CorpBitmapsClass.CorpBitmapsClassInstance;
            cbc.AddEventsOff = true;
            cbc.ChangeEventsOff = true;
            cbc.DeleteEventsOff = true;
            // The status set by the caller is overwritten. An id of 0 or below means a new row
            // (Insert); a positive id updates that row (Change).
            if (cbs.CorpBitMapId <= 0)
            {
                cbs.Status = RecordStatus.Insert;
            }
            else
            {
                cbs.Status = RecordStatus.Change;
            }

            for (var ix = 1; ix < 100; ix++)
            {
                // CheckForDupLabel returning -1 means no other row has this label, which ends the
                // loop and lets the save go ahead.
                var rc = cbc.CheckForDupLabel(cbs.Label);
                if (rc == -1)
                    break;
                // A duplicate found on the first pass shows an error naming the file and returns
                // before saving, leaving corpBitmapId at 0.
                if (ix == 1)
                {
                    DialogService.Instance.Error(Resources.ImageHelper_SaveDupError1 +
                                                 " " + cbs.DefaultOutPath +
                                                 " " + Resources.ImageHelper_SaveDupError2,
                                                 "Error");
                    return;
                }
                var tempLabel = cbs.Label;
                // Cutting to 58 characters and adding a two-digit suffix such as "07" gives at
                // most 60 characters, the same limit GetImageStream puts on labels.
                if (tempLabel.Length > 58)
                {
                    tempLabel = tempLabel.Substring(0, 58);
                }
                tempLabel += ix.ToString("D2");
                cbs.Label = tempLabel;
            }
            cbc.setById(cbs);
            corpBitmapId = cbc.LastAutoInc;
        }

        /// <summary>
        /// Reads a file on disk into memory after checking that it holds one of the supported image
        /// formats. Returns null and logs when the file is missing, cannot be opened, or has an
        /// unsupported format.
        /// </summary>
        private static MemoryStream StreamFromFile(string fullPath, out ImageFormatEnum imageFormatEnum, out string fileName)
        {
            imageFormatEnum = ImageFormatEnum.Unknown;
            FileStream fs = null;
            MemoryStream ms = null;
            fileName = String.Empty;

            // fileName is set only when the file exists, so a missing file returns null with an
            // empty name.
            if (File.Exists(fullPath))
            {
                fileName = Path.GetFileName(fullPath);
                try
                {
                    fs = File.Open(fullPath, FileMode.Open);
                }
                catch (Exception e)
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                    PRIVARA.Constants.LogCl.Instance.GraphLogError(e, true);
                    return null;
                }
                // Format detection reads the file stream directly. Undecodable content makes
                // System.Drawing throw here rather than return Unknown.
                imageFormatEnum = GetImageFormat(fs);
                if (imageFormatEnum == ImageFormatEnum.Unknown)
                {
                    PRIVARA.Constants.LogCl.Instance.GraphLogError(Resources.ImageHelper_WrongFormatError +
                                                               " " + fullPath, true);
                    fs.Close();
                    return null;
                }
                // Detection moved the file position, so it is reset before copying. The memory
                // copy is rewound as well so callers read from the first byte.
                fs.Position = 0;
                ms = new MemoryStream();
                fs.CopyTo(ms);
                fs.Close();
                ms.Position = 0;
            }
            else
            {
                PRIVARA.Constants.LogCl.Instance.GraphLogError(Resources.ImageHelper_FileNotFound + " " + fullPath, true);
            }
            return ms;
        }
        #endregion private methods data

        #region exported Methods

        /// <summary>
        /// Shows an open-file dialog, checks the chosen image, and inserts it as a new table row,
        /// returning the new id in corpBitmapId. If the user picks nothing, it returns true with
        /// Unknown, an empty name and id 0.
        /// </summary>
        public static bool GetImageStream(string dlgTitle, out ImageFormatEnum imageFormatEnum, out string fileName, out int corpBitmapId)
        {
            imageFormatEnum = ImageFormatEnum.Unknown;
            corpBitmapId = 0;
            FileStream fs = null;
            MemoryStream ms = null;
            fileName = string.Empty;
            // The filter has two entries, the five supported image extensions and all files.
            // Because all files can be chosen, the format check below is still needed.
            var extensions = "Image Files (*.bmp,*.gif,*.jpg,*.png,*.tif)" +
                             "|*.bmp;*.gif;*.jpg;*.png;*.tif|All Files|*.*";
            // fileName is still empty here, so the dialog opens with no preset name.
            var selectedFileName = DialogService.Instance.SelectOpenFile(extensions, fileName, dlgTitle);
            if (!string.IsNullOrEmpty(selectedFileName))
            {
                var fullPath = selectedFileName;
                fileName = Path.GetFileName(fullPath);
                // The label is the file name without its extension, for example "logo" for
                // "C:\img\logo.png". At most 60 characters are kept.
                var label = Path.GetFileNameWithoutExtension(fullPath);
                if (label.Length > 60)
                {
                    label = label.Substring(0, 60);
                }
                try
                {
                    fs = File.Open(fullPath, FileMode.Open);
                }
                catch (Exception e)
                {
                    Constants.LogCl.Instance.GraphLogError(e, true);
                    if (fs != null)
                    {
                        fs.Close();
                    }
                    return false;
                }
                try
                {
                    // Detection is wrapped here, so an unreadable file becomes Unknown and is
                    // logged like an unsupported format instead of escaping as an exception.
                    imageFormatEnum = GetImageFormat(fs);
                }
                catch
                {
                    imageFormatEnum = ImageFormatEnum.Unknown;
                }
                if (imageFormatEnum == ImageFormatEnum.Unknown)
                {
                    Constants.LogCl.Instance.GraphLogError(Resources.ImageHelper_WrongFormatError +
                                                           " " + fullPath, true);
                    fs.Close();
                    return false;
                }
                try
                {
                    // The whole file is copied into memory and the file is closed before the
                    // record is built, so the row holds the complete bytes.
                    fs.Position = 0;
                    ms = new MemoryStream();
                    fs.CopyTo(ms);
                    fs.Close();
                    ms.Position = 0;
                    // NumberBytes is the byte count of the copy, which equals Image.Length. TypeOf
                    // stores the detected format as its integer value.
                    var cbs = new CorpBitmapsStruc
                    {
                        CorpBitMapId = 0,
                        DefaultOutPath = fileName,
                        Image = ms.ToArray(),
                        Label = label,
                        NumberBytes = (int) ms.Length,
                        Status = RecordStatus.Insert,
                        TypeOf = (int) imageFormatEnum,
                    };
                    ms.Position = 0;
                    // Any duplicate-label message is shown inside SetMemoryStream. Only a thrown
                    // exception reaches the catch below.
                    SetMemoryStream(cbs, out corpBitmapId);
                }
                catch (Exception e)
                {
                    Constants.LogCl.Instance.GraphLogError(e, true);
                    if (ms != null)
                    {
                        // ms is set to null after closing so the finally block does not close it a
                        // second time.
                        ms.Close();
                        ms = null;
                    }
                    return false;
                }
                finally
                {
                    if (ms != null)
                    {
                        ms.Close();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Maps the container format reported by System.Drawing to ImageFormatEnum by comparing
        /// format GUIDs. Any other decodable format, such as an icon, gives Unknown.
        /// </summary>
        private static ImageFormatEnum GetImageFormat(Stream theStream)
        {
            var imageFormatEnum = ImageFormatEnum.Unknown;
            // Rewinds first because callers may pass a stream that has already been read.
            theStream.Position = 0;
            // Invalid image data throws here. Callers differ: some catch the exception, others let
            // it reach an outer catch.
            var img = System.Drawing.Image.FromStream(theStream);

            if (img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Bmp.Guid)
            {
                imageFormatEnum = ImageFormatEnum.BMP;
            }
            else if (img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Gif.Guid)
            {
                imageFormatEnum = ImageFormatEnum.GIF;
            }
            else if (img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Jpeg.Guid)
            {
                imageFormatEnum = ImageFormatEnum.JPG;
            }
            else if (img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Png.Guid)
            {
                imageFormatEnum = ImageFormatEnum.PNG;
            }
            else if (img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Tiff.Guid)
            {
                imageFormatEnum = ImageFormatEnum.TIF;
            }
            return imageFormatEnum;
        }
        /// <summary>
        /// Gives the integer range of ImageAlignEnum, 0 for None through 9 for Center, for example
        /// to bound a numeric setting. Default is an alias of Center and adds nothing to the range.
        /// </summary>
        public static void GetMinMaxImageAlignEnum(out int min, out int max)
        {
            min = (int)ImageAlignEnum.None;
            max = (int)ImageAlignEnum.Center;
        }

        /// <summary>
        /// Translates an alignment value into a localized display label and the WPF X/Y alignment
        /// used to place the image. Returns false for any value outside the named members.
        /// </summary>
        public static bool GetImageAlign(ImageAlignEnum imageAlignEnum, out string label, out AlignmentX alignX, out AlignmentY alignY)
        {
            switch(imageAlignEnum)
            {
                // None, Fit and Tile do not position the image, so they all report Center/Center.
                // Only their labels differ.
                case ImageAlignEnum.None:
                    label = Resources.ImageAlignEnum_None;
                    alignX = AlignmentX.Center;
                    alignY = AlignmentY.Center;
                    break;
                case ImageAlignEnum.Fit:
                    label = Resources.ImageAlignEnum_Fit;
                    alignX = AlignmentX.Center;
                    alignY = AlignmentY.Center;
                    break;
                case ImageAlignEnum.Tile:
                    label = Resources.ImageAlignEnum_Tile;
                    alignX = AlignmentX.Center;
                    alignY = AlignmentY.Center;
                    break;
                case ImageAlignEnum.TopLeft:
                    label = Resources.ImageAlignEnum_TopLeft;
                    alignX = AlignmentX.Left;
                    alignY = AlignmentY.Top;
                    break;
                case ImageAlignEnum.TopCenter:
                    label = Resources.ImageAlignEnum_TopCenter;
                    alignX = AlignmentX.Center;
                    alignY = AlignmentY.Top;
                    break;
                case ImageAlignEnum.TopRight:
                    label = Resources.ImageAlignEnum_TopRight;
                    alignX = AlignmentX.Right;
                    alignY = AlignmentY.Top;
                    break;
                case ImageAlignEnum.BottomLeft:
                    label = Resources.ImageAlignEnum_BottomLeft;
                    alignX = AlignmentX.Left;
                    alignY = AlignmentY.Bottom;
                    break;
                case ImageAlignEnum.BottomCenter:
                    label = Resources.ImageAlignEnum_BottomCenter;
                    alignX = AlignmentX.Center;
                    alignY = AlignmentY.Bottom;
                    break;
                case ImageAlignEnum.BottomRight:
                    label = Resources.ImageAlignEnum_BottomRight;
                    alignX = AlignmentX.Right;
                    alignY = AlignmentY.Bottom;
                    break;
                case ImageAlignEnum.Center:
                    label = Resources.ImageAlignEnum_Center;
                    alignX = AlignmentX.Center;
                    alignY = AlignmentY.Center;
                    break;
                // Out-of-range values, such as a cast integer of 42, still get Center/Center so
                // callers always receive usable alignments.
                default:
                    label = string.Empty;
                    alignX = AlignmentX.Center;
                    alignY = AlignmentY.Center;
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Builds the WPF decoder matching the stored format. Unknown, or any other value, returns
        /// null, and every caller treats null as "no image".
        /// </summary>
        private static BitmapDecoder GetDecoder(MemoryStream theStream, ImageFormatEnum imageFormatEnum)
        {
            BitmapDecoder img = null;
            // Rewinding matters because GetMemoryStream may hand over a stream that format
            // detection has already read.
            theStream.Position = 0;
            switch (imageFormatEnum)
            {
                case ImageFormatEnum.BMP:
                    img = new BmpBitmapDecoder(theStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    break;
                case ImageFormatEnum.GIF:
                    img = new GifBitmapDecoder(theStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    break;
                case ImageFormatEnum.JPG:
                    img = new JpegBitmapDecoder(theStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    break;
                case ImageFormatEnum.PNG:
                    img = new PngBitmapDecoder(theStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    break;
                case ImageFormatEnum.TIF:
                    img = new TiffBitmapDecoder(theStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    break;
            }
            return img;
        }

        /// <summary>
        /// Public form of the brush builder for callers that do not need the pixel size.
        /// </summary>
        public static ImageBrush GetBasicImageBrush(MemoryStream theStream, ImageFormatEnum imageFormatEnum)
        {
            int pixelWidth;
            int pixelHeight;
            return GetBasicImageBrush(theStream, imageFormatEnum, out pixelWidth, out pixelHeight);
        }
        /// <summary>
        /// Decodes the stream and wraps the first frame in an ImageBrush, reporting that frame's
        /// pixel size. Multi-frame GIF or TIFF images show only their first frame. Width and height
        /// stay 0 when decoding fails.
        /// </summary>
        private static ImageBrush GetBasicImageBrush(MemoryStream theStream, ImageFormatEnum imageFormatEnum, out int pixelWidth, out int pixelHeight)
        {
            pixelWidth = 0;
            pixelHeight = 0;
            BitmapDecoder img = GetDecoder(theStream, imageFormatEnum);
            if (img == null)
            {
                return null;
            }
            ImageBrush imageBrush;
            try
            {
                // Frame access is where a corrupt image usually shows up, so it is inside the try.
                // The error is logged and null returned.
                BitmapSource bitmapSource = img.Frames[0];
                pixelWidth = bitmapSource.PixelWidth;
                pixelHeight = bitmapSource.PixelHeight;
                imageBrush = new ImageBrush(bitmapSource);
            }
            catch (Exception e)
            {
                LogCl.Instance.GraphLogError(e, true);
                imageBrush = null;
            }
            return imageBrush;
        }
        /// <summary>
        /// Main entry for plot backgrounds. It clamps opacity, maps None to Center, and sends Fit
        /// and Tile to their own builders and the seven fixed positions to the background-rendered
        /// builder. For example, an opacity of 1.5 becomes 1.0 and -0.2 becomes 0.0.
        /// </summary>
        public static ImageBrush GetImageBrush(int bitmapId, ImageAlignEnum imageAlignEnum, double opacity, Rect plotAreaRect, Brush backBrush = null, double scaleFactor = 1.0)
        {
            if (opacity > 1.0)
            {
                opacity = 1.0;
            }
            if (opacity < 0.0)
            {
                opacity = 0.0;
            }
            ImageBrush imageBrush = null;
            // None is treated as Center so that "no alignment" still shows the image centred.
            if (imageAlignEnum == ImageAlignEnum.None)
            {
                imageAlignEnum = ImageAlignEnum.Center;
            }
            switch (imageAlignEnum)
            {
                case ImageAlignEnum.Fit:
                    imageBrush = GetFitImageBrush(bitmapId, opacity, backBrush, plotAreaRect);
                    break;
                case ImageAlignEnum.Tile:
                    imageBrush = GetTileImageBrush(bitmapId, opacity, backBrush, plotAreaRect);
                    break;
                case ImageAlignEnum.TopLeft:
                case ImageAlignEnum.TopCenter:
                case ImageAlignEnum.TopRight:
                case ImageAlignEnum.BottomLeft:
                case ImageAlignEnum.BottomCenter:
                case ImageAlignEnum.BottomRight:
                case ImageAlignEnum.Center:
                    AlignmentX alignX;
                    AlignmentY alignY;
                    string label;
                    // The label returned here is not used; only the X/Y alignments are passed on.
                    GetImageAlign(imageAlignEnum, out label, out alignX, out alignY);
                    imageBrush = GetSimpleImageBrushWithBackGround(bitmapId, alignX, alignY, opacity, backBrush, plotAreaRect, scaleFactor);
                    break;
                case ImageAlignEnum.None:
                    break;
            }
            return imageBrush;
        }
        /// <summary>
        /// Loads the image by id and turns any exception from loading or rendering into a null
        /// brush.
        /// </summary>
        private static ImageBrush GetSimpleImageBrushWithBackGround(int bitmapId, AlignmentX alignX, AlignmentY alignY, double opacity, Brush backBrush, Rect plotAreaRect, double scaleFactor)
        {
            try
            {
                return GetSimpleImageBrushWithBackGround(GetImageSource(bitmapId), alignX, alignY, opacity, backBrush, plotAreaRect, scaleFactor);
            }
            catch
            {
                return null;
            }
        }
 
        /// <summary>
        /// Paints the background over the whole plot rectangle, draws the image at a computed
        /// offset with the requested opacity, and renders the result into a bitmap the size of the
        /// plot area. Returns null for a missing image or an empty rectangle.
        /// </summary>
        private static ImageBrush GetSimpleImageBrushWithBackGround(ImageSource imageSource, AlignmentX alignX, AlignmentY alignY, double opacity, Brush backBrush, Rect plotAreaRect, double scaleFactor)
        {
            if (imageSource == null || plotAreaRect == Rect.Empty)
            {
                return null;
            }
            // Offsets are measured from the top-left of the plot rectangle and use the unscaled
            // image size, even when scaleFactor enlarges the drawn image.
            double offsetX = 0.0;
            double offsetY = 0.0;
            // Keeps edge-aligned images 5 units away from the plot border.
            double margin = 5.0;
            switch (alignX)
            {
                case AlignmentX.Center:
                    // Centred example: a 400-wide plot and a 100-wide image give 400/2 - 100/2 =
                    // 150.
                    offsetX = plotAreaRect.Width / 2.0 - imageSource.Width / 2.0;
                    break;
                case AlignmentX.Left:
                    offsetX = margin;
                    break;
                case AlignmentX.Right:
                    // Right-aligned example: 400 - 100 - 5 = 295, so the image's right edge sits 5
                    // units inside the plot.
                    offsetX = plotAreaRect.Width - imageSource.Width - margin;
                    break;
            }
            switch (alignY)
            {
                case AlignmentY.Center:
                    offsetY = plotAreaRect.Height / 2.0 - imageSource.Height / 2.0;
                    break;
                case AlignmentY.Top:
                    offsetY = margin;
                    break;
                case AlignmentY.Bottom:
                    offsetY = plotAreaRect.Height - imageSource.Height - margin;
                    break;
            }
            // With no background brush given, the area behind the image is painted white.
            if (backBrush == null)
            {
                backBrush = new SolidColorBrush(Colors.White);
            }
            DrawingVisual theVisual = new DrawingVisual();
            DrawingContext drawingContext = theVisual.RenderOpen();
            drawingContext.DrawRectangle(backBrush, null, plotAreaRect);
            // PushOpacity affects only the image drawn before the matching Pop. The background
            // stays fully opaque.
            drawingContext.PushOpacity(opacity);
            drawingContext.DrawImage(imageSource, new Rect(new Point(offsetX, offsetY),
                new Size(imageSource.Width * scaleFactor, imageSource.Height * scaleFactor)));
            drawingContext.Pop();

            // Convert the Visual to a bitmap.
            // This is the same size as the Visual when rendered.
            RenderTargetBitmap rtb = new RenderTargetBitmap(
              (int)plotAreaRect.Width, (int)plotAreaRect.Height, 96, 96, PixelFormats.Pbgra32);
            // The drawing context must be closed before Render so the recorded drawing is
            // complete.
            drawingContext.Close();
            rtb.Render(theVisual);
            // The alignments are copied onto the new brush, although the bitmap already holds the
            // image at its final place within the plot-sized frame.
            return new ImageBrush(rtb)
            {
                AlignmentX = alignX,
                AlignmentY = alignY,
            };
        }
        /// <summary>
        /// Loads the stored bytes and decodes the first frame as an ImageSource. Returns null when
        /// the row is missing, the format cannot be decoded, or the frame fails to load.
        /// </summary>
        private static ImageSource GetImageSource(int bitmapId)
        {
            ImageSource imageSource = null;
            ImageFormatEnum imageFormatEnum;
            string fileName;
            var theStream = GetMemoryStream(bitmapId, out imageFormatEnum, out fileName);
            if (theStream != null)
            {
                BitmapDecoder img = GetDecoder(theStream, imageFormatEnum);
                if (img != null)
                {
                    try
                    {
                        imageSource = img.Frames[0];
                    }
                    catch (Exception e)
                    {
                        Constants.LogCl.Instance.GraphLogError(e, true);
                        imageSource = null;
                    }
                }
            }
            return imageSource;
        }
        /// <summary>
        /// Builds an unscaled, untiled brush placed by WPF alignment alone, with opacity set on the
        /// brush and no background.
        /// </summary>
        private static ImageBrush GetSimpleImageBrush(int bitmapId, AlignmentX alignX, AlignmentY alignY, double opacity)
        {
            ImageBrush imageBrush = null;
            ImageFormatEnum imageFormatEnum;
            string fileName;
            var theStream = GetMemoryStream(bitmapId, out imageFormatEnum, out fileName);
            if (theStream != null)
            {
                imageBrush = GetBasicImageBrush(theStream, imageFormatEnum);
                if (imageBrush != null)
                {
                    imageBrush.AlignmentX = alignX;
                    imageBrush.AlignmentY = alignY;
                    imageBrush.Opacity = opacity;
                    imageBrush.Stretch = Stretch.None;
                    imageBrush.TileMode = TileMode.None;
                }
            }
            return imageBrush;
        }

        /// <summary>
        /// Builds a brush that stretches the image uniformly, keeping its aspect ratio, to the area
        /// it paints. When a background and plot rectangle are given, it paints the image over the
        /// background into a plot-sized bitmap.
        /// </summary>
        private static ImageBrush GetFitImageBrush(int bitmapId, double opacity, Brush backBrush, Rect plotAreaRect)
        {
            ImageBrush imageBrushMaster = null;
            ImageFormatEnum imageFormatEnum;
            string label;
            MemoryStream theStream = GetMemoryStream(bitmapId, out imageFormatEnum, out label);
            if (theStream != null)
            {
                imageBrushMaster = GetBasicImageBrush(theStream, imageFormatEnum);
                if (imageBrushMaster != null)
                {
                    // Without a background brush or with an empty rectangle, this configured brush
                    // is returned as is and its own Opacity carries the transparency.
                    imageBrushMaster.AlignmentX = AlignmentX.Center;
                    imageBrushMaster.AlignmentY = AlignmentY.Center;
                    imageBrushMaster.Opacity = opacity;
                    imageBrushMaster.Stretch = Stretch.Uniform;
                    imageBrushMaster.TileMode = TileMode.None;
                }
                // A composite is made only when there is something to paint behind the image and a
                // known size to render into.
                if (imageBrushMaster != null && backBrush != null && plotAreaRect != Rect.Empty)
                {
                    DrawingVisual theVisual = new DrawingVisual();
                    DrawingContext drawingContext = theVisual.RenderOpen();
                    drawingContext.DrawRectangle(backBrush, null, plotAreaRect);
                    drawingContext.PushOpacity(opacity);
                    // The brush is drawn at full opacity inside PushOpacity, so the requested
                    // opacity is applied only once.
                    imageBrushMaster.Opacity = 1.0;
                    drawingContext.DrawRectangle(imageBrushMaster, null, plotAreaRect);
                    drawingContext.Pop();

                    // Convert the Visual to a bitmap.
                    // This is the same size as the Visual when rendered.
                    RenderTargetBitmap rtb = new RenderTargetBitmap(
                      (int)plotAreaRect.Width, (int)plotAreaRect.Height, 96, 96, PixelFormats.Pbgra32);
                    drawingContext.Close();
                    rtb.Render(theVisual);
                    imageBrushMaster = new ImageBrush(rtb)
                    {
                        AlignmentX = AlignmentX.Center,
                        AlignmentY = AlignmentY.Center,
                    };
                }
            }
            return imageBrushMaster;
        }

        /// <summary>
        /// Like GetFitImageBrush, but it repeats the image at its native pixel size across the area
        /// instead of stretching it.
        /// </summary>
        private static ImageBrush GetTileImageBrush(int bitmapId, double opacity, Brush backBrush, Rect plotAreaRect)
        {
            ImageBrush imageBrushMaster = null;
            ImageFormatEnum imageFormatEnum;
            string label;
            MemoryStream theStream = GetMemoryStream(bitmapId, out imageFormatEnum, out label);
            if (theStream != null)
            {

                int pixelWidth;
                int pixelHeight;
                imageBrushMaster = GetBasicImageBrush(theStream, imageFormatEnum, out pixelWidth, out pixelHeight);
                if (imageBrushMaster != null)
                {
                    imageBrushMaster.AlignmentX = AlignmentX.Center;
                    imageBrushMaster.AlignmentY = AlignmentY.Center;
                    imageBrushMaster.Opacity = opacity;
                    imageBrushMaster.Stretch = Stretch.None;
                    imageBrushMaster.TileMode = TileMode.Tile;
                    // An absolute viewport the size of the image makes each tile exactly one image
                    // in WPF units; for a 64×32 image the tiles repeat every 64 units across and
                    // 32 down.
                    imageBrushMaster.Viewport = new Rect(0, 0, pixelWidth, pixelHeight);
                    imageBrushMaster.ViewportUnits = BrushMappingMode.Absolute;
                }
                // The same compositing as GetFitImageBrush: background first, then the tiled brush
                // at full brush opacity inside PushOpacity.
                if (imageBrushMaster != null && backBrush != null && plotAreaRect != Rect.Empty)
                {
                    DrawingVisual theVisual = new DrawingVisual();
                    DrawingContext drawingContext = theVisual.RenderOpen();
                    drawingContext.DrawRectangle(backBrush, null, plotAreaRect);
                    drawingContext.PushOpacity(opacity);
                    imageBrushMaster.Opacity = 1.0;
                    drawingContext.DrawRectangle(imageBrushMaster, null, plotAreaRect);
                    drawingContext.Pop();

                    // Convert the Visual to a bitmap.
                    // This is the same size as the Visual when rendered.
                    RenderTargetBitmap rtb = new RenderTargetBitmap(
                      (int)plotAreaRect.Width, (int)plotAreaRect.Height, 96, 96, PixelFormats.Pbgra32);
                    drawingContext.Close();
                    rtb.Render(theVisual);
                    imageBrushMaster = new ImageBrush(rtb)
                    {
                        AlignmentX = AlignmentX.Center,
                        AlignmentY = AlignmentY.Center,
                    };
                }
            }
            return imageBrushMaster;
        }
        #endregion exported Methods


        /// <summary>
        /// TypeOf in the table stores these values as integers (Unknown 0 up to TIF 5), so
        /// reordering or inserting members would change how existing rows are read.
        /// </summary>
        public enum ImageFormatEnum
        {
            /// <summary>
            /// Zero is the "not yet detected" value that triggers detection and write-back when an
            /// image is loaded.
            /// </summary>
            Unknown = 0,
            BMP,
            GIF,
            JPG,
            PNG,
            TIF
        }
        /// <summary>
        /// Its integer values are the range reported by GetMinMaxImageAlignEnum, 0 for None through
        /// 9 for Center.
        /// </summary>
        public enum ImageAlignEnum
        {
            None,
            Fit,
            Tile,
            TopLeft,
            TopCenter,
            TopRight,
            BottomLeft,
            BottomCenter,
            BottomRight,
            Center,
            /// <summary>
            /// An alias with the same value as Center, not a separate choice, so the switch
            /// statements handle it as Center.
            /// </summary>
            Default = Center
        }
    }
}
