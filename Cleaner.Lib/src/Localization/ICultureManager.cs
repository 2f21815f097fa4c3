/*
 * Holds the current culture name, raises CurrentCultureChanged, and looks up localized strings by
 * key.
 */
using System;
using System.Collections.Generic;

namespace Cleaner.Lib.Localization
{
  public interface ICultureManager
  {
    string CurrentCulture { get; set; }

    event EventHandler CurrentCultureChanged;

    string GetString(string key);
    
    IDictionary<string, string> EnumerateResources();
  }
}
