/*
 * Chooses the DataTemplate for one ownership record from its ReversionType, so Cum, Date, Initial
 * and Payout records render with different layouts. Each template is found by key through
 * FindResource on the container.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Controls.CaseEdit
{
    public class OwnershipDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;

            // A null or non-FrameworkElement container, or an item that is not a CaseOwnershipCl,
            // gets null.
            if (element == null || !(item is CaseOwnershipCl))
                return null;

            var ownership = (CaseOwnershipCl) item;

            switch (ownership.ReversionType)
            {
                case ReversionTypeEnum.Cum:
                    return element.FindResource("CumTemplate") as DataTemplate;

                case ReversionTypeEnum.Date:
                    return element.FindResource("DateTemplate") as DataTemplate;

                case ReversionTypeEnum.Initial:
                    return element.FindResource("InitialTemplate") as DataTemplate;
                case ReversionTypeEnum.Payout:
                    return element.FindResource("PayoutTemplate")
                        as DataTemplate;
            }
            return null;
        }

    }
}
