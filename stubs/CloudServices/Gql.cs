// Stand-in for the vendor's cloud and its site controllers: reads the GraphQL requests they are sent (the body's
// "query", the field asked for and its string arguments) and writes the JSON answers. See the README.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.CloudServices
{
    public static class Gql
    {
        private static readonly Regex StringArgument = new Regex("(\\w+)\\s*:\\s*(\"(?:[^\"\\\\]|\\\\.)*\"|null)", RegexOptions.Singleline);
        private static readonly Regex PemArgument = new Regex("(\\w+)\\s*:\\s*\\{\\s*pem\\s*:\\s*(\"(?:[^\"\\\\]|\\\\.)*\")\\s*\\}", RegexOptions.Singleline);
        private static readonly Regex ObjectPattern = new Regex("\\{([^{}]*)\\}", RegexOptions.Singleline);

        /// <summary>The GraphQL text of a request body, or null when the body has none.</summary>
        public static string Query(string body)
        {
            try
            {
                return (string)JObject.Parse(body ?? string.Empty)["query"];
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static bool Asks(string query, string field)
        {
            return Regex.IsMatch(query, "\\b" + field + "\\s*[({]");
        }

        /// <summary>The string arguments of the text (a nested { pem: "…" } is given under its own name).</summary>
        public static Dictionary<string, string> Arguments(string text)
        {
            var arguments = new Dictionary<string, string>();
            foreach (Match match in PemArgument.Matches(text))
            {
                arguments[match.Groups[1].Value] = Unquote(match.Groups[2].Value);
            }
            foreach (Match match in StringArgument.Matches(text))
            {
                if (!arguments.ContainsKey(match.Groups[1].Value) && match.Groups[1].Value != "pem")
                {
                    arguments[match.Groups[1].Value] = Unquote(match.Groups[2].Value);
                }
            }
            return arguments;
        }

        /// <summary>The arguments of each { … } object in the list argument of the given name.</summary>
        public static List<Dictionary<string, string>> ListArgument(string text, string name)
        {
            var list = new List<Dictionary<string, string>>();
            var start = Regex.Match(text, name + "\\s*:\\s*\\[");
            if (start.Success)
            {
                var end = text.IndexOf(']', start.Index);
                foreach (Match item in ObjectPattern.Matches(text.Substring(start.Index, (end < 0 ? text.Length : end) - start.Index)))
                {
                    list.Add(Arguments(item.Groups[1].Value));
                }
            }
            return list;
        }

        public static string Data(string field, JToken value)
        {
            return new JObject { ["data"] = new JObject { [field] = value } }.ToString(Formatting.None);
        }

        public static string Error(string message)
        {
            return new JObject { ["errors"] = new JArray(new JObject { ["message"] = message }), ["data"] = null }.ToString(Formatting.None);
        }

        private static string Unquote(string literal)
        {
            return literal == "null" ? null : JsonConvert.DeserializeObject<string>(literal);
        }
    }
}
