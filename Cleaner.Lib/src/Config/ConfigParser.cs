using System.Web.Script.Serialization;

namespace Cleaner.Lib.Config
{
    /// <summary>
    /// Reads configuration text in JSON form: objects become IDictionary&lt;string, object&gt;,
    /// lists IList&lt;object&gt;, and strings, bools and numbers stay as they are.
    /// </summary>
    public class ConfigParser
    {
        public object Parse(string text)
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(text);
        }
    }
}
