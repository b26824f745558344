/*
 * Turns command-line arguments into a sorted list of title/value pairs that can be looked up by
 * title. FillArgList must be called before findOption, because the binary search relies on the
 * sort done at its end. The sort and the search both use the ordering that CmdArguments defines.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PRIVARA.Common
{
    public class ParseCmdLine
    {
        public const char DelimitSlash = '/';
        public const char DelimitColon = ':';
        public List<CmdArguments> cmdArgs;
        protected CmdArguments workerCa;

        public ParseCmdLine()
        {
            cmdArgs = new List<CmdArguments>();
            workerCa = new CmdArguments();
        }
        public void FillArgList(string[] args)
        {
            // The arguments are joined with no separator, so "/a:1" and "/b:2" become "/a:1/b:2",
            // and spaces that separated words within one value are lost.
            StringBuilder sb1 = new StringBuilder();

            for (int i = 0; i < args.Length; i++)
            {
                sb1.Append(args[i]);
            }

            parseCmdOption(sb1.ToString());
            cmdArgs.Sort();
            return;
        }
        protected void parseCmdOption(string cmd)
        {
            CmdArguments ca = null;
            int ix;

            // Splitting on '/' means a value that itself contains a slash is broken into separate
            // options.
            string[] ss = cmd.Split(DelimitSlash);

            for (int i = 0; i < ss.Length; i++)
            {
                if (ss[i] != String.Empty)
                {
                    ca = new CmdArguments();
                    ix = ss[i].IndexOf(DelimitColon);
                    // When there is no colon, or the colon comes first, the whole piece becomes
                    // the title with an empty value. "winAuth:0" gives title "winAuth" and value
                    // "0", and "ConnStr:a:b" keeps "a:b" as the value.
                    if (ix <= 0)
                    {
                        ca.cmdTitle = ss[i];
                        ca.cmdValue = String.Empty;
                    }
                    else
                    {
                        ca.cmdTitle = ss[i].Substring(0, ix);
                        ca.cmdValue = ss[i].Substring(ix + 1, ss[i].Length - ix - 1);
                    }
                    cmdArgs.Add(ca);
                }
            }
        }

        /// <summary>
        /// Returns the value of a matching entry, or an empty string when there is no match or the
        /// search throws. With duplicate titles, BinarySearch may return any one of them.
        /// </summary>
        public string findOption(CmdArguments ca)
        {
            int ix;
            string rtn = String.Empty;
            try
            {
                ix = cmdArgs.BinarySearch(ca);

                if (ix >= 0)
                {
                    rtn = cmdArgs[ix].cmdValue;
                }
            }
            catch (Exception)
            {
                rtn = String.Empty;
            }
            return rtn;
        }
    }

}
