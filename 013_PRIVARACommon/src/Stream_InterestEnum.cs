/*
 * Explicit values 0 through 4 fix the stored integer of each member.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum Stream_InterestEnum : int
  {
     Int_Gross = 0,
     Int_CoWI  = 1,
     Int_Net   = 2,
     Int_ORRI  = 3,
     Int_Ecl   = 4     
  }
}
