/*
 * Groups a qualifier status bar with ribbon, case and forecast product lists in public fields,
 * each null until assigned.
 */
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.GraphProducts;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  public class alternateProjectionsStruc
  {
    public qualifierStatusBarStruc sbStruc;
    public phdBaseListCl<RibbonProduct> ribbonProducts;
    public phdBaseListCl<CaseProductStruc> caseProducts;
    public phdBaseListCl<ForecastProduct> forecaseProducts;
  }
}
