/*
 * Holds an interest entry's id and description as properties kept in the PhdBaseCl value store.
 */
namespace PRIVARA.ViewModels
{
    public class InterestCl : PhdBaseCl<InterestCl>
    {
        public int InterestId
        {
            get { return GetValue<int>(() => InterestId); }
            set { SetValue(() => InterestId, value); }
        }

        public string Description
        {
            get { return GetValue<string>(() => Description); }
            set { SetValue(() => Description, value); }
        }
    }
}
