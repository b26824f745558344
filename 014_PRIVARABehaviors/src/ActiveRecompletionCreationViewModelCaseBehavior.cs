/*
 * Supplies the case id that ActiveCaseBehavior compares for RecompletionCreationViewModel rows,
 * taken straight from CaseId, or -1 for a null item.
 */
namespace PRIVARA.Behaviors
{
    using PRIVARA.ViewModels.IncRec;

    public class ActiveRecompletionCreationViewModelCaseBehavior : ActiveCaseBehavior<RecompletionCreationViewModel>
    {
        protected override int GetCaseId(RecompletionCreationViewModel dataItem)
        {
            if (dataItem == null)
            {
                return -1;
            }

            return dataItem.CaseId;
        }
    }
}
