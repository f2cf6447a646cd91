using Microsoft.Win32;
using Newtonsoft.Json;
using ObsaTra.Dialogs;
using ObsaTra.Models;
using ObsaTra.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ObsaTra
{
    public partial class MainWindow : Window
    {
        #region Shared with the dialogs

        public static List<EmailAccounts> EmailAccounts = new List<EmailAccounts>();
        /// <summary>
        /// True while AccountConnection is opened to edit selectedEmailAccount.
        /// </summary>
        public static bool EditAccount = false;
        public static EmailAccounts selectedEmailAccount;

        /// <summary>
        /// The remembered users; _users holds their ids and _passes their UserInfos.
        /// </summary>
        public static Accounts _accounts = new Accounts { UserAccounts = new UserAccounts { UI = new List<UserInfos>() } };
        public static List<string> _users = new List<string>();
        public static List<UserInfos> _passes = new List<UserInfos>();

        public static List<MessageRecords> EmailList = new List<MessageRecords>();
        public static List<MessageRecords> EmailNumberFilter = new List<MessageRecords>();
        public static bool FilterApplied = false;

        /// <summary>
        /// MsgId and SrNo, as text, of the row that AboutMessages shows.
        /// </summary>
        public static string CurrentUId = "";
        public static string CurrentSId = "";

        public static string AutoSaveDirAttachments = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ObsaTra", "Attachments");

        /// <summary>
        /// One entry per results column, named after the MessageRecords property it shows.
        /// </summary>
        public static List<ListViewColumns> MasterColumnList = new[] { "SrNo", "EmailId", "Subject", "Folder", "Account", "ReceivedTime", "AttachmentCount", "AttachmentFile" }
            .Select(name => new ListViewColumns { ColumnName = name, IsSelected = name == AppsVariables.SortColumnName }).ToList();

        /// <summary>
        /// True while the main window's ProgressDialog is shown; the dialog clears it on closing.
        /// </summary>
        public static bool OpenProDialog = false;

        #endregion

        /// <summary>
        /// The window's one progress dialog; closing it only hides it.
        /// </summary>
        private readonly ProgressDialog proDialog = new ProgressDialog();
        /// <summary>
        /// Set while an extraction runs, for the Pause/Resume and Stop buttons.
        /// </summary>
        private PauseOrCancelTokenSource pauseOrCancel;
        /// <summary>
        /// The rows the results list shows, in the order shown.
        /// </summary>
        private List<MessageRecords> ShownList = new List<MessageRecords>();

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Directory.CreateDirectory(AutoSaveDirAttachments);
            if (!string.IsNullOrEmpty(Settings.Default.UserInfos))
                _accounts = JsonConvert.DeserializeObject<Accounts>(Settings.Default.UserInfos);
            RefreshUsers();
            lstAccounts.ItemsSource = EmailAccounts;
            proDialog.Owner = this;

            var columns = new GridView();
            foreach (var column in MasterColumnList)
                columns.Columns.Add(new GridViewColumn { Header = column.ColumnName, DisplayMemberBinding = new Binding(column.ColumnName) });
            lstEmails.View = columns;
        }

        private void btnAddAccount_Click(object sender, RoutedEventArgs e)
        {
            EditAccount = false;
            ShowAccountConnection();
        }

        private void btnEditAccount_Click(object sender, RoutedEventArgs e)
        {
            if (lstAccounts.SelectedItem is not EmailAccounts account)
            {
                Fun.Alert("Oops!", "Please select an account to edit!", "OK").ShowDialog();
                return;
            }
            selectedEmailAccount = account;
            EditAccount = true;
            ShowAccountConnection();
            // AccountConnection reads EditAccount, so a later Add must not find it still true.
            EditAccount = false;
        }

        /// <summary>
        /// Opens AccountConnection as a modal dialog, offering the users remembered so far, then
        /// shows the accounts it added or updated.
        /// </summary>
        private void ShowAccountConnection()
        {
            RefreshUsers();
            new AccountConnection { Owner = this }.ShowDialog();
            lstAccounts.Items.Refresh();
        }

        /// <summary>
        /// Fills _users and _passes from _accounts, which AccountConnection extends when a user is
        /// remembered.
        /// </summary>
        private static void RefreshUsers()
        {
            _passes = _accounts.UserAccounts.UI.ToList();
            _users = _passes.Select(U => U.id).ToList();
        }

        /// <summary>
        /// Extracts every account into EmailList on a worker task, the progress dialog following
        /// the work. Stop keeps the rows found so far.
        /// </summary>
        private async void btnExtract_Click(object sender, RoutedEventArgs e)
        {
            if (EmailAccounts.Count == 0)
            {
                Fun.Alert("Oops!", "Please add an account first!", "OK").ShowDialog();
                return;
            }
            EmailList.Clear();
            // A filter of the earlier rows no longer applies.
            FilterApplied = false;
            ShowList();
            ShowProgress("Extracting Emails", "Connecting...");
            pauseOrCancel = new PauseOrCancelTokenSource();
            SetExtracting(true);

            var token = pauseOrCancel.Token;
            var accounts = EmailAccounts.ToList();
            string status = "Extraction completed.";
            try
            {
                await Task.Run(async () =>
                {
                    foreach (var account in accounts)
                        await Fun.ExtractEmails(account, EmailList, token, (text, percent) => Dispatcher.Invoke(() =>
                        {
                            if (!OpenProDialog) return;
                            proDialog.lblProStatus.Text = text;
                            proDialog.Progress = percent;
                        }));
                });
            }
            catch (OperationCanceledException)
            {
                status = "Extraction stopped.";
            }
            catch (Exception ex)
            {
                status = "Error : " + ex.Message;
            }

            pauseOrCancel.Dispose();
            SetExtracting(false);
            proDialog.lblProStatus.Text = status;
            ShowList();
        }

        /// <summary>
        /// While extracting, only Pause/Resume and Stop act; the other actions read EmailList.
        /// </summary>
        private void SetExtracting(bool extracting)
        {
            panelActions.IsEnabled = !extracting;
            btnPause.IsEnabled = extracting;
            btnStop.IsEnabled = extracting;
            btnPause.Content = "Pause";
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            if (pauseOrCancel.IsPaused())
            {
                pauseOrCancel.Resume();
                btnPause.Content = "Pause";
            }
            else
            {
                pauseOrCancel.Pause();
                btnPause.Content = "Resume";
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            pauseOrCancel.Cancel();
            // A cancel does not end a pause, so paused work is let go to see it.
            pauseOrCancel.Resume();
            btnStop.IsEnabled = false;
        }

        private void ShowProgress(string title, string text)
        {
            proDialog.Title = title;
            proDialog.lblProStatus.Text = text;
            proDialog.Progress = 0;
            proDialog.btnProg.Visibility = Visibility.Collapsed;
            OpenProDialog = true;
            proDialog.Show();
        }

        /// <summary>
        /// Shows EmailNumberFilter while the attachment filter is applied, else EmailList, sorted
        /// by AppsVariables.SortColumnName once a sort is applied (SortOrder 1 descending).
        /// </summary>
        private void ShowList()
        {
            IEnumerable<MessageRecords> rows = FilterApplied ? EmailNumberFilter : EmailList;
            if (AppsVariables.SortApplied)
            {
                var property = typeof(MessageRecords).GetProperty(AppsVariables.SortColumnName);
                rows = AppsVariables.SortOrder == 1 ? rows.OrderByDescending(R => property.GetValue(R)) : rows.OrderBy(R => property.GetValue(R));
            }
            ShownList = rows.ToList();
            lstEmails.ItemsSource = ShownList;
            lblCount.Text = "Emails : " + ShownList.Count;
        }

        /// <summary>
        /// The sort and filter dialogs enable this window again on closing.
        /// </summary>
        private void btnSort_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            if (new EmailSortDialog { Owner = this }.ShowDialog() == true)
            {
                AppsVariables.SortColumnName = MasterColumnList.First(C => C.IsSelected).ColumnName;
                AppsVariables.SortApplied = true;
            }
            ShowList();
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            new AttachmentFilterDialog { Owner = this }.ShowDialog();
            ShowList();
        }

        /// <summary>
        /// Writes the shown rows, in the shown order and the list's columns, to a CSV file that the
        /// progress dialog's Open File then opens.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = "CSV file (*.csv)|*.csv", DefaultExt = ".csv", FileName = "Emails" };
            if (dialog.ShowDialog() != true)
                return;
            ShowProgress("Saving Emails", "Saving " + ShownList.Count + " emails...");
            var rows = ShownList;
            var columns = MasterColumnList.Select(C => typeof(MessageRecords).GetProperty(C.ColumnName)).ToList();
            try
            {
                await Task.Run(() =>
                {
                    using var writer = new StreamWriter(dialog.FileName, false, Encoding.UTF8);
                    writer.WriteLine(string.Join(",", columns.Select(C => C.Name)));
                    foreach (var row in rows)
                        writer.WriteLine(string.Join(",", columns.Select(C => "\"" + Convert.ToString(C.GetValue(row)).Replace("\"", "\"\"") + "\"")));
                });
            }
            catch (Exception ex)
            {
                proDialog.lblProStatus.Text = "Error : " + ex.Message;
                return;
            }
            AppsVariables.SavedFileName = dialog.FileName;
            proDialog.Progress = 100;
            proDialog.lblProStatus.Text = "File is saved.";
            proDialog.btnProg.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opens the details of the clicked row; AboutMessages enables this window again on closing.
        /// </summary>
        private void lstEmails_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstEmails.SelectedItem is not MessageRecords row)
                return;
            CurrentUId = row.MsgId.ToString();
            CurrentSId = row.SrNo.ToString();
            IsEnabled = false;
            new AboutMessages { Owner = this }.Show();
        }

        /// <summary>
        /// ProgressDialog windows only hide themselves, so the program is ended here.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
