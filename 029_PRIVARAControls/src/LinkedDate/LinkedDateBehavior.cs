/*
 * Attaches to a LinkedDateButton and supplies the callback that turns typed text into a link date.
 * In grid editors it also chooses which kind of date the button links to. OnAttached sets both,
 * picking the kind from GridEditorDataHelper.Instance.EditorType and, for some editors, from the
 * hosting grid cell or data record.
 */
using System.Data;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Primitives;
using System.Windows.Interactivity;
using PRIVARA.PhdSql.Evaluation;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.GlobalEditor;

namespace PRIVARA.Controls.LinkedDate
{
    public class LinkedDateBehavior : Behavior<LinkedDateButton>
    {
        /// <summary>
        /// Read only in OnAttached, so a later change does not re-run the grid-editor selection.
        /// </summary>
        public static readonly DependencyProperty IsGridEditorProperty = DependencyProperty.Register(
            "IsGridEditor", typeof(bool), typeof(LinkedDateBehavior), new PropertyMetadata(default(bool)));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.OnOpenLinkDateEditor = OnOpenLinkedDateEditor;
            if (IsGridEditor)
            {
                var gridEditorDataHelper = GridEditorDataHelper.Instance;
                // Editor types not listed here leave LinkDateType as it was.
                switch (gridEditorDataHelper.EditorType)
                {
                    case GridOptions.EcoOptions:
                        AssociatedObject.LinkDateType = GetLinkDateTypeAndUpdateRecompletionCaseId(gridEditorDataHelper.EditorType);
                        break;
                    case GridOptions.Ownership:
                        AssociatedObject.LinkDateType = LinkDateType.CaseStart;
                        break;
                    case GridOptions.PriceDifferential:
                    case GridOptions.Revenue:
                    case GridOptions.Shrinkage:
                    case GridOptions.Expenses:
                    case GridOptions.PriceEscalation:
                        AssociatedObject.LinkDateType = LinkDateType.Deck;
                        break;
                    case GridOptions.StaticVariables:
                        AssociatedObject.LinkDateType = GetCurrentStaticVariableEditorType();
                        break;
                    case GridOptions.GeneralInfo:
                        AssociatedObject.LinkDateType = GetLinkDateTypeAndUpdateRecompletionCaseId(gridEditorDataHelper.EditorType);
                        break;
                }
            }
        }

        /// <summary>
        ///     Returns the LinkDateType and updates BaseRecompletionCaseId in AssociatedObject
        /// </summary>
        /// <param name="editorType"></param>
        /// <returns></returns>
        private LinkDateType GetLinkDateTypeAndUpdateRecompletionCaseId(GridOptions editorType)
        {
            // Uses the enclosing grid cell. A positive case id from its row overrides the
            // recompletion case, and in GeneralInfo the Start Date and Kill Date fields map to
            // case dates. Without a cell, or for any other field, the result is
            // ProjectionRecompletionStart.
            var cell = AssociatedObject.GetAncestorByType<CellValuePresenter>();
            if (cell != null)
            {
                var caseId = GridEditorDataHelper.Instance.GetCaseId(cell.Record.DataItem as DataRowView);
                if (caseId > 0)
                {
                    AssociatedObject.RecompletionCaseIdOverride = caseId;
                }
                if (editorType == GridOptions.GeneralInfo)
                {
                    switch (cell.Field.Name)
                    {
                        case "Start Date":
                            return LinkDateType.CaseStart;
                        case "Kill Date":
                            return LinkDateType.CaseKill;
                    }
                }
            }

            return LinkDateType.ProjectionRecompletionStart;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Clears the callback so the button no longer calls into this detached behavior.
            AssociatedObject.OnOpenLinkDateEditor = null;
        }

        public bool IsGridEditor
        {
            get { return (bool)GetValue(IsGridEditorProperty); }
            set { SetValue(IsGridEditorProperty, value); }
        }

        private void OnOpenLinkedDateEditor()
        {
            // Reparses only when there is no link date or the typed text differs from its link
            // text. Blank text, or text for which StringToLd returns null, leaves the current
            // LinkDate unchanged.
            if (AssociatedObject.LinkDate == null || AssociatedObject.UpdateText != AssociatedObject.LinkDate.LinkText)
            {
                CorpLinkDateCl linkDate = null;
                // try to load user text
                if (!string.IsNullOrWhiteSpace(AssociatedObject.UpdateText))
                {
                    CorpLinkDateStruc val = LinkDateStrings.StringToLd(AssociatedObject.UpdateText, false, false);
                    if (val != null)
                    {
                        linkDate = new CorpLinkDateCl(val);
                    }
                }
                if (linkDate != null)
                {
                    AssociatedObject.LinkDate = linkDate;
                }
            }
        }

        private LinkDateType GetCurrentStaticVariableEditorType()
        {
            // Reads the variable type from the row behind the data context. Only the exact string
            // "Date" gives DateStaticVariable; anything else, including a missing record, gives
            // StaticVariable.
            var dataRow = AssociatedObject.DataContext as DataRecord;
            if (dataRow != null)
            {
                var variableType = GridEditorDataHelper.GetVariableType(dataRow.DataItem as DataRowView);
                if (!string.IsNullOrEmpty(variableType))
                {
                    if (variableType == "Date")
                    {
                        return LinkDateType.DateStaticVariable;
                    }
                }
            }
            return LinkDateType.StaticVariable;
        }
    }
}
