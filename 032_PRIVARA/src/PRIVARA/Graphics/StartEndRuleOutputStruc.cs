/*
 * Holds the outcome of evaluating a graph start or end rule: success flag, result type,
 * cumulative, date and year values, and error text; Clear resets it.
 */
using System;
using PRIVARA.Common;

namespace PRIVARA.Graphics;

public struct StartEndRuleOutputStruc
{
   public GraphStartEndRuleEnum GraphStartEndRule { get; set; }
   public bool Success { get; set; }
   public StartEndRuleResultTypeEnum StartEndRuleResultType { get; set; }
   public double RuleValueCum { get; set; }
   public DateTime RuleValueDate { get; set; }
   public int RuleValueYear { get; set; }
   public string ErrorStr { get; set; }
   public bool IsLowestOrHighest { get; set; }

   /// <summary>
   /// Because this is a struct, Clear only resets the variable it is called on, not copies made
   /// earlier.
   /// </summary>
   public void Clear()
   {
      GraphStartEndRule = GraphStartEndRuleEnum.None;
      Success = false;
      StartEndRuleResultType = StartEndRuleResultTypeEnum.Year;
      RuleValueCum = 0;
      RuleValueDate = CurrentUser.DefaultDate;
      RuleValueYear = 0;
      ErrorStr = string.Empty;
      IsLowestOrHighest = false;
   }
}
