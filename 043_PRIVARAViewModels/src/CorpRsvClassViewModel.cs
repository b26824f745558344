namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The corporate reserve class list shared by the editors and the converters; loaded on first
    /// use.
    /// </summary>
    public class CorpRsvClassViewModel : PhdBaseViewModel<CorpRsvClassCl>
    {
        private static CorpRsvClassViewModel _instance;

        public static CorpRsvClassViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CorpRsvClassViewModel();
                    _instance.Load();
                }
                return _instance;
            }
        }

        public CorpRsvClassViewModel()
        {
            WorkStruct = new CorpRsvClassCl();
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
