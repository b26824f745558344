/*
 * Supplies the case id that ActiveCaseBehavior compares for IncrementalCreationViewModel rows,
 * taken straight from CaseId, or -1 for a null item.
 */
namespace PRIVARA.Behaviors
{
    using PRIVARA.ViewModels.IncRec;

    public class ActiveIncrementalCreationViewModelCaseBehavior : ActiveCaseBehavior<IncrementalCreationViewModel>
    {
        protected override int GetCaseId(IncrementalCreationViewModel dataItem)
        {
            if (dataItem == null)
            {
                return -1;
            }

            return dataItem.CaseId;
        }
    }
}
