namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The corporate reserve category list shared by the editors and the converters; loaded on first
    /// use.
    /// </summary>
    public class CorpRsvCategoryViewModel : PhdBaseViewModel<CorpRsvCategoryCl>
    {
        private static CorpRsvCategoryViewModel _instance;

        public static CorpRsvCategoryViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CorpRsvCategoryViewModel();
                    _instance.Load();
                }
                return _instance;
            }
        }

        public CorpRsvCategoryViewModel()
        {
            WorkStruct = new CorpRsvCategoryCl();
        }

        /// <summary>
        /// Drops the shared list, for example when another database is opened, so the next use
        /// reads it again.
        /// </summary>
        public static void Clear()
        {
            _instance?.Dispose();
            _instance = null;
        }
    }
}
