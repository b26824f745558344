/*
 * Two members with implicit values, UpdateVolumetrics 0 and UpdateFluids 1, so reordering the
 * members changes the stored integers.
 */
using System;
namespace PRIVARA.Common.Events
{
  [Serializable]
  public enum GraphTitleUpdEvent : int
  {
    UpdateVolumetrics,
    UpdateFluids
  }

}
