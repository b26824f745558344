using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// List of ccModelDeckStruc. Holds the Case Model Decks for the current Phd session
  /// </summary>
  public class CaseModelDeckList : phdBaseListCl<ccModelDeckStruc>
  {
    private SequenceGenerator sg = new SequenceGenerator(-1, -1);
    /// <summary>
    /// Add
    /// </summary>
    /// <param name="struc"></param>
    public void Add(ccModelDeckStruc struc)
    {
      // Every deck added here is marked Dirty, including ones just read from the database.
      struc.Dirty = true;
      // A positive id is kept; only unsaved decks get a negative temporary id.
      if (struc.ModelDeckId <= 0)
      {
        struc.ModelDeckId = sg.NextValue;
      }
      base.Add(struc);
    }

  }
}
