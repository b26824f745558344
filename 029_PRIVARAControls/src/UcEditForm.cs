using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Markup;
using PRIVARA.Common;
using PRIVARA.Controls.Persistence;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Controls
{
    /// <summary>
    /// A data entry form built from the XAML the form designer saved; it keeps the layout settings
    /// of its controls through its persistence behavior.
    /// </summary>
    public class UcEditForm : UserControl, IPersistenceContainer, IDisposable, IDisposableComponent
    {
        /// <summary>
        /// While set, a form's content is built only once the form has loaded, so opening a view
        /// with many forms does not build them all at once.
        /// </summary>
        public static bool DelayLoadingContentOnOpeningView { get; set; }

        private readonly FormPersistenceBehavior _persistenceBehavior;
        private IDocumentViewInfo _pendingFormInfo;

        public UcEditForm(string formName)
        {
            FormName = formName;
            _persistenceBehavior = new FormPersistenceBehavior();
            _persistenceBehavior.Providers.Add(DataGridPersistenceProvider.Instance);
            _persistenceBehavior.Providers.Add(GridSplitterPersistenceProvider.Instance);
            Interaction.GetBehaviors(this).Add(_persistenceBehavior);
            Loaded += OnEditFormLoaded;
        }

        /// <summary>
        /// The form's label, which names its persisted settings.
        /// </summary>
        public string FormName { get; private set; }

        /// <summary>
        /// True once the form's content was built from its XAML.
        /// </summary>
        public bool FormIsInitialized { get; private set; }

        /// <summary>
        /// Builds the form's content from the form's XAML (later, on load, while content loading is delayed).
        /// </summary>
        public void AssignFormContent(IDocumentViewInfo formInfo)
        {
            if (formInfo == null)
            {
                return;
            }

            FormName = formInfo.Label;

            if (DelayLoadingContentOnOpeningView && !IsLoaded)
            {
                _pendingFormInfo = formInfo;
                return;
            }

            BuildContent(formInfo);
        }

        /// <summary>
        /// The form goes into the form cache: its layout is saved.
        /// </summary>
        public void OnFormCached()
        {
            _persistenceBehavior.OnFormCached();
        }

        /// <summary>
        /// The form comes back from the form cache: its layout is read again.
        /// </summary>
        public void OnFormUncached()
        {
            _persistenceBehavior.OnFormUncached();
        }

        public void Dispose()
        {
            Loaded -= OnEditFormLoaded;
            _persistenceBehavior.SaveAndClearAllSettings();
            (Content as IDisposableComponent)?.Dispose();
            Interaction.GetBehaviors(this).Clear();
            Content = null;
            FormIsInitialized = false;
        }

        private void OnEditFormLoaded(object sender, RoutedEventArgs e)
        {
            if (_pendingFormInfo != null)
            {
                IDocumentViewInfo formInfo = _pendingFormInfo;
                _pendingFormInfo = null;
                BuildContent(formInfo);
            }
        }

        private void BuildContent(IDocumentViewInfo formInfo)
        {
            Content = string.IsNullOrWhiteSpace(formInfo.FormXaml) ? null : XamlReader.Parse(formInfo.FormXaml);
            FormIsInitialized = true;
        }
    }
}
