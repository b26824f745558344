// Stands in for the Infragistics WPF Excel exporter's cancellation info: why an export stopped.
namespace Infragistics.Windows.DataPresenter.ExcelExporter
{
    /// <summary>Why an export was cancelled; Exception is the error that stopped it, if one did.</summary>
    public class RecordExportCancellationInfo
    {
        public RecordExportCancellationInfo(System.Exception exception) { Exception = exception; }
        public System.Exception Exception { get; }
    }
}
