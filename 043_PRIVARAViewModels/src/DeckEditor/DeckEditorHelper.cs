using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels.DeckEditor
{
    public static class DeckEditorHelper
    {
        /// <summary>
        /// Reports a model deck data change.
        /// </summary>
        /// <param name="viewModel">The row model which is changed.</param>
        /// <param name="status">The status of the change.</param>
        public static void ReportModelChange(ModelDeckCl viewModel, RecordStatus status = RecordStatus.Change)
        {
            if (viewModel is null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            // A clone is sent so the engine and listeners do not share the live row model.
            ModelDeckStruc clonedModel = viewModel.ShallowClone();
            clonedModel.ProdStreamId = viewModel.CorpStreamId;
            // Status starts as the row's own dirty state and is overridden only when a non-default
            // status is passed in.
            clonedModel.Status = viewModel.Dirty;
            if (status != RecordStatus.Change)
            {
                clonedModel.Status = status;
            }

            // Inform eco engine of changes.
            if (!ModelDeckCl.IgnoreEditsAction && CaseEco.Instance.InteractiveCase > 0)
            {
                if (!CaseEco.Instance.UpdateModelDeck(new List<IModelDeck>() { clonedModel }))
                {
                    // An engine failure is only logged; the change event still fires.
                    LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
                }
            }
            PhdEventArgs<List<ModelDeckStruc>> e = new PhdEventArgs<List<ModelDeckStruc>>("Updated", new List<ModelDeckStruc>() { clonedModel });
            CurrentCaseCl.Instance.EventMgr.Fire("ModelDeckChanged", viewModel, e);
        }

        /// <summary>
        /// Reports a model deck data change.
        /// </summary>
        /// <param name="viewModels">The collection of row models which are changed.</param>
        /// <param name="status">The status of the change.</param>
        public static void ReportModelChange(ObservableCollection<ProdStreamDeckCl> viewModels, RecordStatus status = RecordStatus.Change)
        {
            if (viewModels is null)
            {
                throw new ArgumentNullException(nameof(viewModels));
            }
            List<IModelDeck> clonedModels = new List<IModelDeck>();

            foreach (ProdStreamDeckCl viewModel in viewModels)
            {
                ModelDeckStruc clonedModel = viewModel.ModelDeck.ShallowClone();

                clonedModel.ProdStreamId = viewModel.CorpStreamId;
                // Unlike the single-row overload, status is not copied from a dirty flag, so with
                // the default the clone keeps the status ShallowClone gave it.
                if (status != RecordStatus.Change)
                {
                    clonedModel.Status = status;
                }
                clonedModels.Add(clonedModel);
            }

            // Inform eco engine of changes.
            if (!ModelDeckCl.IgnoreEditsAction && CaseEco.Instance.InteractiveCase > 0)
            {
                if (!CaseEco.Instance.UpdateModelDeck(clonedModels))
                {
                    LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
                }
            }

            foreach (ProdStreamDeckCl viewModel in viewModels)
            {
                // Every row fires its own event, each carrying the full list of clones.
                PhdEventArgs<List<ModelDeckStruc>> e = new PhdEventArgs<List<ModelDeckStruc>>("Updated", clonedModels);
                CurrentCaseCl.Instance.EventMgr.Fire("ModelDeckChanged", viewModel, e);
            }
        }

        /// <summary>
        /// Reports a model deck data change.
        /// </summary>
        /// <param name="viewModel">The row model which is changed.</param>
        /// <param name="status">The status of the change.</param>
        public static void ReportModelChange(ModelDeckModelsCl viewModel, RecordStatus status = RecordStatus.Change)
        {
            if (viewModel is null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            // Create the clone struct for the model that changed.
            ModelDeckStruc clonedModel = viewModel.ShallowClone();
            if (status != RecordStatus.Change)
            {
                clonedModel.Status = status;
            }

            // Inform eco engine of changes.
            if (CaseEco.Instance.InteractiveCase > 0)
            {
                if (!CaseEco.Instance.UpdateModelDeck(new List<IModelDeck>() { clonedModel }))
                {
                    LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
                }
            }
        }
    }
}
