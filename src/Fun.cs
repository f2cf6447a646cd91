/*
 * Static helpers for the windows: an IMAP address extractor, a Triple DES text cipher and a window
 * built in code for alerts. ExtractEmails connects with MailKit and runs one search per ticked
 * folder. It turns each fetched message into rows appended to the caller's list, reporting
 * progress and reaching the pause/cancel checkpoint after every message. Encrypt and Decrypt both
 * get their cipher from CreateCipher, so text round-trips only when both sides use the same key
 * text and the same useHashing. Alert only builds the window; the caller shows it.
 */
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;
using ObsaTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ObsaTra
{
    /// <summary>
    /// Helpers shared by the windows.
    /// </summary>
    public static class Fun
    {
        private static readonly Regex EmailPattern = new Regex(@"[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}");

        /// <summary>
        /// Reads the account's ticked folders and appends one row per address found to emailList.
        /// A bounce (sent by mailer-daemon or postmaster) gives only the addresses in its text, and
        /// only with FetchBounced. Unless FetchDupes, an address already in emailList is skipped.
        /// After each message the token may pause the work or end it with
        /// OperationCanceledException.
        /// </summary>
        public static async Task ExtractEmails(EmailAccounts account, List<MessageRecords> emailList, PauseOrCancelToken token, Action<string, double> progress)
        {
            // One token serves two uses: it cancels the IMAP calls and drives the pause checkpoint
            // after each message.
            var cancel = token.CancellationToken;
            // Seeded case-insensitively from rows already in the list, so a later account or run
            // into the same list treats earlier addresses as duplicates.
            var known = new HashSet<string>(emailList.Select(R => R.EmailId), StringComparer.OrdinalIgnoreCase);
            // Message ids continue after the highest existing one, e.g. an existing max of 7 makes
            // this call's first message 8; an empty list makes it 1.
            int msgId = emailList.Count == 0 ? 0 : emailList.Max(R => R.MsgId);

            // Any Flag other than "Seen" or "Unseen" searches every message.
            SearchQuery query = SearchQuery.All;
            if (account.Flag == "Seen")
                query = SearchQuery.Seen;
            else if (account.Flag == "Unseen")
                query = SearchQuery.NotSeen;
            // SINCE the start day and BEFORE the day after the end, so both days are included.
            if (account.CustomDate)
                query = query.And(SearchQuery.DeliveredAfter(account.StartDate.Date)).And(SearchQuery.DeliveredBefore(account.EndDate.Date.AddDays(1)));

            // Disposing the client on leaving the block also covers a cancel or error thrown
            // before DisconnectAsync.
            using (var client = new ImapClient())
            {
                client.CheckCertificateRevocation = false;
                await client.ConnectAsync(account.Server, account.Port, account.Ssl, cancel);
                await client.AuthenticateAsync(account.User, account.Password, cancel);

                // Ticked folders are visited in list order, and unticked ones are never opened.
                foreach (var ticked in account.Folders.Where(F => F.IsChecked))
                {
                    var folder = await client.GetFolderAsync(ticked.Name, cancel);
                    // Opening read-only (IMAP EXAMINE) leaves message flags such as Seen as they
                    // were.
                    await folder.OpenAsync(FolderAccess.ReadOnly, cancel);
                    var uids = await folder.SearchAsync(query, cancel);
                    // The envelope gives the header addresses, the body structure gives TextBody
                    // and Attachments, and the internal date gives ReceivedTime. The UID lets a
                    // body part be downloaded below. With no matching UIDs, the loop below does
                    // not run and no progress is reported for this folder.
                    var summaries = await folder.FetchAsync(uids, MessageSummaryItems.UniqueId | MessageSummaryItems.Envelope | MessageSummaryItems.BodyStructure | MessageSummaryItems.InternalDate, cancel);

                    for (int i = 0; i < summaries.Count; i++)
                    {
                        var summary = summaries[i];
                        var envelope = summary.Envelope;
                        // Stays empty when there is no text body, so the body search then finds
                        // nothing.
                        string text = "";
                        // Only the text part found in the body structure is downloaded, not the
                        // whole message.
                        if (summary.TextBody is not null && await folder.GetBodyPartAsync(summary.UniqueId, summary.TextBody, cancel) is TextPart textPart)
                            text = textPart.Text;

                        var addresses = new List<string>();
                        bool bounce = envelope.From.Mailboxes.Any(M => M.LocalPart.Equals("mailer-daemon", StringComparison.OrdinalIgnoreCase) || M.LocalPart.Equals("postmaster", StringComparison.OrdinalIgnoreCase));
                        // Header addresses need FetchHeader plus each field's own switch, and are
                        // added in From, To, Cc, Bcc order.
                        if (account.FetchHeader && !bounce)
                        {
                            if (account.From)
                                addresses.AddRange(envelope.From.Mailboxes.Select(M => M.Address));
                            if (account.To)
                                addresses.AddRange(envelope.To.Mailboxes.Select(M => M.Address));
                            if (account.Cc)
                                addresses.AddRange(envelope.Cc.Mailboxes.Select(M => M.Address));
                            if (account.Bcc)
                                addresses.AddRange(envelope.Bcc.Mailboxes.Select(M => M.Address));
                        }
                        // A bounce's text is searched only under FetchBounced and any other
                        // message's only under Body; with Body false and FetchBounced true, only
                        // bounces give body addresses.
                        if (bounce ? account.FetchBounced : account.Body)
                            addresses.AddRange(EmailPattern.Matches(text).Cast<Match>().Select(M => M.Value));

                        // Attachment ids count from 1 within the message, and this one list is
                        // shared by every row of the message.
                        var attachments = account.FetchAttachment
                            ? summary.Attachments.Select((A, n) => new AttachmentInfo { Id = n + 1, Attachment = A }).ToList()
                            : new List<AttachmentInfo>();
                        // E.g. "report.pdf, notes.txt"; empty when attachments are off or there
                        // are none.
                        string attachmentFile = string.Join(", ", attachments.Select(A => A.Attachment.FileName));
                        // Incremented for every message, even one that gives no rows, so message
                        // ids in the list can skip numbers.
                        msgId++;
                        // Repeats within one message collapse regardless of case, keeping the
                        // first spelling seen.
                        foreach (string address in addresses.Distinct(StringComparer.OrdinalIgnoreCase))
                        {
                            // Add records the address either way. A duplicate gets a row only with
                            // FetchDupes, in its own spelling.
                            if (!known.Add(address) && !account.FetchDupes)
                                continue;
                            // SrNo is the row's 1-based position in the whole list, e.g. one
                            // earlier row makes the next row 2.
                            emailList.Add(new MessageRecords
                            {
                                SrNo = emailList.Count + 1,
                                MsgId = msgId,
                                EmailId = address,
                                Subject = envelope.Subject ?? "",
                                Folder = folder.FullName,
                                Account = account.User,
                                ReceivedTime = summary.InternalDate?.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"),
                                Message = text,
                                UId = summary.UniqueId,
                                Attachments = attachments,
                                AttachmentCount = attachments.Count,
                                AttachmentFile = attachmentFile
                            });
                        }

                        // Percent is per folder, e.g. message 3 of 4 reports 75, and it restarts
                        // for each folder and account.
                        progress($"{account.User} - {folder.FullName}: message {i + 1} of {summaries.Count}", (i + 1) * 100.0 / summaries.Count);
                        // This message's rows are already in the list, so a pause holds them and a
                        // stop keeps them.
                        await token.PauseOrCancel();
                    }
                }
                // Reached only after every folder is done; the true argument logs out before
                // closing.
                await client.DisconnectAsync(true, cancel);
            }
        }

        /// <summary>
        /// Encrypts with the app's key (AppsVariables.ApiAuthorizationCode) and returns Base64 text.
        /// </summary>
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            // UTF-8 here and in Decrypt lets non-ASCII text round-trip.
            byte[] data = Encoding.UTF8.GetBytes(toEncrypt);
            using (var des = CreateCipher(AppsVariables.ApiAuthorizationCode, useHashing))
            using (var encryptor = des.CreateEncryptor())
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>
        /// Reverses Encrypt when given the same key and useHashing.
        /// </summary>
        public static string Decrypt(string cipherString, bool useHashing, string key)
        {
            // The input must be Base64 whose bytes form whole 8-byte blocks with valid PKCS7
            // padding; otherwise the conversion or TransformFinalBlock throws.
            byte[] data = Convert.FromBase64String(cipherString);
            using (var des = CreateCipher(key, useHashing))
            using (var decryptor = des.CreateDecryptor())
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>
        /// Triple DES keyed with the key's MD5 hash when useHashing, else with the key's own bytes.
        /// </summary>
        private static TripleDES CreateCipher(string key, bool useHashing)
        {
            // Without hashing, the key text must encode to 16 or 24 bytes, the Triple DES key
            // sizes, or setting Key throws. The MD5 hash is always 16 bytes.
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            if (useHashing)
                using (var md5 = MD5.Create())
                    keyBytes = md5.ComputeHash(keyBytes);

            var des = TripleDES.Create();
            des.Key = keyBytes;
            // ECB uses no IV, so the same text and key always give the same Base64.
            des.Mode = CipherMode.ECB;
            // The output length is the input rounded up to the next multiple of 8, with a full
            // block added when already aligned, e.g. 5 bytes become 8 and 8 become 16.
            des.Padding = PaddingMode.PKCS7;
            return des;
        }

        /// <summary>
        /// A small alert window. Its one button sets DialogResult true; closing it otherwise makes
        /// ShowDialog return false.
        /// </summary>
        public static Window Alert(string title, string message, string buttonText)
        {
            // The window sizes to its content; the TextBlock's MaxWidth below caps its width and
            // wraps long messages.
            var alert = new Window
            {
                Title = title,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // IsDefault makes Enter click the button.
            var button = new Button { Content = buttonText, MinWidth = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            // Setting DialogResult closes the window, which is valid only when it was shown with
            // ShowDialog.
            button.Click += (sender, e) => alert.DialogResult = true;
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 360, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(button);
            alert.Content = panel;
            return alert;
        }
    }
}
