/*
 * Turns imported link and value descriptions into database rows through stored procedures on the
 * shared iAdo helper, and creates balance pools. GetLinkDateWP loads lease data into the global
 * lsedata record, turns a keyword plus a link value into a link type, offset, product, segment and
 * cumulative value, and stores them with dbo.import_CorpLinkDate. SetSingleModVal asks GetLinkDate
 * for a start link, inserts a model deck with dbo.import_ModelDeckOne and adds one segment holding
 * the value; SetSingleModValStat stores its value as the cap instead. SetStatVar builds a label,
 * calls SetSingleModVal and, for level 1, inserts a global static variable row pointing at the new
 * deck. SetBalancePool finds or creates a pool by label and records it in the global poolq queue,
 * which later calls check before doing any database work.
 */
#pragma warning disable 219
namespace loadDataReader {
using System.Text.RegularExpressions;
using Clarion;
using EcoIface;
using PRIVARA.Common;
public partial class ImportPhdTpsBaseCl
{
	/// <summary>
	/// Returns the retv output of dbo.import_CorpLinkDate, or 0 when the call throws. The keyword
	/// in strdate picks the link kind, and a non-positive inlink can replace that keyword.
	/// </summary>
	[NonProcAttribute()]
	public int GetLinkDateWP( long lseid, long inlink, double linkoffset ,ClaString strdate , int inprod )
	{
		// apos starts as a copy of this value and is rewritten below when inlink holds a code, so
		// the caller's string is never changed.
		ClaString lstrdate = new ClaString(strdate);				//_VariableInitializers
		int retVal = 0;
		int linkType = 0;
		int offset = 0;
		int productId = 0;
		int linkSegment = 0;
		double cumVal = 0;
		int ecl = 0;
		int caseCaseId = 0;
		System.DateTime hardDate;
		long linkVal = 0;
		ClaString apos = new ClaString();
		int usemaj = 0;
		int useseg1 = 0;
		int prodid = 0;
		// Paired with the closing LogTimeCum call just before the return; the try block keeps
		// database errors from skipping it.
		LogTimeCum("LinkDate",true);
		prodid = 0;

		linkVal = inlink;
		apos.AssignString(lstrdate);

		//---------- if we have a Lse, use it determine ProductId for Lpv------------------
		GetLseData( lseid );

		// For lpv, usemaj is the lease's MajorPhase and useseg1 is the other of 1 and 2:
		// MajorPhase 1 gives 2, anything else gives 1. Other keywords get the fixed codes below.
		if ( RTLSupport.StringEqual(RTLProcs.CLIP((string)apos), "lpv"))
		{
			usemaj = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase;
			if ( usemaj == 1 )
			{
				useseg1 = 2;
			}
			else
			{
				useseg1 = 1;
			}
		}
		else
		{
			usemaj = 10006;
			useseg1 = 10005;
		}

		// A positive inprod is mapped through GetCorpProdId; -1 picks the product opposite the
		// major phase, and -2 picks the major phase itself.
		if ( inprod > 0 )
		{
			prodid = GetCorpProdId( inprod );
		}


		if ( inprod == -1 )
		{
			if ( GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase == 1 )
			{
				prodid = 2;
			}
			else
			{
				prodid = 1;
			}
		}
		if ( inprod == -2 )
		{
			prodid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.MajorPhase;
		}

		// Only with lpv or mpv does a non-positive link value act as a code that swaps the keyword
		// and sometimes the product. Example: lpv, linkVal -3, MajorPhase 1 gives Seg1 with prodid
		// 2. Values below -8 leave apos unchanged.
		if ( linkVal <= 0 )
		{
			if ( RTLSupport.StringEqual( (string)apos, "lpv" ) || RTLSupport.StringEqual( (string)apos, "mpv" ) )
			{
				switch ( linkVal )
				{
				case 0:
				case -1:
					apos.AssignString( "AsOf");
     
					break;

				case -2:
					apos.AssignString( "MajSeg1");
					prodid = usemaj;
     
					break;

				case -3:
					apos.AssignString( "Seg1");
					prodid = useseg1;
     
					break;

				case -4:
					apos.AssignString( "Seg1");
					// Called even when inprod is 0 or negative.
					prodid = GetCorpProdId( inprod );
     
					break;

				case -5:
					apos.AssignString( "DeclSeg1");
					prodid = usemaj;
     
					break;

				case -6:
					apos.AssignString( "FirstProd");
					break;

				case -7:
					apos.AssignString( "AsOf");
					break;

				case -8:
					apos.AssignString( "FirstProd");
     
					break;
				}
			}
		}

		// Fallback order when no product is set yet: map inprod, else treat a linkVal of 1 to 200
		// as a product code when inprod is 0, else use usemaj. Example: inprod 0, linkVal 57,
		// keyword Seg2 gives GetCorpProdId(57).
		if ( inprod > 0 && prodid <= 0 )
		{
			prodid = GetCorpProdId( inprod );
		}

		if ( inprod == 0 && prodid <= 0 && linkVal > 0 && linkVal < 201 )
		{
			prodid = GetCorpProdId( (System.Int32) linkVal );
		}

		if ( prodid <= 0 )
		{
			prodid = usemaj;
		}

		ecl = 0;
		// Sent as inHardDate whenever no hard date is decoded below.
		hardDate = new System.DateTime(1799,12,31);

		// Keywords are matched after trailing spaces are clipped. Offsets are cast from double to
		// int, so 2.7 becomes 2 and -2.7 becomes -2. An mpv keyword that no code above rewrote
		// reaches the default branch.
		switch ( RTLProcs.CLIP((string)apos) )
		{
		case "None":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Hard;
			offset = 0;
			productId = 0;
			linkSegment = 0;
			cumVal = 0;
			// linkVal is read as a Clarion date serial only when it lies strictly between 1 Jan
			// 1900 and 1 Jan 2200; otherwise hardDate keeps its default.
			if ( linkVal > RTLProcs.DATE(1, 1, 1900) && linkVal < RTLProcs.DATE(1, 1, 2200) )
			{
				hardDate = new System.DateTime(RTLProcs.YEAR((System.Int32) linkVal), RTLProcs.MONTH((System.Int32) linkVal), RTLProcs.DAY((System.Int32) linkVal));
			}
     
			break;

		case "":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Hard;
			offset = 0;
			productId = 0;
			linkSegment = 0;
			cumVal = 0;
			if ( linkVal > RTLProcs.DATE(1, 1, 1900) && linkVal < RTLProcs.DATE(1, 1, 2200) )
			{
				hardDate = new System.DateTime(RTLProcs.YEAR((System.Int32) linkVal), RTLProcs.MONTH((System.Int32) linkVal), RTLProcs.DAY((System.Int32) linkVal));
			}
     
			break;

		case "lpv":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Hard;
			offset = 0;
			productId = 0;
			linkSegment = 0;
			cumVal = 0;
			if ( linkVal > RTLProcs.DATE(1, 1, 1900) && linkVal < RTLProcs.DATE(1, 1, 2200) )
			{
				hardDate = new System.DateTime(RTLProcs.YEAR((System.Int32) linkVal), RTLProcs.MONTH((System.Int32) linkVal), RTLProcs.DAY((System.Int32) linkVal));
			}
     
			break;

		case "StartHist":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Sop;
			offset = (System.Int32) linkoffset;
			productId = 0;
			linkSegment = 0;
			cumVal = 0;
			break;

		case "EndHist":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Eop;
			offset = (System.Int32) linkoffset;
			// End of history uses usemaj, not the resolved prodid.
			productId = usemaj;
			linkSegment = 0;
			cumVal = 0;
			break;

		case "AsOf":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Start;
			offset = (System.Int32) linkoffset;
			productId = 0;
			linkSegment = 0;
			cumVal = 0;
			break;

		case "Seg1":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Seg;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 0;
			cumVal = 0;
			break;

		case "Seg2":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Seg;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 1;
			cumVal = 0;
			break;

		case "Seg3":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Seg;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 2;
			cumVal = 0;
			break;

		case "Seg4":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Seg;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 3;
			cumVal = 0;
			break;

		case "Seg5":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Seg;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 4;
			cumVal = 0;
			break;

		case "EndPrj":
     
			linkType = (System.Int32) Link_DatesEnum.Link_EndProj;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 0;
			cumVal = 0;
			break;

		case "Cum":
     
			// linkoffset is the cumulative value here, so offset stays 0.
			linkType = (System.Int32) Link_DatesEnum.Link_Cum;
			offset = 0;
			productId = prodid;
			linkSegment = 0;
			cumVal = (System.Double) linkoffset;
			break;

		case "Ecl":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Ecl;
			offset = (System.Int32) linkoffset;
			productId = usemaj;
			linkSegment = 0;
			cumVal = 0;
			// For Ecl and MajSeg1, linkVal is kept as a lease id and used after the switch to look
			// up a case.
			ecl = (System.Int32) linkVal;
			break;

		case "MajSeg1":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Seg;
			offset = (System.Int32) linkoffset;
			productId = usemaj;
			linkSegment = 0;
			cumVal = 0;
			ecl = (System.Int32) linkVal;
			break;

		case "DeclSeg1":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Declseg;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 0;
			cumVal = 0;
			break;

		case "DeclSeg2":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Declseg;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 1;
			cumVal = 0;
			break;

		case "DeclSeg3":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Declseg;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 2;
			cumVal = 0;
			break;

		case "DeclSeg4":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Declseg;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 3;
			cumVal = 0;
			break;

		case "DeclSeg5":
     
			linkType = (System.Int32) Link_DatesEnum.Link_Declseg;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 4;
			cumVal = 0;
			break;

		case "FirstProd":
     
			linkType = (System.Int32) Link_DatesEnum.Link_FProd;
			offset = (System.Int32) linkoffset;
			productId = prodid;
			linkSegment = 0;
			cumVal = 0;
			break;

		default:
     
			// Only linkType is reset; the other fields keep their starting zeros and hardDate
			// keeps its default.
			linkType = 0;
     
			break;
		}

		retVal = 0;

		caseCaseId = 0;

		// Reloads lsedata for the ecl lease, so the shared record holds that lease afterwards.
		// caseCaseId is taken only when GetLseData returns false; otherwise it stays 0.
		if ( ecl > 0 )
		{
			if ( !GetLseData( ecl ) )
			{
				caseCaseId = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
			}
		}

		try
		{
			// Parameters are cleared first because iAdo is shared by every procedure call in this
			// class. The count passed to ExecuteNonQueryOut equals the number of input parameters
			// added.
			iAdo.clearParameters();
			iAdo.AddInputParameter<System.Int32>("inCaseCaseId" , caseCaseId );
			iAdo.AddInputParameter<System.DateTime>("inHardDate" , hardDate );
			iAdo.AddInputParameter<System.Int32>("inLinkType" , linkType );
			iAdo.AddInputParameter<System.Int32>("inOffset" , offset );
			iAdo.AddInputParameter<System.Int32>("inProductId" , productId );
			iAdo.AddInputParameter<System.Int32>("inLinkSegment" , linkSegment );
			iAdo.AddInputParameter<System.Double>("inCumVal" , cumVal );
			iAdo.AddOutputParameter<System.Int32>("retv" );
			retVal = iAdo.ExecuteNonQueryOut("dbo.import_CorpLinkDate" , System.Data.CommandType.StoredProcedure , 7);

		}
		catch(System.Exception ex)
		{
			// The error entry uses whichever case id lsedata holds now, which may be the ecl
			// lease's case.
			GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
			GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Error adding Link Date : " + ex.Message);
			RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
		}

		LogTimeCum("LinkDate",false);
		return retVal;
	}

	/// <summary>
	/// Returns the new model deck id from outAutoId, or 0 or less when the insert fails. The start
	/// link comes from datstart, or from the global AsOfDate when datstart is 0 or less, passed
	/// with an empty keyword.
	/// </summary>
	[NonProcAttribute()]
	public int SetSingleModVal( int lseid, int Pcode ,ClaString strval ,  double val , int datstart)
	{
		ClaString lstrval = new ClaString(strval);				//_VariableInitializers
		int retVal = 0;
		int prodid = 0;
		string pstr;
		int action = 0;
		int expcatid = 0;
		double capVal = 0;
		int LinkDate = 0;
		int MDSegid = 0;
		double Value = 0;
		int unit = 0;

		// Pcode gives both the corporate product and the conversion unit sent with the deck.
		prodid = GetCorpProdId( Pcode );
		unit = GetConvUnit( Pcode, true );
		Value = val;

		pstr = RTLProcs.CLIP((string)lstrval) ;
		// Multi-action deck with no cap and no qualifier; the value itself goes into a segment,
		// not the cap.
		action = (System.Int32)Deck_ActionsEnum.Deck_Multi;
		expcatid = 0;
		capVal = 0;
		

		retVal = 0;

		if ( datstart > 0 )
		{
			LinkDate = GetLinkDate( lseid, datstart, 0, "" );
		}
		else
		{
			LinkDate = GetLinkDate( lseid, GlobalFileDefine.AsOfDate, 0, "" );
		}

		iAdo.clearParameters();
		iAdo.AddInputParameter<System.Boolean>("inIsPublished" , false );
		iAdo.AddInputParameter<System.String>("inLabel" , pstr );
		iAdo.AddInputParameter<System.Int32>("inCorpProductId" , prodid );
		iAdo.AddInputParameter<System.Int32>("inAction" , action );
		iAdo.AddInputParameter<System.Int32>("inStartDate" , LinkDate );
		iAdo.AddInputParameter<System.Double>("inCapValue" , capVal );
		iAdo.AddInputParameter<System.Boolean>("inDoNotApplyCap" , false );
		iAdo.AddInputParameter<System.Int32>("inCorpQualifierTypeId" , expcatid );
		iAdo.AddInputParameter<System.Int32>("inUnitId" , unit );
		iAdo.AddOutputParameter<System.Int32>("outAutoId" );
		retVal = iAdo.ExecuteNonQueryOut("dbo.import_ModelDeckOne" , System.Data.CommandType.StoredProcedure, 9);
		// A segment is added only after a positive deck id: id -1, sequence 1, length -1 and the
		// given value.
		if ( retVal > 0 )
		{
			/* Add Segment */
			iAdo.clearParameters();
			iAdo.AddInputParameter<System.Int32>("inModelDeckSegmentId" , -1);
			iAdo.AddInputParameter<System.Int32>("inModelDeckId" , retVal);
			iAdo.AddInputParameter<System.Int32>("inSequence" , 1);
			iAdo.AddInputParameter<System.Int32>("inLength" , -1);
			iAdo.AddInputParameter<System.Double>("inSegmentValue" , Value);
			iAdo.AddOutputParameter<System.Int32>("outAutoId");

			MDSegid = iAdo.ExecuteNonQueryOut("dbo.Upsert_ModelDeckSegment" , System.Data.CommandType.StoredProcedure, 5);
		}

		if ( MDSegid <= 0 )
		{
			MDSegid = 0;
		}
		return retVal;
	}

	/// <summary>
	/// Stores val as the deck's cap value with product 0 and unit 0, and returns the deck id, or 0
	/// when no positive link date was obtained.
	/// </summary>
	[NonProcAttribute()]
	public int SetSingleModValStat( ClaString strval ,  double val , int datstart)
	{
		ClaString lstrval = new ClaString(strval);				//_VariableInitializers
		int retVal = 0;
		string pstr;
		int action = 0;
		int expcatid = 0;
		double capVal = 0;
		int LinkDate = 0;

		pstr = RTLProcs.CLIP((string)lstrval) ;
		action = (System.Int32)Deck_ActionsEnum.Deck_Multi;
		expcatid = 0;
		capVal = val;
		

		retVal = 0;

		if ( datstart > 0 )
		{
			// A given start date is linked with lease 0 and an empty keyword.
			LinkDate = GetLinkDate( 0, datstart, 0, "" );
			capVal = val;
		}
		else
		{
			// Without a start date, the lease comes from the Act_File record and the date is 31
			// Dec 1799 with keyword None.
			LinkDate = (int)GetLinkDate( GlobalCaseCl.__CLA_CVar_Act_File.__CLA_CVar_Record.Lse_ID , RTLProcs.DATE(12, 31, 1799), 0, "None" );
		}

		// No deck row is written unless the link date is positive.
		if ( LinkDate > 0 )
		{

			iAdo.clearParameters();
			iAdo.AddInputParameter<System.Boolean>("inIsPublished" , false );
			iAdo.AddInputParameter<System.String>("inLabel" , pstr );
			iAdo.AddInputParameter<System.Int32>("inCorpProductId" , 0 );
			iAdo.AddInputParameter<System.Int32>("inAction" , action );
			iAdo.AddInputParameter<System.Int32>("inStartDate" , LinkDate );
			iAdo.AddInputParameter<System.Double>("inCapValue" , capVal );
			iAdo.AddInputParameter<System.Boolean>("inDoNotApplyCap" , false );
			iAdo.AddInputParameter<System.Int32>("inCorpQualifierTypeId" , expcatid );
			iAdo.AddInputParameter<System.Int32>("inUnitId" , 0 );
			iAdo.AddOutputParameter<System.Int32>("outAutoId" );
			retVal = iAdo.ExecuteNonQueryOut("dbo.import_ModelDeckOne" , System.Data.CommandType.StoredProcedure, 9);

		}

		return retVal;
	}

	/// <summary>
	/// Stores one static variable value as a model deck, then, for level 1 only, links the deck to
	/// statvarid in the global static variable table.
	/// </summary>
	[NonProcAttribute()]
	public void SetStatVar( int statlevel , int stattype , int statvarid , int lseid , int oldpcode , int intval , double realval )
	{
		PRIVARA.PhdSql.Tables.MM_GlobalStatVarStruc statvarstruc;		//_VariableInitializers
		PRIVARA.PhdSql.Tables.MM_GlobalStatVarClass modelglobalstatvarclass;		//_VariableInitializers
		int retv = 0;
		int newid = 0;
		ClaString tstr = new ClaString();
		int passval = 0;


		statvarstruc = new PRIVARA.PhdSql.Tables.MM_GlobalStatVarStruc();
		//---------------- setup fields based on the given arguments ----------------
		if ( oldpcode > 0 )
		{
			var _ = GetCorpProdId( oldpcode );
		}

		// Only stat type 2 treats intval as a start date; other types pass 0, so SetSingleModVal
		// falls back to AsOfDate.
		passval = 0;
		if ( stattype == 2 )
		{
			passval = intval;
		}

		// Label is statvarid:statlevel:stattype:lseid:ImportTime, e.g. 12:1:2:345 followed by the
		// import time.
		tstr.AssignString(statvarid.ToString() + ":" + statlevel.ToString() + ":" + stattype.ToString() + ":" + lseid.ToString() + ":" + (string)ImportTime);
		retv = SetSingleModVal( lseid, oldpcode, tstr, realval, passval );
		if ( retv <= 0 )
		{
			// A failed deck insert halts through STOP with the lease, product code, variable and
			// value, and no static variable row is written.
			RTLProcs.STOP("SetSingleMod failed: " + lseid.ToString() + " : " + oldpcode.ToString() + " : " + statvarid.ToString() + " : " + realval.ToString(RTLSupport.ClaCulture) );
			return;
		}

		switch ( statlevel )
		{
		case 1 :
     
			modelglobalstatvarclass = PRIVARA.PhdSql.Tables.MM_GlobalStatVarClass.MM_GlobalStatVarClassInstance;
			statvarstruc = new PRIVARA.PhdSql.Tables.MM_GlobalStatVarStruc();
			statvarstruc.CorpStaticVariableId = statvarid;
			statvarstruc.ModelDeckId = (System.Int32)retv;
			statvarstruc.Status = PRIVARA.Common.RecordStatus.Insert;
			// Inserts through setById with Insert status; the new id is read from LastAutoInc,
			// falling back to statvarid when it is 0 or less.
			modelglobalstatvarclass.setById(statvarstruc);
			newid = (System.Int32) modelglobalstatvarclass.LastAutoInc;
			if ( newid <= 0 )
			{
				newid = statvarstruc.CorpStaticVariableId;
			}
     
			break;

		default:
     
			break;
		}
	}

	/// <summary>
	/// Finds or creates a balance pool for a lease and records its id against the label in poolq;
	/// nothing is written when poolid is 0 or less and poolstr is blank.
	/// </summary>
	[NonProcAttribute()]
	public void SetBalancePool( int poolid , ClaString poolstr , int ampp , int anop , int lseid )
	{
		ClaString lpoolstr = new ClaString(poolstr);				//_VariableInitializers
		PRIVARA.PhdSql.Tables.Tbm.ModelBalancePoolStruc poolstruc;		//_VariableInitializers
		PRIVARA.PhdSql.Tables.Tbm.ModelBalancePoolClass modelbalancepoolclass;		//_VariableInitializers
		int retv = 0;
		int modelcashtemplateid = 0;
		ClaString lpstr = new ClaString();
		bool boolduh = false;
		int lampp = 0;
		int lanop = 0;

		boolduh = false;
		lampp = ampp;
		lanop = anop;

		// Missing months per period default to 12 and missing period count to 10; boolduh marks
		// that a default was used so an error is logged at the end.
		if ( lampp <= 0 )
		{
			lampp = 12;
			boolduh = true;
		}
		if ( lanop <= 0 )
		{
			lanop = 10;
			boolduh = true;
		}

		// Ids above 1000000 carry the template id directly: 1000042 gives template 42.
		if ( lseid > 1000000 )
		{
			modelcashtemplateid = lseid - 1000000;
		}
		else
		{
			modelcashtemplateid = GetModelCashTemplateId( 0, "", lseid, "", "", false, "local" );
		}

		//---------------- build the balpool string ----------------
		if ( poolid <= 0 )
		{
			// Without a pool id, the label is poolstr with all braces removed: {Main} becomes
			// Main.
			if ( RTLSupport.StringNotEqual(RTLProcs.CLIP((string)lpoolstr), "") )
			{
				lpstr.AssignString( Regex.Replace( RTLProcs.CLIP((string)lpoolstr), "}", ""));
				lpstr.AssignString( Regex.Replace( RTLProcs.CLIP((string)lpstr), "{", ""));
			}
			else
			{
				return;
			}
		}
		else
		{
			// With a pool id the label is built from project, lease and pool: project 3, lease 17,
			// pool 2 gives pr_3_lse_17_pl_2.
			lpstr.AssignString( "pr_" + ProjectID.ToString() + "_lse_" + lseid.ToString() + "_pl_" + poolid.ToString() );
		}

		RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_poolq.__GetRecord());


		GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.label.AssignString(lpstr);
		// poolq is searched by label with key 4; an existing entry with a positive newpoolid ends
		// the call before any database work or error logging.
		RTLProcs.GET(GlobalFileDefine.__CLA_CVar_poolq,new int[] { 4 });
		if ( GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.newpoolid > 0 )
		{
			return;
		}

		RTLProcs.CLEAR(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__GetRecord());
		GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.Label.AssignString(lpstr);
		// A static variable using the same label, found through IDCodeLabelQ with key 5 and a
		// positive stat, is deleted before the pool is stored.
		RTLProcs.GET(GlobalFileDefine.__CLA_CVar_IDCodeLabelQ,new int[] { 5 });
		if ( RTLProcs.ERRORCODE() == 0 && GlobalFileDefine.__CLA_CVar_IDCodeLabelQ.__CLA_RECORD.stat > 0 )
		{
			DelCorpStaticVariablebyLabel( lpstr );
		}

		modelbalancepoolclass = PRIVARA.PhdSql.Tables.Tbm.ModelBalancePoolClass.ModelBalancePoolClassInstance;
		poolstruc = new PRIVARA.PhdSql.Tables.Tbm.ModelBalancePoolStruc();
		poolstruc.ModelCashTemplateId = (System.Int32)modelcashtemplateid;
		poolstruc.Label = (string)lpstr;
		// An existing pool with this template and label is reused as is; its period settings are
		// not updated.
		poolstruc = modelbalancepoolclass.getByLabel(poolstruc);
		if ( poolstruc.ModelBalancePoolId > 0 )
		{
			retv = (System.Int32) poolstruc.ModelBalancePoolId;
			GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.lseid = lseid;
			GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.oldpoolid = poolid;
			GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.newpoolid = retv;
			GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.label.AssignString(lpstr);
			RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_poolq);
		}
		else
		{
			poolstruc.Label = (string)lpstr;
			poolstruc.ModelBalancePoolId = -1;
			poolstruc.MonthsPerPeriod = lampp;
			poolstruc.NumberOfPeriods = lanop;
			poolstruc.ModelCashTemplateId = (System.Int32)modelcashtemplateid;
			poolstruc.Status = PRIVARA.Common.RecordStatus.Insert;
			// The new id is read from the struct returned by setById; depr is set to false only on
			// this insert path.
			poolstruc = modelbalancepoolclass.setById(poolstruc);
            retv = (System.Int32)poolstruc.ModelBalancePoolId;
			GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.lseid = lseid;
			GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.oldpoolid = poolid;
			GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.newpoolid = retv;
			GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.label.AssignString(lpstr);
			GlobalFileDefine.__CLA_CVar_poolq.__CLA_RECORD.depr = false;
			RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_poolq);
		}

		// The error is queued even though the pool was already created with the default periods.
		if ( boolduh )
		{
			GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.casecaseid = GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId;
			GlobalFileDefine.__CLA_CVar_UserErrorQ.__CLA_RECORD.errstr.AssignString("Error parsing InitBalancePool. Need to set values for Depriciation Pool \"" + (string)lpstr + "\".");
			RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_UserErrorQ);
		}
	}
}
}
#pragma warning restore 219
