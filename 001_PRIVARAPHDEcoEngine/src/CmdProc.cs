/*
 * Runs the client side of a TCP request/response protocol to a separate engine process. Open
 * starts the engine, or finds one already running, through a system event named after this build.
 * Connect reads the engine's port from the registry, checks the protocol version and, for
 * interactive sessions, starts a listener that receives events from the engine. Nearly every
 * public method builds an EcoMessage on the shared command socket, appends arguments in the exact
 * order the engine reads them, sends it, and then reads the reply fields in order when the
 * response is OK or the error text when it is not. Failures return false and leave a message in
 * Error. Interactive case and scenario ids are tracked, and database and scenario changes are
 * forwarded to a secondary socket that an event thread may open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using PRIVARA.Common.Interfaces;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace PRIVARA.PHD.EcoEngine
{
  /// <summary>
  /// State here is shared between the calling thread and background threads. Event threads write
  /// PVCmdPort and m_pvSock, and they may call Disconnect when the engine connection drops.
  /// </summary>
  class CmdProc
  {
    /// <summary>
    /// Sets InteractiveCase to 0, overriding its -1 initializer, so before any interactive open the
    /// case id reads 0 while the scenario id reads -1. The assembly version is captured here
    /// because Open and Connect build the event name and the registry key from it.
    /// </summary>
    public CmdProc()
    {
      m_isDbOpen = false;
      InteractiveCase = 0;
      System.Reflection.AssemblyName assemblyName = typeof(CmdProc).Assembly.GetName();
      m_ver = assemblyName.Version;
    }

    /// <summary>
    /// Protocol number that the engine must return in its CheckVersion reply. Connect refuses any
    /// other value, so this constant and the engine must change together.
    /// </summary>
    const int EcoEngineVer = 29;

    #region private fields
    // For restarting if connection lost
    string m_server;
    string m_database;
    string m_user;
    string m_password;
    /// <summary>
    /// Sent with OpenDB and repeated as the sender name in every SendText and SendAll message.
    /// </summary>
    string m_phdUser;

    /// <summary>
    /// Engine process started by Open when the version-named event was not yet set.
    /// </summary>
    Process m_proc;
    /// <summary>
    /// Event listener created by the first interactive Connect and stopped by Disconnect. Connect
    /// checks whether it is null to decide whether the event path still has to be built.
    /// </summary>
    TcpListener m_listener;
    /// <summary>
    /// Request/response socket to the engine. It is assigned only in Connect, so every command
    /// method needs a successful Connect before it is called.
    /// </summary>
    Socket m_ecoSock;
    /// <summary>
    /// Secondary command connection, opened by an event thread when the engine's event handler
    /// returns a port. The two notify helpers write to it and treat null as nothing to notify.
    /// </summary>
    Socket m_pvSock;
    /// <summary>
    /// Background thread running EvtListen. Disconnect ends it.
    /// </summary>
    Thread m_evtThread;
    /// <summary>
    /// Sockets accepted by EvtListen, kept in arrival order. When the listener fails while more
    /// than one entry is held, the oldest one is shut down.
    /// </summary>
    List<Socket> m_evtSockets = new List<Socket>();
    /// <summary>
    /// Set true when OpenDB gets OK and false when CloseDB gets OK. GetConnectionInfo reports it.
    /// </summary>
    bool m_isDbOpen;
    /// <summary>
    /// Major, Minor and Build of this assembly name both the startup event and the registry key
    /// that holds the engine port, which ties both lookups to this exact build.
    /// </summary>
    Version m_ver;
    #endregion
    #region public fields

    /// <summary>
    /// Set on each failure path and never cleared on success, so it is meaningful only right after
    /// a false return.
    /// </summary>
    public string Error { get; private set; }
    /// <summary>
    /// Written by EvtListen on every accepted connection with the listener's own local port, so it
    /// ends up equal to EventPort.
    /// </summary>
    public int PVCmdPort { get; private set; }
    /// <summary>
    /// Second integer of the CheckVersion reply, refreshed on every successful version check.
    /// </summary>
    public int InstanceNum { get; private set; }
    /// <summary>
    /// Case id of the open interactive case, or -1 when none is open. An interactive open stores
    /// whatever caseId was passed, so a scenario-level open leaves it at 0.
    /// </summary>
    public int InteractiveCase { get; private set; } = -1;
    /// <summary>
    /// Scenario id of the open interactive scenario, or -1. OpenCase sets it only for interactive
    /// opens with caseId &lt;= 0.
    /// </summary>
    public int InteractiveScen { get; private set; } = -1;
    /// <summary>
    /// Port the operating system assigned to the event listener. It is sent to the engine in the
    /// StartEventQueue message.
    /// </summary>
    public int EventPort { get; private set; }
    public IPetroToPhdWinAPIInterface PetroToPhdWin { get; set; }

    #endregion

    /// <summary>
    /// Always hands back the stored connection details, even when no database is open. The return
    /// value only says whether the last successful OpenDB or CloseDB left the database open.
    /// </summary>
    public bool GetConnectionInfo(out string server,
                                  out string database,
                                  out string phdUser,
                                  out string user,
                                  out string password)
    {
      server = m_server;
      database = m_database;
      phdUser = m_phdUser;
      user = m_user;
      password = m_password;
      if (!m_isDbOpen)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Sends ReleaseLicense with no arguments. Success is judged from the response code alone. On
    /// OK the first reply string is the release code; otherwise that same position holds the error
    /// text.
    /// </summary>
    public bool DeleteLicense(out string releaseCode)
    {
      releaseCode = null;
      EcoMessage tx = new EcoMessage(m_ecoSock, (int)CmdType.ReleaseLicense);
      tx.Send();
      if (tx.Cmd != (int)CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      releaseCode = tx.GetString();
      return true;
    }

    /// <summary>
    /// Calls Connect non-interactively first, which may launch the engine, so this works before any
    /// session has been set up. On OK the reply holds the system id string followed by the
    /// days-left integer; daysLeft stays -1 on failure.
    /// </summary>
    public bool GetLicense(out string systemId, out int daysLeft)
    {
      daysLeft = -1;
      systemId = "";
      if (!Connect("localhost", false))
      {
        Error = "Unable to connect to EcoEngine";
        return false;
      }
      EcoMessage tx = new EcoMessage(m_ecoSock, (int)CmdType.GetLicense);
      tx.Send();
      if (tx.Cmd != (int)CmdRsp.OK)
      {
        Error = "Unable to connect to EcoEngine";
        return false;
      }
      systemId = tx.GetString();
      daysLeft = tx.GetInt();
      return true;
    }

    /// <summary>
    /// Returns true without launching anything when the version-named event is already set,
    /// treating that as an engine of this build being up. Otherwise it starts the engine and waits
    /// for the engine to set the event.
    /// </summary>
    public bool Open()
    {
      string tmp1 = "EcoEngine." + m_ver.Major.ToString() + "." + m_ver.Minor.ToString() + "." + m_ver.Build.ToString();
      try
      {
        // Opens the named manual-reset event, or creates it unset. Because it is manual-reset it
        // stays set once signalled, so WaitOne(0) is a non-blocking check of whether the engine
        // already started.
        EventWaitHandle loaded = new EventWaitHandle(false, EventResetMode.ManualReset, tmp1);
        if (loaded.WaitOne(0))
        {
          LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Info, 0, 0, "CmdProc.Open", 295, "EcoEngine already running");
          return true;
        }

        m_proc = new Process();
        // The engine executable is looked up in the process's current working directory, which is
        // not necessarily the directory the application was started from.
        string curDir = System.IO.Directory.GetCurrentDirectory();
        m_proc.StartInfo.FileName = curDir + "\\PHDEco.exe";
        m_proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        m_proc.Start();

        // Default of 5 secs is too short for some earlier PCs

        int waitTime = 10000;
        // Registry.GetValue returns null when the key is missing and the supplied 10000 when only
        // the value is missing, so both cases wait 10 seconds. A value that cannot be converted
        // makes Convert throw, which lands in the catch below.
        object value = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\PRIVARA Consultants\\PHDwin\\EcoEngine", "WaitTime", 10000);
        if (value != null) // Registry value found
        {
          waitTime = Convert.ToInt32(value);
        }

        // Blocks for up to waitTime milliseconds. On timeout the started process is left running
        // but failure is reported.
        if (!loaded.WaitOne(waitTime))
        {
          LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Info, 0, 0, "CmdProc.Open", 319, "Timed out waiting for EcoEngine");
          Error = "Timed out waiting for EcoEngine";
          return false;
        }
      }
      catch (Exception ex)
      {
        // Covers failures in creating the event, reading the registry or starting the process. The
        // detail goes to the log, and callers see a generic message in Error.
        LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Info, 0, 0, "CmdProc.Open", 323, ex.Message);
        Error = "Unable to start EcoEngine.";
        return false;
      }
      return true;
    }

    /// <summary>
    /// Keeps m_ecoSock while it reports Connected; otherwise it starts or finds the engine and
    /// opens a new socket. The version handshake runs on every call, even on a socket that already
    /// exists, so Connect also serves as a liveness and version check.
    /// </summary>
    public bool Connect(string host, bool isInteractive)
    {
      IPEndPoint ep;
      if (m_ecoSock == null || !(m_ecoSock.Connected))
      {
        if (!Open())
        {
          return false;
        }
        try
        {
          // The port comes from the per-user key named after this build. A missing key yields an
          // empty string, whose conversion throws into the catch; a key without the value yields
          // "0", which is rejected just below.
          string tmp1 = Registry.GetValue("HKEY_CURRENT_USER\\Software\\PRIVARA Consultants\\PHDwin\\EcoEngine." + m_ver.Major.ToString() + "." + m_ver.Minor.ToString() + "." + m_ver.Build.ToString(), "TCP Port", "0")?.ToString() ?? string.Empty;
          int port = tmp1 == null ? 0 : Convert.ToInt32(tmp1);
          if (port <= 0)
          {
            Error = "Unable to read EcoEngine port from registry.";
            return false;
          }
          // Plain IPv4 TCP stream socket. The host is usually "localhost", as in the callers
          // within this class.
          m_ecoSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
          m_ecoSock.Connect(host, port);
          if (!m_ecoSock.Connected)
          {
            Error = "Unable to connect to EcoEngine.";
            LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Info, 0, 0, "CmdProc.Connect", 353, Error + " Socket.Connect failed");
            return false;
          }
        }
        catch (Exception ex)
        {
          Error = "Unable to connect to EcoEngine. Inner: " + ex.Message;
          LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Info, 0, 0, "CmdProc.Connect", 360, Error);
          return false;
        }
      }
      // Handshake. The reply must be OK and must then hold the engine's protocol number followed
      // by its instance number, read in that order.
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.CheckVersion);
      tx.Send();
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = "Unable to connect to EcoEngine";
        LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Info, 0, 0, "CmdProc.Connect", 370, Error + " Bad response from EcoEngine");
        return false;
      }
      // For example, an engine replying OK with 28 is refused here, and InstanceNum keeps its
      // previous value because the second integer is never read.
      if (tx.GetInt() != EcoEngineVer)
      {
        // Looks like we need to restart Eco Engine
        Error = "Incorrect version of EcoEngine running";
        LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Info, 0, 0, "CmdProc.Connect", 377, Error);
        return false;
      }
      InstanceNum = tx.GetInt();


      // Interactive callers also need the event path. It is built only while m_listener is null,
      // so a repeated interactive Connect with the listener running just returns true.
      if (isInteractive)
      {
        try
        {
          // Port 0 lets the operating system pick a free port. The real port is read back from
          // LocalEndpoint after Start, which is why EventPort comes from the listener and not from
          // ep.
          ep = new IPEndPoint(IPAddress.Any, 0);
          if (m_listener == null)
          {
            m_listener = new TcpListener(ep);
            m_listener.Start();
            EventPort = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_evtThread = new Thread(() =>
            {
              EvtListen(ep.Port);
            });
            // Marked as background so the accept loop never keeps the process alive at exit.
            m_evtThread.IsBackground = true;
            m_evtThread.Start();
            // The engine is told the event port only after the listener has started, so its
            // incoming connection has a listening socket to reach. The application id goes along
            // as a string.
            tx = new EcoMessage(m_ecoSock, CmdType.StartEventQueue);
            tx.AddInt(EventPort);
            tx.AddString(TableIdCl.AppId.ToString());
            tx.Send();
            if (tx.Cmd != CmdRsp.OK)
            {
              // The refusal text is the first reply string. The listener and its thread were
              // already started at this point and stay in place.
              Error = tx.GetString();
              LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Info, 0, 0, "CmdProc.Connect", 406, Error);
              return false;
            }
          }
          return true;
        }
        catch (Exception ex)
        {
          // Any failure while creating the listener, starting the thread or exchanging
          // StartEventQueue ends up here with the exception text attached.
          Error = "Failed to initialize eco event thread: " + ex.Message;
          LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Info, 0, 0, "CmdProc.Connect", 416, Error);
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Accept loop for engine event connections. Each accepted socket is recorded and served by its
    /// own background thread running EvtConnect. The loop ends at the first exception from
    /// AcceptSocket, which is what happens when Disconnect stops the listener.
    /// </summary>
    private void EvtListen(int port)
    {
      while (true)
      {
        Socket sock;
        try
        {
          #region Initialize Thread
          sock = m_listener.AcceptSocket();
          m_evtSockets.Add(sock);
          // Reads the listener's port, not the remote one, so the value is the same for every
          // connection.
          PVCmdPort = ((IPEndPoint)m_listener.LocalEndpoint).Port;
          // sock is declared inside the loop, so each lambda captures its own socket and not
          // whichever socket was accepted last.
          Thread tmp2 = new Thread(() =>
          {
            EvtConnect(sock);
          });
          tmp2.IsBackground = true;
          tmp2.Start();
          #endregion
        }
        catch (Exception e1)
        {
          // On exit with more than one accepted socket, the oldest is removed and shut down.
          // ObjectDisposedException means it was already closed elsewhere and is ignored.
          if (m_evtSockets.Count > 1)
          {
            try
            {
              Socket oldSocket = m_evtSockets[0];
              m_evtSockets.RemoveAt(0);
              oldSocket.Shutdown(SocketShutdown.Both);
              oldSocket.Close();
            }
            catch (ObjectDisposedException e12) { }
          }
          break;
        }
      }
    }

    /// <summary>
    /// Reads messages from one event connection until the connection ends. Event messages go to
    /// EcoEvents.Handle, whose result picks the action: -1 closes this connection, 0 does nothing
    /// more, and any other value is taken as a localhost port for the secondary command socket.
    /// Messages of other types are read and dropped.
    /// </summary>
    private void EvtConnect(Socket sock)
    {
      // Records whether this connection produced the secondary command socket. That decides how a
      // dropped connection is handled below.
      bool didCmdConn = false;
      while (true)
      {
        try
        {
          if (sock == null)
            break;
          EcoMessage rx = new EcoMessage(sock);
          try
          {
            // ObjectDisposedException here means the socket was closed, for example by the -1 path
            // or by EvtListen on exit, and it ends this thread quietly.
            rx.Receive();
          }
          catch (ObjectDisposedException e5) { break; }
          if (rx.Cmd == CmdType.Event)
          {
            EcoEvents handleEvents = new EcoEvents();
            // Example: a result of 5000 makes this thread connect m_pvSock to localhost:5000 and
            // mark didCmdConn.
            int tmp1 = handleEvents.Handle(rx, this);
            if (tmp1 == -1)
            {
              sock.Close();
              break;
            }
            if (tmp1 != 0)
            {
              didCmdConn = true;
              try
              {
                m_pvSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // NoDelay makes the small notification messages go out at once instead of waiting
                // to be coalesced.
                m_pvSock.NoDelay = true;
                m_pvSock.Connect("localhost", tmp1);
              }
              catch (SocketException se)
              {
                // A failed connect leaves m_pvSock null, so SendPVNewDatabase and
                // SendPVNewScenario then skip sending.
                m_pvSock = null;
              }
            }
          }
        }
        catch (SocketException se)
        {
          // 10053 and 10054 are the Winsock codes for a connection aborted locally or reset by the
          // peer. Other socket errors are not acted on, and the loop goes back to reading.
          if (se.ErrorCode == 10053 || se.ErrorCode == 10054)
          {
            sock.Close();
            // If this connection set up the secondary socket, only that socket is dropped.
            // Otherwise the engine itself is treated as gone: the session is torn down and
            // EcoEngineDown is raised.
            if (didCmdConn)
            {
              // Only one command connection is supported
              if (m_pvSock != null)
                m_pvSock.Close();
              m_pvSock = null;
            }
            else
            {
              Disconnect();
              PhdEventArgs<int> ecoDown = new PhdEventArgs<int>("From CaseEco", 0);
              // Posted to the WPF dispatcher at Send priority so handlers run on the UI thread.
              // When there is no current Application, the null-conditional skips the notification.
              System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => PhdEventMgrCl.EventManager.Fire<PhdEventArgs<int>>("EcoEngineDown", this, ecoDown)), System.Windows.Threading.DispatcherPriority.Send);
            }
            break;
          }
        }
      }
    }
    /// <summary>
    /// Passes the new connection string to the secondary command socket if one exists. The reply is
    /// not examined, and socket errors are swallowed so that a missing or broken peer never makes
    /// OpenDB fail.
    /// </summary>
    private void SendPVNewDatabase(string connStr)
    {

      if (m_pvSock != null)
      {
        EcoMessage tx = new EcoMessage(m_pvSock, CmdType.NewDatabase);
        tx.AddString(connStr);
        try
        {
          tx.Send();
        }
        catch (SocketException se) { }
      }
    }

    /// <summary>
    /// Same pattern as SendPVNewDatabase, carrying the id of the newly opened interactive scenario.
    /// </summary>
    private void SendPVNewScenario(int scenarioId)
    {
      if (m_pvSock != null)
      {
        EcoMessage tx = new EcoMessage(m_pvSock, CmdType.NewScenario);
        tx.AddInt(scenarioId);
        try
        {
          tx.Send();
        }
        catch (SocketException se) { }
      }
    }
    /// <summary>
    /// Tears the session down in order. Stopping the listener makes EvtListen's AcceptSocket throw
    /// and exit, the event thread is aborted, and then EndTask is sent on the command socket before
    /// that socket is closed. Exceptions are ignored and the interactive ids are reset regardless,
    /// so this can be called on a half-open session.
    /// </summary>
    public void Disconnect()
    {
      try
      {
        if (m_listener != null)
        {
          m_listener.Stop();
          m_listener = null;
        }
        if (m_evtThread != null)
        {
          m_evtThread.Abort();
        }
        if (m_ecoSock != null)
        {
          EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.EndTask);
          // The final EndTask uses Send(false), and no reply field is read from it.
          tx.Send(false);
          m_ecoSock.Close();
          m_ecoSock = null;
        }
      }
      catch (Exception e1)
      {
        // Don't care at this point.  We are going to shut EcoEngine anyway.
      }
      InteractiveCase = -1;
      InteractiveScen = -1;
    }

    /// <summary>
    /// Stores the connection details for GetConnectionInfo and then sends a semicolon-separated
    /// key=value connection string plus the user name. With a user name the string uses UID and
    /// PWD; without one it uses Trusted_Connection=yes. After OK the same string is forwarded to
    /// the secondary command socket.
    /// </summary>
    public bool OpenDB(string server, string database, string phdUser, string user, string password)
    {
      m_phdUser = phdUser;
      m_server = server;
      m_database = database;
      m_user = user;
      m_password = password;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.OpenDatabase);
      StringBuilder tmp1 = new StringBuilder();
      tmp1.Append("server=");
      tmp1.Append(m_server);
      tmp1.Append(";database=");
      tmp1.Append(m_database);
      // Example: server S, database D, user u and password p give
      // "server=S;database=D;UID=u;PWD=p;App=" followed by the fixed application name. With a null
      // password the string ends at "PWD=" and has no App part.
      if (m_user != null && m_user.Length > 0)
      {
        tmp1.Append(";UID=");
        tmp1.Append(m_user);
        tmp1.Append(";PWD=");
        if (m_password != null)
        {
          // App name is PHDEco to be consistent with pvAPI
          tmp1.Append(m_password + ";App=PHDEco");
        }
        else
          tmp1.Append("");
      }
      else
      {
        // App name is PHDEco to be consistent with pvAPI
        tmp1.Append(";Trusted_Connection=yes;App=PHDEco");
      }
      tx.AddString(tmp1.ToString());
      tx.AddString(phdUser);
      // A send failure does not touch m_isDbOpen, so any previous open state is kept.
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd == CmdRsp.OK)
      {
        // The flag is set before the secondary socket is notified, and a failed notification
        // cannot undo it.
        m_isDbOpen = true;
        SendPVNewDatabase(tmp1.ToString());
      }
      else
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Sends CloseDatabase with no arguments. On a non-OK reply it returns false without reading a
    /// reply string, and m_isDbOpen stays true.
    /// </summary>
    public bool CloseDB()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.CloseDatabase);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd == CmdRsp.OK)
      {
        m_isDbOpen = false;
      }
      else
        return false;
      return true;
    }

    /// <summary>
    /// caseId &lt;= 0 means a scenario-level open. Example: OpenCase(0, 7, 0, true) sets
    /// InteractiveScen to 7 and InteractiveCase to 0 and notifies the secondary socket; a following
    /// OpenCase(12, 7, 0, true) changes only InteractiveCase, to 12.
    /// </summary>
    public bool OpenCase(int caseId, int scenarioId, int qualifierId, bool isInteractive)
    {
      // Checked before anything is sent, so an invalid scenario never reaches the engine.
      if (scenarioId <= 0)
      {
        Error = "Invalid scenario ID: " + scenarioId.ToString();
        return false;
      }
      // Only one interactive scenario is kept open. Opening another scenario interactively first
      // closes the current one with CloseCase(0, scen, 0), and the result of that close is
      // ignored.
      if (caseId <= 0 && isInteractive)
      {
        // There can be only one open interactive scenario
        if (InteractiveScen > 0)
          CloseCase(0, InteractiveScen, 0);
      }
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.OpenCase);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      // Booleans travel as integers 1 and 0 throughout this protocol.
      tx.AddInt(isInteractive ? 1 : 0);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else
      {
        if (tx.Cmd != CmdRsp.OK)
        {
          Error = tx.GetString();
          return false;
        }
        // Interactive bookkeeping happens only after the engine accepts the open, so a refused
        // open leaves the previous ids in place.
        if (isInteractive)
        {
          if (caseId <= 0)
          {
            InteractiveScen = scenarioId;
            SendPVNewScenario(scenarioId);
          }
          InteractiveCase = caseId;
        }
        return true;
      }
    }

    /// <summary>
    /// Negative ids throw an exception instead of returning false. After OK, the interactive case
    /// is cleared only when all three ids match it with qualifier 0. The interactive scenario is
    /// cleared when caseId is 0 and the scenario matches. Example: with InteractiveScen 7 and
    /// InteractiveCase 0, CloseCase(0, 7, 0) clears both.
    /// </summary>
    public bool CloseCase(int caseId, int scenarioId, int qualifierId)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.CloseCase);
      if (caseId < 0 || scenarioId < 0 || qualifierId < 0)
      {
        throw new Exception("Invalid caseId, scenarioId, or qualifierId");
      }
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      if (caseId == InteractiveCase && scenarioId == InteractiveScen && qualifierId == 0)
      {
        // Case is closed and not reopened
        InteractiveCase = -1;
      }
      if (caseId == 0 && scenarioId == InteractiveScen)
      {
        // Interactive scenario is closed
        InteractiveScen = -1;
      }
      return true;
    }

    /// <summary>
    /// Takes scenarioId before caseId, unlike OpenCase and CloseCase. The interactive flag is
    /// worked out before closing, because CloseCase clears InteractiveCase. A case that matched the
    /// interactive ids with qualifier 0 is reopened interactively; any other case is reopened
    /// non-interactively.
    /// </summary>
    public bool ReloadCase(int scenarioId, int caseId, int qualifierId)
    {
      bool wasInteractive = false;
      if (caseId == InteractiveCase && scenarioId == InteractiveScen && qualifierId == 0)
      {
        wasInteractive = true;
      }
      if (!CloseCase(caseId, scenarioId, qualifierId))
      {
        return false;
      }
      return OpenCase(caseId, scenarioId, qualifierId, wasInteractive);
    }

    /// <summary>
    /// Message layout: target user id, the stored user name as sender, then the text.
    /// </summary>
    public bool SendText(int userId, String text)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.SendText);
      tx.AddInt(userId);
      tx.AddString(m_phdUser);
      tx.AddString(text);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Broadcast form of SendText: no target id, only the stored sender name and the text.
    /// </summary>
    public bool SendAll(string text)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.SendAll);
      tx.AddString(m_phdUser);
      tx.AddString(text);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// The reply holds a count and then a host and name string for each user. Keys and UserId are
    /// positions in the reply, not ids from the engine; for example, three users give keys 0, 1 and
    /// 2.
    /// </summary>
    public bool GetNetworkUsers(out Dictionary<int, UserStruct> users)
    {
      users = new Dictionary<int, UserStruct>();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetNetworkUsers);
      UserStruct us = new UserStruct();
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      int n = tx.GetInt();
      for (int i = 0; i < n; ++i)
      {

        us.Host = tx.GetString();
        us.Name = tx.GetString();
        us.UserId = i;
        users.Add(i, us);
      }
      return true;
    }

    /// <summary>
    /// Layout: the QC flag, then the case count, then each case id. An empty list is sent as a zero
    /// count.
    /// </summary>
    public bool CompileGroup(List<int> caseIds, bool disableForQC)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.CompileGroup);
      tx.AddInt(disableForQC ? 1 : 0);
      tx.AddInt(caseIds.Count);
      for (int idx = 0; idx < caseIds.Count; idx++)
      {
        tx.AddInt(caseIds[idx]);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Appends a count and then one record per segment: curve type, start and end dates, and begin
    /// and end cums, followed by data for that type. Deck projections add (month offset, value)
    /// pairs, scheduled segments add values only, and every other curve adds Q_Beg, Q_End, Decline,
    /// DeclMin and BFactor.
    /// </summary>
    private bool AddSegInfoList(ref EcoMessage msg, ref IList<IGraphInfo> segInfoList)
    {
      msg.AddInt(segInfoList.Count);
      for (int idx = 0; idx < segInfoList.Count; ++idx)
      {
        // Material-balance and formula curves are refused. By this point the count and earlier
        // records are already in msg, so on false the message must be thrown away; every caller
        // does that by returning at once.
        if (segInfoList[idx].TypeCurve == Projection_TypesEnum.Proj_MatBal || segInfoList[idx].TypeCurve == Projection_TypesEnum.Proj_Formula)
        {
          // Mat Bal and Formula are not allowed in this manner
          Error = "SegInfoList not valid for MatBal or Formula projections.";
          return false;
        }
        msg.AddInt(Convert.ToInt32(segInfoList[idx].TypeCurve));
        msg.AddDate(segInfoList[idx].SegmentDate);
        msg.AddDate(segInfoList[idx].SegmentEnd);
        msg.AddDouble(segInfoList[idx].BegCum);
        msg.AddDouble(segInfoList[idx].EndCum);
        if (segInfoList[idx].TypeCurve == Projection_TypesEnum.Proj_DeckProjection)
        {
          msg.AddInt(segInfoList[idx].DeckProjectionCount);
          for (int i = 0; i < segInfoList[idx].DeckProjectionCount; i++)
          {
            msg.AddInt(segInfoList[idx].GetDeckProjection(i).MonthOffset);
            msg.AddDouble(segInfoList[idx].GetDeckProjection(i).DeckValue);
          }

        }
        else if (segInfoList[idx].TypeCurve == Projection_TypesEnum.Proj_ProjSched)
        {
          msg.AddInt(segInfoList[idx].ScheduledSegmentCount);
          for (int i = 0; i < segInfoList[idx].ScheduledSegmentCount; i++)
          {
            // Only the product values are written here. ProjectionChanged also sends the date of
            // each scheduled segment.
            msg.AddDouble(segInfoList[idx].GetScheduledSegment(i).ProductValue);
          }
        }
        else
        {
          // All other curves have their projection parameters stored
          msg.AddDouble(segInfoList[idx].Q_Beg);
          msg.AddDouble(segInfoList[idx].Q_End);
          msg.AddDouble(segInfoList[idx].Decline);
          msg.AddDouble(segInfoList[idx].DeclMin);
          msg.AddDouble(segInfoList[idx].BFactor);
        }
      }
      return true;
    }
    /// <summary>
    /// Cumulative value at one date; cumVal stays -1 on failure. The precedence integer is passed
    /// through unchanged.
    /// </summary>
    public bool GetCumVDate(
      int caseId, int scenarioId, int qualifierId, int corpProductId,
      DateTime cumDate, int precedence, out double cumVal)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetCumVDate);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddDate(cumDate);
      tx.AddInt(precedence);
      cumVal = -1;
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        cumVal = tx.GetDouble();
      }
      return true;
    }

    /// <summary>
    /// Same query evaluated against the supplied segment list instead of the stored case data. The
    /// segments go after precedence, at the end of the request.
    /// </summary>
    public bool GetCumVDate(
      int caseId, int scenarioId, int qualifierId, int corpProductId,
      DateTime cumDate, int precedence, ref IList<IGraphInfo> segInfoList, out double cumVal)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetCumVDateSeg);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddDate(cumDate);
      tx.AddInt(precedence);
      cumVal = -1;
      if (!AddSegInfoList(ref tx, ref segInfoList))
        return false;
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        cumVal = tx.GetDouble();
      }
      return true;
    }

    /// <summary>
    /// Batch form. The reply must contain exactly as many values as dates were sent, or the call
    /// fails. cumVals is allocated up front, so it has the request's length even on failure and
    /// then holds zeros.
    /// </summary>
    public bool GetCumVDate(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, int precedence,
      ref DateTime[] cumDates, out double[] cumVals)
    {
      cumVals = new double[cumDates.Length];
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetCumVDateList);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(precedence);
      tx.AddInt(cumDates.Length);
      for (int i = 0; i < cumDates.Length; i++)
      {
        tx.AddDate(cumDates[i]);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int n = tx.GetInt();
        if (n != cumDates.Length)
        {
          Error = "GetCumVDate: Invalid count returned from EcoEngine";
          return false;
        }
        for (int i = 0; i < n; i++)
        {
          cumVals[i] = tx.GetDouble();
        }
      }
      return true;
    }
    /// <summary>
    /// The segment list comes before the date count and dates here, while in the single-date
    /// segment overload it comes last. The engine reads by position, so the order must not change.
    /// </summary>
    public bool GetCumVDate(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, int precedence,
      ref DateTime[] cumDates, ref IList<IGraphInfo> segInfoList, out double[] cumVals)
    {
      cumVals = new double[cumDates.Length];
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetCumVDateSegList);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(precedence);
      if (!AddSegInfoList(ref tx, ref segInfoList))
        return false;
      tx.AddInt(cumDates.Length);
      for (int i = 0; i < cumDates.Length; i++)
      {
        tx.AddDate(cumDates[i]);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int n = tx.GetInt();
        if (n != cumDates.Length)
        {
          Error = "GetCumVDate: Invalid count returned from EcoEngine";
          return false;
        }
        for (int i = 0; i < n; i++)
        {
          cumVals[i] = tx.GetDouble();
        }
      }
      return true;
    }
    /// <summary>
    /// Inverse lookup: the date at which the cumulative reaches cumVal. 1799-12-31 is the default
    /// on failure, and its year falls below the 1800 floor that the monthly queries enforce.
    /// </summary>
    public bool GetDateAtCum(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, double cumVal, int precedence, out DateTime cumDate)
    {
      cumDate = new DateTime(1799, 12, 31);

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetDateAtCum);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddDouble(cumVal);
      tx.AddInt(precedence);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        cumDate = tx.GetDate();
      }
      return true;
    }

    /// <summary>
    /// Segment-list variant of the inverse lookup. The segments are appended after precedence.
    /// </summary>
    public bool GetDateAtCum(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, double cumVal, int precedence, ref IList<IGraphInfo> segInfoList, out DateTime cumDate)
    {
      cumDate = new DateTime(1799, 12, 31);

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetDateAtCumSeg);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddDouble(cumVal);
      tx.AddInt(precedence);
      if (!AddSegInfoList(ref tx, ref segInfoList))
        return false;
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        cumDate = tx.GetDate();
      }
      return true;
    }

    /// <summary>
    /// Batch inverse lookup. The reply count must equal the number of cumulative values sent, and
    /// cumDates is pre-sized to that number even on failure.
    /// </summary>
    public bool GetDateAtCum(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, int precedence,
      ref double[] cumVals, out DateTime[] cumDates)
    {
      cumDates = new DateTime[cumVals.Length];
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetDateAtCumList);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(precedence);
      tx.AddInt(cumVals.Length);
      for (int i = 0; i < cumVals.Length; i++)
      {
        tx.AddDouble(cumVals[i]);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int n = tx.GetInt();
        if (n != cumVals.Length)
        {
          Error = "GetDateAtCum: Invalid count returned from EcoEngine";
          return false;
        }
        for (int i = 0; i < n; i++)
        {
          cumDates[i] = tx.GetDate();
        }
      }
      return true;
    }
    /// <summary>
    /// As in the batch cumulative query, the segment list precedes the value count and values.
    /// </summary>
    public bool GetDateAtCum(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, int precedence,
      ref double[] cumVals, ref IList<IGraphInfo> segInfoList, out DateTime[] cumDates)
    {
      cumDates = new DateTime[cumVals.Length];
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetDateAtCumSegList);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(precedence);
      if (!AddSegInfoList(ref tx, ref segInfoList))
        return false;
      tx.AddInt(cumVals.Length);
      for (int i = 0; i < cumVals.Length; i++)
      {
        tx.AddDouble(cumVals[i]);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int n = tx.GetInt();
        if (n != cumVals.Length)
        {
          Error = "GetDateAtCum: Invalid count returned from EcoEngine";
          return false;
        }
        for (int i = 0; i < n; i++)
        {
          cumDates[i] = tx.GetDate();
        }
      }
      return true;
    }
    /// <summary>
    /// Starts with an empty array; on OK, the array is sized by the count the engine returns and
    /// filled with that many dates.
    /// </summary>
    public bool GetSegmentDates(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, out DateTime[] dates)
    {
      dates = new DateTime[0];

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetSegmentDates);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int n = tx.GetInt();
        dates = new DateTime[n];
        for (int i = 0; i < n; i++)
        {
          dates[i] = tx.GetDate();
        }
      }
      return true;
    }

    /// <summary>
    /// Single value for one month, selected by product, stream category and interval type; val
    /// stays -1 on failure.
    /// </summary>
    public bool GetStreamCatValue(
      int caseId, int scenarioId, int corpProductId,
      int streamCat, int intType, DateTime month, out double val)
    {
      val = -1;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetStreamCatValue);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(corpProductId);
      tx.AddInt(streamCat);
      tx.AddInt(intType);
      tx.AddDate(month);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        val = tx.GetDouble();
      }
      return true;
    }
    /// <summary>
    /// A count of zero or less leaves the empty array, so callers get a zero-length array and never
    /// null.
    /// </summary>
    public bool GetMonthlyStreamCatValues(
      int caseId, int scenarioId, int corpProductId, int streamCat,
      int intType, DateTime start, DateTime end,
      out double[] vals)
    {
      vals = new double[0];
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMonthlyStreamCatValues);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(corpProductId);
      tx.AddInt(streamCat);
      tx.AddInt(intType);
      tx.AddDate(start);
      tx.AddDate(end);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int count = tx.GetInt();
        if (count > 0)
        {
          vals = new double[count];
          for (int i = 0; i < count; ++i)
          {
            vals[i] = tx.GetDouble();
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Segment-list form of GetProductValue. Unlike the overload below, it sends the dates without
    /// checking them.
    /// </summary>
    public bool GetProductValue(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, int stream, int intType,
      DateTime start, DateTime end, int precedence,
      ref IList<IGraphInfo> segInfoList,
      out double val)
    {
      val = -1;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetProductValueSeg);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(stream);
      tx.AddInt(intType);
      tx.AddDate(start);
      tx.AddDate(end);
      tx.AddInt(precedence);
      if (!AddSegInfoList(ref tx, ref segInfoList))
        return false;
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        val = tx.GetDouble();
      }
      return true;
    }
    public bool GetProductValue(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, int stream, int intType,
      DateTime start, DateTime end, int precedence, out double val)
    {
      val = 0;
      // Refused only when both dates fall before 1800; a single valid date is enough for the
      // request to be sent.
      if (start.Year < 1800 && end.Year < 1800)
      {
        Error = "Invalid start and/or end date.";
        return false;
      }
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetProductValue);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(stream);
      tx.AddInt(intType);
      tx.AddDate(start);
      tx.AddDate(end);
      tx.AddInt(precedence);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        val = tx.GetDouble();
      }
      return true;
    }

    /// <summary>
    /// On OK the reply holds the technical EUR followed by the cumulative at the report date. The
    /// negative-base flag travels as 1 or 0.
    /// </summary>
    public bool GetProductEURs(
      int caseId, int scenarioId, int qualifierId, int corpProductId,
      bool includeNegBase, out double techEUR, out double rptDateCum)
    {
      techEUR = 0;
      rptDateCum = 0;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetProductEURs);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(includeNegBase ? 1 : 0);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        techEUR = tx.GetDouble();
        rptDateCum = tx.GetDouble();
      }
      return true;
    }
    /// <summary>
    /// Single double reply; val stays 0.0 on failure.
    /// </summary>
    public bool GetPriorHistory(int caseId, int scenarioId, int qualifierId, int corpProductId, out double val)
    {
      val = 0.0;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetPriorHistory);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        val = tx.GetDouble();
      }
      return true;
    }

    /// <summary>
    /// Refused when either date falls before 1800. When start and end are in the same calendar
    /// month the call succeeds with an empty array without contacting the engine; for example, 3
    /// Jan and 28 Jan of one year return no values.
    /// </summary>
    public bool GetMonthlyCumValues(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, int streamId, int streamCatId, int intType,
      DateTime start, DateTime end, int precedence,
      out double[] vals)
    {
      vals = new double[0];
      int count = 0;
      if (start.Year < 1800 || end.Year < 1800)
      {
        Error = "Invalid start or end date.";
        return false;
      }
      if (start.Year == end.Year && start.Month == end.Month)
      {
        return true;
      }
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMonthlyCumValues);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(streamId);
      tx.AddInt(streamCatId);
      tx.AddInt(intType);
      tx.AddDate(start);
      tx.AddDate(end);
      tx.AddInt(precedence);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        count = tx.GetInt();
        if (count > 0)
        {
          vals = new double[count];
          for (int i = 0; i < count; ++i)
          {
            vals[i] = tx.GetDouble();
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Same date rules as GetMonthlyCumValues. The net-multiplier flag and convention id are
    /// appended after precedence.
    /// </summary>
    public bool GetMonthlyValues(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, int stream, int intType,
      DateTime start, DateTime end, int precedence, out double[] vals, bool inclNetMult, int conventionId)
    {
      vals = new double[0];
      int count = 0;
      if (start.Year < 1800 || end.Year < 1800)
      {
        Error = "Invalid start or end date.";
        return false;
      }
      if (start.Year == end.Year && start.Month == end.Month)
      {
        return true;
      }
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMonthlyValues);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(stream);
      tx.AddInt(intType);
      tx.AddDate(start);
      tx.AddDate(end);
      tx.AddInt(precedence);
      tx.AddInt(inclNetMult ? 1 : 0);
      tx.AddInt(conventionId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        count = tx.GetInt();
        if (count > 0)
        {
          vals = new double[count];
          for (int i = 0; i < count; ++i)
          {
            vals[i] = tx.GetDouble();
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Needs at least one date. An empty date list returns false without setting Error or sending
    /// anything.
    /// </summary>
    public bool GetMonthlyValues(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, int stream, int intType, int cumPrec, int ratePrec, int valueTypes,
      ref IList<IGraphInfo> segInfoList, ref List<DateTime> dates, out List<MonthValue> vals)
    {
      vals = new List<MonthValue>();
      if (dates.Count <= 0)
        return false;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMonthlyValuesSeg2);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(stream);
      tx.AddInt(intType);
      tx.AddInt(cumPrec);
      tx.AddInt(ratePrec);
      tx.AddInt(valueTypes);
      tx.AddInt(dates.Count);
      for (int i = 0; i < dates.Count; ++i)
      {
        tx.AddDate(dates[i]);
      }
      // ---------------- V3 ------------------
      if (segInfoList.Count == 0)
      {
        tx.AddInt(0);
      }
      else
      {
        if (!AddSegInfoList(ref tx, ref segInfoList))
          return false;
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int count = tx.GetInt();
        // Fields not requested in valueTypes are set to 0 and not read, which keeps the reply
        // cursor in line with what the engine sent.
        MonthValue mv;
        for (int i = 0; i < count; ++i)
        {
          mv.date = tx.GetDate();
          // valueTypes is a bit mask: 1 for rate, 2 for cum, 4 for volume. Example: 5 makes each
          // entry read a date, a rate and a volume, with cum left at 0.
          if ((valueTypes & 1) == 1)
            mv.rate = tx.GetDouble();
          else
            mv.rate = 0;
          if ((valueTypes & 2) == 2)
            mv.cum = tx.GetDouble();
          else
            mv.cum = 0;
          if ((valueTypes & 4) == 4)
            mv.volume = tx.GetDouble();
          else
            mv.volume = 0;
          vals.Add(mv);
        }
      }
      return true;
    }

    /// <summary>
    /// Segment-list form with the same date checks and the same early return for a single month.
    /// The segments follow precedence.
    /// </summary>
    public bool GetMonthlyValues(
      int caseId, int scenarioId, int qualifierId,
      int corpProductId, int stream, int intType,
      DateTime start, DateTime end, int precedence,
      ref IList<IGraphInfo> segInfoList, out double[] vals)
    {
      vals = new double[0];
      int count = 0;
      if (start.Year < 1800 || end.Year < 1800)
      {
        Error = "Invalid start or end date.";
        return false;
      }
      if (start.Year == end.Year && start.Month == end.Month)
      {
        return true;
      }
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMonthlyValuesSeg);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(stream);
      tx.AddInt(intType);
      tx.AddDate(start);
      tx.AddDate(end);
      tx.AddInt(precedence);
      if (!AddSegInfoList(ref tx, ref segInfoList))
        return false;
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        count = tx.GetInt();
        if (count > 0)
        {
          vals = new double[count];
          for (int i = 0; i < count; ++i)
          {
            vals[i] = tx.GetDouble();
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Sends the parent id, the product and the child ids. The first block of the reply (id, count,
    /// values) is always added. It is followed by a count of further blocks, each added only when
    /// it holds values, so cases with no data are missing from the result. A duplicate id in the
    /// reply would make Add throw out of this method.
    /// </summary>
    public bool GetNormalizedValues(
      int parentCaseId, int corpProductId,
      ObservableCollection<int> childList,
      out SortedDictionary<int, List<double>> values)
    {
      values = new SortedDictionary<int, List<double>>();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetNormalizedValues);
      tx.AddInt(parentCaseId);
      tx.AddInt(corpProductId);
      tx.AddInt(childList.Count);
      for (int i = 0; i < childList.Count; ++i)
      {
        tx.AddInt(childList[i]);
      }
      if (!tx.Send())
      {
        Error = "GetNormalizedValues: Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = "GetNormalizedValues: " + tx.GetString();
        return false;
      }
      else
      {
        List<double> sum2prod = new List<double>();
        int caseId;
        int cases;
        int count;
        double tmpVal;
        caseId = tx.GetInt();
        count = tx.GetInt();
        for (int j = 0; j < count; ++j)
        {
          tmpVal = tx.GetDouble();
          sum2prod.Add(tmpVal);
        }
        values.Add(caseId, sum2prod);
        cases = tx.GetInt(); // We already have 1
        for (int i = 0; i < cases; ++i)
        {
          sum2prod = new List<double>();
          caseId = tx.GetInt();
          count = tx.GetInt();
          for (int j = 0; j < count; ++j)
          {
            tmpVal = tx.GetDouble();
            sum2prod.Add(tmpVal);
          }

          if (sum2prod.Count > 0)
            values.Add(caseId, sum2prod);
        }
      }
      return true;
    }

    /// <summary>
    /// Deck value in effect for the product and stream at deckDate; deckValue stays 0 on failure.
    /// </summary>
    public bool GetResolvedDeckValue(int caseId, int scenarioId, int corpProductId, int corpStreamId, DateTime deckDate, out double deckValue)
    {
      deckValue = 0;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetResolvedDeckValue);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(corpProductId);
      tx.AddInt(corpStreamId);
      tx.AddDate(deckDate);
      if (!tx.Send())
      {
        Error = "GetResolvedDeckValue: Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = "GetResolvedDeckValue: " + tx.GetString();
        return false;
      }
      else
      {
        deckValue = tx.GetDouble();
      }
      return true;
    }
    /// <summary>
    /// A monthly series between the two dates. A count of zero or less leaves the empty array.
    /// </summary>
    public bool GetMonthlyDeckValues(int caseId, int scenarioId, int corpProductId,
      int corpStreamId, DateTime startDate, DateTime endDate, out double[] deckValues)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMonthlyDeckValues);
      deckValues = new double[0];
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(corpProductId);
      tx.AddInt(corpStreamId);
      tx.AddDate(startDate);
      tx.AddDate(endDate);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int count = tx.GetInt();
        if (count > 0)
        {
          deckValues = new double[count];
          for (int i = 0; i < count; ++i)
          {
            deckValues[i] = tx.GetDouble();
          }
        }
      }
      return true;
    }
    /// <summary>
    /// All six dates are preset to 1799-12-31 because the out struct has to be fully assigned on
    /// every return path. The reply order is history min and max, projection min and max, then
    /// formula min and max.
    /// </summary>
    public bool GetProdDates(
      int caseId, int scenarioId, int qualifierId, int corpProductId,
      Boolean ignoreHist, out ProdDates dates)
    {
      dates.minHistDate = new DateTime(1799, 12, 31);
      dates.maxHistDate = new DateTime(1799, 12, 31);
      dates.minProjDate = new DateTime(1799, 12, 31);
      dates.maxProjDate = new DateTime(1799, 12, 31);
      dates.minFormDate = new DateTime(1799, 12, 31);
      dates.maxFormDate = new DateTime(1799, 12, 31);

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetProdDates);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(ignoreHist ? 1 : 0);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        dates.minHistDate = tx.GetDate();
        dates.maxHistDate = tx.GetDate();
        dates.minProjDate = tx.GetDate();
        dates.maxProjDate = tx.GetDate();
        dates.minFormDate = tx.GetDate();
        dates.maxFormDate = tx.GetDate();
      }
      return true;
    }
    /// <summary>
    /// Segment-list form; the segments follow the ignore-history flag.
    /// </summary>
    public bool GetProdDates(
      int caseId, int scenarioId, int qualifierId, int corpProductId,
      Boolean ignoreHist, ref IList<IGraphInfo> segInfoList, out ProdDates dates)
    {
      dates.minHistDate = new DateTime(1799, 12, 31);
      dates.maxHistDate = new DateTime(1799, 12, 31);
      dates.minProjDate = new DateTime(1799, 12, 31);
      dates.maxProjDate = new DateTime(1799, 12, 31);
      dates.minFormDate = new DateTime(1799, 12, 31);
      dates.maxFormDate = new DateTime(1799, 12, 31);

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetProdDatesSeg);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(ignoreHist ? 1 : 0);
      if (!AddSegInfoList(ref tx, ref segInfoList))
        return false;
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        dates.minHistDate = tx.GetDate();
        dates.maxHistDate = tx.GetDate();
        dates.minProjDate = tx.GetDate();
        dates.maxProjDate = tx.GetDate();
        dates.minFormDate = tx.GetDate();
        dates.maxFormDate = tx.GetDate();
      }
      return true;
    }
    /// <summary>
    /// The reply holds a product count and then, for each product, its id and the same six dates as
    /// GetProdDates.
    /// </summary>
    public bool GetAllProdDates(
      int caseId, int scenarioId, int qualifierId,
      out Dictionary<int, ProdDates> dates)
    {
      dates = new Dictionary<int, ProdDates>();

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetAllProdDates);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        ProdDates pd;
        try
        {
          int count = tx.GetInt();
          for (int i = 0; i < count; ++i)
          {
            int prodId = tx.GetInt();
            pd.minHistDate = tx.GetDate();
            pd.maxHistDate = tx.GetDate();
            pd.minProjDate = tx.GetDate();
            pd.maxProjDate = tx.GetDate();
            pd.minFormDate = tx.GetDate();
            pd.maxFormDate = tx.GetDate();
            dates.Add(prodId, pd);
          }
        }
        catch (Exception ex)
        {
          // Read errors, including a duplicate product id making Add throw, are logged and turn
          // into false. Entries added before the error remain in dates.
          LogCl.Instance.LogMsg(LogSubsysEnum.EcoInterface, LogLevelEnum.Info, 0, 0, "CmdProc.GetAllProdDates", 1298, ex);
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// This and the five min/max date getters that follow share one shape: four ids in, one date
    /// out, with 1799-12-31 as the failure value.
    /// </summary>
    public bool GetMinHistDate(int caseId, int scenarioId, int qualifierId, int corpProductId, out DateTime minHistDate)
    {
      minHistDate = new DateTime(1799, 12, 31);
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMinHistDate);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        minHistDate = tx.GetDate();
      }
      return true;
    }

    public bool GetMaxHistDate(int caseId, int scenarioId, int qualifierId, int corpProductId, out DateTime maxHistDate)
    {
      maxHistDate = new DateTime(1799, 12, 31);
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMaxHistDate);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        maxHistDate = tx.GetDate();
      }
      return true;
    }

    public bool GetMinProjDate(int caseId, int scenarioId, int qualifierId,
      int corpProductId, out DateTime minProjDate)
    {
      minProjDate = new DateTime(1799, 12, 31);
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMinProjDate);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        minProjDate = tx.GetDate();
      }
      return true;
    }

    public bool GetMaxProjDate(int caseId, int scenarioId, int qualifierId,
      int corpProductId, out DateTime maxProjDate)
    {
      maxProjDate = new DateTime(1799, 12, 31);
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMaxProjDate);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        maxProjDate = tx.GetDate();
      }
      return true;
    }

    /// <summary>
    /// The formula-date getters also send the ignore-history flag as 1 or 0 after the product id.
    /// </summary>
    public bool GetMinFormDate(int caseId, int scenarioId, int qualifierId,
      int corpProductId, bool ignoreHist, out DateTime minFormDate)
    {
      minFormDate = new DateTime(1799, 12, 31);
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMinFormDate);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(ignoreHist ? 1 : 0);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        minFormDate = tx.GetDate();
      }
      return true;
    }

    public bool GetMaxFormDate(int caseId, int scenarioId, int qualifierId,
      int corpProductId, bool ignoreHist, out DateTime maxFormDate)
    {
      maxFormDate = new DateTime(1799, 12, 31);
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetMaxFormDate);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(ignoreHist ? 1 : 0);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        maxFormDate = tx.GetDate();
      }
      return true;
    }

    /// <summary>
    /// Returns the formula text stored for the case, scenario and product; formula stays empty on
    /// failure.
    /// </summary>
    public bool GetFormula(int caseId, int scenarioId, int corpProductId, out string formula)
    {
      formula = "";
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetFormula);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(corpProductId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        formula = tx.GetString();
      }
      return true;
    }

    /// <summary>
    /// formula must not be null, because TrimEnd runs before anything is sent. Trailing whitespace
    /// is removed and leading whitespace is kept.
    /// </summary>
    public bool CompileFormula(int caseId, int scenarioId, int corpProductId, string formula)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.CompileFormula);
      formula = formula.TrimEnd();
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(corpProductId);
      tx.AddString(formula);

      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// A flag saying whether XML is supplied comes before the XML string, and the XML string is
    /// appended in every case, even when it is null or empty.
    /// </summary>
    public bool GetModelFormula(int modelPhaseConfigProductId, bool canonical, string xml, out string formula)
    {
      formula = "";
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetModelFormula);
      tx.AddInt(modelPhaseConfigProductId);
      tx.AddInt(canonical ? 1 : 0);
      tx.AddInt(!string.IsNullOrEmpty(xml) ? 1 : 0);
      tx.AddString(xml);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        formula = tx.GetString();
      }
      return true;
    }

    /// <summary>
    /// Trims trailing whitespace like CompileFormula. The product id goes before the model phase
    /// configuration product id.
    /// </summary>
    public bool CompileModelFormula(int corpProductId, int modelPhaseConfigProductId, string formula)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.CompileModelFormula);
      formula = formula.TrimEnd();
      tx.AddInt(corpProductId);
      tx.AddInt(modelPhaseConfigProductId);
      tx.AddString(formula);

      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Unlike the other compile methods, the formula is sent untrimmed and as the last field, after
    /// the template settings, with booleans as 1 or 0.
    /// </summary>
    public bool CompileCashFormula(int cashTemplateId, int corpProductId, bool affectECL,
      bool annualSum, bool convertCurrency, int interestType, bool isDisabled, int reportProduct,
      int reportStream, bool sumAcrossCases, string formula)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.CompileCashFormula);

      tx.AddInt(cashTemplateId);
      tx.AddInt(corpProductId);
      tx.AddInt(affectECL ? 1 : 0);
      tx.AddInt(annualSum ? 1 : 0);
      tx.AddInt(convertCurrency ? 1 : 0);
      tx.AddInt(interestType);
      tx.AddInt(isDisabled ? 1 : 0);
      tx.AddInt(reportProduct);
      tx.AddInt(reportStream);
      tx.AddInt(sumAcrossCases ? 1 : 0);
      tx.AddString(formula);

      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// The table name comes first, then the case ids, then one eight-field record per product
    /// option.
    /// </summary>
    public bool AutofitMulti(List<int> cases, List<AutofitOptionsStruct> opts, string tableName)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.AutofitMulti);
      tx.AddString(tableName);
      tx.AddInt(cases.Count);
      for (int i = 0; i < cases.Count; i++)
      {
        tx.AddInt(cases[i]);
      }
      tx.AddInt(opts.Count);
      for (int i = 0; i < opts.Count; i++)
      {
        tx.AddInt(opts[i].corpProductId);
        tx.AddDouble(opts[i].minBfact);
        tx.AddDouble(opts[i].maxBfact);
        tx.AddDouble(opts[i].dMin);
        tx.AddInt(opts[i].yrsPastEOP);
        // The gas flag is worked out here and not taken from the options: it is 1 only when the
        // product id equals the Gas product type value.
        tx.AddInt((opts[i].corpProductId == (int)Product_TypesEnum.Gas) ? 1 : 0);
        tx.AddInt(opts[i].fitAllData ? 1 : 0);
        tx.AddInt(opts[i].overlapHistory ? 1 : 0);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// The table name comes last here, while AutofitMulti and SetDMinMulti put it first.
    /// </summary>
    public bool SetYrsPastEOP(List<int> cases, List<YrsPastEOPStruct> prodYrs, string tableName)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.SetYrsPastEOP);
      tx.AddInt(cases.Count);
      for (int i = 0; i < cases.Count; i++)
      {
        tx.AddInt(cases[i]);
      }
      tx.AddInt(prodYrs.Count);
      for (int i = 0; i < prodYrs.Count; i++)
      {
        tx.AddInt(prodYrs[i].corpProductId);
        tx.AddInt(prodYrs[i].yrsPastEOP);
      }
      tx.AddString(tableName);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Case ids, then product ids, then the table name last.
    /// </summary>
    public bool TruncateFirstSegment(List<int> cases, List<int> products, string tableName)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.TruncateFirstSegment);
      tx.AddInt(cases.Count);
      for (int i = 0; i < cases.Count; i++)
      {
        tx.AddInt(cases[i]);
      }
      tx.AddInt(products.Count);
      for (int i = 0; i < products.Count; i++)
      {
        tx.AddInt(products[i]);
      }
      tx.AddString(tableName);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Sends only the product id and dMin from each option record; the other option fields are left
    /// out.
    /// </summary>
    public bool SetDMinMulti(List<int> cases, List<AutofitOptionsStruct> opts, string tableName)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.SetDMinMulti);
      tx.AddString(tableName);
      tx.AddInt(cases.Count);
      for (int i = 0; i < cases.Count; i++)
      {
        tx.AddInt(cases[i]);
      }
      tx.AddInt(opts.Count);
      for (int i = 0; i < opts.Count; i++)
      {
        tx.AddInt(opts[i].corpProductId);
        tx.AddDouble(opts[i].dMin);
      }

      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Writes seven option fields in a fixed order. AutofitCurrentCase, AutofitSEDM and
    /// AutofitCullData all rely on this one layout.
    /// </summary>
    private void AddAutofitOptions(ref EcoMessage msg, AutofitOptionsStruct opts)
    {
      msg.AddInt(opts.fitAllData ? 1 : 0);
      msg.AddInt(opts.overlapHistory ? 1 : 0);
      msg.AddInt(opts.allowIncline ? 1 : 0);
      msg.AddDouble(opts.dMin);
      msg.AddDouble(opts.minBfact);
      msg.AddDouble(opts.maxBfact);
      msg.AddInt(opts.yrsPastEOP);
    }
    /// <summary>
    /// Sends (cum, rate) pairs. On OK the reply holds Qi, Qf, Cumi, Cumf and Decl, in that order.
    /// </summary>
    public bool AutofitLogCum(int CorpProductId, List<MonthValue> vals, out CumProjStruct cums)
    {
      cums = new CumProjStruct();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.FitLogCum);
      tx.AddInt(CorpProductId);
      tx.AddInt(vals.Count);
      for (int i = 0; i < vals.Count; ++i)
      {
        tx.AddDouble(vals[i].cum);
        tx.AddDouble(vals[i].rate);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        cums.Qi = tx.GetDouble();
        cums.Qf = tx.GetDouble();
        cums.Cumi = tx.GetDouble();
        cums.Cumf = tx.GetDouble();
        cums.Decl = tx.GetDouble();
      }
      return true;
    }
    /// <summary>
    /// Same request and reply layout as AutofitLogCum under a different command.
    /// </summary>
    public bool AutofitLinCum(int CorpProductId, List<MonthValue> vals, out CumProjStruct cums)
    {
      cums = new CumProjStruct();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.FitLinCum);
      tx.AddInt(CorpProductId);
      tx.AddInt(vals.Count);
      for (int i = 0; i < vals.Count; ++i)
      {
        tx.AddDouble(vals[i].cum);
        tx.AddDouble(vals[i].rate);
      }

      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        cums.Qi = tx.GetDouble();
        cums.Qf = tx.GetDouble();
        cums.Cumi = tx.GetDouble();
        cums.Cumf = tx.GetDouble();
        cums.Decl = tx.GetDouble();
      }
      return true;
    }
    /// <summary>
    /// Sends (rate, date) pairs, the reverse of the cum fits. The reply holds the start date, Qi,
    /// Qf, decline and a 64-bit segment length.
    /// </summary>
    public bool AutofitLinTime(int CorpProductId, List<MonthValue> vals, out ProjectionStruct p)
    {
      p = new ProjectionStruct();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.FitLinTime);
      tx.AddInt(CorpProductId);
      tx.AddInt(vals.Count);
      for (int i = 0; i < vals.Count; ++i)
      {
        tx.AddDouble(vals[i].rate);
        tx.AddDate(vals[i].date);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        p.startDate = tx.GetDate();
        p.Qi = tx.GetDouble();
        p.Qf = tx.GetDouble();
        p.Decline = tx.GetDouble();
        p.segLength = tx.GetInt64();
      }
      return true;
    }

    /// <summary>
    /// The request holds the product, the segment index, the history and force-exponential flags,
    /// then the shared options. The reply holds the start date, Qi, Qf, decline, b factor, 64-bit
    /// length and dMin, followed by a count of edge dates.
    /// </summary>
    public bool AutofitCurrentCase(int corpProductId, int segment, bool useHistory, bool forceExp, AutofitOptionsStruct opts, out ProjectionStruct p, out List<DateTime> edges)
    {
      p = new ProjectionStruct();
      edges = new List<DateTime>();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.AutofitCurrentCase);
      tx.AddInt(corpProductId);
      tx.AddInt(segment);
      tx.AddInt(Convert.ToInt32(useHistory));
      tx.AddInt(Convert.ToInt32(forceExp));
      AddAutofitOptions(ref tx, opts);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else
      {
        if (tx.Cmd != CmdRsp.OK)
        {
          Error = tx.GetString();
          return false;
        }
        p.startDate = tx.GetDate();
        p.Qi = tx.GetDouble();
        p.Qf = tx.GetDouble();
        p.Decline = tx.GetDouble();
        p.bFactor = tx.GetDouble();
        p.segLength = tx.GetInt64();
        p.dMin = tx.GetDouble();
        int count = tx.GetInt();
        for (int i = 0; i < count; ++i)
        {
          edges.Add(tx.GetDate());
        }
      }
      return true;
    }

    /// <summary>
    /// Like AutofitCurrentCase without the force-exponential flag in the request and without dMin
    /// in the reply.
    /// </summary>
    public bool AutofitSEDM(int corpProductId, int segment, bool useHistory, AutofitOptionsStruct opts, out ProjectionStruct p, out List<DateTime> edges)
    {

      p = new ProjectionStruct();
      edges = new List<DateTime>();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.FitSEDM);
      tx.AddInt(corpProductId);
      tx.AddInt(segment);
      tx.AddInt(Convert.ToInt32(useHistory));
      AddAutofitOptions(ref tx, opts);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else
      {
        if (tx.Cmd != CmdRsp.OK)
        {
          Error = tx.GetString();
          return false;
        }
        p.startDate = tx.GetDate();
        p.Qi = tx.GetDouble();
        p.Qf = tx.GetDouble();
        p.Decline = tx.GetDouble();
        p.bFactor = tx.GetDouble();
        p.segLength = tx.GetInt64();
        int count = tx.GetInt();
        for (int i = 0; i < count; ++i)
        {
          edges.Add(tx.GetDate());
        }
      }
      return true;
    }

    /// <summary>
    /// Empty data is refused before anything is sent. Here the options come before the projection
    /// type and the (date, value) pairs.
    /// </summary>
    public bool AutofitCullData(List<MonHistStruct> data, Projection_TypesEnum projType, AutofitOptionsStruct opts, out ProjectionStruct p)
    {
      p = new ProjectionStruct();
      if (data.Count <= 0)
      {
        Error = "No data to fit.";
        return false;
      }
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.AutofitCullData);
      AddAutofitOptions(ref tx, opts);
      tx.AddInt((int)projType);
      tx.AddInt(data.Count);
      for (int i = 0; i < data.Count; ++i)
      {
        tx.AddDate(data[i].prodDate);
        tx.AddDouble(data[i].value);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else
      {
        if (tx.Cmd != CmdRsp.OK)
        {
          Error = tx.GetString();
          return false;
        }
        p.startDate = tx.GetDate();
        p.Qi = tx.GetDouble();
        p.Qf = tx.GetDouble();
        p.Decline = tx.GetDouble();
        p.bFactor = tx.GetDouble();
        p.segLength = tx.GetInt64();
        p.dMin = tx.GetDouble();
      }
      return true;
    }
    /// <summary>
    /// On refusal, the reply gives the error text and then an integer position of the error,
    /// returned in errorLoc. On OK it gives the XML form and the binary form.
    /// </summary>
    public bool ValidateProdFormula(
      int corpProductId,
      string strForm,
      out CaseProductFormula prodFormStruct,
      out int errorLoc)
    {
      prodFormStruct = new CaseProductFormula();

      errorLoc = 0;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.ValidateProdFormula);
      tx.AddInt(corpProductId);
      tx.AddString(strForm);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        errorLoc = tx.GetInt();
        return false;
      }
      else
      {
        prodFormStruct.XMLForm = tx.GetString();
        prodFormStruct.BinForm = tx.GetByteArray();
        return true;
      }
    }
    /// <summary>
    /// The reply is a count of (id, string) pairs. A duplicate id makes Add throw, which is caught
    /// and reported as a failure.
    /// </summary>
    public bool GetStringForm(int modelTemplateId, out Dictionary<int, string> strForms)
    {

      strForms = new Dictionary<int, string>();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetStringForm);
      tx.AddInt(modelTemplateId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int id = 0;
        try
        {
          string frm;
          int count = tx.GetInt();
          for (int i = 0; i < count; ++i)
          {
            id = tx.GetInt();
            frm = tx.GetString();
            strForms.Add(id, frm);
          }
        }
        catch (Exception)
        {
          Error = "Exception adding formula to dictionary";
          return false;
        }
        return true;
      }
    }
    /// <summary>
    /// Refused before sending when the formula id is not positive. On OK the XML and binary forms
    /// are written back into the caller's object; on refusal the error position is read after the
    /// message, as in ValidateProdFormula.
    /// </summary>
    public bool ValidateCashFormula(ref IModelCashFormula cashFormStruct, out int errorLoc)
    {
      errorLoc = 0;
      if (cashFormStruct.ModelCashFormulaId <= 0)
      {
        Error = "Invalid ModelCashFormulaId";
        return false;
      }

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.ValidateCashFormula);
      tx.AddInt(cashFormStruct.CorpProductId);
      tx.AddInt(cashFormStruct.ModelCashFormulaId);
      tx.AddInt(cashFormStruct.ModelCashTemplateId);
      tx.AddString(cashFormStruct.Formula);
      tx.AddInt(cashFormStruct.IsDisabled ? 1 : 0);
      tx.AddInt(cashFormStruct.AffectEcl ? 1 : 0);
      tx.AddInt(cashFormStruct.AnnualSum ? 1 : 0);
      tx.AddInt(cashFormStruct.ConvertCurrency ? 1 : 0);
      tx.AddInt(cashFormStruct.InterestType);
      tx.AddInt(cashFormStruct.ReportProduct);
      tx.AddInt(cashFormStruct.ReportStream);
      tx.AddInt(cashFormStruct.SumAcrossCases ? 1 : 0);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        errorLoc = tx.GetInt();
        return false;
      }
      else
      {
        cashFormStruct.XMLForm = tx.GetString();
        cashFormStruct.BinForm = tx.GetByteArray();
        return true;
      }
    }
    /// <summary>
    /// depProducts stays null when the call fails or the engine returns no products, so callers
    /// must check for null and not for an empty array.
    /// </summary>
    public bool GetDependentProducts(
      int caseId, int scenarioId, int qualifierId, int corpProductId,
      int depBasis, out int[] depProducts)
    {
      depProducts = null;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetDependentProducts);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(depBasis);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int count = tx.GetInt();
        if (count > 0)
        {
          depProducts = new int[count];
          for (int i = 0; i < count; ++i)
          {
            depProducts[i] = tx.GetInt();
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Mirror of GetDependentProducts for antecedents, with the same null result when there are
    /// none.
    /// </summary>
    public bool GetAntecedentProducts(
      int caseId, int scenarioId, int qualifierId, int corpProductId,
      int depBasis, out int[] antProducts)
    {
      antProducts = null;

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetAntecedentProducts);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      tx.AddInt(corpProductId);
      tx.AddInt(depBasis);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int count = tx.GetInt();
        if (count > 0)
        {
          antProducts = new int[count];
          for (int i = 0; i < count; ++i)
          {
            antProducts[i] = tx.GetInt();
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Cash-flow form of the dependency query; there is no qualifier or basis argument, and the
    /// result is null when empty.
    /// </summary>
    public bool GetDependentCFs(int caseId, int scenarioId, int corpProductId, out int[] depProducts)
    {
      depProducts = null;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetDependentCFs);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(corpProductId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int count = tx.GetInt();
        if (count > 0)
        {
          depProducts = new int[count];
          for (int i = 0; i < count; ++i)
          {
            depProducts[i] = tx.GetInt();
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Cash-flow antecedents, again null when the reply count is zero.
    /// </summary>
    public bool GetAntecedentCFs(int caseId, int scenarioId, int corpProductId, out int[] antProducts)
    {
      antProducts = null;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetAntecedentCFs);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(corpProductId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int count = tx.GetInt();
        if (count > 0)
        {
          antProducts = new int[count];
          for (int i = 0; i < count; ++i)
          {
            antProducts[i] = tx.GetInt();
          }
        }
      }
      return true;
    }
    /// <summary>
    /// mask and products are set locally and never read from the reply. The reply holds, in order,
    /// the ECL date, status, discounted value, IROR, ROI, payout and case start date.
    /// </summary>
    public bool GetECLDate(int caseId, int scenarioId, int qualifierId, out EcoStatusStruct eco)
    {
      eco.eclDate = new DateTime(1799, 12, 31);
      eco.ecoStatus = EcoStatus.Unresolved;
      eco.discValue = 0;
      eco.IROR = 0;
      eco.ROI = 0;
      eco.Payout = 0;
      eco.mask = 0x01;
      eco.products = new List<int>();
      eco.caseStartDate = new DateTime(1799, 12, 31);
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetECLDate);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(qualifierId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        eco.eclDate = tx.GetDate();
        eco.ecoStatus = (EcoStatus)(tx.GetInt());
        eco.discValue = tx.GetDouble();
        eco.IROR = tx.GetDouble();
        eco.ROI = tx.GetDouble();
        eco.Payout = tx.GetDouble();
        eco.caseStartDate = tx.GetDate();
      }
      return true;
    }

    /// <summary>
    /// convFactor stays -1.0 on failure, so a negative factor marks an unresolved conversion.
    /// </summary>
    public bool GetUnitConversionFactor(int corpProductId, int modelUnitId, out double convFactor)
    {
      convFactor = -1.0;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetUnitConversionFactor);
      tx.AddInt(corpProductId);
      tx.AddInt(modelUnitId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        convFactor = tx.GetDouble();
      }
      return true;
    }

    /// <summary>
    /// Currency form of the conversion query, with the same -1.0 failure value.
    /// </summary>
    public bool GetCurrencyConversionFactor(int modelCurrencyId, out double convFactor)
    {
      convFactor = -1.0;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetCurrencyConversionFactor);
      tx.AddInt(modelCurrencyId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        convFactor = tx.GetDouble();
      }
      return true;
    }

    /// <summary>
    /// Turns a linked date definition into a concrete date; 1799-12-31 is the failure value.
    /// </summary>
    public bool ResolveLinkedDate(int LinkType, int Offset, int corpProductId, int linkSegment, int caseId,
      double cumVal, out DateTime hardDate)
    {
      hardDate = new DateTime(1799, 12, 31);
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.ResolveLinkedDate);
      tx.AddInt(LinkType);
      tx.AddInt(Offset);
      tx.AddInt(corpProductId);
      tx.AddInt(linkSegment);
      tx.AddInt(caseId);
      tx.AddDouble(cumVal);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        hardDate = tx.GetDate();
      }
      return true;
    }

    /// <summary>
    /// Seven integers and then the theme string. Report progress and results are not part of the
    /// reply read here.
    /// </summary>
    public bool RunCurrentCaseRpt(int reportId, int numYears, int yrsMonthly, int reportNamesId, int rptConventionId, int rptCurrency,
      int rptRevFactor, bool applyHurdles, string theme)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.RunCurrentCaseRpt);
      tx.AddInt(reportId);
      tx.AddInt(numYears);
      tx.AddInt(yrsMonthly);
      tx.AddInt(reportNamesId);
      tx.AddInt(rptConventionId);
      tx.AddInt(rptCurrency);
      tx.AddInt(rptRevFactor);
      tx.AddString(theme);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Same layout as the current-case report, with the scenario id appended after the theme.
    /// </summary>
    public bool RunMultiCaseRpt(int reportId, int numYears, int yrsMonthly, int reportNamesId, int rptConventionId, int rptCurrency,
      int rptRevFactor, bool applyHurdles, string theme, int scenarioId)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.RunMultiCaseRpt);
      tx.AddInt(reportId);
      tx.AddInt(numYears);
      tx.AddInt(yrsMonthly);
      tx.AddInt(reportNamesId);
      tx.AddInt(rptConventionId);
      tx.AddInt(rptCurrency);
      tx.AddInt(rptRevFactor);
      tx.AddString(theme);
      tx.AddInt(scenarioId);

      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Each scenario entry is checked inside the loop and is refused before sending when its
    /// scenario or report id is not positive. Valid entries go out as (scenario id, report id,
    /// multiplier) after the common report settings.
    /// </summary>
    public bool RunMultiScenarioRpt(List<ScenarioRpt> r, int finalReportId, int numYears, int yrsMonthly,
      int reportNamesId, int rptConventionId, int rptCurrency, int rptRevFactor, bool applyHurdles, string theme)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.RunMultiScenarioRpt);
      tx.AddInt(finalReportId);
      tx.AddInt(numYears);
      tx.AddInt(yrsMonthly);
      tx.AddInt(reportNamesId);
      tx.AddInt(rptConventionId);
      tx.AddInt(rptCurrency);
      tx.AddInt(rptRevFactor);
      tx.AddString(theme);
      tx.AddInt(r.Count);
      for (int i = 0; i < r.Count; i++)
      {
        if (r[i].ScenarioId <= 0)
        {
          Error = "Scenario ID must be greater than zero.";
          return false;
        }
        if (r[i].ReportId <= 0)
        {
          Error = "One or more of the selected scenarios do not contain any cases and cannot be used in a multi-scenario report.";
          return false;
        }
        tx.AddInt(r[i].ScenarioId);
        tx.AddInt(r[i].ReportId);
        tx.AddDouble(r[i].Multiplier);
      }

      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }

      return true;
    }
    /// <summary>
    /// Sends only the report id; success depends on the response code alone.
    /// </summary>
    public bool CancelReport(int reportId)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.CancelReport);
      tx.AddInt(reportId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// The lock flag travels as 1 or 0 after the product id.
    /// </summary>
    public bool UpdateLockMajEUR(int CorpProductId, bool lockMajEUR)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateLockMajEUR);
      tx.AddInt(CorpProductId);
      tx.AddInt(lockMajEUR ? 1 : 0);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// The segment count comes first. With no segments only the product id follows, which still
    /// lets the engine react. Otherwise a header taken from the first segment and the start-date
    /// link is followed by one record per segment.
    /// </summary>
    public bool ProjectionChanged(int corpProductId, ref ProjLinkDate projStartDate, ref IList<IGraphInfo> Seginfo)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.ProjectionChanged);
      tx.AddInt(Seginfo.Count);
      if (Seginfo.Count <= 0)
      {
        // We can still call with the corpProductId so ordering can be changed.
        tx.AddInt(corpProductId);
      }
      else
      {
        // Only the first segment's product id is checked. The header fields all come from
        // Seginfo[0] and apply to the whole list.
        if (Seginfo[0].CorpProductId <= 0)
        {
          Error = "Invalid CorpProductId";
          return false;
        }
        tx.AddInt(Seginfo[0].CorpProductId);
        tx.AddInt(Seginfo[0].CumXProductId);
        tx.AddInt(Seginfo[0].ModelProjectionId);
        tx.AddDouble(Seginfo[0].BegCum);
        tx.AddDate(projStartDate.hardDate);
        tx.AddInt(Convert.ToInt32(projStartDate.linkType));
        tx.AddInt(projStartDate.offset);
        tx.AddInt(projStartDate.corpProductId);
        tx.AddInt(projStartDate.segment);

        for (int i = 0; i < Seginfo.Count; ++i)
        {
          tx.AddInt(Convert.ToInt32(Seginfo[i].TypeCurve));
          tx.AddInt(Seginfo[i].SegNdx);
          // Scheduled segments send (date, value) pairs here, unlike AddSegInfoList, which sends
          // values only.
          if (Seginfo[i].TypeCurve == Projection_TypesEnum.Proj_ProjSched)
          {
            tx.AddInt(Seginfo[i].ScheduledSegmentCount);
            for (int j = 0; j < Seginfo[i].ScheduledSegmentCount; j++)
            {
              tx.AddDate(Seginfo[i].GetScheduledSegment(j).ProdDate);
              tx.AddDouble(Seginfo[i].GetScheduledSegment(j).ProductValue);
            }
          }
          else if (Seginfo[i].TypeCurve == Projection_TypesEnum.Proj_DeckProjection)
          {
            tx.AddInt(Seginfo[i].DeckProjectionCount);
            for (int j = 0; j < Seginfo[i].DeckProjectionCount; j++)
            {
              tx.AddInt(Seginfo[i].GetDeckProjection(j).MonthOffset);
              tx.AddDouble(Seginfo[i].GetDeckProjection(j).DeckValue);
            }
          }
          else
          {
            // Other curves send the 64-bit length, then BFactor, Decline, DeclMin, Q_Beg, Q_End
            // and segmentCum. This order differs from AddSegInfoList and must match what the
            // engine expects for this command.
            tx.AddInt64(Seginfo[i].SegmentLength);
            tx.AddDouble(Seginfo[i].BFactor);
            tx.AddDouble(Seginfo[i].Decline);
            tx.AddDouble(Seginfo[i].DeclMin);
            tx.AddDouble(Seginfo[i].Q_Beg);
            tx.AddDouble(Seginfo[i].Q_End);
            tx.AddDouble(Seginfo[i].segmentCum);
          }
        }
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Sends no arguments; the reply code alone decides success.
    /// </summary>
    public bool DeleteAllProductSegments()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.DeleteAllProductSegments);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Field order: case, scenario, product, window width, log flag, date, then the moving-average
    /// flag. SmoothPoint stays 0 on failure.
    /// </summary>
    public bool SmoothDataPoint(int caseId, int scenarioId, int corpProductId, DateTime Date, int DateWidth, Boolean bUseLog, Boolean bTMA, out double SmoothPoint)
    {
      SmoothPoint = 0;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetSmoothPoint);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(corpProductId);
      tx.AddInt(DateWidth);
      tx.AddInt(Convert.ToInt32(bUseLog));
      tx.AddDate(Date);
      tx.AddInt(Convert.ToInt32(bTMA));
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      SmoothPoint = tx.GetDouble();
      return true;
    }

    /// <summary>
    /// The month count goes between the log flag and the date. Results are appended to the caller's
    /// list without clearing it first, so reusing a list adds to its old values.
    /// </summary>
    public bool SmoothDataList(int caseId, int scenarioId, int corpProductId, DateTime Date, int iMonthsToGet,
      int DateWidth, Boolean bUseLog, Boolean bTMA, ref List<double> SmoothPoints)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetSmoothList);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(corpProductId);
      tx.AddInt(DateWidth);
      tx.AddInt(Convert.ToInt32(bUseLog));
      tx.AddInt(iMonthsToGet);
      tx.AddDate(Date);
      tx.AddInt(Convert.ToInt32(bTMA));

      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }

      int count = tx.GetInt();
      for (int i = 0; i < count; i++)
      {
        SmoothPoints.Add(tx.GetDouble());
      }

      return true;
    }
    /// <summary>
    /// Sends no arguments; the reply code alone decides success.
    /// </summary>
    public bool UpdateReportTables()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateReportTables);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    // New for version 14.4
    public bool UpdateMonProduction(List<IMonthProduction> prodList)
    {
      // A null list is an error, while an empty list succeeds without contacting the engine. Each
      // record goes out as a status code (2 insert, 1 change, 0 delete), product, month and
      // amount, with a NaN amount sent as -1.0.
      if (prodList == null)
      {
        Error = "Null data list";
        return false;
      }
      if (prodList.Count <= 0)
      {
        return true;
      }

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateMonProduction);
      tx.AddInt(prodList.Count);
      foreach (IMonthProduction mp in prodList)
      {
        switch (mp.Status)
        {
          case RecordStatus.Insert:
            tx.AddInt(2);
            break;
          case RecordStatus.Change:
            tx.AddInt(1);
            break;
          case RecordStatus.Delete:
            tx.AddInt(0);
            break;
        }
        tx.AddInt(mp.CorpProductId);
        tx.AddDate(mp.ProductionMonth);
        if (Double.IsNaN(mp.ProductionAmount))
          tx.AddDouble(-1.0);
        else
          tx.AddDouble(mp.ProductionAmount);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Event-handler form with the same encoding as the overload above. ea.Data must be a List of
    /// IMonthProduction, because the as-cast gives null for any other type and the Count check
    /// would then throw.
    /// </summary>
    public bool UpdateMonProduction(object sender, PhdEventArgs<List<IMonthProduction>> ea)
    {
      if (ea.Data == null)
      {
        Error = "Null data list";
        return false;
      }

      List<IMonthProduction> prodList = ea.Data as List<IMonthProduction>;

      if (prodList.Count <= 0)
      {
        return true;
      }

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateMonProduction);
      tx.AddInt(prodList.Count);
      foreach (IMonthProduction mp in prodList)
      {
        switch (mp.Status)
        {
          case RecordStatus.Insert:
            tx.AddInt(2);
            break;
          case RecordStatus.Change:
            tx.AddInt(1);
            break;
          case RecordStatus.Delete:
            tx.AddInt(0);
            break;
        }
        tx.AddInt(mp.CorpProductId);
        tx.AddDate(mp.ProductionMonth);
        if (Double.IsNaN(mp.ProductionAmount))
          tx.AddDouble(-1);
        else
          tx.AddDouble(mp.ProductionAmount);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Template id and then the action code, both passed through unchanged.
    /// </summary>
    public bool UpdateCaseCashTemplateLink(int ModelCashTemplateId, int action)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCaseCashTemplateLink);
      tx.AddInt(ModelCashTemplateId);
      tx.AddInt(action);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Product id followed by the new prior cumulative value.
    /// </summary>
    public bool UpdatePriorCum(int corpProductId, double priorCum)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdatePriorCum);
      tx.AddInt(corpProductId);
      tx.AddDouble(priorCum);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Only the template id is sent, after it is checked to be positive.
    /// </summary>
    public bool UpdateCashTemplate(IModelCashTemplate cashTempStruct, int action)
    {
      if (cashTempStruct.ModelCashTemplateId <= 0)
      {
        Error = "Invalid cash template id";
        return false;
      }

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCashTemplate);
      tx.AddInt(cashTempStruct.ModelCashTemplateId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Refused when the formula id is not positive. The booleans are converted to 1 or 0, and the
    /// action code comes last.
    /// </summary>
    public bool UpdateCashFormula(IModelCashFormula cashFormStruct, int action)
    {
      if (cashFormStruct.ModelCashFormulaId <= 0)
      {
        Error = "Invalid cash formula Id";
        return false;
      }

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCashFormula);
      tx.AddInt(cashFormStruct.CorpProductId);
      tx.AddInt(cashFormStruct.ModelCashFormulaId);
      tx.AddInt(cashFormStruct.ModelCashTemplateId);
      tx.AddInt(Convert.ToInt32(cashFormStruct.IsDisabled));
      tx.AddInt(Convert.ToInt32(cashFormStruct.AffectEcl));
      tx.AddInt(Convert.ToInt32(cashFormStruct.AnnualSum));
      tx.AddInt(Convert.ToInt32(cashFormStruct.ConvertCurrency));
      tx.AddInt(cashFormStruct.InterestType);
      tx.AddInt(cashFormStruct.ReportProduct);
      tx.AddInt(cashFormStruct.ReportStream);
      tx.AddInt(Convert.ToInt32(cashFormStruct.SumAcrossCases));
      tx.AddInt(action);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// A non-positive product id is refused before sending.
    /// </summary>
    public bool UpdateCashFormulaLabel(int CorpProductId, string Label)
    {
      if (CorpProductId <= 0)
      {
        Error = "Invalid cash formula Id";
        return false;
      }

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCashFormulaLabel);
      tx.AddInt(CorpProductId);
      tx.AddString(Label);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Sends no arguments; the reply code alone decides success.
    /// </summary>
    public bool ReloadCorpProduct()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.ReloadCorpProduct);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// The product type and action enums are sent as their integer values, with the label between
    /// them.
    /// </summary>
    public bool UpdateCorpProduct(int corpProductId, Product_TypesEnum prodType, string label, ActionType action)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCorpProduct);
      tx.AddInt(corpProductId);
      tx.AddInt(Convert.ToInt32(prodType));
      tx.AddString(label);
      tx.AddInt(Convert.ToInt32(action));
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// On refusal, the reply gives the error text and then a count of product ids that failed,
    /// which are collected into errorProds.
    /// </summary>
    public bool ValidatePhaseConfig(string label, ref List<PhaseConfigProduct> lProds, int phaseAttr, out List<int> errorProds)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.ValidatePhaseConfig);
      errorProds = new List<int>();
      int errProd;
      tx.AddString(label);
      tx.AddInt(phaseAttr);
      tx.AddInt(lProds.Count);
      for (int i = 0; i < lProds.Count; i++)
      {
        tx.AddInt(lProds[i].CorpProductId);
        tx.AddInt(lProds[i].IsMajorPhase ? 1 : 0);
        tx.AddInt(Convert.ToInt32(lProds[i].HistoryBasis));
        tx.AddInt(Convert.ToInt32(lProds[i].ForecastBasis));
        tx.AddString(lProds[i].XMLForm);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        int n = tx.GetInt();
        for (int i = 0; i < n; ++i)
        {
          errProd = tx.GetInt();
          errorProds.Add(errProd);
        }
        return false;
      }
      return true;
    }
    /// <summary>
    /// On OK the caller's list is replaced by a new one built from the reply. Each new item holds
    /// only a product id and its string form; its other fields keep their defaults.
    /// </summary>
    public bool UpdatePhaseConfig(ref List<PhaseConfigProduct> lProds)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdatePhaseConfig);

      tx.AddInt(lProds.Count);
      for (int i = 0; i < lProds.Count; i++)
      {
        tx.AddInt(lProds[i].CorpProductId);
        tx.AddInt(lProds[i].IsMajorPhase ? 1 : 0);
        tx.AddInt(Convert.ToInt32(lProds[i].HistoryBasis));
        tx.AddInt(Convert.ToInt32(lProds[i].ForecastBasis));
        tx.AddString(lProds[i].XMLForm);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      lProds = new List<PhaseConfigProduct>();
      int count = tx.GetInt();
      for (int i = 0; i < count; i++)
      {
        PhaseConfigProduct prodConfig = new PhaseConfigProduct();
        prodConfig.CorpProductId = tx.GetInt();
        prodConfig.StringForm = tx.GetString();
        lProds.Add(prodConfig);
      }

      return true;
    }
    /// <summary>
    /// Shared body of the case and template static-variable updates. A null statVar returns false
    /// without setting Error. Multi-numeric and model variables also send their segments, whose
    /// list must be a List of IModelDeckSegmentEditor or the call fails.
    /// </summary>
    private bool UpdateStatVar(EcoMessage msg, int templateId, IStaticVarDeck statVar, int action)
    {
      if (statVar == null)
        return false;
      msg.AddInt(templateId);
      msg.AddInt(action);
      msg.AddInt(statVar.CorpStaticVariableInterface.CorpStaticVariableId);
      msg.AddInt((int)statVar.CorpStaticVariableInterface.TypeOf);
      msg.AddInt((int)statVar.ModelDeckInterface.StartDateInterface.LinkType);
      msg.AddDate(statVar.ModelDeckInterface.StartDateInterface.LinkDate);
      msg.AddInt(statVar.ModelDeckInterface.StartDateInterface.ProductId);
      msg.AddInt(statVar.ModelDeckInterface.StartDateInterface.Offset);
      msg.AddDouble(statVar.ModelDeckInterface.StartDateInterface.CumVal);
      msg.AddInt(statVar.ModelDeckInterface.StartDateInterface.CaseCaseId);
      if (statVar.CorpStaticVariableInterface.TypeOf == StaticVarTypeEnum.MultiNumeric
        || statVar.CorpStaticVariableInterface.TypeOf == StaticVarTypeEnum.Model)
      {
        List<IModelDeckSegmentEditor> segList = statVar.ModelDeckInterface.SegmentsInterface as List<IModelDeckSegmentEditor>;
        if (segList == null)
          return false;
        msg.AddInt(segList.Count);
        // For an Assign action only the segment count is sent, without the (value, length) pairs.
        if (action != (int)ActionType.Assign)
        {
          for (int i = 0; i < segList.Count; ++i)
          {
            msg.AddDouble(segList[i].SegmentValue);
            msg.AddInt(segList[i].Length);
          }
        }
      }
      if (!msg.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (msg.Cmd != CmdRsp.OK)
      {
        Error = msg.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// The message is created with the case command and then filled and sent by UpdateStatVar.
    /// </summary>
    public bool UpdateCaseStaticVariable(int templateId,
                                         IStaticVarDeck statVar,
                                         int action)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCaseStatVar);
      return ( UpdateStatVar(tx, templateId, statVar, action));
    }

    /// <summary>
    /// Same body as the case update, using the template command.
    /// </summary>
    public bool UpdateTemplateStaticVariable(int templateId,
                                             IStaticVarDeck statVar,
                                             int action)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateTemplateStatVar);
      return (UpdateStatVar(tx, templateId, statVar, action));
    }

    /// <summary>
    /// Sends no arguments; the reply code alone decides success.
    /// </summary>
    public bool UpdateCorpStaticVariable()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCorpStatVar);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// TrancheSegmentsInterface must be a List of IModelTrancheSegment, since the as-cast gives
    /// null otherwise and Count would throw. Segments go out as (threshold, value) pairs.
    /// </summary>
    public bool UpdateTemplateTranches(IModelTraunche tranche, int action)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateTemplateTranches);
      tx.AddInt(tranche.ModelCashTemplateId);
      tx.AddInt(tranche.ModelTrancheId);
      tx.AddString(tranche.Label);
      tx.AddInt(action);
      List<IModelTrancheSegment> segList = tranche.TrancheSegmentsInterface as List<IModelTrancheSegment>;
      tx.AddInt(segList.Count);
      foreach (IModelTrancheSegment seg in segList)
      {
        tx.AddDouble(seg.Threshold);
        tx.AddDouble(seg.Value);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Template id, pool id, label, period length in months and number of periods, then the action.
    /// </summary>
    public bool UpdateTemplatePools(IModelBalancePool pool, int action)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateTemplatePools);
      tx.AddInt(pool.ModelCashTemplateId);
      tx.AddInt(pool.ModelBalancePoolId);
      tx.AddString(pool.Label);
      tx.AddInt(pool.MonthsPerPeriod);
      tx.AddInt(pool.NumberOfPeriods);
      tx.AddInt(action);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// The start-date and kill-date links are each sent as the same six fields (link type, date,
    /// product, offset, cum, linked case). They are followed by the life option, discount factor,
    /// maximum years and the override and exclusion flags.
    /// </summary>
    public bool UpdateCaseScenario(ICaseScenario cs)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCaseScenario);
      tx.AddInt(Convert.ToInt32(cs.StartDateInterface.LinkType));
      tx.AddDate(cs.StartDateInterface.LinkDate);
      tx.AddInt(cs.StartDateInterface.ProductId);
      tx.AddInt(cs.StartDateInterface.Offset);
      tx.AddDouble(cs.StartDateInterface.CumVal);
      tx.AddInt(cs.StartDateInterface.CaseCaseId);
      tx.AddInt(Convert.ToInt32(cs.KillDateInterface.LinkType));
      tx.AddDate(cs.KillDateInterface.LinkDate);
      tx.AddInt(cs.KillDateInterface.ProductId);
      tx.AddInt(cs.KillDateInterface.Offset);
      tx.AddDouble(cs.KillDateInterface.CumVal);
      tx.AddInt(cs.KillDateInterface.CaseCaseId);
      tx.AddInt(Convert.ToInt32(cs.LifeOption));
      tx.AddDouble(cs.CaseDiscountFactor);
      tx.AddInt(cs.MaxEcoYears);
      tx.AddInt(Convert.ToInt32(cs.UPDDiscountFactor));
      tx.AddInt(Convert.ToInt32(cs.UPDMaxEcoYears));
      tx.AddInt(Convert.ToInt32(cs.ExcludeCash));
      tx.AddInt(Convert.ToInt32(cs.ExcludeSum));
      tx.AddInt(Convert.ToInt32(cs.ExcludeVol));
      tx.AddInt(Convert.ToInt32(cs.MinimumLife));
      tx.AddInt(Convert.ToInt32(cs.ExtendedLife));
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    // if models have been created externally then
    // this should be called to tell eco to reload models.
    public bool ModelsChanged()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.ModelsChanged);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// An empty list succeeds without sending. Status codes are 1 change, 2 insert and 0 delete,
    /// and any other status stops the call before sending. Each deck must have a positive sequence.
    /// </summary>
    public bool UpdateModelDeck(List<IModelDeck> deckList)
    {
      if (deckList.Count <= 0)
        return true;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateModelDeck);
      tx.AddInt(deckList.Count);
      foreach (IModelDeck deck in deckList)
      {
        tx.AddInt(deck.CorpProductId);
        tx.AddInt(deck.ProdStreamId);
        switch (deck.Status)
        {
          case RecordStatus.Change:
            tx.AddInt(1);
            break;
          case RecordStatus.Insert:
            tx.AddInt(2);
            break;
          case RecordStatus.Delete:
            tx.AddInt(0);
            break;
          default:
            Error = "CmdProc.UpdateModelDeck: Invalid record status";
            return false;
        }
        tx.AddInt(deck.ModelDeckId);
        tx.AddInt(deck.CorpDeckTypesId);
        tx.AddInt(Convert.ToInt32(deck.FixedEscalation));
        tx.AddInt(Convert.ToInt32(deck.StartDateInterface.LinkType));
        tx.AddDate(deck.StartDateInterface.LinkDate);
        tx.AddDouble(deck.StartDateInterface.CumVal);
        tx.AddInt(deck.StartDateInterface.ProductId);
        tx.AddInt(deck.StartDateInterface.LinkSegment);
        tx.AddInt(deck.StartDateInterface.Offset);
        tx.AddInt(deck.UnitId);
        tx.AddInt(Convert.ToInt32(deck.Action));
        tx.AddDouble(deck.CapValue);
        if (deck.Sequence > 0)
          tx.AddInt(deck.Sequence);
        else
        {
          Error = "Invalid deck sequence";
          return false;
        }
        tx.AddInt(deck.ModelDeckSegmentListInterface.Count);
        foreach (IModelDeckSegment seg in deck.ModelDeckSegmentListInterface)
        {
          tx.AddInt(seg.Length);
          tx.AddDouble(seg.SegmentValue);
          // Each segment carries a trailing 0.0 after its length and value, which is part of the
          // record layout this command sends.
          tx.AddDouble(0);
        }
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// The action code comes first, then the ownership values, the link date, and a count of
    /// adjusted ownership records with five fields each.
    /// </summary>
    public bool UpdateOwnership(ref ICaseOwnership own, int action)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateOwnership);
      tx.AddInt(action);
      tx.AddInt(own.CaseOwnershipId);
      tx.AddInt(own.ReversionType);
      tx.AddDouble(own.ReversionValue);
      tx.AddDouble(own.DiscountRate);
      tx.AddInt(own.IncludeInvestments ? 1 : 0);
      tx.AddInt(own.InterestType);
      tx.AddDouble(own.InterestRate);
      tx.AddDouble(own.Ri);
      tx.AddDouble(own.Wi);
      tx.AddDouble(own.ORRI);
      tx.AddDouble(own.Nri);
      tx.AddDouble(own.Npi);
      tx.AddInt(own.NPIAdjNetVolume ? 1 : 0);
      tx.AddInt(Convert.ToInt32(own.LinkDateInterface.LinkType));
      tx.AddDate(own.LinkDateInterface.LinkDate);
      tx.AddInt(own.LinkDateInterface.ProductId);
      tx.AddInt(own.LinkDateInterface.LinkSegment);
      tx.AddInt(own.LinkDateInterface.Offset);
      tx.AddDouble(own.LinkDateInterface.CumVal);
      tx.AddInt(own.LinkDateInterface.CaseCaseId);

      tx.AddInt(own.adjOwnershipInterface.Count);
      for (int i = 0; i < own.adjOwnershipInterface.Count; i++)
      {
        tx.AddInt(own.adjOwnershipInterface[i].CorpProductId);
        tx.AddDouble(own.adjOwnershipInterface[i].Wi);
        tx.AddDouble(own.adjOwnershipInterface[i].Ri);
        tx.AddDouble(own.adjOwnershipInterface[i].Orri);
        tx.AddDouble(own.adjOwnershipInterface[i].Nri);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    public bool UpdateCaseCutoffs(int caseId, int scenarioId, List<CutoffStruct> cutoffs)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCutoffs);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddInt(cutoffs.Count);
      for (int i = 0; i < cutoffs.Count; i++)
      {
        tx.AddInt(cutoffs[i].CorpProductId);
        // Enabled is sent as -1 for true and 0 for false, not as 1 or 0.
        tx.AddInt(cutoffs[i].Enabled ? -1 : 0);
        tx.AddDouble(cutoffs[i].CutoffVal);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Product id, gravity value and the action code, in that order.
    /// </summary>
    public bool UpdateCaseGravity(int corpProductId, double gravityValue, int action)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCaseGravity);
      tx.AddInt(corpProductId);
      tx.AddDouble(gravityValue);
      tx.AddInt(action);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// The case and default multipliers come first, then (product id, multiplier) pairs.
    /// </summary>
    public bool UpdateVolMults(int caseId, int scenarioId, double caseMult, double defaultVolMult, List<VolumeMultStruct> volMults)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateMultipliers);
      tx.AddInt(caseId);
      tx.AddInt(scenarioId);
      tx.AddDouble(caseMult);
      tx.AddDouble(defaultVolMult);
      tx.AddInt(volMults.Count);
      for (int i = 0; i < volMults.Count; i++)
      {
        tx.AddInt(volMults[i].CorpProductId);
        tx.AddDouble(volMults[i].VolMult);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Uses the same deck start-date and sequence rules as UpdateModelDeck, but without product,
    /// status, unit, action or cap, and its segments have no trailing zero.
    /// </summary>
    public bool UpdateInvestmentInflation(IModelDeck deckStruct)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateInvestmentInflation);
      tx.AddInt(deckStruct.ModelDeckId);
      tx.AddInt(deckStruct.CorpDeckTypesId);
      tx.AddInt(Convert.ToInt32(deckStruct.FixedEscalation));
      tx.AddInt(Convert.ToInt32(deckStruct.StartDateInterface.LinkType));
      tx.AddDate(deckStruct.StartDateInterface.LinkDate);
      tx.AddDouble(deckStruct.StartDateInterface.CumVal);
      tx.AddInt(deckStruct.StartDateInterface.ProductId);
      tx.AddInt(deckStruct.StartDateInterface.LinkSegment);
      tx.AddInt(deckStruct.StartDateInterface.Offset);
      if (deckStruct.Sequence > 0)
        tx.AddInt(deckStruct.Sequence);
      else
      {
        Error = "Invalid deck sequence";
        return false;
      }
      tx.AddInt(deckStruct.ModelDeckSegmentListInterface.Count);
      foreach (IModelDeckSegment seg in deckStruct.ModelDeckSegmentListInterface)
      {
        tx.AddInt(seg.Length);
        tx.AddDouble(seg.SegmentValue);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// The action code comes first, then the investment link date, values, multiplier and
    /// custom-interest settings.
    /// </summary>
    public bool UpdateInvestments(ref ICaseInvestement inv, int action)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateInvestments);
      tx.AddInt(action);
      tx.AddInt(inv.CaseInvestmentId);
      tx.AddInt(inv.DepreciationCatId);
      tx.AddInt(Convert.ToInt32(inv.LinkDateInterface.LinkType));
      tx.AddDate(inv.LinkDateInterface.LinkDate);
      tx.AddInt(inv.LinkDateInterface.ProductId);
      tx.AddInt(inv.LinkDateInterface.LinkSegment);
      tx.AddInt(inv.LinkDateInterface.Offset);
      tx.AddDouble(inv.LinkDateInterface.CumVal);
      tx.AddInt(inv.LinkDateInterface.CaseCaseId);
      tx.AddDouble(inv.TangibleValue);
      tx.AddDouble(inv.InTangibleValue);
      tx.AddDouble(inv.InvestmentMultiplier);
      tx.AddInt(Convert.ToInt32(inv.CustomInterestEnabled));
      tx.AddDouble(inv.CustomWorkingInterest);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Passes the template id and the file name; the engine does the file work.
    /// </summary>
    public bool ExportCashFormulas(int cashTemplateId, string fileName)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.ExportCashFormulas);
      tx.AddInt(cashTemplateId);
      tx.AddString(fileName);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Same layout as ExportCashFormulas under the import command.
    /// </summary>
    public bool ImportCashFormulas(int cashTemplateId, string fileName)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.ImportCashFormulas);
      tx.AddInt(cashTemplateId);
      tx.AddString(fileName);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Sends no arguments; the reply code alone decides success.
    /// </summary>
    public bool UpdateDepreciation()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateDepreciation);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// Sends the XML form and then each map entry as (key, value). On OK the caller's XMLForm is
    /// replaced and binForm holds the new binary form; on failure binForm is an empty array.
    /// </summary>
    public bool SearchReplaceFormulaProducts(Dictionary<int, int> productsMap, ref string XMLForm, out byte[] binForm)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.ReplaceFormulaProds);
      binForm = new byte[0];
      tx.AddString(XMLForm);
      tx.AddInt(productsMap.Count);
      foreach (KeyValuePair<int, int> p in productsMap)
      {
        tx.AddInt(p.Key);
        tx.AddInt(p.Value);
      }
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        XMLForm = tx.GetString();
        binForm = tx.GetByteArray();
      }
      return true;
    }
    /// <summary>
    /// Runs a non-interactive Connect first, so this can be called on its own. On any failure users
    /// keeps its default text.
    /// </summary>
    public bool GetNetworkLicenseUsers(out string users)
    {
      users = "Not connected to license server";
      if (!Connect("localhost", false))
      {
        // For the case of no network license
        return false;
      }
      EcoMessage tx = new EcoMessage(m_ecoSock, (int)CmdType.GetNetworkLicenseUsers);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != (int)CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        users = tx.GetString();
      }
      return true;
    }

    /// <summary>
    /// Sends the number of days as the only argument.
    /// </summary>
    public bool CheckoutLicense(int days)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, (int)CmdType.CheckoutLicense);
      tx.AddInt(days);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != (int)CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// val is true when the reply integer is non-zero and stays false on failure.
    /// </summary>
    public bool IsLicenseCheckedOut(out bool val)
    {
      val = false;
      EcoMessage tx = new EcoMessage(m_ecoSock, (int)CmdType.IsLicenseCheckedOut);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != (int)CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      int t = tx.GetInt();
      val = t != 0;

      return true;
    }
    /// <summary>
    /// Sends no arguments; the reply code alone decides success.
    /// </summary>
    public bool CheckinLicense()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, (int)CmdType.CheckinLicense);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != (int)CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Same pattern as IsLicenseCheckedOut: a non-zero reply integer sets val true.
    /// </summary>
    public bool IsPetroVisualLicensed(out bool val)
    {
      val = false;
      EcoMessage tx = new EcoMessage(m_ecoSock, (int)CmdType.IsPetroVisualLicensed);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != (int)CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      int t = tx.GetInt();
      val = t != 0;

      return true;
    }

    /// <summary>
    /// Sends no arguments; the reply code alone decides success.
    /// </summary>
    public bool LogInit()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.LogInit);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Sends no arguments; the reply code alone decides success.
    /// </summary>
    public bool CaseSaved()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.CaseSaved);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// The reply is read positionally into 58 fields of g. Adding, removing or reordering any read
    /// here must match the engine's reply exactly, or every later field would be misread.
    /// </summary>
    public bool GetGraphTitles(int scenarioId, int caseId, ref GraphTitleStruct g)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetGraphTitlesData);
      tx.AddInt(scenarioId);
      tx.AddInt(caseId);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      g.DiscROI = tx.GetDouble();
      g.DiscRate = tx.GetDouble();
      g.DiscValue = tx.GetDouble();
      g.EcoLifeRem = tx.GetDouble();
      g.EcoLifeTotal = tx.GetDouble();
      g.IROR = tx.GetDouble();
      g.NonDiscROI = tx.GetDouble();
      g.NonDiscValue = tx.GetDouble();
      g.Payout = tx.GetDouble();
      g.MajorPhaseVariance = tx.GetDouble();
      g.ECL = tx.GetDate();
      g.EconomicStatus = (EcoStatus)tx.GetInt();
      g.WorkingInterest = tx.GetDouble();
      g.RevenueInterest = tx.GetDouble();
      g.LeaseNRI = tx.GetDouble();
      g.MajorSOP = tx.GetDate();
      g.MajorEOP = tx.GetDate();
      g.MajorFirstProd = tx.GetDate();
      g.GasRptDateDecl = tx.GetDouble();
      g.GasRptDateQi = tx.GetDouble();
      g.GasRptDateBFact = tx.GetDouble();
      g.OilRptDateDecl = tx.GetDouble();
      g.OilRptDateQi = tx.GetDouble();
      g.OilRptDateBFact = tx.GetDouble();
      g.NGLRptDateDecl = tx.GetDouble();
      g.NGLRptDateQi = tx.GetDouble();
      g.NGLRptDateBFact = tx.GetDouble();
      g.WaterRptDateDecl = tx.GetDouble();
      g.WaterRptDateQi = tx.GetDouble();
      g.WaterRptDateBFact = tx.GetDouble();
      g.GasEcoEUR = tx.GetDouble();
      g.GasFirstProd = tx.GetDate();
      g.GasRemRsv = tx.GetDouble();
      g.GasTechEUR = tx.GetDouble();
      g.OilEcoEUR = tx.GetDouble();
      g.OilFirstProd = tx.GetDate();
      g.OilRemRsv = tx.GetDouble();
      g.OilTechEUR = tx.GetDouble();
      g.NGLEcoEUR = tx.GetDouble();
      g.NGLFirstProd = tx.GetDate();
      g.NGLRemRsv = tx.GetDouble();
      g.NGLTechEUR = tx.GetDouble();
      g.WaterEcoEUR = tx.GetDouble();
      g.WaterFirstProd = tx.GetDate();
      g.WaterRemRsv = tx.GetDouble();
      g.WaterTechEUR = tx.GetDouble();
      g.GasRptDateForecastMethod = tx.GetInt();
      g.OilRptDateForecastMethod = tx.GetInt();
      g.WaterRptDateForecastMethod = tx.GetInt();
      g.NGLRptDateForecastMethod = tx.GetInt();
      g.OilHistCum = tx.GetDouble();
      g.GasHistCum = tx.GetDouble();
      g.NGLHistCum = tx.GetDouble();
      g.WaterHistCum = tx.GetDouble();
      g.OilRptDateCum = tx.GetDouble();
      g.GasRptDateCum = tx.GetDouble();
      g.NGLRptDateCum = tx.GetDouble();
      g.WaterRptDateCum = tx.GetDouble();
      return true;
    }
    /// <summary>
    /// The caller's list is replaced by a new one. Each entry holds a date, WI, RI and LNRI, read
    /// in that order.
    /// </summary>
    public bool GetBlendedOwnership(ref List<BlendedOwn> own)
    {
      own = new List<BlendedOwn>();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetBlendedOwnership);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        BlendedOwn b;
        int count = tx.GetInt();
        for (int i = 0; i < count; ++i)
        {
          b.date = tx.GetDate();
          b.WI = tx.GetDouble();
          b.RI = tx.GetDouble();
          b.LNRI = tx.GetDouble();
          own.Add(b);
        }
      }
      return true;
    }

    /// <summary>
    /// Sends no arguments; the reply code alone decides success.
    /// </summary>
    public bool UpdateCorpConventions()
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdateCorpConventions);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// The reply is a count followed by that many integer ids, kept in reply order.
    /// </summary>
    public bool GetReversionOrder(out List<int> reversions)
    {
      reversions = new List<int>();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetReversionOrder);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int count = tx.GetInt();
        for (int i = 0; i < count; ++i)
        {
          reversions.Add(tx.GetInt());
        }
      }
      return true;
    }
    /// <summary>
    /// Same count-then-ids layout as GetReversionOrder.
    /// </summary>
    public bool GetInvestmentOrder(out List<int> invs)
    {
      invs = new List<int>();
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetInvestmentOrder);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int count = tx.GetInt();
        for (int i = 0; i < count; ++i)
        {
          invs.Add(tx.GetInt());
        }
      }
      return true;
    }

    /// <summary>
    /// Only projection or history precedence is accepted. Anything else is refused before sending.
    /// </summary>
    public bool UpdatePrecedence(int prec)
    {
      // The message is created before validation, but on refusal it is never sent.
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.UpdatePrecedence);
      if (prec != (int)Precedence.Projection && prec != (int)Precedence.History)
      {
        Error = "Invalid precedence setting";
        return false;
      }
      tx.AddInt(prec);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    /// <summary>
    /// An empty case list returns false without setting Error or sending anything. The table name
    /// comes first, then the cases, then the target product, source case and options.
    /// </summary>
    public bool CopyProjectionSegments(List<int> cases, int productIdToOverwrite, int sourceCaseId, int optionsInt, string tableName)
    {
      if (cases.Count == 0)
        return false;
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.CopyProjectionSegments);
      tx.AddString(tableName);
      tx.AddInt(cases.Count);
      for (int i = 0; i < cases.Count; i++)
      {
        tx.AddInt(cases[i]);
      }
      tx.AddInt(productIdToOverwrite);
      tx.AddInt(sourceCaseId);
      tx.AddInt(optionsInt);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
    public bool ForceEndDate(List<int> cases, int productIdToEdit, DateTime date, string tableName)
    {
      // The edit wrappers each fill EditOptions for one edit kind and hand it to
      // EditProjectionSegments. Link fields are zeroed explicitly here, and the date is the one to
      // force.
      EditOptions opt = new EditOptions
      {
        EditType = (int)EditType.ForceEndDate,
        Date = date,
        LDProductId = 0,
        LinkSegment = 0,
        LinkType = 0,
        LDOffset = 0
      };
      return EditProjectionSegments(cases, productIdToEdit, opt, tableName);
    }
    public bool TruncateStartDate(List<int> cases, int productIdToEdit, DateTime date, string tableName)
    {
      EditOptions opt = new EditOptions
      {
        EditType = (int)EditType.TruncateStartDate,
        Date = date,
        LDProductId = 0,
        LinkSegment = 0,
        LinkType = 0,
        LDOffset = 0
      };
      return EditProjectionSegments(cases, productIdToEdit, opt, tableName);
    }
    public bool TruncateAtEOP(List<int> cases, int productIdToEdit, string tableName)
    {
      // Date is not set, so it keeps DateTime's default and is still sent in the message.
      EditOptions opt = new EditOptions
      {
        EditType = (int)EditType.TruncateAtEOP,
        LDProductId = 0,
        LinkSegment = 0,
        LinkType = 0,
        LDOffset = 0
      };
      return EditProjectionSegments(cases, productIdToEdit, opt, tableName);
    }
    public bool ShiftStartDate(List<int> cases, int productIdToEdit, int offset,
      int offsetType, string tableName)
    {
      // Carries the offset and offset type; Date keeps its default.
      EditOptions opt = new EditOptions
      {
        EditType = (int)EditType.ShiftStartDate,
        Offset = offset,
        OffsetType = offsetType,
        LDProductId = 0,
        LinkSegment = 0,
        LinkType = 0,
        LDOffset = 0
      };
      return EditProjectionSegments(cases, productIdToEdit, opt, tableName);
    }
    public bool ForceStartDate(List<int> cases, int productIdToEdit, ProjLinkDate linkDateStruct,
      int offset, int offsetType, string tableName)
    {
      // The only wrapper that sends a full link date, mapping the caller's link fields into the
      // options.
      EditOptions opt = new EditOptions
      {
        EditType = (int)EditType.ForceStartDate,
        OffsetType = offsetType,
        Offset = offset,
        Date = linkDateStruct.hardDate,
        LDProductId = linkDateStruct.corpProductId,
        LinkSegment = linkDateStruct.segment,
        LinkType = (int)linkDateStruct.linkType,
        LDOffset = linkDateStruct.offset
      };
      return EditProjectionSegments(cases, productIdToEdit, opt, tableName);
    }
    public bool AlignStartToMajorPhase(List<int> cases, int productIdToEdit, string tableName)
    {
      // Like TruncateAtEOP, only the edit type is meaningful, and every other field is zero or
      // default.
      EditOptions opt = new EditOptions
      {
        EditType = (int)EditType.AlignStartToMajorPhase,
        LDProductId = 0,
        LinkSegment = 0,
        LinkType = 0,
        LDOffset = 0
      };
      return EditProjectionSegments(cases, productIdToEdit, opt, tableName);
    }

    /// <summary>
    /// Every field is always sent. Fields a wrapper leaves unset go out as 0, or as DateTime's
    /// default for Date.
    /// </summary>
    public struct EditOptions
    {
      public int EditType;
      public int OffsetType;
      public int Offset;
      public DateTime Date;
      public int LDProductId;
      public int LinkSegment;
      public int LinkType;
      public int LDOffset;
    }
    /// <summary>
    /// Numbered from 1 in declaration order (ForceEndDate 1 through TruncateAtEOP 6), and the
    /// numbers are sent to the engine, so reordering or inserting members changes the protocol.
    /// </summary>
    enum EditType
    {
      ForceEndDate = 1, TruncateStartDate, ShiftStartDate, ForceStartDate,
      AlignStartToMajorPhase, TruncateAtEOP
    }
    /// <summary>
    /// Layout: table name, case count and ids, the product to edit, and then the eight option
    /// fields in declaration order.
    /// </summary>
    private bool EditProjectionSegments(List<int> cases, int productIdToEdit, EditOptions editOptions, string tableName)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.EditProjectionSegments);
      tx.AddString(tableName);
      tx.AddInt(cases.Count);
      for (int i = 0; i < cases.Count; i++)
      {
        tx.AddInt(cases[i]);
      }
      tx.AddInt(productIdToEdit);
      tx.AddInt(editOptions.EditType);
      tx.AddInt(editOptions.OffsetType);
      tx.AddInt(editOptions.Offset);
      tx.AddDate(editOptions.Date);
      tx.AddInt(editOptions.LDProductId);
      tx.AddInt(editOptions.LinkSegment);
      tx.AddInt(editOptions.LinkType);
      tx.AddInt(editOptions.LDOffset);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }

    /// <summary>
    /// The reply holds a count and then (constituent product id, type) pairs.
    /// </summary>
    public bool GetConstituentProductTypes(int productId, out List<ProductConstituent> productConstituents)
    {
      productConstituents = new List<ProductConstituent>();

      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.GetConstituentProductTypes);
      tx.AddInt(productId);

      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      else
      {
        int count = tx.GetInt();
        for (int i = 0; i < count; ++i)
        {
          ProductConstituent pc;
          pc.ConstituentProductId = tx.GetInt();
          pc.ConstituentProductType = tx.GetInt();
          productConstituents.Add(pc);
        }
      }
      return true;
    }

    /// <summary>
    /// Case id followed by the new projection start date.
    /// </summary>
    public bool RecompletionOffsetChanged(int caseId, DateTime newProjectionStartDate)
    {
      EcoMessage tx = new EcoMessage(m_ecoSock, CmdType.RecompletionOffsetChanged);
      tx.AddInt(caseId);
      tx.AddDate(newProjectionStartDate);
      if (!tx.Send())
      {
        Error = "Send to EcoEngine failed";
        return false;
      }
      else if (tx.Cmd != CmdRsp.OK)
      {
        Error = tx.GetString();
        return false;
      }
      return true;
    }
  }

}
