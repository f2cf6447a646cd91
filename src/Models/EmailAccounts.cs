/*
 * Holds one IMAP account's connection details and the switches that steer ExtractEmails. These set
 * which folders, flag and days to search, and whether headers, bodies, bounces, attachments and
 * duplicates give rows.
 */
using System;
using System.Collections.Generic;

namespace ObsaTra.Models
{
    /// <summary>
    /// An IMAP account with the folders and options that its extraction uses.
    /// </summary>
    public class EmailAccounts
    {
        /// <summary>
        /// "Seen" or "Unseen" narrows the search; any other value searches every message.
        /// </summary>
        public string Flag { get; set; }
        public string Password { get; set; }
        public string User { get; set; }
        public int Port { get; set; }
        public string Server { get; set; }
        public bool Ssl { get; set; }
        public string Status { get; set; }
        public string ImgSource { get; set; }
        public string Interval { get; set; }
        public bool Body { get; set; }
        public bool To { get; set; }
        public bool From { get; set; }
        public bool Cc { get; set; }
        public bool Bcc { get; set; }
        public bool FetchHeader { get; set; }
        public bool FetchBounced { get; set; }
        public bool FetchAttachment { get; set; }
        public bool FetchDupes { get; set; }
        /// <summary>
        /// Read only when CustomDate is true; only the dates count, and both the start and end days
        /// are included.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<Folders> Folders { get; set; }
        public bool CustomDate { get; set; }
    }
}
