using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.MergeWizard
{
    public class MergeVM : PhdBaseViewModel
    {
    }
}
