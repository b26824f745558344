#define _ADO_ON
#define _AVOID_LAX
#define _USE_MICROSOFT_OLEDB_DRIVER
#define _USE_LONG
#define _USE_LINES_SUBSELECT
#define _DEADLOCK
#region CLARION Directives

#pragma warning disable 162, 164, 219, 414
// Unreachable code   ,Unused assignment   ,Unused variable   ,Conditional compilation or access issue
#endregion
#region CLARION Namespace Declarations

using System;
using Clarion.RTL;
using Clarion.RTL.Resources;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.WellBore;
using PRIVARA.PhdSql.Tables.Unit;
using PRIVARA.PhdSql.Tables.MaintAcct;
using PRIVARA.PhdSql.Tables.WellBoreHist;
using PRIVARA.PhdSql.Tables.Interface;
using PRIVARA.PhdSql.CreateDal.DBAbsractModel;
using PRIVARA.PhdSql.Tables.EntTbm;
using PRIVARA.PhdSql.Tables.Depn;
using PRIVARA.PhdSql.Tables.ShroutHist;
using PRIVARA.PhdSql.Tables.Ent;
using PRIVARA.PhdSql.Tables.Ent.Temp;
using PRIVARA.PhdSql.Tables.EntGrp.Temp;
using PRIVARA.PhdSql.Tables.EntGrp;
using PRIVARA.PhdSql.Tables.EntMusd;
using PRIVARA.PhdSql.Tables.EntMusd.Temp;
using PRIVARA.PhdSql.Tables.UserDefEval;
using PRIVARA.PhdSql.Tables.UserDefEval.Temp;
using PRIVARA.PhdSql.Tables.UserDefGrp;
using PRIVARA.PhdSql.Tables.UserDefGrp.Temp;
using PRIVARA.PhdSql.Tables.DBHelper;
using PRIVARA.PhdSql.Tables.yearConvert;
using PRIVARA.PhdSql.Tables.gOptions;
using PRIVARA.PhdSql.Tables.gOptionsTbm;
using PRIVARA.PhdSql.Tables.BsUnitHist;
using PRIVARA.PhdSql.Tables.Tby;
using PRIVARA.PhdSql.Tables.OtherTrans;
using PRIVARA.PhdSql.Tables.MonthPerDate;
using PRIVARA.PhdSql.Tables.MonthPerDateTbm;
using PRIVARA.PhdSql.Tables.PlantUnit;
using PRIVARA.PhdSql.Tables.Unit.Temp;
using PRIVARA.PhdSql.Tables.TempTable;
using PRIVARA.PhdSql.Tables.Enty;
using PRIVARA.PhdSql.Tables.EntyTbm;
using PRIVARA.PhdSql.Tables.OpCosts;
using PRIVARA.PhdSql.Tables.TimeSeriesPricing;
using PRIVARA.PhdSql.Tables.TimeSeriesPricingTbm;
using PRIVARA.PhdSql.Tables.Procs;
using PRIVARA.PhdSql.Tables.TestSzShXref;
using Clarion;
using Clarion.Framework;
using Clarion.Framework.TopSpeedSupport;
using Clarion.NetServer;
#endregion

using TransportFactoryCl=PRIVARA.PhdSql.CreateDal.DBAbsractModel.TransportFactoryCl;
using PlanningReserveSumDataQCl=PRIVARA.PhdSql.Tables.Depn.PlanningReserveSumDataQCl;
using EntRevDbaseRecord=PRIVARA.PhdSql.Tables.EntTbm.EntRevDbaseRecordCl;
using EntRevDbaseRecordTypes = PRIVARA.PhdSql.Tables.EntTbm.EntRevDbaseRecordTypesCl;
using ShrProdRecord=PRIVARA.PhdSql.Tables.ShroutHist.ShrProdRecordCl;
using ShrProdRecordTypes = PRIVARA.PhdSql.Tables.ShroutHist.ShrProdRecordTypesCl;
using LogRecord=PRIVARA.PhdSql.Tables.Ent.LogRecordCl;
using LogRecordTypes = PRIVARA.PhdSql.Tables.Ent.LogRecordTypesCl;
using MUSD=PRIVARA.PhdSql.Tables.EntMusd.MUSDCl;
using MUSDTypes = PRIVARA.PhdSql.Tables.EntMusd.MUSDTypesCl;
using Enty=PRIVARA.PhdSql.Tables.Enty.EntyCl;
using EntyTypes = PRIVARA.PhdSql.Tables.Enty.EntyTypesCl;
using OpCosts=PRIVARA.PhdSql.Tables.OpCosts.OpCostsCl;
using MonthsPerDateGrp=PRIVARA.PhdSql.Tables.MonthPerDate.MonthsPerDateGrpCl;
using MonthsPerDateGrpTypes = PRIVARA.PhdSql.Tables.MonthPerDate.MonthsPerDateGrpTypesCl;
using PlantUnit=PRIVARA.PhdSql.Tables.PlantUnit.PlantUnitCl;
using PlantUnitTypes = PRIVARA.PhdSql.Tables.PlantUnit.PlantUnitTypesCl;
using OtherTrans=PRIVARA.PhdSql.Tables.OtherTrans.OtherTransCl;
using OtherTransTypes = PRIVARA.PhdSql.Tables.OtherTrans.OtherTransTypesCl;
using RunTimeTbl=PRIVARA.PhdSql.Tables.Tby.RunTimeTblCl;
using BsUnitRate=PRIVARA.PhdSql.Tables.BsUnitHist.BsUnitRateCl;
using gOptions=PRIVARA.PhdSql.Tables.gOptions.gOptionsCl;
using gOptionsTbm=PRIVARA.PhdSql.Tables.gOptionsTbm.gOptionsTbmCl;
using YearConvert=PRIVARA.PhdSql.Tables.yearConvert.YearConvertCl;
using DBHelper=PRIVARA.PhdSql.Tables.DBHelper.DBHelperCl;
using LBSta=PRIVARA.PhdSql.Tables.MaintAcct.LBStaCl;
using LBStaTypes = PRIVARA.PhdSql.Tables.MaintAcct.LBStaTypesCl;
using MAnnSta=PRIVARA.PhdSql.Tables.MaintAcct.MAnnStaCl;
using MAnnStaTypes = PRIVARA.PhdSql.Tables.MaintAcct.MAnnStaTypesCl;
using SysSta=PRIVARA.PhdSql.Tables.MaintAcct.SysStaCl;
using SysStaTypes = PRIVARA.PhdSql.Tables.MaintAcct.SysStaTypesCl;
using Unit=PRIVARA.PhdSql.Tables.Unit.UnitCl;
using UnitTypes = PRIVARA.PhdSql.Tables.Unit.UnitTypesCl;
using BsUnitHist=PRIVARA.PhdSql.Tables.WellBoreHist.BsUnitHistCl;
using SUFlas=PRIVARA.PhdSql.Tables.WellBoreHist.SUFlasCl;
using SUWtInj=PRIVARA.PhdSql.Tables.WellBoreHist.SUWtInjCl;
using SUFlasTypes = PRIVARA.PhdSql.Tables.WellBoreHist.SUFlasTypesCl;
using SUR=PRIVARA.PhdSql.Tables.WellBoreHist.SURCl;
using SURTypes = PRIVARA.PhdSql.Tables.WellBoreHist.SURTypesCl;
using MonPerDate=PRIVARA.PhdSql.Tables.MonthPerDate.MonPerDateCl;
using MonPerDateTbm = PRIVARA.PhdSql.Tables.MonthPerDateTbm.MonPerDateTbmCl;

namespace loadDataReader
{
    [GlobalClass]
    public class GlobalCom_FileCl
    {
        [ClaOffset(0)]
        [FieldValueType(EFieldValueType.ClaVariable)]
        internal static Com_File __CLA_CVar_Com_File;

        /// <summary>
        /// The static constructor registers the thread start and finish hooks before creating the
        /// file object. Both hooks are empty here, so thread starts and finishes leave the shared
        /// instance as it is.
        /// </summary>
        static GlobalCom_FileCl()
        {
            CThreadSupport.AddOnStartHandler(__OnStartThread);
            CThreadSupport.AddOnFinishHandler(__OnFinishThread);
            __CLA_CVar_Com_File = new Com_File();
        }

        private static void __OnStartThread(object sender, EventArgs args)
        {
        }

        private static void __OnFinishThread(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Empty. Calling it only forces the static constructor to run, which sets up the file
        /// object and hooks before first use.
        /// </summary>
        public static void __InitThreadSupport()
        {
        }
    }
}
