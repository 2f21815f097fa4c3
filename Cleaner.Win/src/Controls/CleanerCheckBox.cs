/*
 * An auto-sized check box whose caption is looked up from TextKey through the culture manager, and
 * looked up again each time the current culture changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Cleaner.Lib.Helper;

namespace Cleaner.Win.Controls
{
    internal class CleanerCheckBox : CheckBox
    {
        public CleanerCheckBox()
        {
            AutoSize = true;

            var cm = ServiceLocator.CultureManager;
            if (cm != null)
                cm.CurrentCultureChanged += CultureManager_CurrentCultureChanged;
        }

        void CultureManager_CurrentCultureChanged(object sender, EventArgs e)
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
            // Falls back to the key itself when there is no culture manager or GetString returns
            // null, so a missing translation still shows something.
            Text = ServiceLocator.CultureManager == null ? TextKey : (ServiceLocator.CultureManager.GetString(TextKey) ?? TextKey);

        }

    }
}
