/*
 * A plain holder with public fields that ties a case, qualifier, ownership record and product to
 * four interest values stored as doubles.
 */
namespace PRIVARA.GlobalEditor.GridEditor {
    public class OwnershipProduct {
        public int caseId;
        public int qualifierId;
        public int ownershipId;
        public int adjOwnershipId;
        public string productLabel;
        public int productId;
        public double WI;
        public double RI;
        public double NRI;
        public double Roy;
    }
}
