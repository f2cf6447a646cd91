/*
 * Splash window whose Progress property reads and writes its pbLoading bar's value directly, so
 * callers set loading progress without touching the bar.
 */
using System.Windows;

namespace ObsaTra.Dialogs
{
    public partial class SplashDialog : Window
    {
        public SplashDialog()
        {
            InitializeComponent();
        }

        public double Progress
        {
            get
            {
                return pbLoading.Value;
            }
            set
            {
                pbLoading.Value = value;
            }
        }
    }
}
