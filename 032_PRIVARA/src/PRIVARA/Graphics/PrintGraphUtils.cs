using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Printing, saving and copying of graph images. Printed and saved graphs are built off
    /// screen at the output size, so the graphs on screen keep their layout.
    /// </summary>
    public static class PrintGraphUtils
    {
        /// <summary>
        /// Lays the element out at width x height inches and renders it at dpi.
        /// </summary>
        internal static BitmapSource RenderChart(FrameworkElement element, double width, double height, double dpi)
        {
            var size = new Size(width * 96.0, height * 96.0);
            element.Measure(size);
            element.Arrange(new Rect(size));
            element.UpdateLayout();

            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(width * dpi), (int)Math.Ceiling(height * dpi), dpi, dpi, PixelFormats.Pbgra32);
            bitmap.Render(element);
            return bitmap;
        }

        /// <summary>
        /// Prints the given graph, or else the graphs of the current case with the given ids, one
        /// page each, on the printer the user picks.
        /// </summary>
        public static void PrintGraphs(List<int> graphIds, GraphViewModel graph = null)
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
                return;

            var size = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
            foreach (int graphId in graph != null ? new List<int> { graph.GraphId } : graphIds)
            {
                var printGraph = GraphManager.GetPrintGraph(graphId, false);
                if (printGraph == null)
                    continue;
                var image = new Image { Source = RenderChart(printGraph.FlexChartControl.GetContent(), size.Width / 96.0, size.Height / 96.0, 96.0) };
                image.Measure(size);
                image.Arrange(new Rect(size));
                dialog.PrintVisual(image, printGraph.Label);
            }
        }

        /// <summary>
        /// Asks for file, size and type, and saves the active graph's image there.
        /// </summary>
        public static void OpenSaveGraphImageToFileDialog()
        {
            var settings = SaveGraphImageViewModel.Instance;
            settings.ShowDialog("Save Graph Image", () => SaveGraphImage(GraphManager.ActiveGraph, settings));
        }

        /// <summary>
        /// PNG, BMP and JPEG are written; other types (SVG) can't be made from a bitmap and give
        /// false.
        /// </summary>
        private static bool SaveGraphImage(GraphViewModel graph, SaveGraphImageViewModel settings)
        {
            BitmapEncoder encoder;
            switch (settings.ImageTypeListSelectedValue?.Item1)
            {
                case "PNG": encoder = new PngBitmapEncoder(); break;
                case "BMP": encoder = new BmpBitmapEncoder(); break;
                case "JPG": encoder = new JpegBitmapEncoder(); break;
                default: return false;
            }
            var printGraph = graph == null ? null : GraphManager.GetPrintGraph(graph.GraphId, false);
            if (printGraph == null)
                return false;
            encoder.Frames.Add(BitmapFrame.Create(RenderChart(printGraph.FlexChartControl.GetContent(),
                settings.ImageWidth, settings.ImageHeight, settings.ImageResolution)));
            using (var stream = File.Create(settings.ImageFileFullPath))
            {
                encoder.Save(stream);
            }
            return true;
        }

        /// <summary>
        /// Copies the graph as shown on screen to the clipboard.
        /// </summary>
        public static bool CopyChartToClipboard(GraphViewModel graph)
        {
            var element = graph?.FlexChartControl?.GetContent();
            if (element == null || element.ActualWidth <= 0 || element.ActualHeight <= 0)
                return false;
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(element.ActualWidth), (int)Math.Ceiling(element.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            Clipboard.SetImage(bitmap);
            return true;
        }
    }
}
