using System.Collections.Generic;
using PRIVARA.Merge;
using PRIVARA.PhdSql.Tables.Tbm;
using Xunit;

namespace PHDWin.Tests
{
    public class MergeTests
    {
        [Fact]
        public void PurposeInvestmentComparer_OrdersByCashTemplateThenCategory()
        {
            var rows = new List<CorpPurposeInvestmentStruc>
            {
                new CorpPurposeInvestmentStruc { ModelCashTemplateId = 2, InvestmentCatId = 1 },
                new CorpPurposeInvestmentStruc { ModelCashTemplateId = 1, InvestmentCatId = 7 },
                new CorpPurposeInvestmentStruc { ModelCashTemplateId = 1, InvestmentCatId = 3 },
            };

            rows.Sort(new CorpPurposeInvestmentMergeComparer());

            Assert.Equal(new[] { (1, 3), (1, 7), (2, 1) }, rows.ConvertAll(r => (r.ModelCashTemplateId, r.InvestmentCatId)));
        }
    }
}
