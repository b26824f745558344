/*
 * Explicit values leave gaps: 0, 5, 6, 9 and 14 have no member, so casting them gives an unnamed
 * value. None is -1.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum TokenTypeOf : int
  {
    None = -1,
    Function = 1,
    CfFunction = 2,
    StatVar = 3,
    IdCode = 4,
    Product = 7,
    Modifiers = 8, 
    Stream = 10,
    InvestDep = 11,
    Interest = 12,
    Timing = 13, 
    FactorOp = 15,
    PowerOp = 16,
    TermOp = 17,
    ExpressionOp = 18,
    RelationalOp = 19,
    IfOp = 20,
    StreamCat = 21,
    BalPool = 22,
    InvCat = 23, 
    Tranche = 24,
    Purpose = 25
  }
}
