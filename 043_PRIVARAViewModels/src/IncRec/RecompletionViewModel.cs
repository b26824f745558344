/*
 * Exposes a DataRow's Offset column as an int property, reading and writing through the base class
 * row accessors.
 */
using System.Data;
namespace PRIVARA.ViewModels.IncRec
{
    public class RecompletionViewModel : IncRecDataRowViewModel
    {
        public RecompletionViewModel(DataRow row) : base(row) { }
        public const string OffsetPropertyName = "Offset";
        public int Offset
        {
            get => GetRowValue<int>(OffsetPropertyName);
            set
            {
                // Unchanged values return early, so no notification is raised.
                if (GetRowValue<int>(OffsetPropertyName) == value)
                    return;

                SetRowValue(OffsetPropertyName, value);
                OnPropertyChanged(OffsetPropertyName);
            }
        }
    }
}
