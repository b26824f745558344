/*
 * Defines placeholder strings such as "#server name#" and "#tcpport#", each enclosed in # signs,
 * plus a Tokens table pairing each TokenType member with its string.
 */
using System.Collections.Generic;

namespace PRIVARA.Constants
{
    public static class Integration
    {
        public const string ServerNameToken = "#server name#";
        public const string DatabaseNameToken = "#database name#";
        public const string UserNameToken = "#user name#";
        public const string PasswordToken = "#password#";
        public const string ReportIdToken = "#reportId#";
        public const string EmailAddressToken = "#emailAddress#";
        public const string TcpPortToken = "#tcpport#";

        public enum TokenType
        {
            ServerName,
            DatabaseName,
            UserName,
            Password,
            ReportId,
            EmailAddress,
            TcpPort
        }

        /// <summary>
        /// The pairs follow the enum's order, so each pair's index equals its TokenType value, from
        /// ServerName at 0 through TcpPort at 6. A pair for a new member must be added at the
        /// matching position to keep that true.
        /// </summary>
        public static KeyValuePair<TokenType, string>[] Tokens = new[]
        {
            new KeyValuePair<TokenType, string>(TokenType.ServerName, ServerNameToken),
            new KeyValuePair<TokenType, string>(TokenType.DatabaseName, DatabaseNameToken),
            new KeyValuePair<TokenType, string>(TokenType.UserName, UserNameToken),
            new KeyValuePair<TokenType, string>(TokenType.Password, PasswordToken),
            new KeyValuePair<TokenType, string>(TokenType.ReportId, ReportIdToken),
            new KeyValuePair<TokenType, string>(TokenType.EmailAddress, EmailAddressToken),
            new KeyValuePair<TokenType, string>(TokenType.TcpPort, TcpPortToken)
        };
    }
}
