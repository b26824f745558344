/*
 * Declares a single getter-only Label string, so implementers need not allow it to be set.
 */
namespace PRIVARA.Common.Interfaces
{
  public interface IIntegration
  {
    #region properties
    string Label { get;}
    #endregion
  }
}
