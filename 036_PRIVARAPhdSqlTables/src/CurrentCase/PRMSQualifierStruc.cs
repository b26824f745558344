/*
 * Holds one qualifier as three levels, classification, category and subcategory, each with a text
 * and an integer id.
 */
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class PRMSQualifierStruc
    {
        public string classification { get; set; }
        public int classificationId {get; set;}
        public string category { get; set; }
        public int categoryId {get; set;}
        public string subcategory { get; set; }
        public int subcategoryId {get; set;}

        public PRMSQualifierStruc() { }
    }
}
