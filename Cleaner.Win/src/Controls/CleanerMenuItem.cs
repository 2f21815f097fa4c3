/*
 * A menu item whose text is the translation of TextKey and follows culture changes. Each
 * constructor subscribes to the culture manager when one exists, and Dispose removes that
 * subscription.
 */
using System;
using System.Windows.Forms;
using Cleaner.Lib.Helper;

namespace Cleaner.Win.Controls
{
    public class CleanerMenuItem : MenuItem
    {
        /// <summary>
        /// The base item starts with empty text; setting TextKey then replaces it with the
        /// looked-up string.
        /// </summary>
        public CleanerMenuItem(string textKey) : base("")
        {
            TextKey = textKey;
            this.AttachCultureChanged();
        }

        private void AttachCultureChanged()
        {
            var cm = ServiceLocator.CultureManager;
            if (cm != null)
                cm.CurrentCultureChanged += CultureManager_CurrentCultureChanged;
        }

        public CleanerMenuItem(string textKey, EventHandler onClick) : base("", onClick)
        {
            TextKey = textKey;
            AttachCultureChanged();
        }

        /// <summary>
        /// With this constructor TextKey stays null, so the text is not set until TextKey is
        /// assigned.
        /// </summary>
        public CleanerMenuItem(){
            AttachCultureChanged();
        }

        void CultureManager_CurrentCultureChanged(object sender, EventArgs e)
        {
            InitText();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && ServiceLocator.CultureManager != null)
                ServiceLocator.CultureManager.CurrentCultureChanged -= CultureManager_CurrentCultureChanged;
            base.Dispose(disposing);
        }

        private string _textKey;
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
            // The GetString result is assigned directly, with no fallback to the key.
            Text = ServiceLocator.CultureManager == null ? TextKey
                : ServiceLocator.CultureManager.GetString(TextKey);

        }
    }

}
