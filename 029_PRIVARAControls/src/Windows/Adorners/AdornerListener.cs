/*
 * Keeps design-surface adorners in step with the current selection and lock state. SetAdorners
 * first strips or resets the adorners on the elements it adorned last time. It then adorns the new
 * selection, picking adorner kinds by the element's type and by DesignTime checks, and records
 * each adorned element so the next call can undo it. The surface given to the view-model overload
 * is stored and passed to every grid, outline and resize adorner created later, including by the
 * collection overload and DefaultAdornObject; until that overload runs, they receive null.
 * SetLockUnlockIcon and DefaultAdornObject work on single elements and don't record them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners;
using PRIVARA.Controls.Windows.Interfaces;
using PRIVARA.Controls.Windows.Surface;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Windows.Adorners
{
    public class AdornerListener : IAdornerListener
    {
        /// <summary>
        /// Elements adorned by AdornObject since the last clear; ClearAdorners walks this list and
        /// then empties it. Elements that had no adorner layer are recorded too.
        /// </summary>
        private readonly List<UIElement> _previouslyAdornedElements = new List<UIElement>();
        private DesignSurfaceViewModel _surface;

        /// <summary>
        /// Adds a padlock adorner when the element is locked and otherwise removes every
        /// LockImageAdorner from it. Does nothing when the element has no adorner layer.
        /// </summary>
        public void SetLockUnlockIcon(UIElement element)
        {
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer == null)
                return;

            if (DesignTime.IsLocked(element))
            {
                layer.Add(new LockImageAdorner(element));
            }
            else
            {
                var adorners = layer.GetAdorners(element);
                // ReSharper disable AssignNullToNotNullAttribute
                if (adorners == null) return;
                adorners.OfType<LockImageAdorner>()
                    .ForEach(layer.Remove);
                // ReSharper restore AssignNullToNotNullAttribute
            }
        }

        /// <summary>
        /// Unlike the view-model overload, this one doesn't use the surface argument and adorns
        /// every selected object without the lock or CanBeAdorned filters. New adorners get
        /// whichever surface was stored last.
        /// </summary>
        public void SetAdorners(UIElement surface, Collection<DependencyObject> selectedObjects)
        {
            ClearAdorners();
            selectedObjects.ForEach(AdornObject);
        }

        public void SetAdorners(DesignSurfaceViewModel surface)
        {
            _surface = surface;
            ClearAdorners();
            // Locked objects, and objects DesignTime says can't be adorned, get no selection
            // adorners.
            surface.SelectedObjects.Where(selectedObject => (!DesignTime.IsLocked(selectedObject)) && DesignTime.CanBeAdorned(selectedObject)).ForEach(AdornObject);
            // Selected objects that are themselves designer adorners are not adorned. Instead they
            // are flagged as selected and re-laid-out so they redraw in their selected state.
            surface.SelectedObjects.Where(selectedObject => selectedObject.IsTypeOf<DesignerAdorner>()).ForEach(a =>
            {
                var adorner = a as DesignerAdorner;
                if (adorner != null)
                {
                    adorner.HasSelection = true;

                    adorner.InvalidateArrange();
                    adorner.InvalidateMeasure();
                    adorner.InvalidateVisual();
                }
            });
        }

        /// <summary>
        /// Undoes earlier AdornObject calls. Plain adorners and designer adorners shown only when
        /// selected are removed. The remaining designer adorners, such as the always-visible
        /// padlock, stay but switch to their unselected look.
        /// </summary>
        private void ClearAdorners()
        {
            _previouslyAdornedElements.ForEach(adornedElement =>
            {
                var layer = AdornerLayer.GetAdornerLayer(adornedElement);
                if (layer != null)
                {
                    var adorners = layer.GetAdorners(adornedElement);
                    // ReSharper disable once AssignNullToNotNullAttribute
                    if (adorners != null)
                    {
                        foreach (var adorner in adorners)
                        {
                            var designerAdorner = adorner as DesignerAdorner;
                            if (designerAdorner == null)
                                layer.Remove(adorner);
                            else if (designerAdorner.DesignerAdornerVisibility == DesignerAdornerVisibility.OnlyWhenSelected)
                                layer.Remove(designerAdorner);
                            else
                            {
                                designerAdorner.HasSelection = false;

                                designerAdorner.InvalidateArrange();
                                designerAdorner.InvalidateMeasure();
                                designerAdorner.InvalidateVisual();
                            }
                        }
                    }
                    // Redraws the element itself once its adorners have changed.
                    adornedElement.InvalidateVisual();
                }
            });
            // The list is emptied only after the walk, so each element is handled once per clear.
            _previouslyAdornedElements.Clear();
        }

        /// <summary>
        /// Adds the missing selection adorners to one element and records it for the next clear. A
        /// non-UIElement is skipped and not recorded. An element without a layer gets no adorners
        /// but is still recorded.
        /// </summary>
        private void AdornObject(DependencyObject objectToAdorn)
        {
            var element = objectToAdorn as UIElement;
            if (element == null)
                return;

            var layer = AdornerLayer.GetAdornerLayer(element);

            if (layer != null)
            {
                var adorners = layer.GetAdorners(element);
                // Keyed by exact runtime type so each adorner kind is added once per element. Two
                // adorners of the same type on one element share one entry.
                var adornersCache = new Dictionary<System.Type, Adorner>();
                if (adorners != null) 
                    foreach (var adorner in adorners)
                    {
                        if (adorner != null)
                            adornersCache[adorner.GetType()] = adorner;
                    }
                // Grids get grid lines and both outlines; StackPanel, PRIVARAExpander and
                // Sections get only the faint outline.
                if (element is PRIVARAGrid)
                {
                    if(!adornersCache.ContainsKey(typeof(GridOutlineAdorner)))
                        layer.Add(new GridOutlineAdorner(element as PRIVARAGrid, _surface));
                    if (!adornersCache.ContainsKey(typeof(GridAdorner)))
                        layer.Add(new GridAdorner(element as PRIVARAGrid, _surface));
                    if (!adornersCache.ContainsKey(typeof(UnselectedOutlineAdorner)))
                        layer.Add(new UnselectedOutlineAdorner(element, _surface));
                }
                if (element is StackPanel || element is PRIVARAExpander || element is Sections)
                {
                    if (!adornersCache.ContainsKey(typeof(UnselectedOutlineAdorner)))
                        layer.Add(new UnselectedOutlineAdorner(element, _surface));
                }
                // Every adornable element gets the filled selection outline, whatever its type.
                if(!adornersCache.ContainsKey(typeof(OutlineAdorner)))
                    layer.Add(new OutlineAdorner(element, true));

                if (DesignTime.CanBeResized(objectToAdorn))
                {
                    if (!adornersCache.ContainsKey(typeof(ResizeAllAdorner)))
                        layer.Add(new ResizeAllAdorner(element, _surface));
                }

            }

            _previouslyAdornedElements.Add(element);
        }

        /// <summary>
        /// Lighter version of AdornObject for elements shown while not selected. A PRIVARAGrid gets
        /// only its two outline adorners, without grid lines, and returns early. StackPanel,
        /// PRIVARAExpander and Sections get the faint outline, and other types get nothing. The
        /// element isn't added to the list, so ClearAdorners leaves these adorners alone unless the
        /// element is later selected.
        /// </summary>
        public void DefaultAdornObject(UIElement element)
        {
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer == null)
            {
                return;
            }

            var adorners = layer.GetAdorners(element);
            // Uses the same exact-type cache as AdornObject, so repeated calls don't stack
            // duplicate adorners.
            var adornersCache = new Dictionary<System.Type, Adorner>();
            if (adorners != null)
                foreach (var adorner in adorners)
                {
                    if (adorner != null)
                        adornersCache[adorner.GetType()] = adorner;
                }
            if (element is PRIVARAGrid)
            {
                if (!adornersCache.ContainsKey(typeof(GridOutlineAdorner)))
                    layer.Add(new GridOutlineAdorner(element as PRIVARAGrid, _surface));
                if (!adornersCache.ContainsKey(typeof(UnselectedOutlineAdorner)))
                    layer.Add(new UnselectedOutlineAdorner(element, _surface));
                return;
            }
            if (element is StackPanel || element is PRIVARAExpander || element is Sections)
            {
                if (!adornersCache.ContainsKey(typeof(UnselectedOutlineAdorner)))
                    layer.Add(new UnselectedOutlineAdorner(element, _surface));
            }
        }
    }
}
