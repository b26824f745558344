/*
 * Entry point of the package executable. With no arguments it hides the console and opens the WPF
 * window; with arguments it parses them into options and runs a deployment to completion with
 * console progress. Main turns every outcome into an exit code: 0 for success or a help request, 1
 * for cancellation or any other exception. SQL failures and the inner exceptions of an
 * AggregateException are printed through ShowMsg.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using DatabasePackage.Package;
using DatabasePackage.UI;
using Package.UI;
using Packager;

namespace Package
{
    public static class PackageMain
    {
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// WPF needs a single-threaded apartment thread for the window opened when no arguments are
        /// given.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {

            PackageUtils.DisplayCopyrightMessage();

            try
            {
                if (!args.Any())
                {
                    HideConsoleWindow();
                    ShowMainWindow();
                }
                else
                {
                    DoWork(args);
                }

                return 0;
            }
            catch (ShowHelpException hex)
            {
                Console.WriteLine(hex.Message);
                // A help request is not treated as a failure, so it exits with 0 after printing
                // the help text.
                return 0;
            }
            catch (OperationCanceledException oex)
            {
                Console.WriteLine(oex.Message);
                return 1;
            }
            catch (PackageSqlException ex)
            {
                ex.ShowMsg();
                return 1;
            }
            catch (AggregateException ex)
            {
                // Task.Wait wraps failures from the deployment task in AggregateException, so each
                // inner exception, including any PackageSqlException, is printed on its own.
                Console.WriteLine(ex.Message);
                foreach (Exception innerException in ex.InnerExceptions)
                {
                    innerException.ShowMsg();
                }
                return 1;
            }
            catch (Exception ex)
            {
                ex.ShowMsg();
                return 1;
            }
        }

        private static void ShowMainWindow()
        {
            // Registered before the window is created, so binding errors in the new window raise
            // exceptions.
            BindingErrorListener.Listen();
            var model = new WpfWindowModel(new DeploymentExecutor(), new DatabaseNameListProvider(), new FileNamePicker());
            var window = new MainWindow {DataContext = model};
            new Application().Run(window);
        }

        private static void HideConsoleWindow()
        {
            // MainWindowHandle is IntPtr.Zero when the process has no window to hide, and then
            // nothing is done.
            IntPtr windowHandler = Process.GetCurrentProcess().MainWindowHandle;
            if (windowHandler != IntPtr.Zero)
                ShowWindow(windowHandler, 0);
        }

        public static void DoWork(string[] args)
        {
            var deployer = new DeploymentExecutor();
            var opts = PackageExecutorOptions.FromArgs(args);
            var cts = new CancellationTokenSource();
            // Wait blocks until the deployment task ends; nothing here cancels cts, so the wait
            // ends only when the task completes or faults.
            deployer.Run(opts, new ConsoleProgress(), cts.Token).Wait(cts.Token);
        }
    }
}
