/*
 * Gives a grid product a settable production day date.
 */
using System;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IPrivaraDataGridProduct
    {
        DateTime ProductionDay { get; set; }
    }
}
