/*
 * Asks the user for an image file, re-encodes it as PNG and stores it as a base64 string on the
 * Image inside the selected SpecialBorder. The image displayed is the bitmap decoded back from
 * that string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Windows.Handlers
{
    public class PictureHandler
    {
        public void SetPicture(DependencyObject selectedObject)
        {
            var openFile = DialogService.Instance.SelectOpenFile("Image Files (*.jpg, *.bmp, *.png)|*.jpg;*.bmp;*.png", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Select Picture");
            // Cancelling the dialog leaves the picture unchanged.
            if (string.IsNullOrEmpty(openFile)) return;
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(openFile);
                image.EndInit();
                var b64Image = Convert.ToBase64String(SurfaceUtilities.GetPngFromImageControl(image));
                // Decoding the stored string makes the displayed bitmap match what is saved.
                var image2 = SurfaceUtilities.GetBitmapFromBase64(b64Image);

                var imageControl = selectedObject.As<SpecialBorder>().Child.As<Image>();
                DesignTime.SetImageBase64(imageControl, b64Image);
                imageControl.Source = image2;
            }
            catch
            {
                // Any exception in the try block, from loading, converting or finding the Image,
                // shows this error.
                DialogService.Instance.Error("There was an error loading the image.", "Error");
            }
        }
    }
}
