/*
 * Runs one database transfer (In, Out or Schema) described by a single XML argument. The
 * constructor lays out nine empty parameter slots in nodeIndex order, and readCmdLine hands the
 * XML to transXmlParser, which fills those slots by position. Main then clears the TransferErrLog
 * registry value and dispatches on the Direction slot to TransferIn, TransferOut or
 * TransferSchemaOut. Each of these builds a transfer object from the slots, runs it, writes its
 * error list to temp\transfer\transfererrors.txt and records that path, or an empty string, in
 * TransferErrLog. Around the run, Main sets the TransferActive handle; afterwards it resets it,
 * signals TransferComplete and releases the mutex.
 */
using System;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.PhdSql.Tables.Base;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Diagnostics;

namespace databaseTransfer
{
    /// <summary>
    /// Positions in Program.nodes; the order must match both the constructor's Add calls and the
    /// order of child elements in the XML, because slots are filled by position, not by name.
    /// </summary>
    public enum nodeIndex { DatabaseServer = 0, DatabaseName, DatabaseUser, DatabasePassword, Direction, FileName, FilePath, WorkDir, phzPw }

    class Program
    {
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER written by SetRegValue; readCmdLine reads the same
        /// path spelled out in full.
        /// </summary>
        const string defaultKey = @"SOFTWARE\PRIVARA Consultants\PHD";
        private phdMutexCl mutex = null;
        private string mutexGuid;
        /// <summary>
        /// Set at the start of Main and reset at its end, and also reset earlier by TransferOut
        /// when its transfer returns false.
        /// </summary>
        private PhdWaitHandle transferActive;

        /// <summary>
        /// Parameter slots indexed by nodeIndex; a slot's node name plays no part in filling it.
        /// </summary>
        private List<cmdLineElement> nodes;
        /// <summary>
        /// Creates the nine slots with empty values in nodeIndex order. An element missing from the
        /// XML leaves its slot empty, and an empty user or password leads AllocateTrans and
        /// TransferIn to Windows authentication.
        /// </summary>
        private Program()
        {
            nodes = new List<cmdLineElement>();
            cmdLineElement node = new cmdLineElement();
            node.node = "DatabaseServer"; node.nodeType = nodeTypeEnum.param; node.nodeValue = string.Empty;
            nodes.Add(node);

            node = new cmdLineElement();
            node.node = "DatabaseName"; node.nodeType = nodeTypeEnum.param; node.nodeValue = string.Empty;
            nodes.Add(node);

            node = new cmdLineElement();
            node.node = "DatabaseUser"; node.nodeType = nodeTypeEnum.param; node.nodeValue = string.Empty;
            nodes.Add(node);

            node = new cmdLineElement();
            node.node = "DatabasePassword"; node.nodeType = nodeTypeEnum.param; node.nodeValue = string.Empty;
            nodes.Add(node);

            node = new cmdLineElement();
            node.node = "Direction"; node.nodeType = nodeTypeEnum.param; node.nodeValue = string.Empty;
            nodes.Add(node);

            node = new cmdLineElement();
            node.node = "FileName"; node.nodeType = nodeTypeEnum.param; node.nodeValue = string.Empty;
            nodes.Add(node);

            node = new cmdLineElement();
            node.node = "FilePath"; node.nodeType = nodeTypeEnum.param; node.nodeValue = string.Empty;
            nodes.Add(node);

            node = new cmdLineElement();
            node.node = "WorkDir"; node.nodeType = nodeTypeEnum.param; node.nodeValue = string.Empty;
            nodes.Add(node);

            // This slot is named password but sits at nodeIndex.phzPw; its value comes from
            // whatever element follows WorkDir, which is Phz3Password in the built-in samples.
            node = new cmdLineElement();
            node.node = "password"; node.nodeType = nodeTypeEnum.param; node.nodeValue = string.Empty;
            nodes.Add(node);
        }

        /// <summary>
        /// Writes value under defaultKey in HKEY_CURRENT_USER, creating the key if it is absent.
        /// Returns false when the key cannot be opened or SetValue throws; the exception is only
        /// traced.
        /// </summary>
        public bool SetRegValue(string node, string value)
        {
            bool retValue = true;

            RegistryKey regPHD = Registry.CurrentUser.CreateSubKey(defaultKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (regPHD != null)
            {
                try
                {
                    regPHD.SetValue(node, value);
                }
                catch (System.Exception e)
                {
                    Trace.WriteLine("Updating the " + node.Trim() + " failed, Error -> " + e.Message);
                    retValue = false;
                }
            }
            else
            {
                retValue = false;
            }

            return retValue;
        }

        /// <summary>
        /// Fills the slots from the XML in args[0] and returns true. Any other argument count
        /// leaves the slots empty and returns false. Malformed XML surfaces as an exception from
        /// the parser.
        /// </summary>
        bool readCmdLine(string[] args)
        {
            bool retValue = true;
            transXmlParser parser;

            if (args.Length == 1)
            {
                parser = new transXmlParser(args[0]);
                // Starts at DatabaseServer and walks its following siblings, so the first element
                // fills slot 0, the next slot 1, and so on.
                parser.ReadNodes(@"/Transfer/Database/DatabaseServer", this.nodes);

                // Registry.GetValue gives the default "" when the value is absent and null when
                // the key is missing; "as string" also yields null for a non-string value.
                mutexGuid = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\PRIVARA Consultants\PHD", "transGuid", "") as string;
            }
            else
            {
                return false;
            }

            return retValue;
        }

        /// <summary>
        /// Runs an export built by AllocateTrans. The previous error file is deleted first so a
        /// stale list never outlives a clean run. For example, a run with three errors writes three
        /// lines and stores the path in TransferErrLog, while a run with none stores an empty
        /// string. When Errors is null, the registry value stays as Main cleared it.
        /// </summary>
        void TransferOut()
        {
            bool retval;
            transferDatabaseOut XferOut;
            StreamWriter logfile;
            // Relative to the current working directory, so the error file's location follows
            // where the process was started.
            string XferErrFile = Directory.GetCurrentDirectory() + @"\temp\transfer\transfererrors.txt";

            if (File.Exists(XferErrFile))
                File.Delete(XferErrFile);

            XferOut = AllocateTrans();
            Trace.WriteLine("Call Transfer Out.");
            retval = XferOut.TransferOut();
            Trace.WriteLine("End Transfer Out.");
            if (XferOut.Errors != null)
            {
                Trace.WriteLine("Write Error Log. Number of error log files " + XferOut.Errors.Count.ToString());
                if (XferOut.Errors.Count > 0)
                {
                    // As in TransferIn, the directory is created first, since a missing
                    // temp\transfer folder would make the writer throw.
                    checkErrorLogDir(XferErrFile);
                    logfile = new StreamWriter(XferErrFile);

                    for (int x = 0; x < XferOut.Errors.Count; x++)
                    {
                        logfile.WriteLine(XferOut.Errors[x]);
                    }

                    logfile.Close();
                    SetRegValue("TransferErrLog", XferErrFile);
                }
                else
                {
                    SetRegValue("TransferErrLog", "");
                }
            }

            // A false result resets TransferActive here already; Main resets it again regardless.
            if(!retval)
            {
                transferActive.Reset();
            }
        }

        /// <summary>
        /// Works like TransferOut but exports only the schema. The result of TransferSchemaOut is
        /// not checked, so TransferActive is left to Main. The return after the log is written only
        /// skips the else branch.
        /// </summary>
        void TransferSchemaOut()
        {
            transferDatabaseOut XferOut;
            StreamWriter logfile;
            string XferErrFile = Directory.GetCurrentDirectory() + @"\temp\transfer\transfererrors.txt";

            if (File.Exists(XferErrFile))
                File.Delete(XferErrFile);

            XferOut = AllocateTrans();
            Trace.WriteLine("Call Schema Transfer Out.");
            XferOut.TransferSchemaOut();
            Trace.WriteLine("End Schema Transfer Out.");
            Trace.WriteLine("Write Error Log.");
            if (XferOut.Errors != null)
            {
                if (XferOut.Errors.Count > 0)
                {
                    checkErrorLogDir(XferErrFile);
                    logfile = new StreamWriter(XferErrFile);

                    for (int x = 0; x < XferOut.Errors.Count; x++)
                    {
                        logfile.WriteLine(XferOut.Errors[x]);
                    }

                    logfile.Close();
                    SetRegValue("TransferErrLog", XferErrFile);
                    return;
                }
                else
                {
                    SetRegValue("TransferErrLog", "");
                }
            }
        }

        /// <summary>
        /// Builds the export object from the slots. SQL authentication is chosen only when both
        /// user and password are non-empty; a user with an empty password falls back to the
        /// Windows-authentication constructor, which takes neither value. Either constructor gets
        /// true as its last argument.
        /// </summary>
        transferDatabaseOut AllocateTrans()
        {
            transferDatabaseOut XferOut;

            if (nodes[(int)nodeIndex.DatabaseUser].nodeValue != string.Empty && nodes[(int)nodeIndex.DatabasePassword].nodeValue != string.Empty)
            {
                Trace.WriteLine("Constructor call using SQL Authority.");
                XferOut = new transferDatabaseOut(nodes[(int)nodeIndex.DatabaseServer].nodeValue,
                    nodes[(int)nodeIndex.DatabaseName].nodeValue,
                    nodes[(int)nodeIndex.DatabaseUser].nodeValue,
                    nodes[(int)nodeIndex.DatabasePassword].nodeValue,
                    nodes[(int)nodeIndex.FileName].nodeValue,
                    nodes[(int)nodeIndex.FilePath].nodeValue,
                    nodes[(int)nodeIndex.WorkDir].nodeValue,
                    nodes[(int)nodeIndex.phzPw].nodeValue, true);
            }
            else
            {
                Trace.WriteLine("Constructor call using Windows Authority.");
                XferOut = new transferDatabaseOut(nodes[(int)nodeIndex.DatabaseServer].nodeValue,
                    nodes[(int)nodeIndex.DatabaseName].nodeValue,
                    nodes[(int)nodeIndex.FileName].nodeValue,
                    nodes[(int)nodeIndex.FilePath].nodeValue,
                    nodes[(int)nodeIndex.WorkDir].nodeValue,
                    nodes[(int)nodeIndex.phzPw].nodeValue, true);
            }

            return XferOut;
        }

        /// <summary>
        /// Imports from FilePath and, unlike the export, passes no FileName. Authentication is
        /// chosen as in AllocateTrans, and the error file is handled as in TransferOut, except that
        /// a failed import does not reset TransferActive here.
        /// </summary>
        void TransferIn()
        {
            transferDatabaseIn XferIn;
            StreamWriter logfile;
            string XferErrFile = Directory.GetCurrentDirectory() + @"\temp\transfer\transfererrors.txt";

            if (File.Exists(XferErrFile))
                File.Delete(XferErrFile);

            if (nodes[(int)nodeIndex.DatabaseUser].nodeValue != string.Empty && nodes[(int)nodeIndex.DatabasePassword].nodeValue != string.Empty)
            {
                Trace.WriteLine("Constructor call using SQL Authority.");
                XferIn = new transferDatabaseIn(nodes[(int)nodeIndex.DatabaseServer].nodeValue,
                    nodes[(int)nodeIndex.DatabaseName].nodeValue,
                    nodes[(int)nodeIndex.DatabaseUser].nodeValue,
                    nodes[(int)nodeIndex.DatabasePassword].nodeValue,
                    nodes[(int)nodeIndex.FilePath].nodeValue,
                    nodes[(int)nodeIndex.WorkDir].nodeValue,
                    nodes[(int)nodeIndex.phzPw].nodeValue, true);
            }
            else
            {
                Trace.WriteLine("Constructor call using Windows Authority.");
                XferIn = new transferDatabaseIn(nodes[(int)nodeIndex.DatabaseServer].nodeValue,
                    nodes[(int)nodeIndex.DatabaseName].nodeValue,
                    nodes[(int)nodeIndex.FilePath].nodeValue,
                    nodes[(int)nodeIndex.WorkDir].nodeValue,
                    nodes[(int)nodeIndex.phzPw].nodeValue, true);
            }

            Trace.WriteLine("");

            // The return value, if any, is not used; success is judged only through the Errors
            // list below.
            XferIn.TransferIn();

            Trace.WriteLine("");
            if (XferIn.Errors != null)
            {
                if (XferIn.Errors.Count > 0)
                {
                    checkErrorLogDir(XferErrFile);
                    logfile = new StreamWriter(XferErrFile);

                    for (int x = 0; x < XferIn.Errors.Count; x++)
                    {
                        logfile.WriteLine(XferIn.Errors[x]);
                    }

                    logfile.Close();
                    SetRegValue("TransferErrLog", XferErrFile);
                }
                else
                {
                    SetRegValue("TransferErrLog", "");
                }
            }
        }

        /// <summary>
        /// Console log path, deleted near the start of Main so each run begins without it.
        /// </summary>
        string conOutPath;
        /// <summary>
        /// Creates the directory part of errorLogName if needed, including any missing parents.
        /// Returns 0 when the directory exists afterwards and 1 otherwise.
        /// </summary>
        int checkErrorLogDir(string errorLogName)
        {
            int retValue = 0;

            string path = Path.GetDirectoryName(errorLogName);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            if (!Directory.Exists(path))
            {
                retValue = 1;
            }

            return retValue;
        }

        /// <summary>
        /// Reads args[0] directly. The words In, Out and Schema select built-in sample XML, and any
        /// other value is treated as the XML itself.
        /// </summary>
        static private void Main(string[] args)
        {
            Program prog = new Program();
            string[] sArgs = new string[1];
            string testCase = string.Empty;
            PhdWaitHandle transWait;

            // Signalled after the direction switch finishes, so a waiter on this handle can
            // tell the run has ended.
            transWait = new PhdWaitHandle("TransferComplete");
            Trace.WriteLine("Create TransferActive wait handle");
            // TransferActive is created, then set for the length of the run; it is reset after the
            // direction switch.
            prog.transferActive = new PhdWaitHandle("Global\\TransferActive",false);
            prog.transferActive.Set();
            Trace.WriteLine("Transfer active set");
            prog.mutex = new phdMutexCl("transferAborted",true);

            prog.conOutPath = Directory.GetCurrentDirectory() + @"\log\transConsoleOut.Log";
            if(File.Exists(prog.conOutPath))
            {
                File.Delete(prog.conOutPath);
            }

            testCase = args[0];
            switch (testCase)
            {
                case "In":
                    sArgs[0] = "<Transfer> <Database> <DatabaseServer>sqlhost1.example\\dev_2017</DatabaseServer> <DatabaseName>Phd_Sample</DatabaseName> <DatabaseUser></DatabaseUser> <DatabasePassword></DatabasePassword> <Direction>In</Direction> <FileName>sample.phz3</FileName> <FilePath>E:\\3_1_15_Data\\Transfers\\sample.phz3</FilePath><WorkDir>e:\\test\\path</WorkDir><Phz3Password>PASSWORD_PLACEHOLDER</Phz3Password> </Database> </Transfer>";
                    prog.readCmdLine(sArgs);
                    break;
                case "Out":
                    // The Out and Schema samples spell the element Filename; it still fills the
                    // FileName slot because only its position counts.
                    sArgs[0] = "<Transfer> <Database> <DatabaseServer>sqlhost2.example\\srv_2022</DatabaseServer> <DatabaseName>Phd_PlatformAlloc_3_1_10</DatabaseName> <DatabaseUser></DatabaseUser> <DatabasePassword></DatabasePassword> <Direction>Out</Direction> <Filename>Phd_PlatformAlloc_3_1_10.phz3</Filename> <FilePath>D:\\PRIVARA\\V3 Transfer Files</FilePath><WorkDir>e:\\test\\path</WorkDir><Phz3Password></Phz3Password></Database> </Transfer>";
                    prog.readCmdLine(sArgs);
                    break;
                case "Schema":
                    sArgs[0] = "<Transfer> <Database> <DatabaseServer>sqlhost1.example\\srv_3_1_12</DatabaseServer> <DatabaseName>Phd_Sample</DatabaseName> <DatabaseUser></DatabaseUser> <DatabasePassword></DatabasePassword> <Direction>Schema</Direction> <Filename>testDb</Filename> <FilePath></FilePath><WorkDir></WorkDir><Phz3Password></Phz3Password></Database> </Transfer>";
                    prog.readCmdLine(sArgs);
                    break;
                default:
                    prog.readCmdLine(args);
                    break;
            }

            // Traces every slot value except the two password slots. For those, only the word
            // Password is traced, and only when the value contains "password" in any case.
            for (int i = 0; i < prog.nodes.Count; i++)
            {
                if (prog.nodes[i].nodeType == nodeTypeEnum.param)
                {
                    if(i == (int) nodeIndex.DatabasePassword || i == (int) nodeIndex.phzPw)
                    {
                        if (prog.nodes[i].nodeValue.ToLower().Contains("password"))
                            Trace.WriteLine("Password");
                    }
                    else
                    {
                        Trace.WriteLine(prog.nodes[i].nodeValue);
                    }            
                }
            }

            // Cleared before the transfer so a path left by an earlier run is not taken as this
            // run's error log.
            prog.SetRegValue("TransferErrLog", "");

            Trace.WriteLine("new version");
            // Matching is case-sensitive, so "in" or "OUT" falls to the default branch.
            switch (prog.nodes[(int)nodeIndex.Direction].nodeValue)
            {
                case "Out":
                    Trace.WriteLine("Out call");
                    prog.TransferOut();
                    break;
                case "In":
                    Trace.WriteLine("In call");
                    prog.TransferIn();
                    Trace.WriteLine("After In call");
                    break;
                case "Schema":
                    Trace.WriteLine("Schema call");
                    prog.TransferSchemaOut();
                    break;
                default:
                    // An unknown direction does no transfer but still resets TransferActive,
                    // signals TransferComplete and releases the mutex.
                    break;
            }

            // Reached for every direction once the transfer method returns; an exception thrown by
            // a transfer skips these steps.
            Trace.WriteLine("Before Reset TransferActive.");
            prog.transferActive.Reset();
            Trace.WriteLine("Before Set TransferWait.");
            // Signalled only after TransferActive is reset, so anything woken by TransferComplete
            // already sees the transfer as inactive.
            transWait.Set();
            if ((prog.mutex != null))
            {
                Trace.WriteLine("Release Mutex");
                prog.mutex.release(true);
            }
            Trace.WriteLine("Transfer Complete");
        }
    }
}
