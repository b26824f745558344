/*
 * Values start at 1, so default(TestHistorySort) is 0, which has no name.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum TestHistorySort : int
  {
     DateTimeCompletion = 1,
     CompletionDateTime = 2
  }
}
