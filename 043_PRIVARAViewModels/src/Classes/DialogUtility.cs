using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.Classes
{
    public class DialogUtility
    {
    }
}
