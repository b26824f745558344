/*
 * Tree item that also carries the id of its category and a process function name.
 */
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.GlobalEditor
{
	public class GlobalEditorFieldViewModel : TreeItemViewModel 
    {
        #region Public Properties
        public int CategoryId { get; set; }

        public string ProcessFunction { get; set; }
        #endregion
	}
}
