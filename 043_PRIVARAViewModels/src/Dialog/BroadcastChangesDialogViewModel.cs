using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.Dialog
{
    public class BroadcastChangesDialogViewModel : DialogViewModel
    {
    }
}
