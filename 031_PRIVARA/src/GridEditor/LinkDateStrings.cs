using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;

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
    /// The text form of a link date, as the grid editor shows and reads it: a hard date is its
    /// date (M/d/yyyy); any other link is its type label followed, after a colon, by the parts that
    /// are not zero, e.g. "Other Case Start: case 12, offset 2".
    /// </summary>
    public static class LinkDateStrings
    {
        private static readonly CultureInfo dateCulture = new CultureInfo("en-us");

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

        public static string LdToString(CorpLinkDateStruc ld)
        {
            if (ld.LinkType == Link_DatesEnum.Link_Hard)
            {
                return ld.LinkDate.ToString("d", dateCulture);
            }
            LdStringCl type = LinkDateLabels.FirstOrDefault(l => l.LinkType == ld.LinkType);
            if (type == null)
            {
                return string.Empty;
            }

            List<string> parts = new List<string>();
            if (ld.CaseCaseId != 0) parts.Add("case " + ld.CaseCaseId.ToString());
            if (ld.ProductId != 0) parts.Add("product " + ld.ProductId.ToString());
            if (ld.Offset != 0) parts.Add("offset " + ld.Offset.ToString());
            if (ld.LinkSegment != 0) parts.Add("segment " + ld.LinkSegment.ToString());
            if (ld.CumVal != 0.0) parts.Add("cum " + ld.CumVal.ToString(CultureInfo.InvariantCulture));

            StringBuilder sb = new StringBuilder(type.ldLabel);
            if (parts.Count > 0)
            {
                sb.Append(": " + string.Join(", ", parts));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the text written by LdToString. Text that is neither a date nor starts with a type
        /// label gives a link date of type None. The text alone decides the result; the flags only
        /// say which kind of column (ownership, start date) the caller reads.
        /// </summary>
        public static CorpLinkDateStruc StringToLd(string text, bool ownership, bool isStartDate)
        {
            CorpLinkDateStruc ld = new CorpLinkDateStruc();
            if (string.IsNullOrWhiteSpace(text))
            {
                return ld;
            }
            text = text.Trim();
            if (DateTime.TryParse(text, dateCulture, DateTimeStyles.None, out DateTime date))
            {
                ld.LinkType = Link_DatesEnum.Link_Hard;
                ld.LinkDate = date;
                return ld;
            }

            int colon = text.IndexOf(':');
            string label = (colon < 0 ? text : text.Substring(0, colon)).Trim();
            LdStringCl type = LinkDateLabels.FirstOrDefault(l => string.Equals(l.ldLabel, label, StringComparison.OrdinalIgnoreCase));
            if (type == null)
            {
                return ld;
            }
            ld.LinkType = type.LinkType;
            if (colon < 0)
            {
                return ld;
            }

            foreach (string part in text.Substring(colon + 1).Split(','))
            {
                string[] nameValue = part.Trim().Split(' ');
                if (nameValue.Length != 2)
                {
                    continue;
                }
                int.TryParse(nameValue[1], out int value);
                switch (nameValue[0].ToLower())
                {
                    case "case":
                        ld.CaseCaseId = value;
                        break;
                    case "product":
                        ld.ProductId = value;
                        break;
                    case "offset":
                        ld.Offset = value;
                        break;
                    case "segment":
                        ld.LinkSegment = value;
                        break;
                    case "cum":
                        double.TryParse(nameValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double cum);
                        ld.CumVal = cum;
                        break;
                }
            }
            return ld;
        }
    }
}
