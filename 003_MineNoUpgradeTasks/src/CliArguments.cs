/*
 * Wraps the raw command-line array with lookups by position, by exact flag match and by name=value
 * pairs.
 */
using System;
using System.Linq;

namespace MineNo.UpgradeTasks
{
    internal class CliArguments
    {
        private string[] args;

        public CliArguments(string[] args)
        {
            this.args = args;
        }

        public int Count => args.Length;

        /// <summary>
        /// An out-of-range index yields null, so a missing argument and an empty one both return
        /// false.
        /// </summary>
        public bool TryGetAt(int index, out string argument)
        {
            argument = args.ElementAtOrDefault(index);
            return !string.IsNullOrEmpty(argument);
        }

        public bool HasArgument(string argument)
        {
            return args.Any(a => a.Equals(argument));
        }

        public string GetNamedValueOrDefault(string name, string defaultValue = null)
        {
            var value = defaultValue;
            // Takes the first argument starting with the name and '=', and returns the text
            // between the first and any second '='; for example 'wd=C:\Temp' gives 'C:\Temp',
            // 'wd=' gives an empty string, and with no match the default is returned.
            var keyValueArgument = args.FirstOrDefault(a => a.StartsWith($"{name}="));
            if (keyValueArgument != null)
            {
                value = keyValueArgument.Split('=').ElementAtOrDefault(1);
            }

            return value;
        }
    }
}
