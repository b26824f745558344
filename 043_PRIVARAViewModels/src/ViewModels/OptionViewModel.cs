namespace PRIVARA.ViewModels.ViewModels
{
    /// <summary>
    /// One choice of a list: its id, the text shown, and a description.
    /// </summary>
    public class OptionViewModel : PhdBaseViewModel
    {
        public int Value { get; set; }

        public string Text { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The hot keys that pick this choice, as shown beside it.
        /// </summary>
        public string HotKey { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
