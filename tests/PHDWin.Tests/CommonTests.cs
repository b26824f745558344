/*
 * Checks three common utilities: FleeEvaluate compiling and rerunning a named expression, RegFunc
 * storing registry values in encrypted form, and ParseCmdConnStr reading a server name from a
 * /ConnStr argument.
 */
using System;
using Microsoft.Win32;
using PRIVARA.Common.Utilities;
using PRIVARA.PhdSql.Evaluation;
using Xunit;

namespace PHDWin.Tests
{
    public class CommonTests
    {
        [Fact]
        public void FleeEvaluate_EvaluatesRulesOnNamedAndUpdatedVariables()
        {
            // Passing typeof(Math) lets the expression call Max.
            var flee = new FleeEvaluate(typeof(Math));
            flee.AddVariables("a", 2.0);
            flee.AddVariables("b", 3.0);
            flee.AddExpressionAndCompile("Tax", "a * b + Max(a, b)");

            // With a=2 and b=3 the result is 2*3 + Max(2,3) = 9. The lower-case "tax" finds "Tax".
            Assert.Equal(9.0, flee.Evaluate<double>("tax"));
            flee.UpdateParameter("a", 10.0);
            // After a becomes 10 the result is 10*3 + Max(10,3) = 40. The nameless Evaluate is
            // expected to run the expression that was just compiled.
            Assert.Equal(40.0, flee.Evaluate<double>());
        }

        [Fact]
        public void SecureSetValue_StoresTheValueEncryptedAndSecureGetValueReadsItBack()
        {
            // A fresh subkey under the current user for each run keeps stored values from mixing
            // between runs.
            RegFunc.SubKey = @"SOFTWARE\PHDWin.Tests\" + Guid.NewGuid().ToString("N");
            try
            {
                Assert.True(RegFunc.SecureSetValue("DbPassword", "s3cret pässword"));
                Assert.True(RegFunc.SecureSetValue("Empty", ""));

                // The raw stored value differs from the plain text, and the name is looked up in a
                // different case.
                Assert.NotEqual("s3cret pässword", RegFunc.GetValue("DBPASSWORD"));
                Assert.Equal("s3cret pässword", RegFunc.SecureGetValue("dbpassword"));
                Assert.Equal("", RegFunc.SecureGetValue("Empty"));
                // An unset name reads back as an empty string, just as a stored empty value does.
                Assert.Equal("", RegFunc.SecureGetValue("Missing"));
            }
            finally
            {
                // Passing false means the delete does not throw when the key is absent.
                Registry.CurrentUser.DeleteSubKeyTree(RegFunc.SubKey, false);
            }
        }

        [Fact]
        public void ParseCmdConnStr_SetConnStr_KeepsAOneCharacterServer()
        {
            var parser = new PRIVARA.Common.ParseCmdConnStr();
            parser.FillArgList(new[] { "/ConnStr:server=.;DataBase=Phd_Db" });

            parser.setConnStr();

            Assert.Equal(".", parser.connStrCl.SrvLabel);
        }
    }
}
