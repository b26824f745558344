/*
 * Selects the error span in a XamSyntaxEditor whenever ErrorPosition or Error changes. Both
 * properties share one callback, which treats ErrorPosition as 1-based and takes the span's length
 * from the text after the first single quote in Error. The editor is focused so the selection
 * shows.
 */
using Infragistics.Controls.Editors;
using Infragistics.Documents;
using Infragistics.Documents.Parsing;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace PRIVARA.Behaviors.Formula
{
    public class FormulaErrorBehavior : System.Windows.Interactivity.Behavior<XamSyntaxEditor>
    {
        public static DependencyProperty ErrorPositionProperty =
       DependencyProperty.Register("ErrorPosition", typeof(Int32), typeof(FormulaErrorBehavior), new PropertyMetadata(new PropertyChangedCallback(OnErrorPositionChanged)));

        public static DependencyProperty ErrorProperty =
        DependencyProperty.Register("Error", typeof(string), typeof(FormulaErrorBehavior), new PropertyMetadata(new PropertyChangedCallback(OnErrorPositionChanged)));

        /// <summary>
        /// Does nothing for a position of 0 or less or one at or past the text length; selects from
        /// offset ErrorPosition - 1 to the end found by FindSelectionEndPosition, capped at the
        /// text length.
        /// </summary>
        protected static void OnErrorPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as FormulaErrorBehavior;
            if (behavior == null || behavior.AssociatedObject == null)
            {
                return;
            }

            if (behavior.ErrorPosition <= 0)
            {
                return; // No Error available yet.
            }

            var syntaxEditor = behavior.AssociatedObject;
            var lines = syntaxEditor.ActiveDocumentView.VisibleLines;
            var wholeText = syntaxEditor.ActiveDocumentView.CurrentSnapshot.GetText();
            if (!lines.Any() || wholeText.Length <= behavior.ErrorPosition)
                return; // No change if the error position is 0 or not available.

            var snapshot = syntaxEditor.ActiveDocumentView.CurrentSnapshot;
            var textLocationStart = snapshot.LocationFromOffset(behavior.ErrorPosition - 1);
            var textLocationEnd = snapshot.LocationFromOffset(Math.Min(FindSelectionEndPosition(behavior.Error, behavior.ErrorPosition), wholeText.Length));
            var pointFrom = SnapshotPoint.FromTextLocation(textLocationStart, snapshot);
            var pointTo = SnapshotPoint.FromTextLocation(textLocationEnd, snapshot);


            syntaxEditor.ActiveDocumentView.SelectionManager.SelectionStart = pointFrom;
            syntaxEditor.ActiveDocumentView.SelectionManager.SelectionEnd = pointTo;
            syntaxEditor.Focus(); // Also focus so the selection becomes visibile.
        }

        /// <summary>
        /// Example: Error "unknown 'abc'" at position 5 captures "abc", so the end is 5 + 3 - 1 = 7
        /// and offsets 4 to 7 select three characters; without a quote one character is selected;
        /// null or empty Error gives an empty selection.
        /// </summary>
        private static int FindSelectionEndPosition(string error, int errorPosition)
        {
            if (string.IsNullOrEmpty(error))
            {
                return errorPosition - 1;
            }
            var selectionLength = 0;
            // An unclosed quote captures to the end of the string.
            var match = Regex.Match(error, @"'([^']*)");  // Select everything inside the quotes.
            if (match.Success)
            {
                selectionLength = match.Groups[1].Value.Length;
            }
            if (selectionLength == 0) { selectionLength++; } // At least one character must be selected.
            return errorPosition + selectionLength - 1;
        }

        public Int32 ErrorPosition
        {
            get { return (Int32)GetValue(ErrorPositionProperty); }
            set { SetValue(ErrorPositionProperty, value); }
        }

        public string Error
        {
            get { return (string)GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }
    }
}
