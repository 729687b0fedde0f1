using System.Linq;
using Newtonsoft.Json.Linq;

namespace Draviria.Common
{
    /// <summary>
    /// JSON helpers for the HTTP client's log entries.
    /// </summary>
    public static class JsonHelper
    {
        private const string ObscuredValue = "********";

        /// <summary>
        /// Replaces in place the value of every token that one of the JSON paths selects, so that
        /// the token can be logged without those values.
        /// </summary>
        public static void ObscureMatchingValues(JToken token, string[] paths)
        {
            foreach (string path in paths)
            {
                foreach (JToken match in token.SelectTokens(path).ToList())
                {
                    match.Replace(new JValue(ObscuredValue));
                }
            }
        }
    }
}
