/*
 * A WPF element can implement this interface with its inherited IsHitTestVisible property.
 */
namespace PRIVARA.Common.Interfaces
{
  public interface IDisableButton
  {
    #region  Properties
    bool IsHitTestVisible { get; set; }
    #endregion
  };
}
