/*
 * Shows a WPF wait cursor through Mouse.OverrideCursor. The _transaction flag marks an open
 * transaction; while it is true, SetCursor requests are dropped. StartTransaction, EndTransaction
 * and SetCursor queue their work on the application dispatcher at Send priority, so they can be
 * called from any thread, and do nothing when Application.Current is null.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PRIVARA.Common
{
    public static  class MouseManager
    {
        /// <summary>
        /// Set by the start methods and cleared only by EndTransaction.
        /// </summary>
        static bool _transaction;
        /// <summary>
        /// Runs at once on the calling thread, not through the dispatcher, so it must be called on
        /// the UI thread.
        /// </summary>
        public static void StartTransactionND()
        {
               _transaction = true;
                Mouse.OverrideCursor = Cursors.Wait;
        }
        public static void StartTransaction()
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                                                      {
                                                          _transaction = true;
                                                          Mouse.OverrideCursor = Cursors.Wait;
                                                      }), DispatcherPriority.Send);
        }
        /// <summary>
        /// With pChangeCursor false, the flag is cleared but the wait cursor stays until SetCursor
        /// or another call clears it.
        /// </summary>
        public static void EndTransaction(bool pChangeCursor = true)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                                                                    {
                                                                        _transaction = false;
                                                                        if (pChangeCursor)
                                                                        {
                                                                            Mouse.OverrideCursor = null;
                                                                        }
                                                                    }), DispatcherPriority.Send);
        }

        public static void SetCursor(bool WaitCursor = true)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                                                                   {
                                                                       // Requests are dropped, not deferred: after
                                                                       // StartTransaction, SetCursor(false),
                                                                       // EndTransaction, the cursor is cleared by
                                                                       // EndTransaction, not by SetCursor.
                                                                       if (_transaction)
                                                                       {
                                                                           return ;
                                                                       }
                                                                       Mouse.OverrideCursor = WaitCursor ? Cursors.Wait : null;
                                                                   }), DispatcherPriority.Send);
        }
    }
}
