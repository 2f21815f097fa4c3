/*
 * A label that displays the translation of TextKey and re-reads it on each culture change; until
 * TextKey is set, its text is left untouched.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
// ReSharper disable UseStringInterpolation

namespace Cleaner.Win.Controls
{
    internal class CleanerLabel : Label
    {
        public CleanerLabel()
        {
            var cm = ServiceLocator.CultureManager;
            if (cm != null)
                cm.CurrentCultureChanged += CultureManager_CurrentCultureChanged;
        }

        private void CultureManager_CurrentCultureChanged(object sender, EventArgs e)
        {
            InitText();
        }

        private string _textKey;
        [DefaultValue(null)]
        public string TextKey
        {
            get
            {
                return _textKey;
            }
            set
            {
                _textKey = value;
                InitText();
            }
        }

        private void InitText()
        {

            if (TextKey == null) return;
            // Example: with no culture manager, TextKey "Close" shows "Close"; a null GetString
            // result also leaves the key as the text.
            Text = ServiceLocator.CultureManager == null ? TextKey : (ServiceLocator.CultureManager.GetString(TextKey) ?? TextKey);

        }
    }
}
