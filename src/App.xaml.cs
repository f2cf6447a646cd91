/*
 * Lets only one instance of the application run, then shows a splash window whose progress climbs
 * from 1 to 100 on a background task. When the count finishes it swaps in the main window on the
 * UI thread and closes the splash.
 */
using ObsaTra.Dialogs;
using ObsaTra.Properties;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ObsaTra
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // This check runs before any window is created, so when another process already holds
            // the mutex the process exits with code 1 and no UI appears.
            if (!SingleAppInstanceChecker.IsNotRunning())
            {
                Environment.Exit(1);
                return;
            }
            else
            {
                // The settings are written before base.OnStartup, so anything that reads them
                // during startup sees the PREMIUM variant and a login state of 0.
                Settings.Default.AppVariant = "PREMIUM";
                Settings.Default.LoginState = 0;
                base.OnStartup(e);
                var splashScreen = new SplashDialog();
                this.MainWindow = splashScreen;
                splashScreen.Show();
                Task.Factory.StartNew(() =>
                {
                    for (int i = 1; i <= 100; i++)
                    {
                        if (i > 50 || i < 75)
                        {
                            Random random = new Random();
                            // Next(0, 50) returns 0 to 49, and "D2" pads it to two digits, so 7
                            // becomes "07". A leading zero therefore means a value under 10, which
                            // gets one redraw; that redraw can still be under 10.
                            var randomNo = random.Next(0, 50);
                            string wantNumber = randomNo.ToString("D2");
                            if (wantNumber.StartsWith("0"))
                            {
                                randomNo = random.Next(0, 50);
                                wantNumber = randomNo.ToString("D2");
                            }

                            Thread.Sleep(Convert.ToInt32(wantNumber));
                        }

                        // WPF elements may only be touched from their own thread, so the worker
                        // sets the splash's progress through its dispatcher.
                        splashScreen.Dispatcher.Invoke(() => splashScreen.Progress = i);

                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        // The main window is created on the UI thread and made MainWindow before
                        // the splash is closed.
                        MainWindow window = new MainWindow();
                        this.MainWindow = window;
                        window.InitializeComponent();
                        window.Title = "MS IMAP Extractor Pro - Extract Emails from any Mailbox";
                        window.Show();
                        splashScreen.Close();
                    });
                });
            }

        }
    }
}
