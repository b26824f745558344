using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.Depreciation.Data
{
    public class DepreciationModelsData
    {
    }
}
