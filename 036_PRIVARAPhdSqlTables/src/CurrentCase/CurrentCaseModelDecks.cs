/*
 * Loads the current case's model decks from query rows and keeps them in a CaseModelDeckList. The
 * caller positions the IPhdAdo reader on a deck row and calls fillWorkStruc, which turns that row
 * into a deck with an empty segment list. ReadDeckSegments then runs a second command on the same
 * connection to load that deck's segments, so setupMars must run first or marsCmd is still null.
 * Clear empties the segments, the deleted list and the decks.
 */
using System;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// CurrentCaseModelDeck class, contains a list of current case ModelDecks
  /// </summary>
  public class CurrentCaseModelDecks
  {
    private IDbCommand marsCmd;
    private IDataReader marsReader;
    /// <summary>
    /// Backing list for CCModelDeckList, created once in the constructor, so Clear empties it
    /// rather than replacing it.
    /// </summary>
    internal CaseModelDeckList ccModelDeckList;

    private IPhdAdo ado;

    /// <summary>
    /// Property to return list of ModelDecks for current case
    /// </summary>
    public phdBaseListCl<ccModelDeckStruc> CCModelDeckList
    {
      get { return this.ccModelDeckList; }
    }
    private StringBuilder IdInClause = new StringBuilder();

    internal SequenceGenerator caseProductStreamSg = new SequenceGenerator(-1, -1);
    internal CurrentCaseModelDecks(IPhdAdo ado)
    {
      this.ado = ado;
      if (this.ccModelDeckList == null)
      {
        this.ccModelDeckList = new CaseModelDeckList();
      }
    }


    /// <summary>
    /// Clears the model decks, their segments and the deleted list
    /// </summary>
    public void Clear()
    {
      // Segments are cleared first, because once the deck list is cleared the decks holding them
      // can no longer be reached from here.
      for (int ndx = 0; ndx < this.ccModelDeckList.Count; ++ndx)
      {
        this.ccModelDeckList[ndx].modelDeckSegments.Clear();
      }
      this.ccModelDeckList.DeletedList.Clear();

      this.ccModelDeckList.Clear();
    }

    internal void setupMars()
    {
      marsCmd = ado.MarsCmd() ;
      marsCmd.Connection = ado.getConnection();

      marsCmd.CommandText = "select mds.ModelDeckSegmentId, mds.ModelDeckId,\r\n" +
                  "            mds.Sequence, mds.Length, mds.SegmentValue\r\n" +
                   "     from Model.DeckSegment mds\r\n" +
                   "     where (mds.ModelDeckId = @inModelDeckId);";

      marsCmd.CommandType = CommandType.Text;
    }

    internal ccModelDeckStruc fillWorkStruc(bool loadFull)
    {
      ccModelDeckStruc lStruc = new ccModelDeckStruc();

      // Columns 0 to 9 must come in this order from the caller's query; the setters of
      // ccModelDeckStruc mark the deck Dirty as values change.
      lStruc.ModelDeckId = this.ado.GetInt32(0);
      lStruc.CorpDeckTypesId = this.ado.GetInt32(1);
      lStruc.IsPublished = this.ado.GetBoolean(2);
      lStruc.Label = this.ado.GetString(3).Trim();
      lStruc.CorpProductId = this.ado.GetInt32(4);
      lStruc.Sequence = this.ado.GetInt32(5);
      lStruc.Action = this.ado.GetInt32(6);
      lStruc.StartDate = this.ado.GetDateTime(7);
      lStruc.CapValue = this.ado.GetDouble(8);
      lStruc.QualiferTypeLabel = this.ado.GetString(9).Trim();

      // Only a full load reads columns 10 to 12; otherwise the three link ids get the failure
      // code, so a query with ten columns still works.
      if (loadFull)
      {
        lStruc.ProdStreamDeckId = this.ado.GetInt32(10);
        lStruc.CorpQualifierId = this.ado.GetInt32(11);
        lStruc.CaseProductStreamId = this.ado.GetInt32(12);
      }
      else
      {
        lStruc.ProdStreamDeckId = (int)OpdCode.Failure;
        lStruc.CorpQualifierId = (int)OpdCode.Failure;
        lStruc.CaseProductStreamId = (int)OpdCode.Failure;
      }
      lStruc.Status = RecordStatus.Clean;
      // The fresh segment list gives ReadDeckSegments and ccModelDeckStruc.Clear a non-null list
      // to work on.
      lStruc.modelDeckSegments = new phdBaseListCl<ccModelDeckSegmentStruc>();
      return lStruc;
    }

    internal void ReadDeckSegments(ref ccModelDeckStruc mDeck)
    {
      // Sets the single deck id parameter, then adds every segment row of that deck to its list;
      // the reader is closed so the command can run again for the next deck.
      MarsParameters(mDeck.ModelDeckId);
      this.marsReader = this.marsCmd.ExecuteReader();
      while (this.marsReader.Read())
      {
        ccModelDeckSegmentStruc lStruc = fillSegmentStruc();
        mDeck.modelDeckSegments.Add(lStruc);
      }
      this.marsReader.Close();
    }

    private ccModelDeckSegmentStruc fillSegmentStruc()
    {
      ccModelDeckSegmentStruc lStruc = new ccModelDeckSegmentStruc()
      {
         ModelDeckSegmentId  = this.marsReader.GetInt32(0),
         ModelDeckId = this.marsReader.GetInt32(1),
         Sequence  = this.marsReader.GetInt32(2),
         Length = this.marsReader.GetInt32(3),
         SegmentaValue  = this.marsReader.GetDouble(4)
      };

      return lStruc;
    }

    private void MarsParameters(int mdId)
    {
      // Clearing first keeps exactly one parameter on the reused command; the name must match
      // @inModelDeckId in the text set by setupMars.
      this.marsCmd.Parameters.Clear();
      IDataParameter inParam = this.marsCmd.CreateParameter();
      inParam.ParameterName = "@inModelDeckId";
      inParam.Value = mdId;
      inParam.Direction = ParameterDirection.Input;
      inParam.DbType = System.Data.DbType.Int32;
      this.marsCmd.Parameters.Add(inParam);
    }

    /// <summary>
    /// WriteModels, not implemented
    /// </summary>
    public void WriteModels()
    {

    }
  }
}
