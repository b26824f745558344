/*
 * Opens a modal MessageWindow of a given MessageType with a main text and optional details, keeps
 * the newest window in Message, and writes a log entry per message. Overloads differ in whether
 * they attach a Closed handler, return the dialog result, or marshal through a dispatcher before
 * showing.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using VisualQueryBuilder.Controls;
using VisualQueryBuilder.Enums;

namespace VisualQueryBuilder.Managers
{
    public static class MessagesManager
    {
        /// <summary>
        /// Overwritten by every overload, so it refers only to the most recently opened window.
        /// </summary>
        public static MessageWindow Message;

        public static void Create(MessageType type, string text, string details, EventHandler handler)
        {
            Message = new MessageWindow(type);
            Message.MessageTextBlock.Text = text;
            Message.DetailsTextBlock.Text = details;
            Message.Closed += handler;
            Message.ShowDialog();
            // Logged only after ShowDialog returns, once the user has closed the window.
            LogManager.Write("Message shown: " + type.ToString() + ". " + text + " Details: " + details, System.Diagnostics.TraceEventType.Information, 1);
        }

        private delegate bool ReturnDelegate();

        public static bool Create(MessageType type, string text, EventHandler handler)
        {
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so the lambda runs on
            // that thread and its bool result comes back through the delegate.
            return (Boolean)Dispatcher.CurrentDispatcher.Invoke(new ReturnDelegate(() =>
            {
                Message = new MessageWindow(type);
                Message.MessageTextBlock.Text = text;
                Message.Closed += handler;
                LogManager.Write("Message shown: " + type.ToString() + ". " + text, System.Diagnostics.TraceEventType.Information, 1);
                return Message.ShowDialog().GetValueOrDefault();
            }));

        }

        public static void Create(MessageType type, string text, string details)
        {
            // Application.Current.Dispatcher runs the dialog on the application's UI thread and
            // blocks the caller until it closes; the log entry is then written on the caller's
            // thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Message = new MessageWindow(type);
                    Message.MessageTextBlock.Text = text;
                    Message.DetailsTextBlock.Text = details;
                    Message.ShowDialog();
                }));
            LogManager.Write("Message shown: " + type.ToString() + ". " + text + " Details: " + details, System.Diagnostics.TraceEventType.Information, 1);
        }

        public static bool Create(MessageType type, string text)
        {
            Message = new MessageWindow(type);
            Message.MessageTextBlock.Text = text;
            LogManager.Write("Message shown: " + type.ToString() + ". " + text, System.Diagnostics.TraceEventType.Information, 1);
            // A null dialog result counts as false.
            return Message.ShowDialog().GetValueOrDefault();
        }

        public static bool Create(MessageType type, string text, Exception ex)
        {
            try
            {
                Message = new MessageWindow(type);
                Message.MessageTextBlock.Text = text;
                Message.DetailsTextBlock.Text = ex.Message;
                LogManager.Write(ex, System.Diagnostics.TraceEventType.Error, 0);
                return Message.ShowDialog().GetValueOrDefault();
            }
            catch (Exception newEx)
            {
                // If building or showing the window fails, a plain warning with the new
                // exception's message is shown instead; a failure there propagates.
                return Create(MessageType.Warning, "It seems there was an error running the query\n\n" + newEx.Message);
            }
        }

        public static void Create(MessageType type, string text, Exception ex, bool dispatcherInvoke)
        {
            // Details come from the formatted exception text and go through the UI-thread
            // overload.
            Managers.MessagesManager.Create(type, text, PRIVARA.Constants.Extensions.ExceptionInfo(ex, true));
        }
    }
}
