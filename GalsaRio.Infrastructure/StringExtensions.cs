/*
 * Provides string helpers for lists, URLs, command-line arguments and version numbers, and for
 * removing characters that are not allowed in paths, file names or XML. The query helpers form one
 * path: FormalizeArguments turns spaces into '+', and ParseArguments joins arguments with '&' and
 * passes them to GetQueryCollection, whose HttpUtility parsing decodes '+' back to a space.
 * ParseShellCommand splits a command line into executable and argument text, and uses LegalPath
 * only to detect the executable's file extension.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;

namespace GalsaRio.Infrastructure
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null gives an empty sequence. Parts are trimmed after the split, so with the default
        /// options " a, ,b" gives "a", "" and "b": the " " part is not empty when split and becomes
        /// empty only after Trim.
        /// </summary>
        public static IEnumerable<string> SplitComma(this string str, StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries)
        {
            return (str ?? string.Empty).Split(",".ToCharArray(), options).Select(i => i.Trim());
        }

        public static string JoinComma<T>(this IEnumerable<T> values)
        {
            return values.JoinStr(",");
        }

        public static string JoinStr<T>(this IEnumerable<T> values, string separator)
        {
            // Null gives an empty string instead of throwing.
            if (values == null)
            {
                return string.Empty;
            }

            return string.Join(separator, values);
        }

        public static string AppendQueryData(this string url, object data)
        {
            var path = url;
            string queryString = string.Empty;

            // Only the first '?' separates the path from the query, so any later '?' stays in the
            // query text.
            var indexQ = url.IndexOf('?');
            if (indexQ > -1)
            {
                path = url.Substring(0, indexQ);
                queryString = url.Substring(indexQ + 1);
            }

            var dict = HttpUtility.ParseQueryString(queryString);
            foreach (var property in data.GetType().GetProperties())
            {
                var value = property.GetValue(data, null);
                dict[property.Name] = value?.ToString() ?? string.Empty;
            }

            // The collection from ParseQueryString formats itself as an encoded "key=value&..."
            // string. With no existing query and no properties, the result ends in a bare '?'.
            return $"{path}?{dict}";
        }

        public static NameValueCollection GetQueryCollection(this string url)
        {
            url = url ?? string.Empty;
            int positionOfQ = url.IndexOf("?", StringComparison.Ordinal);
            // Without a '?', the whole string is parsed as a query, which lets ParseArguments pass
            // "a=1&b=2" directly.
            url = positionOfQ > -1
                ? url.Substring(positionOfQ + 1)
                : url;
            return HttpUtility.ParseQueryString(url);
        }

        public static string ToCamelCase(this string str)
        {
            // Lowers only the first character, and only when there are at least two: "UserName"
            // gives "userName", while "A" stays "A".
            if (!string.IsNullOrEmpty(str) && str.Length > 1)
            {
                return char.ToLowerInvariant(str[0]) + str.Substring(1);
            }

            return str;
        }

        public static IEnumerable<string> FormalizeArguments(this IEnumerable<string> args)
        {
            if (args == null)
            {
                return Enumerable.Empty<string>();
            }

            // Blank entries are dropped and inner spaces become '+'. For example, " name=John
            // Smith " gives "name=John+Smith", which ParseArguments decodes back to "John Smith".
            // ToList fixes the result when the method is called.
            return
                args.Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => x.Trim().Replace(" ", "+"))
                    .ToList();
        }

        public static NameValueCollection ParseArguments(this IEnumerable<string> args)
        {
            // For example, ["a=1", "b=2"] is joined to "a=1&b=2" and parsed into keys a and b.
            // Null gives an empty collection.
            return (args ?? Enumerable.Empty<string>()).JoinStr("&").GetQueryCollection();
        }

        /// <summary>
        /// Compares the versions part by part as numbers, padding the shorter one with zeros. So
        /// "1.2" equals "1.2.0", "1.10" is greater than "1.9", and "v2.0-beta" compares as 2.0. The
        /// result is negative, zero or positive, like int.CompareTo.
        /// </summary>
        public static int VersionCompareTo(this string version, string versionCompareTo)
        {
            int placeholderValue = 0;

            var versionParts = VersionSplit(version, placeholderValue).ToList();
            var versionCompareToParts = VersionSplit(versionCompareTo, placeholderValue).ToList();

            var max = Math.Max(versionParts.Count, versionCompareToParts.Count);

            for (int index = 0; index < max; ++index)
            {
                var versionPart = index < versionParts.Count ? versionParts[index] : placeholderValue;
                var versionCompareToPart = index < versionCompareToParts.Count ? versionCompareToParts[index] : placeholderValue;
                var value = versionPart.CompareTo(versionCompareToPart);
                if (value != 0)
                {
                    return value;
                }
            }

            return 0;
        }

        static IEnumerable<int> VersionSplit(string version, int placeholderValue = 0)
        {
            var digitsOnly = new Regex(@"[^\d]");
            // Removes non-digits from each part, and a part left empty becomes the placeholder. A
            // part with more digits than an int can hold makes int.Parse throw. The sequence is
            // lazy; the caller's ToList evaluates it.
            return version.Trim()
                   .Split('.')
                   .Select(x => digitsOnly.Replace(x, string.Empty))
                   .Select(x => string.IsNullOrEmpty(x) ? placeholderValue.ToString() : x)
                   .Select(x => int.Parse(x));
        }

        /// <summary>
        /// Null, empty or non-numeric input gives null instead of throwing.
        /// </summary>
        public static int? ToInteger(this string input)
        {
            int intValue;

            if (int.TryParse(input, out intValue))
            {
                return intValue;
            }

            return null;
        }

        public static int ToInteger(this string input, int defaultValue)
        {
            int intValue;

            if (int.TryParse(input, out intValue))
            {
                return intValue;
            }

            return defaultValue;
        }

        public static string StripChars(this string source, char[] chars)
        {
            if (source == null)
            {
                return source;
            }

            var limitedChars = new string(chars);
            // Regex.Escape makes characters such as '\' or '^' in the list match literally inside
            // the character class.
            var pattern = "[" + Regex.Escape(limitedChars) + "]";
            var rgx = new Regex(pattern);

            return rgx.Replace(source, string.Empty);
        }

        public static string LegalPath(this string source)
        {
            // For example, the quotes in "\"C:\a.exe\"" are removed because '"' is an invalid path
            // character.
            return source.StripChars(Path.GetInvalidPathChars());
        }

        public static string LegalFileName(this string source)
        {
            // Invalid file-name characters include path separators and ':', so "a/b:c.txt" gives
            // "abc.txt".
            return source.StripChars(Path.GetInvalidFileNameChars());
        }

        public static string LegalXmlString(this string text, bool isAttribute = false)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // XAttribute.ToString gives __n="...". Substring(5) drops the five characters __n="
            // and TrimEnd removes the closing quote. Quotes inside the text are already escaped,
            // so a"b gives a&quot;b.
            if (isAttribute)
            {
                // ",&lt;,&amp;
                return new XAttribute("__n", text).ToString().Substring(5).TrimEnd('"');
            }

            // The text node's ToString gives element-content escaping, e.g. "a<b" gives "a&lt;b".
            return new XElement("t", text).LastNode.ToString();
        }

        public static ShellCommandInfo ParseShellCommand(this string command, bool silent = false)
        {
            // When silent is true, every rejection returns null instead of throwing.
            if (string.IsNullOrWhiteSpace(command))
            {
                if (silent)
                {
                    return null;
                }

                throw new ArgumentNullException(nameof(command));
            }

            // Splitting on single spaces lets an unquoted path that contains spaces be rebuilt:
            // parts are collected until one has a file extension.
            var commandParts = command.Trim().Split(' ');
            var executableParts = new List<string>();
            int index = 0;
            bool gotExecutableFilePath = false;

            // Parse executable path (do not handle space escapes)
            for (; index < commandParts.Length; index++)
            {
                // LegalPath strips characters such as quotes only for the extension test; the
                // stored parts keep them. For example, C:\Program Files\App\app.exe -x 1 gives the
                // executable C:\Program Files\App\app.exe, because "C:\Program" has no extension
                // and "Files\App\app.exe" does.
                var commandPart = commandParts[index];

                // Append command to executable path
                executableParts.Add(commandPart);

                // End with executable file extension
                if (!string.IsNullOrEmpty(Path.GetExtension(commandPart.LegalPath())))
                {
                    gotExecutableFilePath = true;
                    break;
                }
            }

            if (!gotExecutableFilePath)
            {
                if (silent)
                {
                    return null;
                }

                throw new Exception($"Illegal command, executable path is required");
            }

            // Parse argument statement
            var argumentParts = commandParts.Skip(index + 1).ToList();

            // Everything after the part with the extension is rejoined with single spaces as the
            // argument text ("-x 1" in the example), which is empty when nothing follows.
            return new ShellCommandInfo
            {
                ExecutablePath = executableParts.JoinStr(" "),
                ArgumentStatement = argumentParts.JoinStr(" ")
            };
        }
    }

    public class ShellCommandInfo
    {
        public string ExecutablePath { get; set; }

        public string ArgumentStatement { get; set; }
    }
}
