/*
 * Translates numeric codes into SQL fragments: join keywords, filter conjunctions, comparison
 * operators and filter type text. The join, conjunction and type-conjunction entries are fixed by
 * the static constructor. The comparison and filter-type tables start empty and are filled by the
 * Fill methods from operator lists, so lookups in them throw or return null until those methods
 * run. All tables are static and shared by every caller in the process.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.CaseList {
  public static class  CaseListDictionary {
    private static Dictionary<byte, string> typeDict = new Dictionary<byte, string>();
    private static Dictionary<FilterTypeEnum, string> typeConjDict = new Dictionary<FilterTypeEnum, string>();
    private static Dictionary<byte, string> compareDict = new Dictionary<byte, string>();
    private static Dictionary<byte, string> joinTypeDict = new Dictionary<byte, string>();
    private static Dictionary<byte, string> filterConjDict = new Dictionary<byte, string>();

    static CaseListDictionary() {
      // Fragments carry surrounding spaces, so they can be placed between clauses without extra
      // padding.
      joinTypeDict.Add(0, " inner join ");
      joinTypeDict.Add(1, " left outer join ");
      joinTypeDict.Add(2, " right outer join ");
      // Code 0 maps to an empty string, meaning no conjunction, which getFilterConjunction returns
      // without error.
      filterConjDict.Add(0, "");
      filterConjDict.Add(1, " and ");
      filterConjDict.Add(2, " or ");
      typeConjDict.Add(FilterTypeEnum.All, " and ");
      typeConjDict.Add(FilterTypeEnum.Any, " or ");
    }

    /// <summary>
    /// FillNumericDict and FillStringDict both write into compareDict with Dictionary.Add, so an
    /// OperId already present, from either list or an earlier call, throws ArgumentException. Each
    /// operator is padded, so an ActualOper of "=" is stored as " = ".
    /// </summary>
    internal static void FillNumericDict(List<C_ListOperStruc> operList) {
      for (int i = 0; i < operList.Count; i++) {
        compareDict.Add((byte)operList[i].OperId, " " + operList[i].ActualOper + " ");
      }
    }

    internal static void FillStringDict(List<C_ListOperStruc> operList) {
      for (int i = 0; i < operList.Count; i++) {
        compareDict.Add((byte)operList[i].OperId, " " + operList[i].ActualOper + " ");
      }
    }

    /// <summary>
    /// Also uses Add, so a repeated OperId throws; these values are stored unpadded.
    /// </summary>
    internal static void FillFilterTypeDict(List<C_ListOperStruc> operList) {
      for (int i = 0; i < operList.Count; i++) {
        typeDict.Add((byte)operList[i].OperId, operList[i].ActualOper);
      }
    }

    /// <summary>
    /// TryGetValue sets value to null on a miss, so an unknown type returns null rather than the
    /// empty string it started with; getFilterType behaves the same way.
    /// </summary>
    internal static string getFilterTypeConj(FilterTypeEnum ft) {
      string value = string.Empty;
      typeConjDict.TryGetValue(ft, out value);
      return value;
    }

    internal static string getFilterType(FilterTypeEnum ft) {
      string value = string.Empty;
      typeDict.TryGetValue((byte)ft, out value);
      return value;
    }

    /// <summary>
    /// Unlike the type lookups, a missing code throws instead of returning null.
    /// </summary>
    internal static string getFilterConjunction(byte oper) {
      string value;

      filterConjDict.TryGetValue(oper, out value);
      if (value == null)
        throw new Exception("Invalid Lookup Request, Compare Dictionary");
      return value;
    }

    internal static string getOperator(byte oper) {
      string value;

      compareDict.TryGetValue(oper, out value);
      if (value == null)
        throw new Exception("Invalid Lookup Request, Compare Dictionary");
      return value;
    }

    public static string getOperator(CompareOperatorEnum oper) {
      return getOperator((byte)oper);
    }

    /// <summary>
    /// Casts the byte to JoinTypes and back to the byte key, so it behaves exactly like the enum
    /// overload.
    /// </summary>
    internal static string getJoinOperator(byte oper) {
      return getJoinOperator((JoinTypes)oper);
    }

    public static string getJoinOperator(JoinTypes oper) {
      string value;
      joinTypeDict.TryGetValue((byte)oper, out value);
      if (value == null) {
        throw new Exception("Invalid Lookup Request, Join Operator Dictionary");
      }
      return value;
    }
  } //end CaseListDictionary class.
}//End PRIVARA.PhdSql.CaseList
