using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Localization
{
    /// <summary>
    /// Language texts from the program's resources named &lt;baseName&gt;.&lt;code&gt;.txt, one
    /// Key=Value a line; "\n" in a value stands for a line break. The chosen code is kept in
    /// Settings.Culture.
    /// </summary>
    public class CultureManager : ICultureManager
    {
        /// <summary>
        /// Used when a key is missing in the chosen language, and as the last fallback choice.
        /// </summary>
        private const string DefaultCulture = "en";
        private readonly Dictionary<string, Dictionary<string, string>> _strings = new Dictionary<string, Dictionary<string, string>>();
        private string _currentCulture;

        public event EventHandler CurrentCultureChanged;

        public CultureManager(string baseName)
        {
            // Dynamic assemblies are skipped because they cannot list manifest resources. The code
            // is the text between "baseName." and ".txt": Strings.de.txt with base Strings gives
            // "de". A later assembly with the same code replaces the earlier one.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                foreach (var name in assembly.GetManifestResourceNames().Where(n => n.StartsWith(baseName + ".") && n.EndsWith(".txt")))
                    using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                        _strings[name.Substring(baseName.Length + 1, name.Length - baseName.Length - 5)] = Read(reader);

            // Settings may not exist yet; a missing object counts as no stored choice.
            _currentCulture = ServiceLocator.Settings?.Culture;
            // A stored code with no resource falls back to the UI language, and then to English.
            if (_currentCulture == null || !_strings.ContainsKey(_currentCulture))
                _currentCulture = _strings.ContainsKey(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName : DefaultCulture;
        }

        private static Dictionary<string, string> Read(TextReader reader)
        {
            var strings = new Dictionary<string, string>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var i = line.IndexOf('=');
                // Lines without "=", or starting with "=" or "#", are skipped. Only the key is
                // trimmed, and a repeated key keeps the last value.
                if (i > 0 && !line.StartsWith("#"))
                    strings[line.Substring(0, i).Trim()] = line.Substring(i + 1).Replace("\\n", "\n");
            }
            return strings;
        }

        public string CurrentCulture
        {
            get { return _currentCulture; }
            set
            {
                // Setting the current code again does nothing. Otherwise the code is saved before
                // listeners are told.
                if (value == _currentCulture)
                    return;
                _currentCulture = value;
                ServiceLocator.Settings.Culture = value;
                ServiceLocator.Settings.Save();
                CurrentCultureChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A key the current language lacks is taken from English; an unknown key gives null.
        /// </summary>
        public string GetString(string key)
        {
            // The current language is checked first, then English.
            foreach (var culture in new[] { _currentCulture, DefaultCulture })
                if (_strings.TryGetValue(culture, out var strings) && strings.TryGetValue(key, out var value))
                    return value;
            return null;
        }

        public IDictionary<string, string> EnumerateResources()
        {
            // Maps each loaded code to the native name of its language, for example "de" to
            // "Deutsch".
            return _strings.Keys.ToDictionary(code => code, code => new CultureInfo(code).NativeName);
        }
    }
}
