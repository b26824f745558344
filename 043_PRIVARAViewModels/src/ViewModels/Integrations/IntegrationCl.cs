/*
 * Describes a third-party integration: label, executable, arguments, runtime folder, notes and
 * icon, each read from and written to a wrapped UserThirdPartyIntegrationStruc. Reading CmdArgs
 * returns the stored argument template with tokens substituted. Caller-supplied Values are applied
 * first. Then the user name, password, server and database of the default SQL connection, and an
 * email read from the registry, fill their tokens. The stored template itself is never changed.
 * Explicit casts move between the record and this wrapper, and a wrapper built by a cast has null
 * Values.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Users;
using static PRIVARA.Constants.Integration;

namespace PRIVARA.ViewModels.ViewModels.Integrations
{
    public class IntegrationCl : IIntegration
    {

        #region Properties

        private UserThirdPartyIntegrationStruc _workStruc;
        /// <summary>
        /// Caller-supplied text per token type; may be null, in which case only the built-in
        /// substitutions apply.
        /// </summary>
        private Dictionary<TokenType, string> _values;

        public int IntegrationId
        {
            get => _workStruc.IntegrationId;
            set => _workStruc.IntegrationId = value;
        }

        public string Label
        {
            get => _workStruc.Label;
            set => _workStruc.Label = value;
        }

        public string Executable
        {
            get => _workStruc.Executable;
            set => _workStruc.Executable = value;
        }

        public string CmdArgs
        {
            // Substitution re-runs on every read and fetches the default connection string each
            // time the template is non-empty, so the result can change between reads.
            get => ParseArgs(_workStruc.CmdArgs, Values);
            set => _workStruc.CmdArgs = value;
        }

        public string RuntimeFolder
        {
            get => _workStruc.RunTimeFolder;
            set => _workStruc.RunTimeFolder = value;
        }

        public string Notes
        {
            get => _workStruc.Notes;
            set => _workStruc.Notes = value;
        }

        public string Icon
        {
            get => _workStruc.Icon;
            set => _workStruc.Icon = value;
        }

        public Dictionary<TokenType, string> Values
        {
            get => _values;
            set => _values = value;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Starts with an empty record; with no argument Values is null.
        /// </summary>
        public IntegrationCl(Dictionary<TokenType, string> pValues = null)
        {
            _workStruc  = new UserThirdPartyIntegrationStruc();
            _values     = pValues;
        }

        #endregion

        #region Interface Methods

        /// <summary>
        /// The wrapper built here keeps the given record and leaves Values null until it is set; a
        /// null record throws InvalidOperationException.
        /// </summary>
        public static explicit operator IntegrationCl(UserThirdPartyIntegrationStruc x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return new IntegrationCl
            {
                _workStruc = x
            };
        }

        public static explicit operator UserThirdPartyIntegrationStruc(IntegrationCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }

        /// <summary>
        /// Null or empty args are returned as they are, without reading the connection; otherwise
        /// each entry of Tokens is replaced in turn in a running copy.
        /// </summary>
        private string ParseArgs(string args, Dictionary<TokenType, string> values = null)
        {
            var output = args;
            if (!string.IsNullOrEmpty(args))
            {
                // Fetched once per call and shared by all the connection-based tokens.
                var defaultSqlConn = phdSqlDalCl.GetDefaultConnStr();

                foreach (var token in Tokens)
                {

                    // Caller-supplied values are replaced first; a token with no supplied value
                    // is left for the built-in substitutions below, and becomes empty after them.
                    if (values != null && values.TryGetValue(token.Key, out var supplied) && supplied != null)
                    {
                        output = output.Replace(token.Value, supplied);    
                    }

                    // Runs after the caller value, so a placeholder already replaced by a supplied
                    // value is no longer found here.
                    switch (token.Key)
                    {
                        case TokenType.UserName:
                            output = output.Replace(token.Value, defaultSqlConn.UserName);
                            break;
                        case TokenType.Password:
                            output = output.Replace(token.Value, defaultSqlConn.PassW);
                            break;
                        case TokenType.ServerName:
                            output = output.Replace(token.Value, defaultSqlConn.SrvLabel);
                            break;
                        case TokenType.DatabaseName:
                            output = output.Replace(token.Value, defaultSqlConn.DataBaseLabel);
                            break;
                        case TokenType.EmailAddress:
                            // If the registry key or value is missing, an empty string is used, so
                            // the placeholder is removed rather than left in place.
                            var email = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration", "Email", string.Empty)?.ToString() ?? string.Empty;
                            output = output.Replace(token.Value, email);
                            break;
                    }

                    // Blanking happens only when Values holds at least one entry; with null or
                    // empty Values, a token with no built-in case keeps its placeholder in the
                    // output.
                    if (values != null && values.Any())
                    {
                        output = output.Replace(token.Value, string.Empty);
                    }

                }
            }

            return output;
        }

        #endregion
        
    }
}
