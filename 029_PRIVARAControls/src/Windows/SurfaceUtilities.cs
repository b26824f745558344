using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PRIVARA.Controls.Windows
{
    /// <summary>
    /// Finding elements on the form designer's surface, and the containers (sections, rectangles,
    /// grids, managed stack panels and expanders) that other elements can be put into.
    /// </summary>
    public static class SurfaceUtilities
    {
        /// <summary>
        /// The surface element under the point: the element placed in an items container (or, with
        /// innermost set, the deepest placed element); null over empty surface.
        /// </summary>
        public static DependencyObject GetClickedObject(Point position, UIElement surface, bool innermost)
        {
            if (surface == null)
            {
                return null;
            }

            DependencyObject hit = surface.InputHitTest(position) as DependencyObject;
            DependencyObject found = null;
            for (DependencyObject current = hit; current != null && current != surface; current = GetParent(current))
            {
                if (GetParent(current) is Panel panel && IsPlacedIn(panel))
                {
                    found = current;
                    if (innermost)
                    {
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// The innermost container under the point that is not one of the excluded elements.
        /// </summary>
        public static DependencyObject GetContainerAtMousePoint(Point position, UIElement surface, ICollection<DependencyObject> excluded)
        {
            if (surface == null)
            {
                return null;
            }

            DependencyObject container = null;
            VisualTreeHelper.HitTest(surface,
                candidate => excluded != null && excluded.Contains(candidate) ? HitTestFilterBehavior.ContinueSkipSelfAndChildren : HitTestFilterBehavior.Continue,
                result =>
                {
                    for (DependencyObject current = result.VisualHit; current != null && current != surface; current = GetParent(current))
                    {
                        if (IsEmbeddableContainerElement(current) && (excluded == null || !excluded.Contains(current)))
                        {
                            container = current;
                            return HitTestResultBehavior.Stop;
                        }
                    }
                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(position));
            return container;
        }

        /// <summary>
        /// True for the elements other elements can be dropped into.
        /// </summary>
        public static bool IsEmbeddableContainerElement(this DependencyObject element)
        {
            return element is Sections || element is GridBorder || element is SpecialBorder || element is PRIVARAGrid
                   || (element is StackPanel panel && ItemsContainer.GetIsManaged(panel))
                   || (element is PRIVARAExpander && !(element is PRIVARAAnnotation));
        }

        /// <summary>
        /// True for the items containers that hold placed elements.
        /// </summary>
        public static bool IsContainerElement(this DependencyObject element)
        {
            return element is ItemsContainer;
        }

        /// <summary>
        /// The element inside a container that holds its children: the items container of the
        /// selected section, of a rectangle or of an expander, or a designer grid's Grid.
        /// </summary>
        public static DependencyObject GetContainerContentElement(this DependencyObject container)
        {
            switch (container)
            {
                case Sections sections:
                    return (sections.SelectedItem as ContentControl)?.Content as DependencyObject ?? sections.SelectedContent as DependencyObject;
                case PRIVARAGrid grid:
                    return grid.Content as DependencyObject;
                case Border border:
                    return border.Child;
                case ContentControl contentControl:
                    return contentControl.Content as DependencyObject;
                default:
                    return container;
            }
        }

        /// <summary>
        /// The items container that holds the element.
        /// </summary>
        public static DependencyObject GetContainerElementFromContentElement(this FrameworkElement element)
        {
            for (DependencyObject current = element == null ? null : GetParent(element); current != null; current = GetParent(current))
            {
                if (current is ItemsContainer)
                {
                    return current;
                }
            }

            return null;
        }

        /// <summary>
        /// True when the text of the element (a text block, or a label or annotation header holding
        /// one) wraps.
        /// </summary>
        public static bool GetTextWrap(this DependencyObject element)
        {
            TextBlock textBlock = element as TextBlock
                                  ?? (element as ContentControl)?.Content as TextBlock
                                  ?? (element as HeaderedContentControl)?.Header as TextBlock;
            return textBlock != null && textBlock.TextWrapping != TextWrapping.NoWrap;
        }

        /// <summary>
        /// The image encoded as PNG.
        /// </summary>
        public static byte[] GetPngFromImageControl(BitmapSource image)
        {
            if (image == null)
            {
                return new byte[0];
            }

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The image held as base64 text; null for empty text.
        /// </summary>
        public static BitmapImage GetBitmapFromBase64(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return null;
            }

            var image = new BitmapImage();
            using (var stream = new MemoryStream(Convert.FromBase64String(base64)))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        private static bool IsPlacedIn(Panel panel)
        {
            // Placed elements sit in the items panel of an items container, or in a container's own panel.
            return ItemsControl.GetItemsOwner(panel) is ItemsContainer || IsEmbeddableContainerElement(panel)
                   || (panel.Parent is PRIVARAGrid);
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            return element is Visual || element is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element)
                : LogicalTreeHelper.GetParent(element);
        }
    }
}
