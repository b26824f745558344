namespace PRIVARA.ViewModels
{
    public partial class PhdBaseCl<t>
    {
        /// <summary>
        /// The record seen as its base class; change listeners skip notices named after it.
        /// </summary>
        public PhdBaseCl<t> BaseClass => this;
    }
}
