/*
 * Decodes event messages from the economics engine and turns them into application events or
 * window commands. Handle reads an event code, and the matching handler reads the remaining fields
 * in the order the sender wrote them. Display events are queued onto the WPF dispatcher so the
 * event manager fires them on the UI thread. Case commands call pCmd.PetroToPhdWin directly, and a
 * false result turns the reply into Error. Unless a read or a handler throws, one reply goes back
 * on the message's socket after every event, including unhandled ones.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common.Events;
using PRIVARA.EventManager;

namespace PRIVARA.PHD.EcoEngine
{
    class EcoEvents
    {
        /// <summary>
        /// Returns 0 for handled events, the port a PetroVisual event carries, and -1 when the
        /// event type has no handler.
        /// </summary>
        public int Handle(EcoMessage msg, CmdProc pCmd)
        {
            int rc = 0;
            // The reply is created before decoding and starts as OK, so the case handlers only
            // need to downgrade it to Error on failure.
            EcoMessage ret = new EcoMessage(msg.m_sock);
            ret.Cmd = CmdRsp.OK;
            // The event code is the first int in the message, and each handler reads the rest of
            // the payload. Reading even one field out of order shifts every later value.
            int ev = msg.GetInt();
            switch (ev)
            {
                case EvtType.NewECL:
                    NewECL(msg);
                    break;
                case EvtType.TextReceived:
                    TextReceived(msg);
                    break;
                case EvtType.BcstTextRcvd:
                    BcstTextRcvd(msg);
                    break;
                case EvtType.ReportProgress:
                    ReportProgress(msg);
                    break;
                case EvtType.GroupCompileProgress:
                    GroupCompileProgress(msg);
                    break;
                case EvtType.NetLicenseWarn:
                    NetLicenseWarn();
                    break;
                case EvtType.NetLicenseKill:
                    NetLicenseKill();
                    break;
                case EvtType.SelectCases:
                    if( !SelectCases(msg,pCmd) )
                        ret.Cmd = CmdRsp.Error;
                    break;
                case EvtType.ActivateCase:
                    if( !ActivateCase(msg,pCmd) )
                        ret.Cmd = CmdRsp.Error;
                    break;
                case EvtType.BookmarkCases:
                    if( !BookmarkCases(msg, pCmd) )
                        ret.Cmd = CmdRsp.Error;
                    break;
                case EvtType.PetroVisual:
                    // Carries the local port of the PetroVisual command connection; returning it
                    // makes the reader open that connection.
                    rc = msg.GetInt();
                    break;
                case EvtType.HistoryUpdated:
                    HistoryUpdated(msg);
                    break;
                default:
                    rc = -1; // this means the event was not handled specially.
                    break;
            }
            // The reply is sent after the switch so it reflects the outcome of a case command, and
            // it is sent whether or not the event type was recognised.
            ret.Send(false);

            return rc;
        }

        /// <summary>
        /// Reads the economics status fields in fixed wire order: date, status, four doubles, a
        /// mask, then a count-prefixed product list. For example, a count of 3 is followed by
        /// exactly three product ints.
        /// </summary>
        private void NewECL(EcoMessage msg)
        {
            EcoStatusStruct status = new EcoStatusStruct();
            status.products = new List<int>();
            status.eclDate = msg.GetDate();
            status.ecoStatus = (EcoStatus)msg.GetInt();
            status.discValue = msg.GetDouble();
            status.IROR = msg.GetDouble();
            status.ROI = msg.GetDouble();
            status.Payout = msg.GetDouble();
            status.mask = (uint)msg.GetInt();
            int count = msg.GetInt();
            for (int i = 0; i < count; i++)
            {
                status.products.Add(msg.GetInt());
            }
            // The case start date is not on the wire and is left at the default DateTime value.
            status.caseStartDate = new DateTime();
            var args = new PhdEventArgs<EcoStatusStruct>( "From EcoEngine", status );
            // If no WPF Application exists, the null-conditional skips dispatch and the event is
            // dropped. BeginInvoke only queues the work, so the handler runs later on the UI
            // thread with the captured args.
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => { PhdEventMgrCl.EventManager.Fire( "NewECL", this, args ); }), System.Windows.Threading.DispatcherPriority.Send );
        }

        private void TextReceived(EcoMessage msg)
        {
            TextMsg txtmsg;
            txtmsg = new TextMsg();
            txtmsg.origUser = msg.GetString();
            txtmsg.text = msg.GetString();
            var args = new PhdEventArgs<TextMsg>( "From EcoEngine", txtmsg );
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => { PhdEventMgrCl.EventManager.Fire("TextReceived", this, args); }), System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// This uses the same wire layout as TextReceived but fires under the name
        /// "BcstTextReceived", which differs from the method name.
        /// </summary>
        private void BcstTextRcvd(EcoMessage msg)
        {
            TextMsg txtmsg;
            txtmsg = new TextMsg();
            txtmsg.origUser = msg.GetString();
            txtmsg.text = msg.GetString();
            var args = new PhdEventArgs<TextMsg>( "From EcoEngine", txtmsg );
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => { PhdEventMgrCl.EventManager.Fire("BcstTextReceived", this, args); }), System.Windows.Threading.DispatcherPriority.Send);
        }

        private void ReportProgress(EcoMessage msg)
        {
            // The first int goes to the struct constructor and the second becomes progressCount.
            // Because the total is fixed at 100, a count of 40 reads as 40 out of 100.
            var progStruct = new ReportProgressStruct( msg.GetInt(), "Building Economics" );
            progStruct.progressCount = msg.GetInt();
            progStruct.progressTotalCount = 100;
            
            var args = new PhdEventArgs<ReportProgressStruct>( "From EcoEngine", progStruct );
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => { PhdEventMgrCl.EventManager.Fire("Report.Progress", this, args); }), System.Windows.Threading.DispatcherPriority.Send);
        }

        private void GroupCompileProgress(EcoMessage msg)
        {
            // This uses the same layout and fixed total of 100 as ReportProgress. Only the caption
            // and the fired event name differ.
            var progStruct = new ReportProgressStruct( msg.GetInt(), "Compiling Groups" );
            progStruct.progressCount = msg.GetInt();
            progStruct.progressTotalCount = 100;
            
            var args = new PhdEventArgs<ReportProgressStruct>( "From EcoEngine", progStruct );
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => { PhdEventMgrCl.EventManager.Fire("GroupCompile.Progress", this, args); }), System.Windows.Threading.DispatcherPriority.Send);
        }

        private void NetLicenseWarn()
        {
            // Nothing is read from the message for this event, so the event name alone carries the
            // signal to listeners.
            var args = new PhdEventArgs<int>( "From EcoEngine", 0 );
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => { PhdEventMgrCl.EventManager.Fire("NetLicenseWarning", this, args); }), System.Windows.Threading.DispatcherPriority.Send);
        }

        private void NetLicenseKill()
        {
            var args = new PhdEventArgs<int>( "From EcoEngine", 0 );
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => { PhdEventMgrCl.EventManager.Fire("NetLicenseShutdown", this, args); }), System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Reads a count followed by that many case ids. If the count is zero or negative, the loop
        /// does not run and an empty list is passed on.
        /// </summary>
        private bool SelectCases(EcoMessage msg, CmdProc pCmd)
        {
            List<int> caseIds = new List<int>();
            int nCount = msg.GetInt();
            for (int i = 0; i < nCount; i++)
            {
                caseIds.Add(msg.GetInt());
            }

            // The boolean result flows back to Handle, which turns false into an Error reply.
            return pCmd.PetroToPhdWin.SelectCases(caseIds);
        }

        private bool ActivateCase(EcoMessage msg, CmdProc pCmd)
        {
            // Exactly one case id follows the event code for this event.
            int caseId = msg.GetInt();

            return pCmd.PetroToPhdWin.ActivateCase(caseId);
        }

        private bool BookmarkCases(EcoMessage msg, CmdProc pCmd)
        {
            List<int> caseIds = new List<int>();
            int nCount = msg.GetInt();
            for (int i = 0; i < nCount; i++)
            {
                caseIds.Add(msg.GetInt());
            }

            return pCmd.PetroToPhdWin.BookmarkCases(caseIds);
        }

        private void HistoryUpdated(EcoMessage msg)
        {
            // The two flag tests are independent, so a mask with both bits set queues both events,
            // monthly first, and a mask with neither bit set fires nothing.
            var mask = (uint)msg.GetInt();
            if( ( mask & HistoryMask.Monthly ) == HistoryMask.Monthly )
            {
                PhdEventArgs<string> args = new PhdEventArgs<string>( "From EcoEngine", 0 );
                System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => { PhdEventMgrCl.EventManager.Fire("Case_MonthlyHistoryChanged", this, args); }), System.Windows.Threading.DispatcherPriority.Send);
            }
            if( ( mask & HistoryMask.Daily ) == HistoryMask.Daily )
            {
                PhdEventArgs<string> args = new PhdEventArgs<string>( "From EcoEngine", 0 );
                System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => { PhdEventMgrCl.EventManager.Fire("Case_DailyHistoryChanged", this, args); }), System.Windows.Threading.DispatcherPriority.Send);
            }
        }
    }
}
