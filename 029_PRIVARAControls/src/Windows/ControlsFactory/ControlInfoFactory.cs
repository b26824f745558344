/*
 * Turns a palette entry into a ready-made design-surface element. NewControl reads the ControlInfo
 * stored under the "ControlInfo" key, switches on its ControlType and builds the matching WPF
 * tree. ControlFactory.CreateControl then finishes the element: it aligns it top-left, names it,
 * makes it visible and managed, and gives it a transparent background unless it is a
 * PRIVARAAnnotation. The rectangle, tab and expander kinds each hold a ChildItemsContainer flagged
 * as managed and locked through DesignTime settings, so design operations act on the outer element
 * while children go inside. Setting properties after creation is not supported.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PRIVARA.Controls.Windows.Surface;
using PRIVARA.Core.Extensions;
using PRIVARA.ViewModels;
using Image = System.Windows.Controls.Image;

namespace PRIVARA.Controls.Windows.ControlsFactory
{
    /// <summary>
    ///     Factory for generating <see cref="ControlInfo"/> elements for the design surface.
    /// </summary>
    public class ControlInfoFactory : IControlFactory
  {
    #region IControlFactory Members


    /// <summary>
    ///     Creates a new instance of a <see cref="ControlInfo"/>.
    /// </summary>
    public UIElement NewControl(Dictionary<string, object> properties = null)
    {
      // Stays null for a null dictionary, a null ControlInfo or a ControlType with no case, so
      // callers get null in each of those situations.
      UIElement ret = null;
      if (properties != null)
      {
        // The dictionary indexer throws KeyNotFoundException if the key is missing, so any
        // non-null dictionary passed here must carry a "ControlInfo" entry.
        var info = properties["ControlInfo"].As<ControlInfo>();
        if (info.IsNull())
          return null;
        switch (info.ControlType)
        {
          
            case DesignSurfaceControlType.Label:
          {

                // The visible text is a TextBlock placed as Content of a PRIVARALabel; the tab and
                // expander headers below use the same pattern.
                var c = new TextBlock
                {

                    Text = "New Label"
                };


                ret = new PRIVARALabel
                  {
                      Content = c
                  };

            // ret already holds the PRIVARALabel at this point, so the CanBeTabbed flag lands on
            // the label itself, not on its inner TextBlock.
            DesignTime.SetCanBeTabbed(ret, false);



                    break;
          }
            case DesignSurfaceControlType.Grid:
            {
                // A Transparent brush, unlike a null background, keeps the whole panel
                // hit-testable in WPF, so its empty areas still receive mouse input on the
                // surface.
                var grid = new PRIVARAGrid { Background = Brushes.Transparent };
                DesignTime.SetCanBeTabbed(grid, false);
                ret = grid;
                break;
            }
            case DesignSurfaceControlType.StackPanel:
            {
                var stack = new StackPanel { Background = Brushes.Transparent };
                DesignTime.SetCanBeTabbed(stack, false);
                // Unlike the bordered kinds below, the stack panel wraps no inner
                // ChildItemsContainer; the managed flag is set on the panel itself.
                ItemsContainer.SetIsManaged(stack, true);
                ret = stack;
                break;
            }
            case DesignSurfaceControlType.Rectangle:
            {
                // Starts as a fixed 200 by 160 box with a one-pixel black border, anchored
                // top-left.
                var rect = new SpecialBorder { BorderThickness = new Thickness(1), BorderBrush = Brushes.Black, CornerRadius = new CornerRadius(1), Background = Brushes.Transparent, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Width = 200, Height = 160 };

                // NaN width and height mean Auto in WPF, so the inner container takes its size
                // from the border's content area instead of a fixed size of its own.
                var inner = new ChildItemsContainer { Visibility = Visibility.Visible, Background = Brushes.Transparent, BorderThickness = new Thickness(1), Width = Double.NaN, Height = Double.NaN };

                // These four false flags stop the inner container from being adorned, resized,
                // moved or tabbed on its own, so those operations apply to the outer
                // SpecialBorder.
                ItemsContainer.SetIsManaged(inner, true);
                DesignTime.SetCanBeAdorned(inner, false);
                DesignTime.SetCanBeResized(inner, false);
                DesignTime.SetCanBeMoved(inner, false);
                DesignTime.SetCanBeTabbed(inner, false);
                rect.Child = inner;

                DesignTime.SetCanBeTabbed(rect, false);

                ret = rect;

                break;
            }
            case DesignSurfaceControlType.TabControl:
            {
                // The tab control starts with one Section whose header is an editable label and
                // whose content is a managed ChildItemsContainer; its own border drawing is
                // switched off.
                var tabs = new Sections { Width = 260, Height = 200 };

                DesignTime.SetDrawBorder(tabs, false);

                var header = new PRIVARALabel { Content = new TextBlock { Text = "New Header" } };

                // The header can be adorned but not resized or moved, so it can be picked out for
                // editing while staying fixed inside the tab strip.
                DesignTime.SetCanBeAdorned(header, true);
                DesignTime.SetCanBeResized(header, false);
                DesignTime.SetCanBeMoved(header, false);
                DesignTime.SetCanBeTabbed(header, false);

                var page = new Section { Header = header };

                var inner = new ChildItemsContainer { Visibility = Visibility.Visible, Background = Brushes.Transparent, BorderThickness = new Thickness(1), Width = Double.NaN, Height = Double.NaN };

                ItemsContainer.SetIsManaged(inner, true);
                DesignTime.SetCanBeAdorned(inner, false);
                DesignTime.SetCanBeResized(inner, false);
                DesignTime.SetCanBeMoved(inner, false);
                DesignTime.SetCanBeTabbed(inner, false);
                page.Content = inner;
                tabs.Items.Add(page);

                // The outer tab control is tabbable, unlike the label, grid, stack panel and
                // rectangle cases above.
                DesignTime.SetCanBeTabbed(tabs, true);
                ret = tabs;
                break;
            }
            case DesignSurfaceControlType.Picture:
            {
                // The picture is a white 150 by 100 SpecialBorder whose only child is an Image
                // stretched with Fill, so resizing the border rescales the picture to match.
                var border = new SpecialBorder
                {
                    BorderThickness = new Thickness(1),
                    BorderBrush = Brushes.Black,
                    CornerRadius = new CornerRadius(1),
                    Background = Brushes.White,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Width = 150,
                    Height = 100
                };
                var image = new Image { Stretch = Stretch.Fill };

                DesignTime.SetCanBeTabbed(image, false);

                BitmapImage bi3 = new BitmapImage();

                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi3.BeginInit();
                // The starting picture is an image resource embedded in the PRIVARA.Controls
                // assembly, loaded through a pack URI.
                bi3.UriSource = new Uri("pack://application:,,,/PRIVARA.Controls;component/Resources/PhdWinSmallLogo.png");
                bi3.EndInit();

                // Removes any filePath entry from the caller's own dictionary; Dictionary.Remove
                // returns false without throwing when the key is absent, so dictionaries without
                // it pass through unchanged.
                properties.Remove("filePath");
  
               // The bitmap is round-tripped through PNG bytes and Base64. The one string feeds
               // both the Image source, via GetBitmapFromBase64, and the ImageBase64 value stored
               // on the image, so the shown picture and the stored text come from the same data.
               var b64 = Convert.ToBase64String(SurfaceUtilities.GetPngFromImageControl(bi3));
                var g3 = SurfaceUtilities.GetBitmapFromBase64(b64);
                image.Source = g3;
                // The image is locked like the inner containers, so adorning, resizing and moving
                // act on the surrounding border.
                DesignTime.SetCanBeAdorned(image, false);
                DesignTime.SetCanBeResized(image, false);
                DesignTime.SetCanBeMoved(image, false);
                DesignTime.SetCanBeTabbed(image, false);
                DesignTime.SetImageBase64(image, b64);
                border.Child = image;
                ret = border;
                break;
            }
            case DesignSurfaceControlType.Expander:
                {
                    // The header label sits at the bottom with 2 pixels of bottom padding; like
                    // the tab header it can be adorned but not resized or moved.
                    var header = new PRIVARALabel { Content = new TextBlock { Text = "New Header" }, VerticalContentAlignment = VerticalAlignment.Bottom, Padding = new Thickness(0, 0, 0, 2) };

                    DesignTime.SetCanBeAdorned(header, true);
                    DesignTime.SetCanBeResized(header, false);
                    DesignTime.SetCanBeMoved(header, false);
                    DesignTime.SetCanBeTabbed(header, false);

                    // The expander starts open at 260 by 200 with a zero-width transparent border,
                    // and its border drawing is switched off just after.
                    var exp = new PRIVARAExpander { Header = header, IsExpanded = true, BorderThickness = new Thickness(0), BorderBrush = Brushes.Transparent, Width = 260, Height = 200 };

                    DesignTime.SetDrawBorder(exp, false);

                    var inner = new ChildItemsContainer { Visibility = Visibility.Visible, Background = Brushes.Transparent, BorderThickness = new Thickness(1), Width = Double.NaN, Height = Double.NaN };

                    ItemsContainer.SetIsManaged(inner, true);

                    // On this inner container only the move, adorn and tab flags are set to false;
                    // no CanBeResized flag is set on it here.
                    DesignTime.SetCanBeMoved(inner, false);
                    DesignTime.SetCanBeAdorned(inner, false);
                    DesignTime.SetCanBeTabbed(inner, false);
                    exp.Content = inner;

                    DesignTime.SetCanBeTabbed(exp, true);
                    ret = exp;
                    break;
                }
                case DesignSurfaceControlType.Annotation:
                {


                    // An annotation is a note: a wrapping TextBlock title as the header and a
                    // read-only, multi-line, wrapping TextBox body that scrolls vertically but
                    // never horizontally.
                    var title = new TextBlock()
                    {
                        Text = "New Note",
                        VerticalAlignment = VerticalAlignment.Bottom,
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(4, 0, 4, 2),
                        Background = Brushes.Transparent,
                        Foreground = Brushes.Black,
                    };

                    var txt = new TextBox()
                    {
                        Text = "...",
                        Padding = new Thickness(6, 4, 6, 6),
                        TextWrapping = TextWrapping.Wrap,
                        Background = Brushes.Transparent,
                        AcceptsReturn = true,
                        IsReadOnly = true,
                        Height = Double.NaN,
                        Style = null,
                        Foreground = Brushes.Black,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
                    };

                    // Only adorning is turned off on the body TextBox; the other DesignTime flags
                    // are left unset here.
                    DesignTime.SetCanBeAdorned(txt, false);
                    
                    var exp = new PRIVARAAnnotation
                    {
                        Header = title,
                        Content = txt,
                        IsExpanded = true,
                        BorderThickness = new Thickness(0),
                        BorderBrush = Brushes.Transparent,
                        Width = 100,
                        Height = 100,
                        VerticalContentAlignment = VerticalAlignment.Stretch,
                        HorizontalContentAlignment = HorizontalAlignment.Stretch
                        
                    };


                    // This opaque fill survives ControlFactory.CreateControl, because that method
                    // skips the transparent background for PRIVARAAnnotation.
                    exp.Background = new SolidColorBrush(Color.FromArgb(255,251,255,134));
                    DesignTime.SetDrawBorder(exp, false);

                    DesignTime.SetCanBeTabbed(exp, false);

                    // Annotations are the only kind this factory marks with CanBeEmbedded set to
                    // false.
                    DesignTime.SetCanBeEmbedded(exp, false);
                    // The foreground is also set through the Control dependency property, matching
                    // the black text already given to the title and body.
                    exp.SetValue(Control.ForegroundProperty, Brushes.Black);
                    ret = exp;
                    break;
                }
      }
        }
      return ret;
    }

    /// <summary>
    ///     Sets the control properties.
    /// </summary>
    /// <param name="element">The element be be set.</param>
    /// <param name="properties">The properties to set on the element.</param>
    public void SetControlProperties(UIElement element, Dictionary<string, object> properties)
    {
      // This factory is registered in ControlFactory under typeof(ControlInfo), so
      // ControlFactory.SetControlProperties with that type ends in this exception.
      throw new NotSupportedException();
    }

    #endregion
  }
}
