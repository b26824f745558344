/*
 * Defines a label tree. A classification label holds a list of category labels, each of which
 * holds a list of subcategory labels. Every node carries a label and a sort number that can be set
 * only inside this assembly.
 */
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.Corp {
    public class PRMSLabel {
        public int sortOrderNumber { get; internal set; }
        public string label { get; set; }

        public PRMSLabel() {

        }
    }

    public class subcategoryLabel {

        public int sortOrderNumber { get; internal set; }
        public string label { get; set; }
        public subcategoryLabel() {

        }
    }
    public class categoryLabel {
        /// <summary>
        /// Nothing here creates the list, so it stays null until a caller assigns one. The
        /// categories list on ClassificationLabels works the same way.
        /// </summary>
        public List<subcategoryLabel> subcategories;
        public int sortOrderNumber { get; internal set; }
        public string label { get; set; }

        public categoryLabel () {
        
        }
    }

    public class ClassificationLabels {
        public List<categoryLabel> categories;
        public int sortOrderNumber { get; internal set; }
        public string label { get; set; }

        public ClassificationLabels() {

        }
    }

}
