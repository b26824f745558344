using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.Depreciation
{
    public class ReportCategoryViewModel : PhdBaseViewModel
    {
    }
}
