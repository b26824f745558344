namespace PRIVARA.ViewModels
{
    /// <summary>
    /// A form in the forms tree; Model holds its ViewFormsCl.
    /// </summary>
    public class FormnodeViewModel : TreenodeViewModel
    {
        public override bool IsInFavList
        {
            get { return IsFav; }
            set { IsFav = value; }
        }
    }
}
