/*
 * Parses switches of the form /name or /name:value and passes each value to the matching option's
 * callback, in argument order. Names are compared lower-cased. The value is split off at the first
 * colon only, so "/Server:host:1433" calls the "server" callback with "host:1433", and "/flag"
 * passes "". Help and every error go through ShowHelp, which throws ShowHelpException with the
 * option list, so parsing stops there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Packager
{
    public class CommandlineOption
    {
        public readonly string Name;
        public readonly string ValueType;
        public readonly Action<string> Callback;
        public readonly string Description;
        public readonly bool Optional;

        public CommandlineOption(string name, string valueType, Action<string> callback, string description, bool optional)
        {
            Name = name;
            ValueType = valueType;
            Callback = callback;
            Description = description;
            Optional = optional;
        }
    }

    public class CommandlineParser
    {
        readonly string m_PostScript;
        readonly Dictionary<string, CommandlineOption> m_Options;

        public CommandlineParser(IEnumerable<CommandlineOption> options, string postScript = null)
        {
            m_PostScript = postScript;
            // Option names that differ only in case collide and make ToDictionary throw.
            m_Options = options.ToDictionary(x => x.Name.ToLower(), x => x);
        }

        public void Parse(string[] args)
        {
            // An empty argument list shows help.
            if (!args.Any())
                ShowHelp();

            foreach (var switchvalue in args)
            {
                if (!switchvalue.StartsWith("/"))
                    ShowHelp("Switches need to begin with /");


                var strings = switchvalue.Split(new[] { ':' }, 2);
                var name = strings[0].Substring(1).ToLower();
                if (name == "?" || name == "help") ShowHelp();
                var value = strings.Length < 2 ? "" : strings[1];

                if (m_Options.ContainsKey(name))
                    m_Options[name].Callback.Invoke(value);
                else
                {
                    ShowHelp("Unrecognized switch " + name);
                }
            }
        }

        /// <summary>
        /// Never returns. Each option is listed as " /name:&lt;type&gt; (mandatory)" followed by
        /// its description, with every description line indented four spaces. A null ValueType
        /// drops the ":&lt;type&gt;" part.
        /// </summary>
        private void ShowHelp(string prefix = null)
        {
            var message = new StringBuilder(prefix ?? "Command line options:");
            message.AppendLine();

            foreach (var line in m_Options)
            {
                var type = line.Value.ValueType != null ? string.Format(":<{0}>", line.Value.ValueType) : "";
                var description = line.Value.Description;
                var optional = (line.Value.Optional ? "(optional)" : "(mandatory)");
                message.AppendFormat(" /{0}{1} {2}\n{3}\n", line.Key, type, optional, Indent(description));
            }
            if (!string.IsNullOrWhiteSpace(m_PostScript))
                message.AppendLine(m_PostScript);
            throw new ShowHelpException(message.ToString());
        }

        private string Indent(string description)
        {
            var lines = description.Split(new[] { '\n' });
            var indentedLines = lines.Select(x => "    " + x);
            return String.Join("\n", indentedLines);
        }
    }
}
