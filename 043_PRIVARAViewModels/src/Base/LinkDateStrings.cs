using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Evaluation
{
    /// <summary>
    /// A link date type with the text shown for it.
    /// </summary>
    public class LdStringCl
    {
        public Link_DatesEnum LinkType { get; set; }

        public string abbr { get; set; }

        public string ldLabel { get; set; }

        public override string ToString()
        {
            return ldLabel;
        }
    }

    /// <summary>
    /// The texts of the link date types, in the order of their values.
    /// </summary>
    public static class LinkDateStrings
    {
        public static List<LdStringCl> LinkDateLabels { get; } = new List<LdStringCl>
        {
            Label(Link_DatesEnum.Link_Hard, "Hard Date"),
            Label(Link_DatesEnum.Link_Start, "Corp Projection Start Date"),
            Label(Link_DatesEnum.Link_Sop, "Other Case Product Start"),
            Label(Link_DatesEnum.Link_Eop, "Total Economic Life"),
            Label(Link_DatesEnum.Link_Ecl, "Other Case Start"),
            Label(Link_DatesEnum.Link_EndProj, "Ownership Start Date"),
            Label(Link_DatesEnum.Link_Seg, "Max EUR"),
            Label(Link_DatesEnum.Link_Declseg, "Max 20 Year Impulse"),
            Label(Link_DatesEnum.Link_Cum, "YI"),
            Label(Link_DatesEnum.Link_FProd, "End Use Expense"),
            Label(Link_DatesEnum.Link_Proj, "Project Start Date")
        };

        private static LdStringCl Label(Link_DatesEnum type, string text)
        {
            return new LdStringCl { LinkType = type, abbr = text, ldLabel = text };
        }
    }
}
