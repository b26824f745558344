using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.Flyout
{
    public class TableSearchViewModel : PhdBaseViewModel
    {
    }
}
