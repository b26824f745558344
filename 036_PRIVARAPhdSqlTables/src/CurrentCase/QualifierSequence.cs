/*
 * Pairs a sequence number with a qualifier id in two public fields.
 */
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  public class QualifierSequence
  {
    public int sequence;
    public int qualifierId;
    public QualifierSequence(int seq, int qualId)
    {
      sequence = seq;
      qualifierId = qualId;
    }
  }
}
