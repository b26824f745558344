/*
 * Gets, replaces or collapses the case list element hosted in the main window.
 */
using System.Windows;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IMainWindowCaseList
    {
        FrameworkElement GetCaseList();
        void SetCaseList(FrameworkElement pCaseList);
        void CollapseCaseList();
    }
}
