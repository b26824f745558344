/*
 * Reads records from a Clarion file through the claTableClass base and turns each one into either
 * a TaxQ entry or a model deck written to the database. Import opens the file, clears ModelDeck,
 * runs loadTable, closes the file and then runs InflationCheck. That order matters because
 * InflationCheck joins against the #ModJoin rows that LoadData inserts. loadTable sends each
 * record, by its Type, either to TaxQ or to LoadData. LoadData resolves deck type, currency, unit
 * and label through the shared GlobalFileDefine queues and the par helper, then inserts
 * Model.Deck, Model.Attributes and #ModJoin rows. GlobalFileDefine.ModelsFileOnly switches several
 * of these lookups and bookkeeping steps on or off.
 */
using System;
using System.Data;
using EcoIface;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;                       
using Clarion;
			namespace loadDataReader
			{
			public partial  class ModProdVal_FileCl : claTableClass
			{
			//=============Class Variables===============
			[Clarion.ClaOffset(1)]
			public DataTable ModelDeck = null!;
				/// <summary>
				/// Helper that every method leans on for id lookups, name lookups, link dates and
				/// all SQL execution, so it must be set before Import runs.
				/// </summary>
				[Clarion.ClaOffset(2)]
			public ImportPhdTpsBaseCl par = null!;
    /// <summary>
    /// Holds only the last path segment, first from the constructor's path and later from Import's
    /// OrigModPath.
    /// </summary>
    [Clarion.ClaOffset( 43),
     ClaType(EClaType.String),
     FieldValueType(EFieldValueType.FieldValueNonnullable)]	                
    public ClaString modfilename = null!;  		
    /// <summary>
    /// Maps old unit ids to corp unit ids. LoadUMQ fills it and LoadData reads it when a unit label
    /// is not found in CorpUnitQ.
    /// </summary>
    [Clarion.ClaOffset(44),FieldValueType(EFieldValueType.FieldValueNonnullable)]
    public umq	__CLA_CVar_umq = null!;
    /// <summary>
    /// Records each name, product and deck type seen by CheckModName, so that later models with the
    /// same key get a type suffix.
    /// </summary>
    [Clarion.ClaOffset(48),FieldValueType(EFieldValueType.FieldValueNonnullable)]
    public ModNameQ	__CLA_CVar_ModNameQ = null!;
//============Class Methods==================================================                
   
		    static  ModProdVal_FileCl () 
{
}
/// <summary>
/// Treats modname as a directory: the file opened later is that directory plus "\!Modprodval", and
/// modfilename takes its final segment.
/// </summary>
public ModProdVal_FileCl ( PRIVARA.PhdSql.Framework.Dal.IPhdAdo iAdo,[ClaType(EClaType.String),ParamType(EParamType.None,"ID(130)")] ClaString modname , ImportPhdTpsBaseCl mpar  ) : 
base( iAdo, GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File)
{
    // Must come first, because modfilename is only created here and the AssignString below would
    // otherwise have no target.
    __CLA___ClaInit();
			ClaString modpath = new ClaString(modname);
			// CLIP drops trailing padding from the fixed-length string so the separator joins
			// directly onto the path text.
			f[Clarion.PROP.Name] = Clarion.RTLProcs.CLIP( modpath ) + "\\!Modprodval" ;
			par = mpar;
			modfilename.AssignString(System.IO.Path.GetFileName(modpath));
}
private void __CLA___ClaInit()
{
	modfilename = new ClaString(ClaString.EStringKind.Dest);
    __CLA_CVar_umq	= new umq();
    __CLA_CVar_ModNameQ	= new ModNameQ();
}
	

		/// <summary>
		/// Runs a full load for one file. An Open failure throws before any rows are touched.
		/// ScenId and ProjId are accepted, but only ProjId is passed on, and loadTable itself never
		/// reads it.
		/// </summary>
		[NonProc]
		public  void Import( int ScenId, int ProjId, [ClaType(EClaType.String),ParamType(EParamType.None,"ID(131)")] ClaString OrigModPath )
		{
			ClaString OrigModPathLocal = new ClaString(OrigModPath
			);
			modfilename.AssignString(System.IO.Path.GetFileName(OrigModPathLocal));
			// The schema is rebuilt before opening, so ModelDeck is a new table with the fourteen
			// columns that LoadData fills by index.
			buildTable();
			if(Open() != 0) 
			{ 
				throw new Exception("Unable to open file, ModProdVal_FileCl.");
			}
			// Clears the new table's rows; the actual data goes to the database and the global
			// queues.
			ModelDeck.Rows.Clear();
			loadTable(ProjId);
			close();
			// Runs after close(), once every record has added its #ModJoin row, because the
			// inflation inserts join on that table.
			InflationCheck();
		}

		/// <summary>
		/// Walks the whole file in Id-key order. A nonzero result from set() or next() ends the
		/// walk with no error raised.
		/// </summary>
		[NonProc]
		public  void loadTable(int projid)
		{
			// TaxQ is emptied on each call, so it only ever holds entries from the current file.
			RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_TaxQ);
			if(GlobalFileDefine.ModelsFileOnly)
			{
				// The old-to-corp unit map is filled only in models-file-only mode, which is the
				// only mode in which LoadData consults it.
				LoadUMQ();
			}
			if (set() != 0) { return ; }
			// Positions the file at the start of its Id key so that the following next() calls
			// return records in Id order.
			RTLProcs.SET(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.Id,GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.Id );
			while(true)
			{
			if (next() != 0) { return; }
			// Types above 18, and types 15 and 16, become TaxQ entries. The model name fills both
			// Label and oLabel, and the unit is mapped through GetCorpUnitId. Every other type is
			// passed to LoadData.
			if (((GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type > 18) || (GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 15)) || (GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 16))
			{
				GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.mpvid = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Mpv_Id;
				GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.ttype = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type;
				GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.Label.AssignString(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.MODELNAME);
				GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.oLabel.AssignString(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.MODELNAME);
				GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.pname.AssignString(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.PRODUCTNAME);
				GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.abbrstate.AssignString(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.STATE);
				GlobalFileDefine.__CLA_CVar_TaxQ.__CLA_RECORD.unitid = par.GetCorpUnitId(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.UnitId,false);
                RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_TaxQ);
			}
			else if (GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 18)
			{
				// Type 18 is loaded with modtype 14. LoadData then derives its deck type as 14 or
				// 15 from BoolParam[0], unless EscModQ supplies a deck type for this record.
				LoadData(14 );
			}
			else
			{
				LoadData(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type );
			}
			}
		}

		/// <summary>
		/// Builds one model deck for the current file record. It resolves the deck type, the
		/// ModUsedQ entry, currency, unit and label, and fills a row laid out as in buildTable.
		/// When the model is not yet in the database, it inserts it and adds a #ModJoin row mapping
		/// the old type and mpvid to the new ModelDeckId.
		/// </summary>
		[NonProc]
		public  void LoadData( int modtype )
		{
		int tempselect = 0;
		DataRow modelrow = null!;
		int dectyp, xid, baseid;
		ClaString lbl = new ClaString(ClaString.EStringKind.Dest);
		int xj = 0;
		int curid = 0;
		ClaString fromsql = new ClaString(ClaString.EStringKind.Dest);
		int modid = 0;
		int addit = 0;
		int ii = 0;
		int prodid = 0;
			addit = 0;
			// For types 17 and 18, a true BoolParam[0] sets addit to 1. addit raises the deck type
			// and is later passed to getaction, where it makes the action 3. All other types keep
			// addit at 0.
			if((GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 18) || (GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 17)) 
			{
				if(RTLSupport.CastNumToBool(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 0 ])) 
				{
					addit = 1;
				}
			}
			  modid = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Mpv_Id;
			  if(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 18)
			  {
					// Example: type 18 with BoolParam[0] true gives 14 + 1 = 15, unless an EscModQ
					// entry exists for this mpvid.
					dectyp = modtype + addit;
				  if(modid > 0)
				  {
						GlobalFileDefine.__CLA_CVar_EscModQ.__CLA_RECORD.mpvid = modid;
						// When the entry is found, its DeckType and addtype replace both the
						// computed deck type and addit.
						RTLProcs.GET(GlobalFileDefine.__CLA_CVar_EscModQ,new int[] { 1 });
						if(!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
						{
						 	dectyp = GlobalFileDefine.__CLA_CVar_EscModQ.__CLA_RECORD.DeckType;
						 	addit = GlobalFileDefine.__CLA_CVar_EscModQ.__CLA_RECORD.addtype;
					  	}
					}
			  }
			  else
			  {
				  // Non-18 types get their deck type from par.getpubdecktype. For type 17, addit
				  // may be 1 here; for every other type it is 0.
				  dectyp = par.getpubdecktype(modtype, addit);
			  }
				// In this mode each record registers itself in ModUsedQ with InDB false. The
				// lookup below then finds that entry instead of one loaded from elsewhere.
				if(GlobalFileDefine.ModelsFileOnly)
				{
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer = modid;
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.oldtype = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type;
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.decktype = dectyp;
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.addtype = 0;
					// For types 17 and 18, oldtype is stored as 100 plus the deck type. Example:
					// deck type 14 gives 114, which is the value InflationCheck joins on.
					if((GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 18) || (GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 17)) 
					{
					  ii = 100 + dectyp;
					  GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.oldtype = ii;
					  GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.addtype = addit;
					}
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.pcode = par.GetCorpProdIdFromName(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.PRODUCTNAME);
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.InDB = false;
					RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_ModUsedQ);
				}
			  // see if theres an id in the ModUsed for this model
				GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer = modid;
				// These fields form the search values for the ModUsedQ lookup that follows. Types
				// 17 and 18 also match on a third key field and use the 100-plus oldtype.
				GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.oldtype = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type;
				if((GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 18) || (GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 17)) 
				{
					ii = 100 + dectyp;
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.decktype = dectyp;
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.oldtype = ii;
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModUsedQ,2,6,1 );
				}
				else
				{
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_ModUsedQ,2,6 );
				}
				// A model with no ModUsedQ entry, or one whose entry has a non-positive
				// ModPointer, is skipped with nothing written.
				if(RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
				{
					return;
				}
				if(GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer <= 0) 
				{
					return ;
				}
			  fromsql.AssignString(GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.pcode + " : " + GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer + " : " + RTLSupport.CastBoolToString(GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.InDB));
			  xid = GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.pcode;
			  // The label is clipped and cut to at most 60 characters; type 17 then adds "Shr: "
			  // and is cut to 60 again.
			  lbl.AssignString(RTLProcs.SUB(RTLProcs.CLIP( GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.MODELNAME) , 0 , 60));
			  if(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 17) 
			  {
				  lbl.AssignString(RTLProcs.SUB(("Shr: " + RTLProcs.CLIP(lbl)) , 0 , 60));
			  } 
			  prodid = par.GetCorpProdIdFromName(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.PRODUCTNAME);
			  // The currency code is upper-cased before the CorpCurrQ lookup. A missing entry or a
			  // non-positive newid falls back to currency id 1.
			  GlobalFileDefine.__CLA_CVar_CorpCurrQ.__CLA_RECORD.label.AssignString(RTLProcs.UPPER(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.CURRENCY));
				RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpCurrQ,new int[] { 2 });
				if(RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()) || GlobalFileDefine.__CLA_CVar_CorpCurrQ.__CLA_RECORD.newid <= 0) 
				{
			  		curid = 1;
				} 
				else 
				{
			  		curid = GlobalFileDefine.__CLA_CVar_CorpCurrQ.__CLA_RECORD.newid;
				}
			  baseid = 0;
				// In models-file-only mode the unit comes from the record's unit text. If that
				// text is not found, the record's old UnitId is mapped through umq, which is
				// looked up by olduid.
				if(GlobalFileDefine.ModelsFileOnly)
				{
					fromsql.AssignString(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.UNITSTR);
					GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.Label.AssignString(RTLProcs.UPPER(RTLProcs.CLIP(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.UNITSTR)));
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpUnitQ,new int[] { 2 });
					if(!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
					{
						baseid = GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpUnitId;
					}
					else
					{
						__CLA_CVar_umq.__CLA_RECORD.olduid = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.UnitId;
						RTLProcs.GET(__CLA_CVar_umq,new int[] { 2 });
						if(!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
						{
							baseid = __CLA_CVar_umq.__CLA_RECORD.corpunitid;
						}
					}
				}
				// Fallback chain when no unit has been found yet: GetCorpUnitId first. If that
				// gives nothing and addit is 0, the "%" unit is used, or 1 if there is no "%"
				// entry. If addit is nonzero and not in models-file-only mode, GetConvUnit on the
				// product code is used. Otherwise baseid stays non-positive.
				if(baseid <= 0)
				{
			  		baseid = par.GetCorpUnitId(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.UnitId,false);
					if(baseid <= 0)
					{
						if(addit == 0)
						{
							GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.Label.AssignString("%");
							RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpUnitQ,new int[] { 2 });
							if(RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) 
							{
								baseid = 1;
							} 
							else 
							{
								baseid = GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpUnitId;
							}
						}
						else if(!GlobalFileDefine.ModelsFileOnly)
						{
							baseid = par.GetConvUnit(GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.pcode,false);
						}
					}
				}
				// Outside models-file-only mode, a unit whose CorpConvertId is 1 or 2 is replaced
				// by its base unit. Its scale is stored, truncated to int, as ModUsedQ ScaleDiv.
				if(!GlobalFileDefine.ModelsFileOnly)
				{
			  		GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpUnitId = baseid;
			  		RTLProcs.GET(GlobalFileDefine.__CLA_CVar_CorpUnitQ,new int[] { 1 });
			  		if(!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) 
			  		{
					 	if(GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpConvertId == 1 || GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpConvertId == 2) 
					 	{
							baseid = GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.CorpBaseUnitId;
							GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ScaleDiv = (int)GlobalFileDefine.__CLA_CVar_CorpUnitQ.__CLA_RECORD.scale;
						}
			  		}
				}
			 	GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.unitid = baseid;
			  	// CheckModName may append a type suffix for types 5 to 8, so the database lookup
			  	// below uses the final label.
			  	lbl.AssignString(CheckModName(lbl,dectyp,GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type,prodid));
				// A model already marked InDB skips the label lookup. tempselect then stays 0, so
				// neither the insert nor the #ModJoin step runs for it.
				if(!GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.InDB)
				{
					tempselect= 0;
					tempselect = par.GetModelByLabel(new ClaString(RTLProcs.CLIP(lbl),ClaString.EStringKind.Dest),dectyp,prodid);

					// In models-file-only mode, a label that already exists is replaced with the
					// next free numbered name, and tempselect is reset to 0 so a new deck is
					// inserted. If the name grows too long, the existing id is kept instead.
					if (GlobalFileDefine.ModelsFileOnly && tempselect > 0)
					{
						lbl.AssignString(GetNextPubName(new ClaString(RTLProcs.CLIP(lbl),ClaString.EStringKind.Dest),dectyp,prodid));
						if (RTLSupport.StringNotEqual(RTLProcs.CLIP(lbl), "TOOLONG"))
						{
							tempselect = 0;
						}
					}
			  		// A positive tempselect here means an existing model is reused. InDB is set,
			  		// so the row gets 99 in column 8 and no new deck is inserted.
			  		if(tempselect > 0) 
			  		{
						fromsql.AssignString(GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.pcode + " : " + GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.ModPointer + " : " + RTLSupport.CastBoolToString(GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.InDB));
						GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.InDB = true;
			  		}
				}
				// The GET above loaded the queue entry into the buffer. For the addit case, these
				// lines restore the derived oldtype, deck type and addtype before PUT writes the
				// buffer back.
				if (addit > 0)
				{
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.oldtype = ii;
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.decktype = dectyp;
					GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.addtype = addit;
				}
				// Writes the unit id, InDB flag and any restored fields into the ModUsedQ entry
				// that the GET located.
				RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_ModUsedQ);
			  	// A non-positive deck type keeps the ModUsedQ update but creates no deck.
			  	if(dectyp <= 0) 
			  	{
			  		return ;
			  	}
			  	// Columns are filled by position, so this order must match buildTable: mpvid,
			  	// IsPublished, Label, CorpProductId, DeckType, Action, StartDate, CapValue,
			  	// DoNotApplyCap, oldtype, CurId, UnitId, FixedEsc, MajorCap.
			  	modelrow = ModelDeck.NewRow();
			  	modelrow[0 ] = modid; 
			  	modelrow[1 ] = 1; 
			  	modelrow[2 ] = RTLSupport.CastClaStringToObject(lbl); 
			  	modelrow[3 ] = prodid; 
			  	modelrow[4 ] = dectyp; 
			  	modelrow[5 ] = getaction(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type,addit); 
			  	// A start date later than 1 January 1900 is moved to the first day of its month
			  	// before the link date is resolved. Earlier or empty dates go through
			  	// GetLinkDateWP with the "mpv" tag and the product id.
			  	if((GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.STARTDATE > RTLProcs.DATE(1,1,1900))) 
			  	{
					modelrow[6 ] = par.GetLinkDate(0,RTLProcs.DATE(RTLProcs.MONTH(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.STARTDATE),1,RTLProcs.YEAR(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.STARTDATE)) , 0 , ""); 
			  	} 
			  	else 
			  	{
					modelrow[6 ] = par.GetLinkDateWP(0,GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.STARTDATE , 0 , "mpv",prodid); 
			  	}
			  	modelrow[7 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.RealParam[ 0 ]; 
			  	// Column 8 works as a marker: 99 means the model is already in the database, and 0
			  	// triggers the insert below. The Model.Deck insert itself always writes
			  	// DoNotApplyCap as 0.
			  	if(GlobalFileDefine.__CLA_CVar_ModUsedQ.__CLA_RECORD.InDB) 
			  	{
					modelrow[8 ] = 99; 
			  	} 
			  	else 
			  	{
					modelrow[8 ] = 0; 
			  	}
			  	// Type 18 keeps the 100-plus value in oldtype. Other types use product code times
			  	// 1000 plus the type; for example, product code 7 with type 9 gives 7009.
			  	if(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type == 18) 
			  	{
					modelrow[9 ] = ii; 
			  	} 
			  	else 
			  	{
					modelrow[9 ] = xid * 1000 + GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type; 
			  	}
			  	modelrow[10 ] = curid; 
			  	modelrow[11 ] = baseid; 
			  	// Only types 9 to 14 and 18 carry BoolParam[1] and BoolParam[2] into FixedEsc and
			  	// MajorCap. Every other type stores 0 in both.
			  	switch(GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.Type)
			  	{
			  	   case 9:
				   {
					  modelrow[12 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 1 ]; 
					  modelrow[13 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 2 ]; 
				   }
				   break;
				   case 10:
				   {
					  modelrow[12 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 1 ]; 
					  modelrow[13 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 2 ]; 
				   }
				   break;
				   case 11:
				   {
					  modelrow[12 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 1 ]; 
					  modelrow[13 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 2 ]; 
				   }
				   break;
				   case 12:
				   {
					  modelrow[12 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 1 ]; 
					  modelrow[13 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 2 ]; 
				   }
				   break;
				   case 13:
				   {
					  modelrow[12 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 1 ]; 
					  modelrow[13 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 2 ]; 
				   }
				   break;
				   case 14:
				   {
					  modelrow[12 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 1 ]; 
					  modelrow[13 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 2 ]; 
				   }
				   break;
				   case 18:
				   {
					  modelrow[12 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 1 ]; 
					  modelrow[13 ] = GlobalModProdVal_FileCl.__CLA_CVar_ModProdVal_File.__CLA_CVar_RECORD.BoolParam[ 2 ]; 
				   }
				   break;
				   default:
				   {
					  modelrow[12 ] = 0; 
					  modelrow[13 ] = 0; 
				   }
				   break;
				}
					// xj is written as the IsEnergy column and is 1 only for the four listed unit
					// ids.
					if((baseid == 35) || (baseid == 36) || (baseid == 50) || (baseid == 52))
					{
				   		xj = 1;
					}
					else
					{
						xj = 0;
					}
					if(RTLSupport.ClaOperators.ClaValueEquality(modelrow[8],0 )) 
					{
						// The deck row selects CorpQualifierTypeId from Corp.DeckTypes for this
						// deck type. QueryWithIdOut's result is used as the new ModelDeckId, and
						// Attributes are added only when that result is positive.
						fromsql.AssignString("insert into Model.Deck (IsPublished, Action, LinkDateId, CapValue, DoNotApplyCap,CorpQualifierTypeId, FixedEscalation, UntilMajorCap,IsEnergy) select 1, " + RTLSupport.CastObjectToString(modelrow["Action"]) + ", " + RTLSupport.CastObjectToString(modelrow["StartDate"]) + ", " + RTLSupport.CastObjectToString(modelrow["CapValue"]) + ",0,cdt.CorpQualifierTypeId," + RTLSupport.CastObjectToString(modelrow["FixedEsc"]) +"," + RTLSupport.CastObjectToString(modelrow["MajorCap"]) +"," +xj+" from Corp.DeckTypes cdt where cdt.CorpDeckTypesId = " + RTLSupport.CastObjectToString(modelrow[4]) + "");
						tempselect= par.QueryWithIdOut(fromsql);
						if(tempselect > 0) 
						{
							// Single quotes in the label are doubled so the label can sit inside a
							// SQL string literal.
							fromsql.AssignString("insert into Model.Attributes (ModelDeckId, CurrencyId, Label, ProductId,DeckTypeId,NUnitId)select " + tempselect + "," + RTLSupport.CastObjectToString(modelrow["CurId"]) + ",'" + RTLSupport.CastObjectToString(modelrow["Label"]).Replace("'", "''") + "', " + RTLSupport.CastObjectToString(modelrow["CorpProductId"]) + ","+RTLSupport.CastObjectToString(modelrow[4])+","+ baseid + "");
							par.NonQuery(fromsql);
						}
					}
					// Runs both for a newly inserted deck and for a reused existing model.
					// #ModJoin then maps oldtype and mpvid to the deck id for InflationCheck.
					if(tempselect > 0) 
					{
						fromsql.AssignString("insert into #ModJoin (oldtype, mpvid, ModelDeckId)  values(" + RTLSupport.CastObjectToString(modelrow["oldtype"]) + "," + RTLSupport.CastObjectToString(modelrow["mpvid"]) + "," + tempselect + ")");
						                            par.NonQuery(fromsql);  
					}
		}

		/// <summary>
		/// Creates a new table on each call, replacing any earlier one. LoadData writes columns by
		/// index, so the order of these calls is part of its contract.
		/// </summary>
		[NonProc]
		public  void buildTable()
		{
			ModelDeck = new System.Data.DataTable("ModelDeck");
			iAdo.buildTableSchema("mpvid", "int", ref ModelDeck);
			iAdo.buildTableSchema("IsPublished", "int", ref ModelDeck);
			iAdo.buildTableSchema("Label", "string", ref ModelDeck);
			iAdo.buildTableSchema("CorpProductId", "int", ref ModelDeck);
			iAdo.buildTableSchema("DeckType", "int", ref ModelDeck);
			iAdo.buildTableSchema("Action", "int", ref ModelDeck);
			iAdo.buildTableSchema("StartDate", "int", ref ModelDeck);
			iAdo.buildTableSchema("CapValue", "float", ref ModelDeck);
			iAdo.buildTableSchema("DoNotApplyCap", "int", ref ModelDeck);
			iAdo.buildTableSchema("oldtype", "int", ref ModelDeck);
			iAdo.buildTableSchema("CurId", "int", ref ModelDeck);
			iAdo.buildTableSchema("UnitId", "int", ref ModelDeck);
			iAdo.buildTableSchema("FixedEsc", "int", ref ModelDeck);
			iAdo.buildTableSchema("MajorCap", "int", ref ModelDeck);
		}

		/// <summary>
		/// Maps a record type and a flag to an action code. Types 1, 3 to 8 and any unlisted type
		/// give 1. Types 15 and 16 give 2. Types 2, 9 to 14, 17 and 18 give 3 when the flag is
		/// positive and 2 otherwise. For example, type 9 with addit 0 gives 2.
		/// </summary>
		[NonProc]
		public  int getaction( int mpvtype, int boolparam )
		{
		int Result = 0;
			switch(mpvtype)
			{
				case 1:
				{
					Result = 1;
				}
				break;
				case 2:
				{
					if(boolparam > 0) 
					{ 
						Result = 3;
					} 
					else 
					{ 
						Result = 2;
					}
				}
				break;
				case 3:
				{
					Result = 1;
				}
				break;
				case 4:
				{
					Result = 1;
				}
				break;
				case 5:
				{
					Result = 1;
				}
				break;
				case 6:
				{
					Result = 1;
				}
				break;
				case 7:
				{
					Result = 1;
				}
				break;
				case 8:
				{
					Result = 1;
				}
				break;
				case 9:
				{
					if(boolparam > 0) 
					{ 
						Result = 3;
					} 
					else 
					{ 
						Result = 2;
					}
				}
				break;
				case 10:
				{
					if(boolparam > 0) 
					{ 
						Result = 3;
					} 
					else 
					{ 
						Result = 2;
					}
				}
				break;
				case 11:
				{
					if(boolparam > 0) 
					{ 
						Result = 3;
					} 
					else 
					{ 
						Result = 2;
					}
				}
				break;
				case 12:
				{
					if(boolparam > 0) 
					{ 
						Result = 3;
					} 
					else 
					{ 
						Result = 2;
					}
				}
				break;
				case 13:
				{
					if(boolparam > 0) 
					{ 
						Result = 3;
					} 
					else 
					{ 
						Result = 2;
					}
				}
				break;
				case 14:
				{
					if(boolparam > 0) 
					{ 
						Result = 3;
					} 
					else 
					{ 
						Result = 2;
					}
				}
				break;
				case 18:
				{
					if(boolparam > 0) 
					{ 
						Result = 3;
					} 
					else 
					{ 
						Result = 2;
					}
				}
				break;
				case 15:
				{
					Result = 2;
				}
				break;
				case 16:
				{
					Result = 2;
				}
				break;
				case 17:
				{
					if(boolparam <= 0) 
					{ 
						Result = 2;
					} 
					else 
					{ 
						Result = 3;
					}
				}
				break;
				default:
				{
					Result = 1;
				}
				break;
			}
             return Result;
		}

		/// <summary>
		/// Clears the deck table's rows but keeps its columns.
		/// </summary>
		[NonProc]
		public  void DoTables()
		{
            ModelDeck.Rows.Clear();            
		}

		/// <summary>
		/// Links cases to inflation models. For each EcoDataQ entry for which GetLseData returns
		/// false, and for each qualifying PartQ entry, it inserts cases.InvestmentInflation rows
		/// for that Lse_id. Afterwards, when a global inflation model is set, each PartQ scenario's
		/// settings are pointed at the matching deck.
		/// </summary>
		[NonProc]
		public  void InflationCheck()
		{
		int tk = 0;
		int SumOfCount = 0;
		ClaString fromsql = new ClaString(ClaString.EStringKind.Dest);
			SumOfCount = 1;  
			int loopVar1=RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_EcoDataQ);
			// Iterates positions 1 through the queue's record count. A failing GET stops the loop
			// early.
			for(int step1=1; (step1 >= 0 && SumOfCount <= loopVar1) || (step1 < 0 && SumOfCount >= loopVar1); SumOfCount += 1 )
			{
			RTLProcs.GET(GlobalFileDefine.__CLA_CVar_EcoDataQ,SumOfCount );
			if(RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) 
			{
				break;
			}
			if(!par.GetLseData(GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId)) 
			{
            	tk = 1;
				int loopVar2=RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_PartQ);
				for(int step2=1; (step2 >= 0 && tk <= loopVar2) || (step2 < 0 && tk >= loopVar2); tk += 1 )
				{
				RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartQ,tk );
				if(RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) 
				{
					break;
				}
				// PartQ entries whose scenario is not 1 are used only when PartListQ holds a
				// matching group and LseId pair. Entries with scenario 1 are always used.
				if(GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId != 1)
				{
					GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.Groupid = GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.Groupid;
					GlobalFileDefine.__CLA_CVar_PartListQ.__CLA_RECORD.LseId = GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId;
					RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartListQ,1 ,2 );
					if(RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) 
					{
						continue;
					}
				}
                // A positive InvInflation links each case to the ModelDeckId that #ModJoin holds
                // for oldtype 114 and that mpvid. A zero value stores -1 as the model id, and a
                // negative value inserts nothing.
                if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.InvInflation > 0)
                {
                    fromsql.AssignString("insert into cases.InvestmentInflation (CaseCaseId,CorpQualifierId,InflationModelId) select cj.CaseCaseId, " + GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpQualifierId + ", mj.ModelDeckId from #CaseJoin cj inner join #ModJoin mj on mj.oldtype = 114 and mj.mpvid =  " + GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.InvInflation + " where cj.Lse_id = " + GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId);
                    par.NonQuery(fromsql);

                }
                if (GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.InvInflation == 0)
                {
                    fromsql.AssignString("insert into cases.InvestmentInflation (CaseCaseId,CorpQualifierId,InflationModelId) select cj.CaseCaseId, " + GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpQualifierId + ", -1 from #CaseJoin cj where cj.Lse_id = " + GlobalFileDefine.__CLA_CVar_EcoDataQ.__CLA_RECORD.LseId);
                    par.NonQuery(fromsql);
                }
				}
			}
		}
		// min() picks a single ModelDeckId when several #ModJoin rows share oldtype 114 and the
		// global mpvid. The update runs once per PartQ entry, and a failing GET ends the method.
		if(GlobalFileDefine.GlobInvInflation > 0)
		{
            tk = 1;
			int loopVar3=RTLProcs.RECORDS(GlobalFileDefine.__CLA_CVar_PartQ);
			for(int step3=1; (step3 >= 0 && tk <= loopVar3) || (step3 < 0 && tk >= loopVar3); tk += 1 )
			{
			RTLProcs.GET(GlobalFileDefine.__CLA_CVar_PartQ,tk );
			if(RTLSupport.CastNumToBool(RTLProcs.ERRORCODE())) 
			{
			   return ;
			}
			fromsql.AssignString("update Corp.ScenarioSettings set InflationModelId = (select min(mj.ModelDeckId) from #ModJoin mj where mj.oldtype = 114 and mj.mpvid = " + GlobalFileDefine.GlobInvInflation + ") where CorpScenarioId = " + GlobalFileDefine.__CLA_CVar_PartQ.__CLA_RECORD.CorpScenarioId);
                    par.NonQuery(fromsql);
			}
		}
		}

		/// <summary>
		/// Copies the #ModJoin temp table into a permanent dbo.ModJoin table, dropping any earlier
		/// copy first. It needs #ModJoin to still exist on the session that par executes on.
		/// </summary>
		[NonProc]
		public  void DebugModJoin()
		{
			ClaString modsql = new ClaString(ClaString.EStringKind.Dest);
			modsql.AssignString("select count(*) from #ModJoin");
			par.NonQuery(modsql);
			modsql.AssignString("if object_ID('dbo.ModJoin', 'U') IS NOT NULL drop table dbo.ModJoin");
			par.NonQuery(modsql);
			modsql.AssignString("select * into dbo.ModJoin from #ModJoin");
			par.NonQuery(modsql);
		}

		/// <summary>
		/// Fills umq with fixed pairs of old unit id and corp unit id. Each call adds entries
		/// without clearing first, and loadTable calls it once per file in models-file-only mode.
		/// </summary>
		[NonProc]
		public  void LoadUMQ()
		{
			Addumq(1, 56);
			Addumq(2, 49);
			Addumq(4, 44);
			Addumq(5, 39);
			Addumq(6, 4);
			Addumq(7, 1);
			Addumq(8, 2);
			Addumq(9, 3);
			Addumq(10, 5);
			Addumq(11, 6);
			Addumq(12, 7);
			Addumq(13, 8);
			Addumq(14, 9);
			Addumq(15, 16);
			Addumq(16, 13);
			Addumq(17, 14);
			Addumq(18, 15);
			Addumq(19, 10);
			Addumq(20, 11);
			Addumq(21, 12);
			Addumq(22, 22);
			Addumq(23, 89);
			Addumq(24, 19);
			Addumq(25, 20);
			Addumq(26, 17);
			Addumq(27, 18);
			Addumq(28, 33);
			Addumq(29, 34);
			Addumq(30, 24);
			Addumq(31, 23);
			Addumq(32, 26);
			Addumq(33, 25);
			Addumq(34, 27);
			Addumq(35, 29);
			Addumq(36, 28);
			Addumq(37, 30);
			Addumq(38, 31);
			Addumq(39, 50);
			Addumq(41, 36);
			Addumq(43, 52);
			Addumq(45, 35);
			Addumq(46, 38);
			Addumq(47, 37);
			Addumq(48, 40);
			Addumq(49, 41);
			Addumq(50, 32);
			Addumq(51, 43);
			Addumq(52, 42);
		}

		/// <summary>
		/// Sets both record fields and then ADDs the record buffer as a new umq entry.
		/// </summary>
		[NonProc]
		public  void Addumq( int oid, int cuid )
		{
			__CLA_CVar_umq.__CLA_RECORD.corpunitid = cuid;
			__CLA_CVar_umq.__CLA_RECORD.olduid = oid;
			RTLProcs.ADD(__CLA_CVar_umq);
		}

		/// <summary>
		/// Finds an unused label by appending "1" repeatedly. For example, if "Gas" is taken,
		/// "Gas1" is tried; if that is also taken, the method recurses and tries "Gas11". It
		/// returns "TOOLONG" once the name passed in is longer than 60 characters.
		/// </summary>
		[NonProc]
		public  ClaString GetNextPubName([ClaType(EClaType.String),ParamType(EParamType.None,"ID(132)")] ClaString nm , int DeckType, int ProdID )
		{
		ClaString nm2 = new ClaString(nm
		);
		int tiresomety = 0;
		ClaString nextName = new ClaString(ClaString.EStringKind.Dest);
			nextName.AssignString("");
            if (RTLProcs.LEN(nm2) > 60)
            {
                nextName.AssignString("TOOLONG");
                return new ClaString(nextName);
            }
			nextName.AssignString(RTLProcs.CLIP(nm2) + "1");
            tiresomety = par.GetModelByLabel(new ClaString(RTLProcs.CLIP(nextName), ClaString.EStringKind.Dest), DeckType, ProdID);
            // A positive result from GetModelByLabel means the name is taken, so the method
            // recurses with the longer name until a free one is found or the length limit is hit.
            if (tiresomety > 0)
            {
                nextName.AssignString(GetNextPubName(nextName, DeckType, ProdID));
            }
			return new ClaString(nextName);
		}

		/// <summary>
		/// Only types 5 to 8 are checked. The first model with a given name, product and deck type
		/// keeps its name and is recorded in ModNameQ. Each later match gets a suffix chosen by
		/// type, such as " (trn)" for type 6. All other types return the name unchanged.
		/// </summary>
		[NonProc]
		public  ClaString CheckModName([ClaType(EClaType.String),ParamType(EParamType.None,"ID(133)")] ClaString nm , int DeckType, short mtype, int prodid )
		{
		ClaString nm2 = new ClaString(nm
		);
		ClaString CheckModName = new ClaString(ClaString.EStringKind.Dest);
		ClaString affix = new ClaString(ClaString.EStringKind.Dest);
			CheckModName.AssignString(nm2);
			if((mtype > 4) && (mtype < 9)) 
			{
				__CLA_CVar_ModNameQ.__CLA_RECORD.modname.AssignString(RTLProcs.CLIP(nm2));
				 __CLA_CVar_ModNameQ.__CLA_RECORD.prodid = prodid; 
				 __CLA_CVar_ModNameQ.__CLA_RECORD.Decktype = DeckType; 
				// The lookup matches on modname, prodid and Decktype, which are the ModNameQ
				// fields at positions 1, 5 and 4.
				RTLProcs.GET(__CLA_CVar_ModNameQ,1 ,5 ,4 );
				if(!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
				{
			   		switch(mtype)
			   		{
				 		case 5:
						{
							affix.AssignString(" (op)");
						}
						break;
				 		case 6:
						{
							affix.AssignString(" (trn)");
						}
						break;
				 		case 7:
						{
							affix.AssignString(" (stm)");
						}
						break;
				 		case 8:
						{
							affix.AssignString(" (oth)");
						}
						break;
					} 
             		CheckModName.AssignString(nm2 + affix);
				}
				else
				{
				 // The buffer is filled again, now including mtype, before ADD, so the new entry
				 // carries the full key for later lookups.
				 __CLA_CVar_ModNameQ.__CLA_RECORD.modname.AssignString(RTLProcs.CLIP(nm2));
				 __CLA_CVar_ModNameQ.__CLA_RECORD.prodid = prodid; 
				 __CLA_CVar_ModNameQ.__CLA_RECORD.Decktype = DeckType; 
				 __CLA_CVar_ModNameQ.__CLA_RECORD.mtype = mtype; 
					RTLProcs.ADD(__CLA_CVar_ModNameQ);
				}
			}
			return new ClaString(CheckModName);
		}
	}
}
