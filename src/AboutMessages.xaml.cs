/*
 * Shows one stored email in a detail window and lets the user save the whole message or its
 * attachments from the IMAP server. On load it picks the message's rows from MainWindow.EmailList
 * using MainWindow.CurrentUId and CurrentSId, fills the controls, and connects one ImapClient to
 * the message's account. The save and download handlers reuse that client and the loaded message,
 * so they rely on the load having set both. Closing the window disconnects the client and
 * re-enables the main window. Outcomes are reported through a short-lived ProgressDialog notice.
 */
using MailKit;
using MailKit.Net.Imap;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using MimeKit;
using ObsaTra.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ObsaTra
{
    /// <summary>
    /// Interaction logic for AboutMessages.xaml
    /// </summary>
    public partial class AboutMessages : Window
    {
        /// <summary>
        /// Single IMAP connection for this window: created and authenticated in Window_Loaded, read
        /// by every download and save handler, and disconnected and cleared in Window_Closing.
        /// </summary>
        ImapClient client;

        /// <summary>
        /// Shows a notice dialog without its progress bar and closes it from a background task
        /// after a random delay.
        /// </summary>
        private void ShowSnackBar(string title, string msg)
        {
            ProgressDialog proDialog = new ProgressDialog();
            proDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            proDialog.Owner = App.Current.MainWindow;
            proDialog.pbStatus.Visibility = System.Windows.Visibility.Hidden;
            proDialog.Title = title;
            proDialog.lblProStatus.Text = msg;
            proDialog.Show();
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Each of the 100 passes sleeps between 0 and 49 ms, so the notice stays open for
                // up to about 4.9 seconds in total.
                for (int i = 1; i <= 100; i++)
                {
                    if (i > 50 || i < 75)
                    {
                        var rnd = new Random();
                        string display = rnd.Next(0, 50).ToString("D2");
                        // Draws from 0 to 9 format as "00" to "09", so they are redrawn once; for
                        // example, a first draw of 7 gives "07" and is replaced by a fresh draw
                        // such as 32, which sleeps 32 ms.
                        if (display.StartsWith("0"))
                        {
                            display = rnd.Next(0, 50).ToString("D2");
                        }
                        System.Threading.Thread.Sleep(Convert.ToInt32(display));
                    }
                }
                // The dialog belongs to the UI thread, so the background task must close it
                // through the window's Dispatcher.
                this.Dispatcher.Invoke(() =>
                {
                    proDialog.Close();
                });
            });
        }

        private void btnAddTask_Click(object sender, RoutedEventArgs e)
        {
        }

        #region Initializer
        /// <summary>
        /// Every row sharing the displayed message's MsgId, one per recipient; it also feeds the
        /// recipients list.
        /// </summary>
        List<MessageRecords> lstViewMessage { get; set; }
        MessageRecords message { get; set; }
        EmailAccounts ea { get; set; }
        /// <summary>
        /// Starts as an empty list, so the download-all handler finds a count of zero when the
        /// message had no attachments and this list was never replaced.
        /// </summary>
        List<AttachmentInfo> lstViewAttachment { get; set; } = new List<AttachmentInfo>();

        public AboutMessages()
        {
            InitializeComponent();
        }

        #endregion Initializer

        #region Events

        /// <summary>
        /// Every row whose MsgId matches is one recipient of the same message; the row whose SrNo
        /// matches is the one displayed. Any exception here, including a null message when no row
        /// matches or a failed connection, is shown as a notice and leaves the remaining controls
        /// unfilled.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //loading and setting messages
                lstViewMessage = MainWindow.EmailList.Where(U => U.MsgId.ToString().Equals(MainWindow.CurrentUId)).ToList();
                message = lstViewMessage.FirstOrDefault(F => F.SrNo.ToString().Equals(MainWindow.CurrentSId));
                //filling controls
                txtSubject.Text = message.Subject;
                txtFolder.Text = message.Folder;
                txtDate.Text = message.ReceivedTime;
                txtMessage.Document.Blocks.Clear();
                txtMessage.Document.Blocks.Add(new Paragraph(new Run(message.Message)));
                // The recipients list is bound to all the matching rows, not only the displayed
                // one.
                lstRecipients.ItemsSource = lstViewMessage;
                //handling attachments
                if (message.AttachmentCount > 0)
                {
                    lstViewAttachment = message.Attachments;
                    lstAttachments.ItemsSource = lstViewAttachment;
                    // With three attachments the group header reads "Attachments : 3".
                    grpAttachments.Header = "Attachments : " + lstViewAttachment.Count;
                }
                else
                {
                    grpAttachments.Visibility = System.Windows.Visibility.Hidden;
                    btnDownloadAttachments.Visibility = System.Windows.Visibility.Hidden;
                }
                //connecting to the message's account
                ea = MainWindow.EmailAccounts.SingleOrDefault(E => E.User.Equals(message.Account));
                // The connection is opened only when no client exists yet; if no account's User
                // equals message.Account, the method returns with a new but unconnected client and
                // the save button's visibility left as it was.
                if (client == null)
                {
                    client = new ImapClient();
                    client.CheckCertificateRevocation = false;
                    if (ea == null) return;
                    client.Connect(ea.Server, ea.Port, ea.Ssl);
                    client.Authenticate(ea.User, ea.Password);
                }
                // The save-email button is shown only for accounts whose FetchAttachment flag is
                // set.
                if (ea.FetchAttachment)
                {
                    btnSaveEmail.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnSaveEmail.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                ShowSnackBar("Failed", "Error : " + ex.Message);
            }
        }

        private void btnHideStatus_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnAddToList_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Re-enabling the main window comes before the try, so it happens even when
            // disconnecting fails.
            App.Current.MainWindow.IsEnabled = true;
            try
            {
                // Passing true asks MailKit to log out cleanly before closing the connection; any
                // exception here, including one from a null client, is ignored so the window still
                // closes.
                client.Disconnect(true);
                client = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the single attachment whose Id, as text, equals the clicked link's Tag into a
        /// folder the user picks.
        /// </summary>
        private void LnkAttachment_Click(object sender, RoutedEventArgs e)
        {
            var link = sender as Hyperlink;
            if (link.Tag == null) return;
            string attachmentId = link.Tag.ToString();

            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.InitialDirectory = MainWindow.AutoSaveDirAttachments;
            // With IsFolderPicker set, dialog.FileName holds the chosen folder, which is used as
            // the target directory below.
            dialog.IsFolderPicker = true;
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                if (dialog.FileName != null)
                {
                    panelProgress.Visibility = System.Windows.Visibility.Visible;
                    try
                    {
                        // The message's own folder is opened read-only before fetching, since
                        // GetBodyPart reads by UId from the open folder.
                        var inbox = client.GetFolder(message.Folder);
                        inbox.Open(MailKit.FolderAccess.ReadOnly);
                        AttachmentInfo attachmentInfo = message.Attachments.SingleOrDefault(A => A.Id.ToString().Equals(attachmentId));
                        var entity = inbox.GetBodyPart(message.UId, attachmentInfo.Attachment);
                        // An attached email comes back as a MessagePart and is written as raw MIME
                        // named after its part specifier, so part "2" becomes "2.eml".
                        if (entity is MessagePart)
                        {
                            MessagePart inmessage = (MessagePart)entity;
                            string msgPath = System.IO.Path.Combine(dialog.FileName, attachmentInfo.Attachment.PartSpecifier + ".eml");
                            inmessage.Message.WriteTo(msgPath);
                        }
                        else
                        {
                            MimePart part = (MimePart)entity;
                            // Path.GetFileName drops any directory part of the attachment's name,
                            // so the file is created directly in the chosen folder.
                            string filename = Path.GetFileName(part.FileName);
                            string filePath = Path.Combine(dialog.FileName, filename);
                            using (var stream = File.Create(filePath))
                                part.Content.DecodeTo(stream);
                        }
                        ShowSnackBar("Sucess", "File Downloaded Successfully!");
                        // Opens the chosen folder in the shell once the file has been written.
                        System.Diagnostics.Process.Start(dialog.FileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                    // The progress panel is hidden after both success and failure.
                    panelProgress.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        #endregion Events

        private void btnSaveEmail_Click(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog();
            // The suggested name is "Mail_", the SrNo and the current date-time text with colons,
            // slashes and spaces removed, so a time part of "9:05:07 AM" becomes "90507AM"; the
            // exact text follows the current culture.
            saveFileDialog.FileName = "Mail_" + message.SrNo + DateTime.Now.ToString().Replace(":", "").Replace("/", "").Replace(" ", "");
            saveFileDialog.DefaultExt = ".eml";
            saveFileDialog.Filter = "Email Message (.eml)|*.eml";
            saveFileDialog.AddExtension = true;
            saveFileDialog.FilterIndex = 0;
            if (saveFileDialog.ShowDialog() == true)
            {
                panelProgress.Visibility = System.Windows.Visibility.Visible;
                try
                {
                    string filePath = saveFileDialog.FileName;
                    if (filePath == null) return;
                    var inbox = client.GetFolder(message.Folder);
                    inbox.Open(MailKit.FolderAccess.ReadOnly);
                    // Fetches the complete message by UId and writes it unchanged as an .eml file.
                    var mimeMessage = inbox.GetMessage(message.UId);
                    using (var stream = new FileStream(filePath, FileMode.Create))
                        mimeMessage.WriteTo(stream);
                    ShowSnackBar("Sucess", "Email Saved Successfully!");
                    // Opens the saved file with whatever program the system associates with .eml.
                    System.Diagnostics.Process.Start(Path.GetFullPath(saveFileDialog.FileName));
                }
                catch (Exception ex)
                {
                    ShowSnackBar("Failed", "Error : " + ex.Message);
                }
                panelProgress.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Parses the input file as a MIME message with MimeKit and writes it back out unchanged,
        /// so the output is only as valid as the input's MIME structure.
        /// </summary>
        public static void ConvertMhtToEml(string inputFilePath, string outputFilePath)
        {
            // Load the .mht file
            var message = MimeKit.MimeMessage.Load(inputFilePath);
            // Save the message as an .eml file
            using (var stream = File.Create(outputFilePath))
            {
                message.WriteTo(stream);
            }
        }

        /// <summary>
        /// Saves every attachment of the displayed message into one chosen folder, using the same
        /// MessagePart and MimePart handling as the single-attachment link.
        /// </summary>
        private void btnDownloadAttachments_Click(object sender, RoutedEventArgs e)
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.InitialDirectory = MainWindow.AutoSaveDirAttachments;
            dialog.IsFolderPicker = true;
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                panelProgress.Visibility = System.Windows.Visibility.Visible;
                try
                {
                    if (dialog.FileName == null) return;
                    if (lstViewAttachment.Count > 0)
                    {
                        // The folder is opened once and reused for every attachment in the loop.
                        var inbox = client.GetFolder(message.Folder);
                        inbox.Open(MailKit.FolderAccess.ReadOnly);
                        var failed = new List<string>();
                        foreach (var attachmentInfo in lstViewAttachment)
                        {
                            // Each attachment has its own try, so one failure does not stop the
                            // rest; the failed ones are named in the notice.
                            try
                            {
                                var entity = inbox.GetBodyPart(message.UId, attachmentInfo.Attachment);
                                if (entity is MessagePart)
                                {
                                    MessagePart inmessage = (MessagePart)entity;
                                    string msgPath = System.IO.Path.Combine(dialog.FileName, attachmentInfo.Attachment.PartSpecifier + ".eml");
                                    inmessage.Message.WriteTo(msgPath);
                                }
                                else
                                {
                                    MimePart part = (MimePart)entity;
                                    string filename = Path.GetFileName(part.FileName);
                                    string filePath = Path.Combine(dialog.FileName, filename);
                                    using (var stream = File.Create(filePath))
                                        part.Content.DecodeTo(stream);
                                }
                            }
                            catch (Exception ex)
                            {
                                // The attachment's file name is used if it has one, and its part
                                // specifier otherwise.
                                failed.Add((attachmentInfo.Attachment.FileName ?? attachmentInfo.Attachment.PartSpecifier) + " : " + ex.Message);
                            }
                        }
                        // Failures are listed one per line in a single notice.
                        if (failed.Count > 0)
                            ShowSnackBar("Failed", "Error : " + string.Join("\n", failed));
                        else
                            ShowSnackBar("Sucess", "Files Downloaded Successfully!");
                        // The folder is opened in the shell even when some attachments failed.
                        System.Diagnostics.Process.Start(dialog.FileName);
                    }
                }
                catch (Exception ex)
                {
                    ShowSnackBar("Failed", "Error : " + ex.Message);
                }
                panelProgress.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
