using System.Web.Script.Serialization;

namespace Cleaner.Lib.Config
{
    /// <summary>
    /// Writes objects as configuration text and reads them back; the Parser reads untyped text.
    /// </summary>
    public class ConfigSerializer
    {
        public ConfigParser Parser { get; set; }

        public string Serialize(object value)
        {
            return new JavaScriptSerializer().Serialize(value);
        }

        public T Deserialize<T>(string text)
        {
            return new JavaScriptSerializer().Deserialize<T>(text);
        }
    }
}
