/*
 * Helper routines for the For_FileCl table class. FormatRealToString turns a double into text with
 * the fewest decimal places that show it to within a relative tolerance. A group of lookup methods
 * maps stream ids, type-curve codes and product-value-type numbers to fixed category codes.
 * FixPcodes folds a range of codes into 200–209. ImportModelProjection pushes the ModelProjection
 * rows through the #MPtemp table into Model.Projection. FindOperator scans an equation string for
 * the next operator or delimiter. None of these methods calls another in this file; only
 * ImportModelProjection touches shared members (par, iAdo, ModelProjection).
 */
namespace loadDataReader
{
  using Clarion;
  using System;
  using PRIVARA.PhdSql.CreateDal;
  using PRIVARA.PhdSql.Framework.Dal;
  
  public partial class For_FileCl : claTableClass
  {
    [NonProc]
    public ClaString FormatRealToString(double RealValue)
    {
      // Working buffer of 50 characters, wide enough for any of the "@n-_50.d" pictures below.
      ClaString @string = new ClaString(50, ClaString.EStringKind.Clipping);
      double percent = 0D;
      @string.AssignString("");
      // The tolerance is one billionth of the magnitude, so it grows with the value. For RealValue
      // 0 it is 0, and the first test still passes because |0-0| <= 0.
      percent = RTLProcs.ABS(RealValue)/1000000000.0D;
      if (RTLProcs.ABS(RealValue-RTLProcs.ROUND(RealValue, 1.0))<=percent)
      {
        // Zero decimals: the value is whole within the tolerance. LEFT left-justifies the
        // formatted text and CLIP drops the trailing padding, a pattern every branch repeats.
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50"))));
      }
      else if (RTLProcs.ABS((RealValue*10.0D)-RTLProcs.ROUND(RealValue*10.0D, 1.0))<=percent)
      {
        // Each later branch scales by one more power of ten before comparing against the same
        // unscaled tolerance. For 0.125 the tests at d=0, 1 and 2 leave remainders of 0.125, 0.25
        // and 0.5, all above 1.25e-10, so the match comes at d=3 (125 exactly).
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.1"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 2.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 2.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.2"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 3.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 3.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.3"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 4.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 4.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.4"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 5.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 5.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.5"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 6.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 6.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.6"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 7.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 7.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.7"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 8.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 8.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.8"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 9.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 9.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.9"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 10.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 10.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.10"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 11.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 11.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.11"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 12.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 12.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.12"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 13.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 13.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.13"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 14.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 14.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.14"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 15.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 15.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.15"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 16.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 16.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.16"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 17.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 17.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.17"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 18.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 18.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.18"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 19.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 19.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.19"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 20.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 20.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.20"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 21.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 21.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.21"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 22.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 22.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.22"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 23.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 23.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.23"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 24.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 24.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.24"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 25.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 25.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.25"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 26.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 26.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.26"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 27.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 27.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.27"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 28.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 28.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.28"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 29.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 29.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.29"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 30.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 30.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.30"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 31.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 31.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.31"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 32.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 32.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.32"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 33.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 33.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.33"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 34.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 34.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.34"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 35.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 35.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.35"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 36.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 36.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.36"))));
      }
      else if (RTLProcs.ABS((RealValue*(double) Math.Pow(10.0D, 37.00000D))-RTLProcs.ROUND(RealValue*(double) Math.Pow(10.0D, 37.00000D), 1.0))<=percent)
      {
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.37"))));
      }
      else
      {
        // Reached only when no count up to 37 matched, for example with values that have no short
        // exact binary form. The result is then printed with 38 places.
        @string.AssignString(RTLProcs.CLIP(RTLProcs.LEFT(RTLProcs.FORMAT(RealValue, "@n-_50.38"))));
      }
      // Removes the zero before the point, so "0.5" becomes ".5" and "-0.5" becomes "-.5". Text
      // such as "10.5" is untouched because the first two characters must be exactly "0.".
      if (RTLSupport.StringEqual(RTLProcs.SUB((string) @string, 1, 2), "0."))
      {
        // Takes from position 2 to the end; for "0.25" (length 4) this is SUB(s, 2, 3), giving
        // ".25".
        @string.AssignString(RTLProcs.SUB((string) @string, 2, RTLProcs.LEN((string) @string)-1));
      }
      else if (RTLSupport.StringEqual(RTLProcs.SUB((string) @string, 1, 3), "-0."))
      {
        // For "-0.25" (length 5) SUB(s, 3, 3) yields ".25", and the sign is put back in front to
        // give "-.25".
        @string.AssignString("-"+RTLProcs.SUB((string) @string, 3, RTLProcs.LEN((string) @string)-2));
      }
      // The result is clipped again so no trailing blanks from the 50-character buffer reach the
      // caller.
      return new ClaString(RTLProcs.CLIP((string) @string), ClaString.EStringKind.Clipping);
    }
    
    /// <summary>
    /// Codes strictly between 209 and 10000 are folded onto 200–209 by their last step of ten above
    /// 210. For example 215 gives (5 mod 10)+200 = 205 and 230 gives 0+200 = 200. Every other code,
    /// including 209 and 10000, is returned unchanged.
    /// </summary>
    [NonProc]
    public int FixPcodes(int Pcode)
    {
      int rv = 0;
      rv = Pcode;
      // Both bounds are exclusive, so 210 is the first code remapped and 9999 the last.
      if ((Pcode>209) && (Pcode<10000))
      {
        // DivRem puts the remainder into rv; the quotient it returns is discarded. Since Pcode-210
        // is non-negative here, the remainder is 0–9.
        Math.DivRem(Pcode-210, 10, out rv);
        rv = rv+200;
      }
      return rv;
    }
    
    /// <summary>
    /// Ignores Pcode and returns 1 for every input.
    /// </summary>
    [NonProc]
    public int getstream(int Pcode)
    {
      int rv = 0;
      rv = 1;
      return rv;
    }
    
    /// <summary>
    /// Copies the in-memory ModelProjection set into Model.Projection, adding only rows whose
    /// CumXProductId/Label pair is not already there. The steps run inside a pair of LogTimeCum
    /// calls, with true on entry and false on exit, under the same label.
    /// </summary>
    [NonProc]
    private void ImportModelProjection()
    {
      par.LogTimeCum(new ClaString("ImportModelProjection", ClaString.EStringKind.Clipping), true);
      // Empties #MPtemp first so the merge sees only the rows bulk-inserted by this call and not
      // leftovers from an earlier one. The statement expects #MPtemp to exist already.
      string sql = "delete from #MPtemp";
      par.NonQuery(sql);
      // Bulk-loads the ModelProjection rows into #MPtemp; the merge below reads the columns
      // CumXProductId, Label, StartDate and BeginCum from it.
      iAdo.bulkInsert("#MPtemp", ModelProjection, false);
      // Rows are matched on the pair CumXProductId plus Label, so a product can hold several
      // projections as long as their labels differ.
      sql = "merge Model.Projection rTemp using #MPtemp as inTbl on rTemp.CumXProductId = inTbl.CumXProductId and rTemp.Label = inTbl.Label";
      // Only the "not matched by target" branch exists, so rows already in Model.Projection are
      // neither updated nor deleted. New rows always get IsPublished 0, and StartDate is stored in
      // LinkDateId.
      sql = sql+" when not matched by target then insert (CumXProductId, IsPublished, Label, LinkDateId, BeginCum) values(inTbl.CumXProductId, 0, inTbl.Label, inTbl.StartDate, inTbl.BeginCum);";
      par.NonQuery(sql);
      // The closing log call runs only if both NonQuery calls returned; no handler here catches
      // their failures.
      par.LogTimeCum(new ClaString("ImportModelProjection", ClaString.EStringKind.Clipping), false);
    }
    
    /// <summary>
    /// Maps a stream id to one of four category codes: 1→1, 2→2, 8 and 9→4. Ids 3–7 and any id not
    /// listed fall to 3.
    /// </summary>
    [NonProc]
    public int GetStreamCat(int streamid)
    {
      int rv = 0;
      rv = 1;
      // The initial value 1 never survives, because every path through the switch, the default
      // included, assigns rv.
      switch (streamid)
      {
      case 1:
        rv = 1;
        break;
      case 2: 
        rv = 2;
        break;
      case 4: 
        rv = 3;
        break;
      case 7: 
        rv = 3;
        break;
      case 3: 
        rv = 3;
        break;
      case 5: 
        rv = 3;
        break;
      case 6: 
        rv = 3;
        break;
      case 8: 
        rv = 4;
        break;
      case 9: 
        rv = 4;
        break;
      default: 
        rv = 3;
        break;
      }
      return rv;
    }
    
    /// <summary>
    /// Groups product-value-type numbers into category codes and returns the code as text rather
    /// than as a number. For example 33 gives "1", 41 gives "2", 79 gives "21" and 105 gives "26".
    /// Unlisted numbers give "-1", so callers must handle a negative code in string form.
    /// </summary>
    [NonProc]
    public ClaString GetProdValTypeCat(int ProdValTypeNum)
    {
      // Held as a short; every code assigned below lies between -1 and 26.
      short rv = 0;
      switch (ProdValTypeNum)
      {
      case 33: 
        rv = 1;
        break;
      case 34: 
        rv = 1;
        break;
      case 35: 
        rv = 1;
        break;
      case 37: 
        rv = 1;
        break;
      case 38: 
        rv = 1;
        break;
      case 76: 
        rv = 1;
        break;
      case 39: 
        rv = 1;
        break;
      case 40: 
        rv = 1;
        break;
      case 81: 
        rv = 1;
        break;
      case 82: 
        rv = 1;
        break;
      case 109: 
        rv = 1;
        break;
      case 108: 
        rv = 1;
        break;
      case 1: 
        rv = 2;
        break;
      case 41: 
        rv = 2;
        break;
      case 42: 
        rv = 2;
        break;
      case 88: 
        rv = 3;
        break;
      case 89: 
        rv = 3;
        break;
      case 49: 
        rv = 4;
        break;
      case 50: 
        rv = 4;
        break;
      case 51: 
        rv = 4;
        break;
      case 52: 
        rv = 4;
        break;
      case 64: 
        rv = 4;
        break;
      case 65: 
        rv = 4;
        break;
      case 79: 
        rv = 21;
        break;
      case 80: 
        rv = 21;
        break;
      case 92: 
        rv = 21;
        break;
      case 93: 
        rv = 21;
        break;
      case 90: 
        rv = 21;
        break;
      case 91: 
        rv = 21;
        break;
      case 43: 
        rv = 5;
        break;
      case 44: 
        rv = 5;
        break;
      case 5: 
        rv = 5;
        break;
      case 45: 
        rv = 6;
        break;
      case 46: 
        rv = 6;
        break;
      case 47: 
        rv = 7;
        break;
      case 48: 
        rv = 7;
        break;
      case 4: 
        rv = 9;
        break;
      case 53: 
        rv = 9;
        break;
      case 54: 
        rv = 9;
        break;
      case 3: 
        rv = 8;
        break;
      case 55: 
        rv = 8;
        break;
      case 56: 
        rv = 8;
        break;
      case 66: 
        rv = 11;
        break;
      case 68: 
        rv = 11;
        break;
      case 84: 
        rv = 11;
        break;
      case 85: 
        rv = 11;
        break;
      case 67: 
        rv = 11;
        break;
      case 69: 
        rv = 11;
        break;
      case 106: 
        rv = 11;
        break;
      case 107: 
        rv = 11;
        break;
      case 70: 
        rv = 16;
        break;
      case 72: 
        rv = 16;
        break;
      case 86: 
        rv = 16;
        break;
      case 87: 
        rv = 16;
        break;
      case 71: 
        rv = 16;
        break;
      case 73: 
        rv = 16;
        break;
      case 58: 
        rv = 12;
        break;
      case 60: 
        rv = 13;
        break;
      case 61: 
        rv = 14;
        break;
      case 74: 
        rv = 15;
        break;
      case 94: 
        rv = 15;
        break;
      case 77: 
        rv = 18;
        break;
      case 78: 
        rv = 19;
        break;
      case 75: 
        rv = 17;
        break;
      case 83: 
        rv = 20;
        break;
      case 95: 
        rv = 22;
        break;
      case 96: 
        rv = 23;
        break;
      case 97: 
        rv = 24;
        break;
      case 98: 
        rv = 24;
        break;
      case 101: 
        rv = 24;
        break;
      case 102: 
        rv = 24;
        break;
      case 99: 
        rv = 25;
        break;
      case 100: 
        rv = 25;
        break;
      case 110: 
        rv = 25;
        break;
      case 111: 
        rv = 25;
        break;
      case 103: 
        rv = 25;
        break;
      case 104: 
        rv = 25;
        break;
      case 105: 
        rv = 26;
        break;
      // Any number with no case, such as 2, 57 or 112, lands here.
      default: 
        rv = -1;
        break;
      }
      // Converted with ToString, so -1 comes back as the two characters "-1".
      return new ClaString(rv.ToString(), ClaString.EStringKind.Clipping);
    }
    
    /// <summary>
    /// Maps a type-curve code to a basis of 1, 2 or 3: 0, 3 and 8 give 1; 4, 9 and 10 give 2; 6
    /// gives 3. Unknown codes first get -1 and are then forced to 1, so the method never returns a
    /// negative value.
    /// </summary>
    [NonProc]
    public int GetProjectionBasis(int TypeCurve)
    {
      int rv = 0;
      rv = 1;
      switch (TypeCurve)
      {
      case 0: 
        rv = 1;
        break;
      case 8: 
        rv = 1;
        break;
      case 3: 
        rv = 1;
        break;
      case 9: 
        rv = 2;
        break;
      case 10: 
        rv = 2;
        break;
      case 4: 
        rv = 2;
        break;
      case 6: 
        rv = 3;
        break;
      default: 
        rv = -1;
        break;
      }
      // Turns the default's -1 into 1, making an unknown curve behave the same as codes 0, 3 and
      // 8.
      if ((rv<0))
      {
        rv = 1;
      }
      return rv;
    }
    
    /// <summary>
    /// Returns 2 only for type curve 6 and 1 for everything else. Curve 6 is also the one
    /// GetProjectionBasis maps to 3.
    /// </summary>
    [NonProc]
    public int GetHistoryBasis(int TypeCurve)
    {
      int rv = 0;
      rv = 1;
      switch (TypeCurve)
      {
      case 6: 
        rv = 2;
        break;
      default: 
        rv = 1;
        break;
      }
      return rv;
    }
    
    /// <summary>
    /// Gives each listed type-curve code its own value from 1 to 7 (0→1, 3→2, 10→3, 9→4, 4→5, 8→6,
    /// 6→7). Unknown codes also yield 1, so they cannot be told apart from curve 0.
    /// </summary>
    [NonProc]
    public int getProjType(int TypeCurve)
    {
      int rv = 0;
      rv = 1;
      switch (TypeCurve)
      {
      case 0: 
        rv = 1;
        break;
      case 9: 
        rv = 4;
        break;
      case 10: 
        rv = 3;
        break;
      case 3: 
        rv = 2;
        break;
      case 4: 
        rv = 5;
        break;
      case 6: 
        rv = 7;
        break;
      case 8: 
        rv = 6;
        break;
      default: 
        rv = 1;
        break;
      }
      return rv;
    }
    
    /// <summary>
    /// Maps stream ids 1 to 9 to 1 or 4: ids 1, 3, 5, 6 and 7 give 1; ids 2, 4, 8 and 9 give 4.
    /// </summary>
    [NonProc]
    public int GetEclInt(int streamid)
    {
      int rv = 0;
      // There is no default case, so any id outside 1–9 returns the initial 0.
      switch (streamid)
      {
      case 1: 
        rv = 1;
        break;
      case 2: 
        rv = 4;
        break;
      case 4: 
        rv = 4;
        break;
      case 3: 
        rv = 1;
        break;
      case 5: 
        rv = 1;
        break;
      case 6: 
        rv = 1;
        break;
      case 7: 
        rv = 1;
        break;
      case 8: 
        rv = 4;
        break;
      case 9: 
        rv = 4;
        break;
      }
      return rv;
    }
    
    /// <summary>
    /// Maps stream ids to 3 for 1, 2 and 4, to 2 for 3, 5, 6 and 7, and to 1 for 8 and 9. Any other
    /// id returns 0 because there is no default case.
    /// </summary>
    [NonProc]
    public int GetNetInt(int streamid)
    {
      int rv = 0;
      switch (streamid)
      {
      case 1: 
        rv = 3;
        break;
      case 2: 
        rv = 3;
        break;
      case 4: 
        rv = 3;
        break;
      case 3: 
        rv = 2;
        break;
      case 5: 
        rv = 2;
        break;
      case 6: 
        rv = 2;
        break;
      case 7: 
        rv = 2;
        break;
      case 8: 
        rv = 1;
        break;
      case 9: 
        rv = 1;
        break;
      }
      return rv;
    }
    
    /// <summary>
    /// Returns 0 for stream 1 and 1 for streams 2 through 9. Ids outside 1–9 also return 0, the
    /// same as stream 1.
    /// </summary>
    [NonProc]
    public int GetAffectEcl(int streamid)
    {
      int rv = 0;
      switch (streamid)
      {
      case 1: 
        rv = 0;
        break;
      case 2: 
        rv = 1;
        break;
      case 4: 
        rv = 1;
        break;
      case 3: 
        rv = 1;
        break;
      case 5: 
        rv = 1;
        break;
      case 6: 
        rv = 1;
        break;
      case 7: 
        rv = 1;
        break;
      case 8: 
        rv = 1;
        break;
      case 9: 
        rv = 1;
        break;
      }
      return rv;
    }
    
    /// <summary>
    /// Returns 1 only for streams 2 and 4; the explicit cases 8 and 9 give the same 0 as the
    /// default.
    /// </summary>
    [NonProc]
    public int GetInputStream(int streamid)
    {
      int rv = 0;
      switch (streamid)
      {
      case 2: 
        rv = 1;
        break;
      case 4: 
        rv = 1;
        break;
      case 8: 
        rv = 0;
        break;
      case 9: 
        rv = 0;
        break;
      default: 
        rv = 0;
        break;
      }
      return rv;
    }
    
    /// <summary>
    /// Scans EquationStr from the 1-based position Startpos and returns the position of the first
    /// operator or delimiter character, or of the first CR LF pair. It returns -1 if none appears
    /// before the clipped end. The characters matched are * X x + - / ^ % ( ) { } &lt; &gt; = , and
    /// |. With "A+B*C" and Startpos 1, position 2 ('+') is returned; calling again with 3 yields 4
    /// ('*').
    /// </summary>
    [NonProc]
    public int FindOperator([ParamType(EParamType.NotTracked), ClaType(EClaType.String)] ClaString __CLA_EquationStr__CLA_ID_34, int Startpos)
    {
      // Works on a local copy of the passed text; the method reads it and never writes to it.
      ClaString EquationStr = new ClaString((string) __CLA_EquationStr__CLA_ID_34, false, ClaString.EStringKind.Clipping);
      short OpPos = 0;
      long i = 0L;
      long myLen = 0L;
      // Length is taken after CLIP, so trailing spaces are never scanned and cannot be returned as
      // a position.
      myLen = RTLProcs.LEN(RTLProcs.CLIP((string) EquationStr));
      // Stays -1 when the loop finds nothing, including when Startpos is past the clipped length
      // and the loop does not run at all.
      OpPos = -1;
      // Positions are 1-based, as SUB uses them, and the scan stops at the first match, so the
      // earliest delimiter at or after Startpos wins.
      for (i = Startpos; i<=myLen; i++)
      {
        string ExCh = RTLProcs.SUB((string) EquationStr, (int) i, 1);
        if (RTLSupport.StringEqual(ExCh, "*"))
        {
          OpPos = (short) (i);
          break;
        }
        // Both cases of the letter X count as operators, so an X inside a word also ends the scan
        // at that position.
        if (RTLSupport.StringEqual(ExCh, "X"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "x"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "+"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "-"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "/"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "^"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "%"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "("))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, ")"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "}"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "{"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "<"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, ">"))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "="))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, ","))
        {
          OpPos = (short) (i);
          break;
        }
        if (RTLSupport.StringEqual(ExCh, "|"))
        {
          OpPos = (short) (i);
          break;
        }
        // The two-character CR LF test runs only after every single-character test at position i
        // has failed, and it reports the position of the CR.
        string ExCh2 = RTLProcs.SUB((string) EquationStr, (int) i, 2);
        if (RTLSupport.StringEqual(ExCh2, "\r\n"))
        {
          OpPos = (short) (i);
          break;
        }
      }
      // The short result is widened to the int return type unchanged, so -1 stays -1.
      return OpPos;
    }
  }
}
