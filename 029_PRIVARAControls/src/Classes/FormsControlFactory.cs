/*
 * Supplies form host controls to the view-model layer, creating a new UcFormHostControl sized by
 * the given default height and width on each call.
 */
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Controls.Classes
{
    public class FormsControlFactory : IFormsControlFactory
    {
        #region IFormsControlFactory Members

        public IFormsControl GetControl(double defaultHeight, double defaultWidth)
        {
            return new Controls.UcFormHostControl(defaultHeight, defaultWidth);
        }

        #endregion
    }
}
