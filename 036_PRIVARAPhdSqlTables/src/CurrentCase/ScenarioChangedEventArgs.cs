using System;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Delegate used as event handler when a model is changed
    /// </summary>
    /// <param name="sender">Origin of the event</param>
    /// <param name="args">Arguments of change</param>
    public delegate void ScenarioChanged(object sender, PhdDbEventArgs<CaseScenarioStruc> args);

    /// <summary>
    ///  Type of action associated with data that has changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="data"></param>
    public delegate void ScenarioWasChanged(object sender, PhdEventArgs<int> data);
}
