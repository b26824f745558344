/*
 * Positions an application menu popup and hides a display button while the menu is shifted. A
 * change of MenuPopupIsOpen, in either direction, re-applies the popup's placement relative to its
 * placement target, but only while the popup itself is closed. A TranslateTransform set as
 * LayoutTransform while the popup is open sets DisplayButton's opacity to 0 when the translation
 * is nonzero, and back to 1 when it is zero. Each step returns quietly when the pieces it needs
 * are missing.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Media;

using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls.Behaviors {
  public class ApplicationMenuPlacementBehavior : Behavior<FrameworkElement> {
    public static readonly DependencyProperty MenuPopupProperty = DependencyProperty.Register("MenuPopup", typeof(Popup), typeof(ApplicationMenuPlacementBehavior), new UIPropertyMetadata());

    public Popup MenuPopup {
      get { return (Popup)GetValue(MenuPopupProperty); }
      set { SetValue(MenuPopupProperty, value); }
    }

    public static readonly DependencyProperty MenuPopupIsOpenProperty = DependencyProperty.Register("MenuPopupIsOpen", typeof(bool), typeof(ApplicationMenuPlacementBehavior), new UIPropertyMetadata(false, OnPopupIsOpenChanged));

    public bool MenuPopupIsOpen {
      get { return (bool)GetValue(MenuPopupIsOpenProperty); }
      set { SetValue(MenuPopupIsOpenProperty, value); }
    }

    public static readonly DependencyProperty DisplayButtonProperty = DependencyProperty.Register("DisplayButton", typeof(FrameworkElement), typeof(ApplicationMenuPlacementBehavior), new UIPropertyMetadata());

    public FrameworkElement DisplayButton {
      get { return (FrameworkElement)GetValue(DisplayButtonProperty); }
      set { SetValue(DisplayButtonProperty, value); }
    }

    public static readonly DependencyProperty LayoutTransformProperty = DependencyProperty.Register("LayoutTransform", typeof(Transform), typeof(ApplicationMenuPlacementBehavior), new UIPropertyMetadata(null, OnLayoutTransformChanged));

    public Transform LayoutTransform {
      get { return (Transform)GetValue(LayoutTransformProperty); }
      set { SetValue(LayoutTransformProperty, value); }
    }

    private static void OnLayoutTransformChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      // Only a TranslateTransform triggers the update; null or any other transform type leaves the
      // button's opacity as it was.
      if (e.NewValue is TranslateTransform) {
        if (d is ApplicationMenuPlacementBehavior appmb) {
          appmb.UpdatePopupLayout();
        }
      }
    }

    private static void OnPopupIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      if (d is ApplicationMenuPlacementBehavior appmb) {
        appmb.OnIsOpenChanged();
      }
    }

    private void OnIsOpenChanged() {
      // Nothing is changed while the popup is showing; placement is only adjusted while it is
      // closed.
      if (MenuPopup == null || MenuPopup.IsOpen) {
        return;
      }
      // This fallback is used when the target is not a FrameworkElement or has no height yet. With
      // Bottom placement, an offset of minus the target height lifts the popup onto the target's
      // top edge: a height of 40.6 truncates to 40 and gives -40.
      var vertOffset = -32;
      if (MenuPopup.PlacementTarget is FrameworkElement element) {
        if (element.ActualHeight > 0) {
          vertOffset = -(int)element.ActualHeight;
        }
      }
      MenuPopup.Placement = PlacementMode.Bottom;
      MenuPopup.HorizontalOffset = 1;
      MenuPopup.VerticalOffset = vertOffset;
    }

    private void UpdatePopupLayout() {
      if (AssociatedObject == null || MenuPopup == null || !MenuPopup.IsOpen) {
        return;
      }
      var displayButtonTransformOpacity = 1.0d;
      if (LayoutTransform is TranslateTransform transform) {
        // Any nonzero X or Y hides the button; a translation of (0, 0) shows it again.
        if (!transform.X.NumberEqualsZero() || !transform.Y.NumberEqualsZero()) {
          displayButtonTransformOpacity = 0;
        }
      }
      if (DisplayButton != null) {
        DisplayButton.Opacity = displayButtonTransformOpacity;
      }
    }
  }
}
