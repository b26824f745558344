/*
 * Central singleton for form persistence records. It creates container, control and setting
 * records marked for insertion, and loads containers by view, form and sort id. A container is
 * written back only when it or any of its controls or settings is not Clean, after which every
 * status flag in its tree is reset to Clean. It also listens for the "Form_Delete" event and
 * removes the deleted form's stored container for the current view. Database access goes through a
 * PersistenceContainersClass created on first use.
 */
using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.ViewModels;
using PersistenceContainersClass = PRIVARA.PhdSql.Tables.Users.PersistenceContainersClass;
using PersistenceContainersStruc = PRIVARA.PhdSql.Tables.Users.PersistenceContainersStruc;
using PersistenceControlsStruc = PRIVARA.PhdSql.Tables.Users.PersistenceControlsStruc;
using PersistenceSettingsStruc = PRIVARA.PhdSql.Tables.Users.PersistenceSettingsStruc;

namespace PRIVARA.Controls.Persistence
{
    public class PersistenceService
    {
        private static PersistenceService _instance;
        private PersistenceContainersClass _dataHelper;

        private readonly Action<object, PhdEventArgs<string>> _onDeletingForm;
        private readonly localEventCl _lclEvent;

        public static PersistenceService Instance => _instance ?? (_instance = new PersistenceService());

        private PersistenceService()
        {
            // The local event object and the handler are created once with the singleton, so the
            // "Form_Delete" registration lasts as long as the instance.
            _lclEvent = new localEventCl();

            _onDeletingForm = OnDeletingForm;

            _lclEvent.addEventItem("Form_Delete", _onDeletingForm);
        }

        private PersistenceContainersClass DataHelper => _dataHelper ?? (_dataHelper = new PersistenceContainersClass());

        private void OnDeletingForm(object sender, PhdEventArgs<string> ea)
        {
            // Event data that is not a ViewFormsCl, forms without a label and forms flagged
            // DoNotDelete are left alone.
            ViewFormsCl form = ea.Data as ViewFormsCl;

            if (form == null || string.IsNullOrEmpty(form.Label) || form.DoNotDelete)
            {
                return;
            }

            // The form id is the label with spaces replaced by underscores, e.g. "Sales Report"
            // becomes "Sales_Report".
            string formId = form.Label.Replace(' ', '_');

            DataHelper.deleteContainer(CurrentUserClass.Instance.CurrentViewId, formId);
        }

        public PersistenceContainersStruc LoadContainer(int viewId, string formId, int sortId)
        {
            if (string.IsNullOrWhiteSpace(formId))
            {
                return null;
            }

            PersistenceContainersStruc container = null;

            // A positive sortId queries with both that sort id and -1; otherwise a positive viewId
            // queries by view alone; with neither, null is returned.
            if (sortId > 0)
            {
                container = DataHelper.getContainer(viewId, formId, new[] { sortId, -1 });
            }
            else if (viewId > 0)
            {
                container = DataHelper.getContainer(viewId, formId);
            }

            return container;
        }

        public void SaveContainer(PersistenceContainersStruc container, int sortId)
        {
            if (container == null)
            {
                return;
            }

            // Unchanged containers are neither written nor reset. The database write happens only
            // for a positive sortId, while the flags are cleared in either case.
            if (HasContainerChanged(container))
            {
                if (sortId > 0)
                {
                    DataHelper.setContainer(container);
                }

                ResetContainerStatus(container);
            }
        }

        /// <summary>
        /// A container not marked Clean counts as changed at once; a Clean one counts as changed if
        /// any control, or any setting of any control, is not Clean.
        /// </summary>
        private bool HasContainerChanged(PersistenceContainersStruc container)
        {
            if (container.Status == RecordStatus.Clean)
            {
                if (container.PersistenceControlsList.Any(pc => pc.Status != RecordStatus.Clean))
                {
                    return true;
                }

                if (container.PersistenceControlsList.Any(pc => pc.PersistenceSettingsList.Any(s => s.Status != RecordStatus.Clean)))
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        private void ResetContainerStatus(PersistenceContainersStruc container)
        {
            container.Status = RecordStatus.Clean;

            container.PersistenceControlsList.ForEach(pc =>
            {
                pc.Status = RecordStatus.Clean;

                pc.PersistenceSettingsList.ForEach(s =>
                {
                    s.Status = RecordStatus.Clean;
                });
            });
        }

        public PersistenceContainersStruc CreateContainer(int viewId, string formId)
        {
            if (string.IsNullOrWhiteSpace(formId))
            {
                // An empty or whitespace-only id throws here, while LoadContainer returns null for
                // the same input.
                throw new ArgumentNullException(nameof(formId));
            }

            return new PersistenceContainersStruc()
            {
                ViewId = viewId,
                FormId = formId,
                Status = RecordStatus.Insert,
            };
        }

        /// <summary>
        /// New records start with Status Insert, so HasContainerChanged treats a container holding
        /// them as changed.
        /// </summary>
        public PersistenceControlsStruc CreateControlsStruc(int viewId, string formId, string controlName, string controlMap, int sortId)
        {
            return new PersistenceControlsStruc()
            {
                ViewId = viewId,
                FormId = formId,
                ControlMap = controlMap,
                ControlType = controlName,
                SortId = sortId,
                Status = RecordStatus.Insert,
            };
        }

        public PersistenceSettingsStruc CreateSettingsStruc(string propertyInfo, string propertyValue, string providerType)
        {
            return new PersistenceSettingsStruc()
            {
                PropertyInfo = propertyInfo,
                Value = propertyValue,
                ProviderType = providerType,
                Status = RecordStatus.Insert,
            };
        }

        public void DeleteByFormId(string formId)
        {
            DataHelper.DeleteByFormId(formId);
        }

        private class PersistenceContainer
        {
            public PersistenceContainer(PersistenceContainersStruc container, int sortId)
            {
                Container = container;
                SortId = sortId;
            }

            public PersistenceContainersStruc Container { get; }
            public int SortId { get; }
        }
    }
}
