using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Infragistics.Windows.DockManager;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Keeps the list of document panes (forms, fiscal term forms and graphs) open in the main
    /// window's view, each named "Form_12", "Tranche_3" or "Graph_5" after its form type and
    /// control id, and the state of the view as a whole.
    /// </summary>
    public static partial class ViewManager
    {
        private static List<DockablePane> _cachedPanes = new List<DockablePane>();

        /// <summary>
        /// The document panes in the view.
        /// </summary>
        public static List<DockablePane> PanesInView { get; } = new List<DockablePane>();

        /// <summary>
        /// True while every pane is being closed, so closing panes do not prompt one by one.
        /// </summary>
        public static bool ClosingAllPanes { get; set; }

        public static bool ShuttingDown { get; set; }

        /// <summary>
        /// True while the database is held in single user (edit) mode.
        /// </summary>
        public static bool InDatabaseMode { get; set; }

        public static void AddPane(DockablePane pane)
        {
            if (pane == null) return;
            RemovePane(pane.AddedType, pane.ControlId);
            PanesInView.Add(pane);
        }

        public static void RemovePane(FormTypeEnum formType, int controlId)
        {
            PanesInView.RemoveAll(p => p.AddedType == formType && p.ControlId == controlId);
        }

        /// <summary>
        /// The pane in the view showing the document, or null.
        /// </summary>
        public static DockablePane GetPane(IDocumentViewInfo viewInfo)
        {
            return viewInfo == null ? null : PanesInView.FirstOrDefault(p => p.AddedType == viewInfo.FormType && p.ControlId == viewInfo.ControlId);
        }

        /// <summary>
        /// Names the pane after the document and returns the view entry for it.
        /// </summary>
        public static DockablePane InitializeFormId(IDocumentViewInfo viewInfo, ContentPane pane)
        {
            var name = PaneName(viewInfo.FormType, viewInfo.ControlId);
            pane.Name = name;
            pane.SerializationId = name;
            return new DockablePane
            {
                Pane = pane,
                AddedType = viewInfo.FormType,
                ControlId = viewInfo.ControlId,
                ModelId = (viewInfo as ViewFormsCl)?.ModelId ?? 0
            };
        }

        /// <summary>
        /// Reads the form type and control id from the pane's serialization id (or name); false when
        /// the pane is no document pane.
        /// </summary>
        public static bool GetFormIdAndType(ContentPane pane, out FormTypeEnum formType, out int controlId)
        {
            formType = FormTypeEnum.NonGraph;
            controlId = 0;
            var name = pane == null ? null : string.IsNullOrEmpty(pane.SerializationId) ? pane.Name : pane.SerializationId;
            if (string.IsNullOrEmpty(name)) return false;

            var separator = name.LastIndexOf('_');
            if (separator <= 0 || !int.TryParse(name.Substring(separator + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out controlId))
                return false;

            switch (name.Substring(0, separator))
            {
                case "Form":
                    formType = FormTypeEnum.NonGraph;
                    return true;
                case "Tranche":
                    formType = FormTypeEnum.Tranche;
                    return true;
                case "Graph":
                    formType = FormTypeEnum.Graph;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Brings the document's pane to the front when it is in the view; false when it is not.
        /// With setFocus the pane also takes the keyboard focus.
        /// </summary>
        public static bool ActivatePane(int controlId, FormTypeEnum formType, bool setFocus)
        {
            var viewPane = PanesInView.FirstOrDefault(p => p.Pane != null && p.AddedType == formType && p.ControlId == controlId);
            if (viewPane == null) return false;
            viewPane.Pane.Activate();
            if (setFocus) viewPane.Pane.Focus();
            return true;
        }

        /// <summary>
        /// True when the tree node's document is open in the view.
        /// </summary>
        public static bool IsUsed(TreenodeViewModel node)
        {
            return node?.Model is IDocumentViewInfo viewInfo && GetPane(viewInfo) != null;
        }

        /// <summary>
        /// The content shown in a document pane.
        /// </summary>
        public static object GetFormFromContentPane(ContentPane pane)
        {
            return pane?.Content;
        }

        /// <summary>
        /// Keeps the panes of the view aside while a new layout loads, so the new layout can take
        /// over their content (GetCachedPane).
        /// </summary>
        public static void CachePanes()
        {
            _cachedPanes = PanesInView.ToList();
        }

        public static void ClearCachePanes()
        {
            _cachedPanes.Clear();
        }

        public static DockablePane GetCachedPane(FormTypeEnum formType, int controlId)
        {
            return _cachedPanes.FirstOrDefault(p => p.AddedType == formType && p.ControlId == controlId);
        }

        /// <summary>
        /// A graph pane's control id is the graph's order number.
        /// </summary>
        public static GraphStruc? GraphFromControlId(int controlId)
        {
            foreach (GraphStruc graph in CurrentGraphClass.CurrentGraphClassInstance.GraphList)
            {
                if (graph.GraphOrder == controlId) return graph;
            }
            return null;
        }

        /// <summary>
        /// 0 when no graph has that control id.
        /// </summary>
        public static int GraphIdFromControlId(int controlId)
        {
            return GraphFromControlId(controlId)?.GraphId ?? 0;
        }

        /// <summary>
        /// 0 when no graph has that id.
        /// </summary>
        public static int ControlIdFromGraphId(int graphId)
        {
            foreach (GraphStruc graph in CurrentGraphClass.CurrentGraphClassInstance.GraphList)
            {
                if (graph.GraphId == graphId) return graph.GraphOrder;
            }
            return 0;
        }

        /// <summary>
        /// A fiscal term (tranche) pane's control id is the id of its cash template model; this
        /// gives the id of the current case's fiscal term form for that model, -1 when none.
        /// </summary>
        public static int FiscalTermIdFromControlId(int controlId)
        {
            var fiscalTerm = CurrentCaseCl.Instance.FiscalTerms.FirstOrDefault(f => f.ModelId == controlId);
            return fiscalTerm?.FormsXamlId ?? -1;
        }

        private static string PaneName(FormTypeEnum formType, int controlId)
        {
            var prefix = formType == FormTypeEnum.Graph ? "Graph" : formType == FormTypeEnum.Tranche ? "Tranche" : "Form";
            return prefix + "_" + controlId.ToString(CultureInfo.InvariantCulture);
        }
    }
}
