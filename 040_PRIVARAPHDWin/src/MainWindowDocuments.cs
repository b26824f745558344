using System.Windows;
using Infragistics.DragDrop;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.UiCore.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.PHDWin
{
    public partial class MainWindow
    {
        /// <summary>
        /// The active project changed: the scenario box follows the project's scenarios.
        /// </summary>
        private bool OnProjectChanged(object sender, PhdEventArgs<string> ea)
        {
            UpdateScenarioBox();
            return false;
        }

        /// <summary>
        /// Opens a form or graph document by its type and control id; the label names a graph
        /// until its pane loads.
        /// </summary>
        public void GraphLoader(FormTypeEnum formType, int controlId, string label)
        {
            IDocumentViewInfo viewInfo = null;
            switch (formType)
            {
                case FormTypeEnum.NonGraph:
                    viewInfo = ViewFormsViewModel.Instance.GetById(controlId);
                    break;
                case FormTypeEnum.Tranche:
                    viewInfo = ViewFormsViewModel.Instance.GetById(ViewManager.FiscalTermIdFromControlId(controlId));
                    break;
                case FormTypeEnum.Graph:
                    viewInfo = new Graphics.GraphDocumentInfo(0, controlId, label);
                    break;
            }

            if (viewInfo != null)
            {
                OpenDocumentView(viewInfo, (DragDropEventArgs)null);
            }
        }
    }

    internal static class MainWindowExtensions
    {
        /// <summary>
        /// Puts the content (an icon) into a ribbon tool through the content injector.
        /// </summary>
        public static void SetContent(this UIElement element, object value) => ContentInjector.SetContent(element, value);

        public static string RemovePhdFromName(this string label) => DatabasePrefix.RemovePhdFromName(label);
    }
}
