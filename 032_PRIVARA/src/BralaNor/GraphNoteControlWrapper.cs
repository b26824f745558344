/*
 * Hosts a note view model's view inside a content control. When initialized, if the DataContext is
 * a GraphNoteControlViewModel whose View is a FrameworkElement, it lays that view out at its
 * natural size, calls OnDataChanged(false) on the view model, and then sets the view as Content.
 */
using System;
using System.Windows;
using System.Windows.Controls;



namespace BralaNor
{
        public class GraphNoteControlWrapper : ContentControl
        {

            protected override void OnInitialized(EventArgs e)
            {                
                // Always Call Base Class.
                base.OnInitialized(e);

                // Check for Case Annotations Vm.
                if (DataContext is GraphNoteControlViewModel)
                {
                    var graphNoteControlVm = (GraphNoteControlViewModel)DataContext;

                    // Any other kind of View leaves Content unset.
                    if (!(graphNoteControlVm.View is FrameworkElement))
                        return;

                    var noteView = (FrameworkElement)graphNoteControlVm.View;
                    
                    // Setup View Layout.
                    noteView.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    // Measuring with infinite space and then arranging at DesiredSize gives the
                    // view a real size before OnDataChanged is called.
                    noteView.Arrange(new Rect(noteView.DesiredSize));

                    // Force Update of Position Properties.
                    graphNoteControlVm.OnDataChanged(false);

                    noteView.UpdateLayout();

                    // Set Content.
                    Content = noteView;

                }
            }
        }
}
