/*
 * Passes a file name to Process.Start to open, and logs rather than throws on empty input.
 */
using System;
using System.Diagnostics;

using Cleaner.Lib.Helper;

namespace Cleaner.Win.Helpers
{
  internal class ProcessHelper
  {
    public static void Open(string file)
    {
      try
      {
        if (!string.IsNullOrEmpty(file))
        {
          Process.Start(file);
        }
        else
        {
          ServiceLocator.Log.Debug("file is empty.");
        }
      }
      catch (Exception ex)
      {
        ServiceLocator.Log.Warn("Cannot open {0}: {1}.", file, ex);
      }
    }
  }
}
