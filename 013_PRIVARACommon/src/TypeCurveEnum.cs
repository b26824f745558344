/*
 * Members are listed out of numeric order, but their values cover 1 to 10 with no gaps, and None
 * is -1.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum TypeCurveEnum : int
  {
     None     = -1,
     ARPS     =  1,
     Cumulative = 8,
     LinTime  =  2,
     MatBal   =  5,
     Formula  =  7,
     Scheduled = 9,
	   LogCum	=	4,
	   LinCum	=	3,
	   ProjSched	=6,
	   DeckProjection = 10
  }
}
