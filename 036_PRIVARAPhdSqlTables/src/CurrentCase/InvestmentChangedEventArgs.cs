using System;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Delegate used as event handler when a model is changed
    /// </summary>
    /// <param name="sender">Origin of the event</param>
    /// <param name="args">Arguments of change</param>
    public delegate void InvestmentChanged(object sender, PhdDbEventArgs<CaseInvestmentStruc> args);
}
