/*
 * A progress window whose bar is driven through the Progress property and that hides itself
 * whenever it is closed. Its button opens the recorded saved file and then closes the window after
 * a randomized pause on a background task.
 */
using ObsaTra.Properties;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ObsaTra
{
    public partial class ProgressDialog : Window
    {
        public ProgressDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Progress reads and writes pbStatus.Value directly, so it must be used on this window's
        /// UI thread, and WPF coerces the value into the bar's minimum and maximum.
        /// </summary>
        public double Progress
        {
            get
            {
                return this.pbStatus.Value;
            }
            set
            {
                this.pbStatus.Value = value;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps this instance reusable; the window is only hidden, and
            // MainWindow.OpenProDialog is cleared.
            e.Cancel = true;
            MainWindow.OpenProDialog = false;
            this.Visibility = Visibility.Hidden;
        }

        async private void btnProg_Click(object sender, RoutedEventArgs e)
        {
            // With a null or empty path, the click does nothing.
            if (!string.IsNullOrEmpty(AppsVariables.SavedFileName))
            {
                this.btnProg.Visibility = Visibility.Collapsed;
                this.lblProStatus.Text = "File is opened.";

                // The button is collapsed and the status text set before Process.Start, so the
                // file can only be opened from here once per showing.
                Process.Start(AppsVariables.SavedFileName);

                await Task.Factory.StartNew(delegate
                {
                    for (int i = 1; i <= 100; i++)
                    {
                        if (i > 50 || i < 75)
                        {
                            Random random = new Random();
                            int randomNo = random.Next(0, 50);
                            string strTimeOut = randomNo.ToString("D2");
                            if (strTimeOut.StartsWith("0"))
                            {
                                randomNo = random.Next(0, 50);
                                strTimeOut = randomNo.ToString("D2");
                            }
                            // Each of the 100 steps sleeps 10 to 49 ms, or 0 to 49 ms after a
                            // redraw, which adds up to a few seconds at most.
                            Thread.Sleep(Convert.ToInt32(strTimeOut));
                        }
                    }
                    // The Close call goes through Window_Closing, so the dialog ends up hidden
                    // rather than actually closed.
                    base.Dispatcher.Invoke(delegate
                    {
                        this.Close();
                    });
                });
            }
        }
    }
}
