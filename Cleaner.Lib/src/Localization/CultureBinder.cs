/*
 * Keeps a table of bound properties keyed by BindingInfo and rewrites all of them from their
 * stored value functions whenever the culture manager raises CurrentCultureChanged. Bind stores a
 * binding and applies it at once, Unbind only forgets it, and SetValue reapplies one binding on
 * demand and reports whether it was known.
 */
using System;
using System.Collections.Generic;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Localization
{
    public class CultureBinder : IBinder
    {
        public Dictionary<BindingInfo, Func<object>> Bindings { get; private set; }

        public CultureBinder()
        {
            Bindings = new Dictionary<BindingInfo, Func<object>>();
            ServiceLocator.CultureManager.CurrentCultureChanged += CultureManager_CurrentCultureChanged;
        }

        private void CultureManager_CurrentCultureChanged(object sender, EventArgs e)
        {
            Bindings.Each((kvp) => kvp.Key.SetValue(kvp.Value));
        }

        public void Bind(BindingInfo bindingInfo, Func<object> getValue)
        {
            // The indexer replaces the function of an existing binding instead of throwing on a
            // duplicate key.
            Bindings[bindingInfo] = getValue;
            bindingInfo.SetValue(getValue);
        }

        public void Unbind(BindingInfo bindingInfo)
        {
            Bindings.Remove(bindingInfo);
        }

        public bool SetValue(BindingInfo bindingInfo)
        {
            Func<object> getValue = null;

            if (Bindings.TryGetValue(bindingInfo, out getValue))
            {
                bindingInfo.SetValue(getValue);
                return true;
            }

            return false;
        }
    }
}
