/*
 * Exports every application-level resource as a 64 by 64 PNG by placing it on a canvas, laying the
 * canvas out and rendering it to a bitmap. RenderToDisk does the work on a background STA thread,
 * which WPF requires for creating and rendering visuals, and calls SaveImage once for each
 * resource.
 */
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace PRIVARA.Controls.Classes
{
    public class ResourceConverter
    {
        public void RenderToDisk()
        {
            Thread thread = new Thread(() =>
                                           {
                                               foreach (System.Collections.DictionaryEntry r in Application.Current.Resources)
                                               {
                                                   // Every resource value is cast to Path, so an entry
                                                   // of any other type throws InvalidCastException and
                                                   // stops the export at that point.
                                                   var path = (System.Windows.Shapes.Path)r.Value;

                                                   path.Margin = new Thickness(10);
                                                   path.HorizontalAlignment = HorizontalAlignment.Center;
                                                   path.VerticalAlignment = VerticalAlignment.Center;
                                                   // A Canvas does not apply alignment when it
                                                   // positions children, so the 10-unit margin places
                                                   // the 48-unit path between 10 and 58 inside the
                                                   // 64-unit canvas.
                                                   path.Width = 48;
                                                   path.Height = 48;
                                                   path.Stroke = Brushes.White;
                                                   path.Fill = Brushes.Black;

                                                   var canvas = new Canvas { Width = 64, Height = 64, Margin = new Thickness(0), Background = Brushes.Transparent };
                                                   canvas.Children.Add(path);

                                                   // Measure and Arrange give the canvas and path a
                                                   // layout without showing them in a window; without
                                                   // this step the bitmap would come out empty.
                                                   canvas.Measure(new Size(64, 64));
                                                   canvas.Arrange(new Rect(new Size(canvas.Width, canvas.Height)));

                                                   var resourceKey = r.Key?.ToString();
                              
                                                   // The resource key becomes the file name, and a null
                                                   // key produces a file named just ".png" in the
                                                   // folder.
                                                   string filename = @"C:\Temp\Images\" + resourceKey + ".png";
                                                   SaveImage(canvas, (int)canvas.Width, (int)canvas.Height, filename);
                                               }
                                           }) { IsBackground = true };

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public void SaveImage(Visual visual, int width, int height, string filePath)
        {
            // At 96 DPI one device-independent unit equals one pixel, so a 64 by 64 visual fills
            // the bitmap exactly; Pbgra32 keeps the transparent background.
            var renderTargetBitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(visual);

            var pngBitmapEncoder = new PngBitmapEncoder();
            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            // File.Create replaces any existing file of the same name, so running the export again
            // overwrites the earlier images.
            using (Stream stm = File.Create(filePath))
            {
                pngBitmapEncoder.Save(stm);
            }
        }
    }
}
