/*
 * Describes a special data stream and its display flags. Instances order by streamId through both
 * the comparer and IComparable. IsStreamValidForProduct decides whether the stream applies to a
 * product from its stream categories.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.Graphics {
  public struct SpecialStreamsStruct : IComparer<SpecialStreamsStruct>,IComparable<SpecialStreamsStruct> {
    public int streamId;
    public string streamName;
    public bool interactiveOnly;
    public CorpStreamEnum dependsOnStreamType;
    public bool isVolumeStream;
    public bool normalizeReferencePlot;
    public bool showQualiferInEndPointLabel;
    public bool isCumable;
    public bool supportsInterest;
    /// <summary>
    /// Ascending by streamId. Equal ids compare as 0, whatever the other fields hold.
    /// </summary>
    public int Compare(SpecialStreamsStruct x, SpecialStreamsStruct y) {
      if(x.streamId < y.streamId) {
        return -1;
      }
      if(x.streamId > y.streamId) {
        return 1;
      }
      return 0;
    }
    public int CompareTo(SpecialStreamsStruct other) {
      return streamId.CompareTo(other.streamId);
    }
    /// <summary>
    /// A Base_Value dependency means no dependency, so the stream is always valid. Otherwise the
    /// list must contain the dependency's int value. An empty list then returns false.
    /// </summary>
    public bool IsStreamValidForProduct(List<int> streamCategoryList) {
      if(dependsOnStreamType != CorpStreamEnum.Base_Value) {
        for(int i = 0; i < streamCategoryList.Count; i++) {
          if(streamCategoryList[i] == (int)dependsOnStreamType) {
            return true;
          }
        }
        return false;
      }
      return true;
    }
  }
}
