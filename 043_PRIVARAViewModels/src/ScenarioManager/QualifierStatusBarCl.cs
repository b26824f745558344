using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.ScenarioManager
{
    public class QualifierStatusBarCl : PhdBaseViewModel
    {
    }
}
