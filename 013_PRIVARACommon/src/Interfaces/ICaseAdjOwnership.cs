/*
 * Declares one adjusted ownership row with its own id, a CaseOwnershipId that also keys
 * ICaseOwnership (which lists these rows), a product id, a label and a type, four double fields
 * and a RecordStatus.
 */
namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the Adjusted Ownership properties
  /// </summary>
  public interface ICaseAdjOwnership
  {
    #region properties
    int CaseAdjOwnershipId { get; set; }

    int CaseOwnershipId { get; set; }

    int CorpProductId { get; set; }

    double Ri { get; set; }

    double Orri { get; set; }

    double Nri { get; set; }

    double Wi { get; set; }

    string ProductLabel { get; set; }

    Product_TypesEnum ProductType { get; set; }

    RecordStatus Status { get; set; }
    #endregion
  }
}
