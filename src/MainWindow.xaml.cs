using Newtonsoft.Json;
using ObsaTra.Models;
using ObsaTra.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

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
        /// ProgressDialog windows only hide themselves, so the program is ended here.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
