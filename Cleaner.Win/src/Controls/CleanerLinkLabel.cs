/*
 * A label styled as a hyperlink, with a hand cursor and a blue underlined message-box font, that
 * opens Url when clicked. Both its caption and its Url are looked up from keys through the culture
 * manager and refreshed together on each culture change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Win.Helpers;
// ReSharper disable UseStringInterpolation

namespace Cleaner.Win.Controls
{
    internal class CleanerLinkLabel : Label
    {
        public CleanerLinkLabel()
        {
            var cm = ServiceLocator.CultureManager;
            if (cm != null)
                cm.CurrentCultureChanged += CultureManager_CurrentCultureChanged;

            // Url is read at click time, so the latest translated value is used; it stays null
            // until UrlKey is set.
            Click += (s, e) => { ProcessHelper.Open(Url); };

            Cursor = Cursors.Hand;
            ForeColor = System.Drawing.Color.Blue;
            Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont, System.Drawing.FontStyle.Underline);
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

        public string Url { get; private set; }

        private string _urlKey;
        [DefaultValue(null)]
        public string UrlKey
        {
            get
            {
                return _urlKey;
            }
            set
            {
                _urlKey = value;
                InitText();
            }
        }

        private void InitText()
        {

            // Either key may be set alone; each is resolved on its own and falls back to the key
            // text when there is no manager or no translation.
            if (TextKey != null)
                Text = ServiceLocator.CultureManager == null ? TextKey : (ServiceLocator.CultureManager.GetString(TextKey) ?? TextKey);
            if (UrlKey != null)
                Url = ServiceLocator.CultureManager == null ? UrlKey : (ServiceLocator.CultureManager.GetString(UrlKey) ?? UrlKey);

        }


    }
}
