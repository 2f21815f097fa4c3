/*
 * A button that sizes itself to its text, no smaller than 75 by 23, and shows the localized string
 * for TextKey. It refreshes that text whenever the culture manager reports a culture change, and
 * unhooks the handler when disposed.
 */
using System;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
// ReSharper disable UseStringInterpolation

namespace Cleaner.Win.Controls
{
    internal class CleanerButton : Button
    {
        public CleanerButton()
        {
            MinimumSize = new System.Drawing.Size(75, 23);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // The culture manager may be null; then no change handler is attached and InitText
            // shows the raw key.
            var cm = ServiceLocator.CultureManager;
            if (cm != null)
                cm.CurrentCultureChanged += CultureManager_CurrentCultureChanged;
        }

        private void CultureManager_CurrentCultureChanged(object sender, EventArgs e)
        {
            InitText();
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing removes the manager's delegate reference to this button.
            if (disposing && ServiceLocator.CultureManager != null)
                ServiceLocator.CultureManager.CurrentCultureChanged -= CultureManager_CurrentCultureChanged;
            base.Dispose(disposing);
        }

        private string _textKey;
        public string TextKey
        {
            get { return _textKey; }
            set
            {
                _textKey = value;
                InitText();
            }
        }

        private void InitText()
        {

            if (TextKey == null) return;
            if (ServiceLocator.CultureManager == null)
                Text = TextKey;
            else
                Text = ServiceLocator.CultureManager.GetString(TextKey);

        }
    }

}
