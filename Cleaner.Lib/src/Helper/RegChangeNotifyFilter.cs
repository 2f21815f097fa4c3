/*
 * Bit flags that choose which registry changes raise a change notification.
 */
using System;

namespace Cleaner.Lib.Helper
{
  [Flags]
  public enum RegChangeNotifyFilter
  {
    Key = 1,
    Attribute = 2,
    Value = 4,
    Security = 8,
  }
}
