/*
 * Holds one group economics option, a byte value with its label.
 */
using System;
namespace PRIVARA.PhdSql.Tables
{
  public class GroupEcoOptionsStruc
  {
    // normalizeOnList 
    // beginNormalizationList 
    public byte EnumValue { get; internal set; }
    public String Label { get; internal set; }
  }
}
