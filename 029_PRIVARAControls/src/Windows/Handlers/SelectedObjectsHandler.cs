/*
 * Shifts or resizes the designer's selected elements by a given amount. Each public method turns a
 * direction into a signed x or y delta for Move or Resize. Those skip locked elements and change
 * only the axis whose delta is nonzero. They then call RefreshViewModelFromUiElement once, so the
 * designer's view model picks up the new positions and sizes.
 */
using System.Linq;
using System.Windows;
using PRIVARA.Controls.Windows.Surface;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Windows.Handlers
{
    /// <summary>
    /// Moves and resizes the selected, unlocked elements of the form designer by a number of pixels,
    /// as the arrow keys do.
    /// </summary>
    public class SelectedObjectsHandler
    {
        private readonly DesignerViewModel _designerViewModel;

        public SelectedObjectsHandler(DesignerViewModel designerViewModel)
        {
            _designerViewModel = designerViewModel;
        }

        /// <summary>
        /// Negating the amount turns a move to the left into a negative x delta; a negative amount
        /// reverses the direction.
        /// </summary>
        public void MoveLeft(double amount) => Move(-amount, 0);

        public void MoveRight(double amount) => Move(amount, 0);

        public void MoveUp(double amount) => Move(0, -amount);

        public void MoveDown(double amount) => Move(0, amount);

        public void IncreaseWidth(double amount) => Resize(amount, 0);

        public void DecreaseWidth(double amount) => Resize(-amount, 0);

        public void IncreaseHeight(double amount) => Resize(0, amount);

        public void DecreaseHeight(double amount) => Resize(0, -amount);

        private void Move(double x, double y)
        {
            // ToList takes a snapshot of the unlocked selection, so the loop runs over a fixed
            // list while the elements' positions change.
            foreach (DependencyObject element in _designerViewModel.SurfaceModel.SelectedObjects.Where(e => !e.IsLocked()).ToList())
            {
                if (x != 0)
                {
                    element.SetLeft(element.GetLeft() + x);
                }

                if (y != 0)
                {
                    element.SetTop(element.GetTop() + y);
                }
            }

            _designerViewModel.RefreshViewModelFromUiElement();
        }

        private void Resize(double width, double height)
        {
            foreach (DependencyObject element in _designerViewModel.SurfaceModel.SelectedObjects.Where(e => !e.IsLocked()).ToList())
            {
                if (width != 0)
                {
                    // Width never drops below 1: an element 5 wide shrunk by 10 gives Max(1, -5) =
                    // 1.
                    element.SetWidth(System.Math.Max(1, element.GetWidth() + width));
                }

                if (height != 0)
                {
                    element.SetHeight(System.Math.Max(1, element.GetHeight() + height));
                }
            }

            _designerViewModel.RefreshViewModelFromUiElement();
        }
    }
}
