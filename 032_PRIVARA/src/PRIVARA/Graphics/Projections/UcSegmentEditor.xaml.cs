/*
 * A WPF user control for editing a decline segment. SetFocus picks the first visible beginning
 * editor (cumulative box, date editor, linked date editor, then initial-rate box) and focuses it.
 * UpdateSegmentFields copies the active graph's selected segment into the editors, formatting
 * numbers with "g8" and showing the decline in the view model's chosen type. The optional fields
 * are written only while visible.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Controls;
using PRIVARA.Controls.Behaviors;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics.Projections
{
  /// <summary>
  /// Interaction logic for UcSegmentEditor.xaml
  /// This is the segment editor control
  /// </summary>
  public partial class UcSegmentEditor : UserControl, IFocusableControl
  {
    public UcSegmentEditor()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Null when DataContext is not a SegmentEditorViewModel; UpdateSegmentFields then returns
    /// without touching any field.
    /// </summary>
    public SegmentEditorViewModel ViewModel { get { return DataContext as SegmentEditorViewModel; } }

    /// <summary>
    /// Set default focus on user control
    /// </summary>
    public void SetFocus()
    {
      Control ctrl = null;
      // The order sets priority, so the first visible editor wins; if none is visible, focus is
      // left unchanged.
      if (BegCumTextBox.IsVisible)
        ctrl = BegCumTextBox;
      else if (BegDateEditor.IsVisible)
        ctrl = BegDateEditor;
      else if (BegLinkDateEditor.IsVisible)
        ctrl = BegLinkDateEditor;
      else if (QiTextBox.IsVisible)
        ctrl = QiTextBox;
      if (ctrl != null)
        FormEditorsBehavior.FocusControlSelectText(ctrl, true, false);
    }

    /// <summary>
    /// Update our segment editor fields
    /// </summary>
    public void UpdateSegmentFields()
    {
      if (GraphManager.ActiveGraph == null || ViewModel == null)
        return;
      SegmentViewModel seg = GraphManager.ActiveGraph.SelectedSegment;
      // upate values
      QiTextBox.Text = seg.BegQ.ToString("g8");
      QfTextBox.Text = seg.EndQ.ToString("g8");
      if (BFactTextBox.IsVisible)
        BFactTextBox.Text = seg.BFactor.ToString("g8");
      // handle decline conversions
      double db = seg.Decline;
      // Any other decline type shows seg.Decline unchanged; the secant conversion also uses the
      // segment's b-factor.
      switch (ViewModel.DeclineType)
      {
        case DeclineCurveType.TangentEffective:
          db = GraphUtil.ConvertNominalToTanEffectiveDecline(db);
          break;
        case DeclineCurveType.SecantEffective:
          db = GraphUtil.ConvertNominalToSecantDecline(db, seg.BFactor);
          break;
      }
      DeTextBox.Text = db.ToString("g8");
      if (BegCumTextBox.IsVisible)
        BegCumTextBox.Text = seg.BegCum.ToString("g8");
      if (EndCumTextBox.IsVisible)
        EndCumTextBox.Text = seg.EndCum.ToString("g8");
      if (BegDateEditor.IsVisible)
        BegDateEditor.Value = seg.SegmentDate;
      // A linked date editor with no LinkDate keeps its value.
      if (BegLinkDateEditor.IsVisible && BegLinkDateEditor.LinkDate != null)
        BegLinkDateEditor.LinkDate.HardDate = seg.SegmentDate;
      if (EndDateXamEditor.IsVisible)
        EndDateXamEditor.Value = seg.SegmentEnd;
      // Days divided by 365.25, so a 730.5-day span shows 2.0.
      if (YearsTextBox.IsVisible && GraphUtil.DateIsValid(seg.SegmentEnd) && GraphUtil.DateIsValid(seg.SegmentDate))
        YearsTextBox.Value = seg.SegmentEnd.Subtract(seg.SegmentDate).TotalDays / 365.25;
    }
  }
}
