/*
 * Drives a WPF dialog that adds or edits an IMAP mail account for extraction. Clicking Verify
 * copies the form into fields and awaits VerifyAndGetFolders, which uses MailKit to connect, log
 * in and list the account's top-level folders, adding special folders for Gmail. A successful run
 * changes the window title to "Verified", and btnAddImap_Click checks that title before it builds
 * a new EmailAccounts entry or updates the existing one in MainWindow.EmailAccounts. Window_Loaded
 * switches the form into edit mode from MainWindow.selectedEmailAccount, while the checkbox and
 * radio handlers keep the flag and interval strings that the save step copies.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MailKit;
using MimeKit;
using System.Threading;
using ObsaTra.Models;
using Newtonsoft.Json;
using System.Windows.Input;

namespace ObsaTra
{
    public partial class AccountConnection : Window
    {
        #region Call from Main Window
        /// <summary>
        /// Folder list shown in lstFoldersList after a verify. It is a new list built from
        /// lstFolderImap with checked folders sorted first, and the save step reads lstFolderImap,
        /// not this list.
        /// </summary>
        private List<Folders> lstFinalFolders { get; set; }
        /// <summary>
        /// Set the first time custom dates are turned on, so the one-year default range is filled
        /// in only once and later re-checks keep the user's dates.
        /// </summary>
        private bool DateEnabled = false;
        /// <summary>
        /// Default view over lstFinalFolders, refreshed after each verify so the bound list
        /// redraws.
        /// </summary>
        private ICollectionView EmailView;
        /// <summary>
        /// Account being edited, assigned in Window_Loaded and null when adding, which is why
        /// optCustomDates_Checked tests EditAccount before reading it.
        /// </summary>
        private EmailAccounts current_account;

        // Account image paths
        private string _imgSourceAccountGmail = "/Assets/default/gmail2.png";
        /// <summary>
        /// CheckServer copies one of these provider paths into _imgSourceAccountMailbox, which
        /// becomes the new account's ImgSource.
        /// </summary>
        private string _imgSourceAccountYahoo = "/Assets/default/yahoo2.png";
        private string _imgSourceAccountOutlook = "/Assets/default/outlook2.png";
        private string _imgSourceAccountMailbox = "/Assets/default/mailbox2.png";

        #endregion

        #region CallFromList

        /// <summary>
        /// Connection values copied from the form when Verify is clicked. The save step uses these,
        /// so edits to the text boxes after a verify are not picked up until Verify runs again.
        /// </summary>
        private string user       = "";
        private string password   = "";
        private string server     = "";
        private int port          = 993;
        private bool Ssl          = true;
        /// <summary>
        /// Folders found by the last verify, or loaded from the stored account when editing. It is
        /// cleared at the start of each verify, so a failed connection returns it empty.
        /// </summary>
        private List<Folders> lstFolderImap = new List<Folders>();
        /// <summary>
        /// Content text of the last checked radio button, saved as the account's Flag.
        /// </summary>
        private string flag       = "All Mails";
        /// <summary>
        /// Holds "All Times" or "Custom Dates" from the date checkbox; btnAddImap_Click rewrites it
        /// to a "Between ... and ..." text when a range is chosen.
        /// </summary>
        private string interval   = "All Times";

        #endregion

        public AccountConnection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Requires both a dot and an at sign before MailAddress parses the text, so
        /// "user@localhost" is rejected. A parse failure, or a null text throwing on Contains,
        /// lands in the catch and returns false.
        /// </summary>
        private bool IsValidEmail(string email)
        {
            try
            {
                if (!email.Contains(".") || !email.Contains("@"))
                    return false;

                // The constructor throws on a malformed address; the instance itself is not used.
                var addr = new System.Net.Mail.MailAddress(email);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the email, password, server and port in that order and stops at the first failure
        /// with its own message. It then copies the fields and awaits VerifyAndGetFolders, and a
        /// non-empty result marks the window Verified and makes Add the default button instead of
        /// Verify.
        /// </summary>
        private async void btnVerifyImap_Click(object sender, RoutedEventArgs e)
        {
            // Hide all error labels
            lblErrorEmail.Visibility = Visibility.Collapsed;
            lblErrorPass.Visibility = Visibility.Collapsed;
            lblErrorServer.Visibility = Visibility.Collapsed;

            // The provider help group is hidden on each attempt; ShowInfo shows it again only when
            // connecting or logging in fails.
            grpInfo.Visibility = Visibility.Collapsed;
            
            // Check valid email from textbox and focus
            if (!IsValidEmail(txtUserImap.Text))
            {
                lblErrorEmail.Text = "Please enter valid email.";
                lblErrorEmail.Visibility = Visibility.Visible;
                FocusManager.SetFocusedElement(this, txtUserImap);
                return;
            }
            // Check passoword field has text and minimum length 1
            if (txtPasswordImap.Password.Length == 0)
            {
                lblErrorPass.Text = "Please enter password.";
                lblErrorPass.Visibility = Visibility.Visible;

                try
                {
                    FocusManager.SetFocusedElement(this, txtPasswordImap);
                }
                catch { }
                return;
            }

            // Check server field has text
            if (txtServerImap.Text.Length == 0)
            {
                lblErrorServer.Text = "Please enter server name.";
                lblErrorServer.Visibility = Visibility.Visible;
                return;
            }

            // Check Port Number has at least 2 digits
            if (txtPortImap.Value.ToString().Length < 2)
            {
                // Only the digit count of the port is checked, so 5 is refused while 25 or 993
                // pass; the range itself is not checked.
                MessageBox.Show("Please enter valid port.", "Error...");
                return;
            }

            imgLoader.Visibility = Visibility.Visible;
            panelProgress.Visibility = Visibility.Visible;

            // The title text doubles as state: btnAddImap_Click refuses to save while it contains
            // "Not Verified", so it is reset before each attempt.
            Title = "Add Email Account - Not Verified";
            // Cleared so that folders from an earlier attempt are not mixed in;
            // VerifyAndGetFolders fills and returns this same list.
            lstFolderImap.Clear();
            user = txtUserImap.Text;
            password = txtPasswordImap.Password;
            server = txtServerImap.Text;
            port = (int)txtPortImap.Value;
            Ssl = chkSslImap.IsChecked.Value;

            lblStatusImap.Text = "Server Connecting...";
            // Disabling the whole window during the await blocks a second Verify click. It is
            // re-enabled below even when an exception was caught.
            IsEnabled = false;

            try
            {
                lstFinalFolders = await VerifyAndGetFolders();
                // An empty list means the connection or login failed, or that no top-level folders
                // exist. In that case the title stays "Not Verified" and nothing is remembered.
                if (lstFinalFolders.Count > 0)
                {
                    imgLoader.Visibility = Visibility.Hidden;
                    panelProgress.Visibility = Visibility.Hidden;
                    Title = "Add Email Account - Verified";
                    btnVerifyImap.IsDefault = false;
                    btnAddImap.IsDefault = true;
                    // Remember Me stores the address with the password passed through Fun.Encrypt.
                    // The entry goes into MainWindow._accounts, and the whole object is then
                    // written to the UserInfos setting as JSON.
                    if (chkRememberMe.IsChecked.Value)
                    {
                        UserInfos _ui = new()
                        {
                            id = txtUserImap.Text,
                            p1 = Fun.Encrypt(txtPasswordImap.Password, true)
                        };

                        // An empty setting means nothing was stored before, so a fresh Accounts
                        // object replaces MainWindow._accounts. Otherwise that object must already
                        // be loaded, and the address is added only if no entry has the same id,
                        // compared case-sensitively.
                        if (string.IsNullOrEmpty(Properties.Settings.Default.UserInfos))
                        {
                            Accounts account_ = new()
                            {
                                UserAccounts = new()
                            };
                            account_.UserAccounts.UI =
                                new List<UserInfos>();
                            account_.UserAccounts.UI.Add(_ui);

                            MainWindow._accounts = account_;
                        }
                        else
                        {
                            if (!MainWindow._accounts.UserAccounts.UI.Any(X =>
                                X.id.Equals(_ui.id)))
                                    MainWindow._accounts.UserAccounts.UI.Add(_ui);
                        }

                        Properties.Settings.Default.UserInfos = JsonConvert.SerializeObject(MainWindow._accounts);
                        Properties.Settings.Default.Save();
                    }
                }
                // OrderByDescending is stable, so checked folders move to the top and each group
                // keeps its found order. For example, Drafts, INBOX (checked), Sent becomes INBOX,
                // Drafts, Sent.
                lstFinalFolders = lstFinalFolders.OrderByDescending(F => F.IsChecked).ToList();
                lstFoldersList.ItemsSource = lstFinalFolders;
                EmailView = CollectionViewSource.GetDefaultView(lstFinalFolders);
                EmailView.Refresh();

            }
            catch (Exception ex)
            {
                // Any exception that escapes VerifyAndGetFolders or the steps above ends here, and
                // its message replaces the status text.
                lblStatusImap.Text = $"Server Status : Error...» {ex.Message}";
                imgSpinner.Visibility = Visibility.Collapsed;
                panelProgress.Visibility = Visibility.Hidden;
            }
            IsEnabled = true;
        }

        /// <summary>
        /// Connects, logs in and lists folders, rewriting lblStatusImap as it goes. Connection and
        /// login errors are caught and turned into status text instead of being thrown. Both
        /// failure paths return the list the caller cleared, so the caller sees it empty. The
        /// method touches controls after each await, so it relies on resuming on the UI thread.
        /// </summary>
        private async Task<List<Folders>> VerifyAndGetFolders()
        {
            using (var client = new ImapClient())
            {
                // Refreshes the server box, port box, account image and placeholder from the
                // address. The connection below uses the server and port fields already copied, so
                // here only the image path and placeholder matter.
                CheckServer();

                string msgErr = "";
                try
                
                {
                    client.CheckCertificateRevocation = false;
                    // The Ssl flag decides whether the connection is encrypted from the start.
                    await client.ConnectAsync(server, port, Ssl);

                    // UTF8 mode is turned on only when the server advertises UTF8=ACCEPT.
                    if (client.Capabilities.HasFlag(ImapCapabilities.UTF8Accept))
                        await client.EnableUTF8Async();
                }
                catch (Exception ex)
                {
                    msgErr = ex.Message;
                }

                // Success is judged by IsConnected, not by whether an exception was caught.
                if (client.IsConnected)
                {
                    lblStatusImap.Text = "Server Status : Connected.\nAccount Status : Verifying...";
                }
                else
                {
                    
                    lblStatusImap.Text = $"Server Status : Error...» {msgErr}";

                    imgSpinner.Visibility = Visibility.Collapsed;
                    panelProgress.Visibility = Visibility.Hidden;

                    ShowInfo(server);
                }

                if (!client.IsConnected)
                    return lstFolderImap;

                try
                {
                    await client.AuthenticateAsync(user, password);
                }
                catch (Exception ex)
                {
                    msgErr = ex.Message;
                }

                // Only the "Verifying..." fragment written above is replaced, so the first status
                // line survives. A failed login reads "Server Status : Connected." followed by
                // "Account Status : Error...» " and the server's message.
                lblStatusImap.Text =
                (client.IsAuthenticated) ?
                lblStatusImap.Text.
                Replace("Account Status : Verifying...", "Account Status : Account Verified.")
                : lblStatusImap.Text.
                Replace("Account Status : Verifying...", $"Account Status : Error...» {msgErr}");


                if (!client.IsAuthenticated)
                {
                    ShowInfo(server);

                    imgSpinner.Visibility = Visibility.Collapsed;
                    panelProgress.Visibility = Visibility.Hidden;

                    // Disconnect(true) logs out before closing, and the using block then disposes
                    // the client.
                    client.Disconnect(true);
                    return lstFolderImap;
                }

                // GetSubfolders(false) returns all direct children of the first personal
                // namespace, not only subscribed ones. Nested folders are not listed.
                var personal = client.GetFolder(client.PersonalNamespaces[0]);
                bool selected = false;
                foreach (var folder in personal.GetSubfolders(false))
                {
                    // Skips names already in the list. Any folder whose name contains INBOX in any
                    // letter case starts checked, so both "INBOX" and "Old-Inbox" are preselected.
                    if (!lstFolderImap.Any(A => A.Name.Equals(folder.FullName)))
                    {
                        selected = false;
                        if (folder.FullName.ToUpper().Contains("INBOX"))
                        {
                            selected = true;
                        }
                        lstFolderImap.Add(new Folders() { Name = folder.FullName, IsChecked = selected });
                    }
                }

                // Get more folder for Gmail account user
                if (server.Equals("imap.gmail.com"))
                {
                    // Remove Gmail Defult Folder
                    lstFolderImap = lstFolderImap.Where(F => (F.Name.ToUpper() != "[GMAIL]")).ToList();

                    // Reached only when the copied server is exactly "imap.gmail.com". With
                    // SPECIAL-USE or XLIST, GetFolder can find a folder by its role, and each of
                    // the seven roles below is added unchecked when the server maps it and its
                    // name is not already listed.
                    if ((client.Capabilities & (ImapCapabilities.SpecialUse | ImapCapabilities.XList)) != 0)
                    {
                        // GetFolder gives null when no folder has that role, hence each null
                        // check.
                        var main_folder = client.GetFolder(SpecialFolder.Archive);

                        if (main_folder is not null)
                        {
                            if (lstFolderImap.Count(F => (F.Name.Equals(main_folder.FullName))).Equals(0))
                            {
                                lstFolderImap.Add(new Folders() { Name = main_folder.FullName, IsChecked = false });
                            }
                        }
                        
                        main_folder = client.GetFolder(SpecialFolder.Drafts);
                            if (main_folder is not null)
                            {
                                if (lstFolderImap.Count(F => (F.Name.Equals(main_folder.FullName))).Equals(0))
                                {
                                    lstFolderImap.Add(new Folders() { Name = main_folder.FullName, IsChecked = false });
                                }
                            }

                        main_folder = client.GetFolder(SpecialFolder.Flagged);
                        if (main_folder is not null)
                            {
                                if (lstFolderImap.Count(F => (F.Name.Equals(main_folder.FullName))).Equals(0))
                                {
                                    lstFolderImap.Add(new Folders() { Name = main_folder.FullName, IsChecked = false });
                                }
                            }

                        main_folder = client.GetFolder(SpecialFolder.Important);
                        if (main_folder is not null)
                        {
                            if (lstFolderImap.Count(F => (F.Name.Equals(main_folder.FullName))).Equals(0))
                            {
                                lstFolderImap.Add(new Folders() { Name = main_folder.FullName, IsChecked = false });
                            }
                        }

                        main_folder = client.GetFolder(SpecialFolder.Junk);
                        if (main_folder is not null)
                            {
                                if (lstFolderImap.Count(F => (F.Name.Equals(main_folder.FullName))).Equals(0))
                                {
                                    lstFolderImap.Add(new Folders() { Name = main_folder.FullName, IsChecked = false });
                                }
                            }
                        

                        main_folder = client.GetFolder(SpecialFolder.Sent);
                        if (main_folder is not null)
                            {
                                if (lstFolderImap.Count(F => (F.Name.Equals(main_folder.FullName))).Equals(0))
                                {
                                    lstFolderImap.Add(new Folders() { Name = main_folder.FullName, IsChecked = false });
                                }
                            }

                        main_folder = client.GetFolder(SpecialFolder.Trash);
                        if (main_folder is not null)
                        {
                            if (lstFolderImap.Count(F => (F.Name.Equals(main_folder.FullName))).Equals(0))
                            {
                                lstFolderImap.Add(new Folders() { Name = main_folder.FullName, IsChecked = false });
                            }
                        }
                    }
                }

                client.Disconnect(true);
            }
            // Returns the field itself; the Gmail filter above may have replaced it with a new
            // list.
            return lstFolderImap;
        }

        /// <summary>
        /// Shows the help group with the Gmail panel visible and the Yahoo panel hidden.
        /// </summary>
        private void ShowInfo(string server)
        {
            grpInfo.Visibility = Visibility.Visible;
            GmailInfo.Visibility = Visibility.Visible;
            YahooInfo.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Fills in the server settings as soon as the address box loses focus.
        /// </summary>
        private void txtUserImap_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckServer();
        }

        /// <summary>
        /// "GeneralHelp", or an empty address, opens the SupportUrl setting directly. Gmail or
        /// Yahoo first asks through a Fun.Alert dialog and opens the matching page only when the
        /// dialog returns true. Any exception, including one from starting the browser, is
        /// swallowed.
        /// </summary>
        private void GetPasswordTutorial(string client)
        {
            try
            {
                string url = Properties.Settings.Default.SupportUrl;

                if (client.Equals("GeneralHelp") || txtUserImap.Text.Length == 0)
                {
                    Process.Start(url);
                    return;
                }

                if (client.Equals("Yahoo"))
                {
                    url = "https://www.help-center.example/how-to-allow-yahoo-accounts-for-external-apps.html";
                }
                else
                {
                    url = "https://www.help-center.example/how-to-allow-gmail-accounts-for-external-apps.html";
                }

                if (Fun.Alert("Generate App Password", client + " account connects through an App Password. \n\rClick 'YES' to know how to generate an App Password.", "YES").ShowDialog().Value)
                {
                    Process.Start(url);
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens each provider's fixed help page without a prompt.
        /// </summary>
        private void linkYahoo_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.help-center.example/how-to-allow-yahoo-accounts-for-external-apps.html");
        }

        private void linkGmail_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.help-center.example/how-to-allow-gmail-accounts-for-external-apps.html");
        }

        private void CheckServer()
        {
            txtPassPlaceholder.Text = "Enter Email Id Password";

            if (txtUserImap.Text.Contains("@gmail."))
            {
                txtServerImap.Text = "imap.gmail.com";
                txtPortImap.Value = 993;
                _imgSourceAccountMailbox = _imgSourceAccountGmail;
                txtPassPlaceholder.Text = "Enter App Password";
            }
            else if (txtUserImap.Text.Contains("@yahoo."))
            {
                txtServerImap.Text = "imap.mail.yahoo.com";
                txtPortImap.Value = 993;
                _imgSourceAccountMailbox = _imgSourceAccountYahoo;
                txtPassPlaceholder.Text = "Enter App Password";
            }
            else if (txtUserImap.Text.Contains("@hotmail.") || txtUserImap.Text.Contains("@outlook.") || txtUserImap.Text.Contains("@live."))
            {
                txtServerImap.Text = "imap-mail.outlook.com";
                txtPortImap.Value = 993;
                _imgSourceAccountMailbox = _imgSourceAccountOutlook;
            }
            else if (txtUserImap.Text.Contains("@"))
            {
                var host = txtUserImap.Text.Split('@');
                txtServerImap.Text = host[1].ToLower();
                txtPortImap.Value = 993;
            }
        }

        /// <summary>
        /// Sets up add mode with Gmail as the preset server and the button reading ADD. When
        /// MainWindow.EditAccount is set, it loads the stored account, locks the connection fields
        /// and Verify, and relabels the button UPDATE, which btnAddImap_Click uses to choose
        /// between adding and updating.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Offers remembered addresses in the address box only once the accounts have been
            // loaded.
            if (MainWindow._accounts is not null)
                txtUserImap.ItemsSource = MainWindow._users;

            grpInfo.Visibility = Visibility.Collapsed;
            GmailInfo.Visibility = Visibility.Collapsed;
            YahooInfo.Visibility = Visibility.Collapsed;

            btnAddImap.Content = "ADD";
            txtServerImap.Text = "imap.gmail.com";

            if (MainWindow.EditAccount)
            {
                current_account = MainWindow.selectedEmailAccount;
                lstFoldersList.Visibility = Visibility.Visible;
                grpServer.IsEnabled = false;
                grpUser.IsEnabled = false;
                txtUserImap.Text = current_account.User;
                txtPasswordImap.Password = current_account.Password;
                txtPortImap.Value = current_account.Port;
                txtServerImap.Text = current_account.Server;
                chkSslImap.IsChecked = current_account.Ssl;
                // The stored folders become the working list, checked ones first, so the user can
                // change which ones are selected without a new verify.
                lstFolderImap.AddRange(current_account.Folders);
                lstFolderImap = lstFolderImap.OrderByDescending(F => F.IsChecked).ToList();
                lstFoldersList.ItemsSource = lstFolderImap;
                btnAddImap.Content = "UPDATE";

                optTo.IsChecked = current_account.To;
                optFrom.IsChecked = current_account.From;
                optCc.IsChecked = current_account.Cc;
                optBcc.IsChecked = current_account.Bcc;
                optDupes.IsChecked = current_account.FetchDupes;
                optMsg5.IsChecked = current_account.Body;
                optMsg6.IsChecked = current_account.FetchAttachment;
                optMsg3.IsChecked = current_account.FetchBounced;
                optMsg0.IsChecked = current_account.FetchHeader;
                panelHeader.IsEnabled = optMsg0.IsChecked.Value;

                btnVerifyImap.IsEnabled = false;
                // current_account is assigned before this, so the Checked event raised by setting
                // optCustomDates returns early and the stored dates are kept instead of the
                // one-year default. interval stays "All Times" in that case, which is why
                // btnAddImap_Click also tests the checkbox itself.
                if (current_account.CustomDate)
                {
                    dtStart.SelectedDate = current_account.StartDate;
                    dtEnd.SelectedDate = current_account.EndDate;
                    optCustomDates.IsChecked = true;
                }

                // "Seen" must match exactly; any other value containing "Unseen" picks that
                // button, and everything else falls back to All Mails.
                if (current_account.Flag.Equals("Seen"))
                {
                    optSeen.IsChecked = true;
                }
                else if (current_account.Flag.Contains("Unseen"))
                {
                    optUnseen.IsChecked = true;
                }
                else optAllMails.IsChecked = true;

            }
        }

        /// <summary>
        /// Picking a remembered address fills its password from MainWindow._passes, passing p1
        /// through Fun.Decrypt, and then refreshes the server settings. The first matching id wins.
        /// </summary>
        private void txtUserImap_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MainWindow._accounts == null)
                return;

            foreach (UserInfos user in MainWindow._passes)
            {
                if (user.id.Equals(txtUserImap.SelectedValue))
                {
                    string pass = Fun.Decrypt
                    (user.p1, true, AppsVariables.ApiAuthorizationCode);
                    txtPasswordImap.Password = pass;
                    CheckServer();
                    break;
                }
            }
        }

        private void btnCancelImap_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// The Content text of whichever radio button becomes checked is kept in flag. A null
        /// sender or null content is ignored.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var rdGroup = sender as RadioButton;
            if (rdGroup is not null)
                if (rdGroup.Content is not null)
                    if (rdGroup.IsChecked.Value)
                        flag = rdGroup.Content.ToString();
        }

        /// <summary>
        /// Checks in order that the account is verified, that at least one folder is checked, that
        /// the header and body choice is usable and that the date range is complete, stopping with
        /// an alert at the first failure. It then either appends a new account or updates the one
        /// being edited.
        /// </summary>
        private void btnAddImap_Click(object sender, RoutedEventArgs e)
        {
            if (Title.Contains("Not Verified"))
            {
                Fun.Alert("Oops!", "Please verify and add folders first!", "OK").ShowDialog();
                return;
            }

            if (!lstFolderImap.Any(F => F.IsChecked))
            {
                Fun.Alert("Oops!", "Please select at least one folder!", "OK").ShowDialog();
                return;
            }

            // With optMsg0 on, at least one of To, From, Cc or Bcc is needed. With it off, the
            // second test needs a header, optMsg0 or optMsg5, so a form with only optMsg6 checked
            // fails there.
            if (!(optTo.IsChecked.Value || optFrom.IsChecked.Value || optCc.IsChecked.Value || optBcc.IsChecked.Value) && optMsg0.IsChecked.Value)
            {
                Fun.Alert("Oops!", "Please select at least one header to extract from!", "OK").ShowDialog();
                return;
            }
            else if (!(optTo.IsChecked.Value || optFrom.IsChecked.Value || optCc.IsChecked.Value || optBcc.IsChecked.Value || optMsg0.IsChecked.Value || optMsg5.IsChecked.Value))
            {
                Fun.Alert("Oops!", "Please select at least one header or body to extract from!", "OK").ShowDialog();
                return;
            }

            // MinValue and MaxValue leave the range unbounded when custom dates are off.
            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MaxValue;

            if (interval.Contains("Custom Dates") || (optCustomDates.IsChecked.Value == true))
            {
                if (dtStart.SelectedDate is null || dtEnd.SelectedDate is null)
                {
                    Fun.Alert("Oops!", "Please select start and end dates!", "OK").ShowDialog();
                    return;
                }
                startDate = dtStart.SelectedDate.Value.Date;
                endDate = dtEnd.SelectedDate.Value.Date;
                // The short date format follows the current culture, so the saved text differs
                // between locales.
                interval = "Between " + startDate.ToShortDateString() + " and " + endDate.ToShortDateString();
            }



            // The connection values come from the fields copied at verify time; everything else is
            // read from the checkboxes now.
            var temp_Email = new EmailAccounts
            {
                Flag = flag,
                Password = password,
                User = user,
                Port = port,
                Server = server,
                Ssl = Ssl,
                Status = "Verified",
                ImgSource = _imgSourceAccountMailbox,
                Interval = interval,
                /* header fields */
                Body = optMsg5.IsChecked.Value,
                To = optTo.IsChecked.Value,
                From = optFrom.IsChecked.Value,
                Cc = optCc.IsChecked.Value,
                Bcc = optBcc.IsChecked.Value,
                FetchHeader = optMsg0.IsChecked.Value,
                /* options */
                FetchBounced = optMsg3.IsChecked.Value,
                FetchAttachment = optMsg6.IsChecked.Value,
                FetchDupes = optDupes.IsChecked.Value,
                StartDate = startDate,
                EndDate = endDate,
                Folders = lstFolderImap,
                CustomDate = optCustomDates.IsChecked.Value,
            };

            if (btnAddImap.Content.Equals("ADD"))
            {
                var title = "Oops!";
                var message = "Account is already in list with same extract criteria!";
                // Duplicates are found by User alone, compared case-sensitively. A match leaves
                // the list unchanged but still sets DialogResult to true and shows the "already in
                // list" message.
                if (MainWindow.EmailAccounts.Where(E => E.User.Equals(user)).Count() == 0)
                {
                    MainWindow.EmailAccounts.Add(temp_Email);
                    title = "Success!";
                    message = "New account added successfully!";
                }
                DialogResult = true;
                Close();
                // The notice is owned by the main window, since this dialog has just closed.
                ShowSnackBar(title, message);
            }
            else
            {
                // Update mode changes the existing entry in place, found by the selected account's
                // User; the server, port, password and SSL setting are not touched.
                var temp_ = MainWindow.EmailAccounts.FirstOrDefault(E => E.User.Equals(MainWindow.selectedEmailAccount.User));
                temp_.Folders = lstFolderImap;
                temp_.Interval = interval;
                temp_.Flag = flag;
                temp_.Body = optMsg5.IsChecked.Value;
                temp_.To = optTo.IsChecked.Value;
                temp_.From = optFrom.IsChecked.Value;
                temp_.Cc = optCc.IsChecked.Value;
                temp_.Bcc = optBcc.IsChecked.Value;
                temp_.FetchHeader = optMsg0.IsChecked.Value;
                temp_.FetchAttachment = optMsg6.IsChecked.Value;
                temp_.FetchBounced = optMsg3.IsChecked.Value;
                temp_.CustomDate = optCustomDates.IsChecked.Value;
                temp_.FetchDupes = optDupes.IsChecked.Value;
                
                temp_.CustomDate = optCustomDates.IsChecked.Value;
                // Dates are updated only when custom dates are checked. Any exception in this
                // block is swallowed, and DialogResult is still set afterwards.
                try
                {
                    if (optCustomDates.IsChecked.Value == true)
                    {
                        temp_.StartDate = dtStart.SelectedDate.Value.Date;
                        temp_.EndDate = dtEnd.SelectedDate.Value.Date;
                        if (dtStart.SelectedDate is null)
                            return;
                        temp_.Interval = "Between " + dtStart.SelectedDate.Value.Date.ToShortDateString() + " and " + dtEnd.SelectedDate.Value.Date.ToShortDateString();
                    }
                }
                catch { }
                DialogResult = true;
            }
        }

        /// <summary>
        /// Turning custom dates on fills a default range from 365 days ago to now, once per window,
        /// and sets interval to "Custom Dates". When editing an account that already used custom
        /// dates, it returns before both steps.
        /// </summary>
        private void optCustomDates_Checked(object sender, RoutedEventArgs e)
        {
            lblCustomDates.IsEnabled = true;
            if (MainWindow.EditAccount && current_account.CustomDate)
                return;
            if (!DateEnabled)
            {
                dtStart.SelectedDate = DateTime.Now.AddDays(-365);
                dtEnd.SelectedDate = DateTime.Now;
                DateEnabled = true;
            }
            interval = "Custom Dates";
        }

        /// <summary>
        /// Opens the support page from settings.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Properties.Settings.Default.SupportUrl);
        }

        /// <summary>
        /// Chooses the help topic from the address or the server box. Gmail is tested before Yahoo,
        /// and anything else gets the general help page.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (txtUserImap.Text.Contains("@gmail.") || txtServerImap.Text.Contains("gmail"))
            {
                GetPasswordTutorial("Gmail");
                return;
            }
            if (txtUserImap.Text.Contains("@yahoo.") || txtServerImap.Text.Contains("yahoo"))
            {
                GetPasswordTutorial("Yahoo");
                return;
            }
            GetPasswordTutorial("GeneralHelp");
        }

        /// <summary>
        /// Hides the address placeholder on focus; nothing in this class shows it again.
        /// </summary>
        private void txtUserImap_GotFocus(object sender, RoutedEventArgs e)
        {
            txtEmailPlaceholder.Visibility = Visibility.Collapsed;
        }

        private void txtPasswordImap_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        
        /// <summary>
        /// The password placeholder shows only while the box is empty; the same test runs when the
        /// text changes and when the box loses focus.
        /// </summary>
        private void txtPasswordImap_PasswordChanged(object sender, RoutedEventArgs e)
        {
            txtPassPlaceholder.Visibility =
                txtPasswordImap.Password.Length > 0 ?
                Visibility.Collapsed :
                Visibility.Visible;
        }

        private void txtPasswordImap_LostFocus(object sender, RoutedEventArgs e)
        {
            txtPassPlaceholder.Visibility =
                txtPasswordImap.Password.Length > 0 ?
                Visibility.Collapsed :
                Visibility.Visible;
        }

        private void ButtonHowTo_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Enables the header panel to match the header checkbox, the same rule Window_Loaded
        /// applies when editing.
        /// </summary>
        private void optMsg0_Checked(object sender, RoutedEventArgs e)
        {
            panelHeader.IsEnabled = optMsg0.IsChecked.Value;
        }

        /// <summary>
        /// Turning custom dates off sets the range back to "All Times"; the date pickers keep their
        /// values.
        /// </summary>
        private void optCustomDates_Unchecked(object sender, RoutedEventArgs e)
        {
            lblCustomDates.IsEnabled = false;
            interval = "All Times";
        }

        /// <summary>
        /// Shows a modeless notice over the main window and closes it after a delay run on a
        /// background task, so the caller is not blocked.
        /// </summary>
        private void ShowSnackBar(string title, string msg)
        {
            ProgressDialog proDialog = new ProgressDialog();
            proDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            proDialog.Owner = System.Windows.Application.Current.MainWindow;
            proDialog.pbStatus.Visibility = Visibility.Collapsed;
            proDialog.Title = title;
            proDialog.lblProStatus.Text = msg;
            proDialog.Show();

            Task.Factory.StartNew(() =>
            {

                // Each of the 100 passes sleeps a random 0 to 49 ms, and a draw below 10
                // (formatted with a leading 0) is drawn again once. The total wait is at most
                // 4,900 ms.
                for (int i = 1; i <= 100; ++i)
                {
                    if (i > 50 || i < 75)
                    {
                        Random rnd = new Random();
                        string strTimeOut = rnd.Next(0, 50).ToString("D2");
                        if (strTimeOut.StartsWith("0"))
                        {
                            strTimeOut = rnd.Next(0, 50).ToString("D2");
                        }
                        Thread.Sleep(Convert.ToInt32(strTimeOut));
                    }
                }

                // The dialog belongs to the UI thread, so it is closed through the dispatcher
                // instead of on the task's thread.
                this.Dispatcher.Invoke(() =>
                {
                    proDialog.Close();
                });
            });
        }

        }
}
