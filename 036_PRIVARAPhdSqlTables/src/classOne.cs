/*
 * Declares classone, an empty public class with no members.
 */
#region clases not used
namespace PRIVARA.PhdSql.Tables
{
  public class classone
  {

  }
}
#endregion
