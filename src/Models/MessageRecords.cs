/*
 * One result row per extracted address, carrying its message's subject, folder, account, local
 * receive time, body text, UID and attachments.
 */
using MailKit;
using System.Collections.Generic;

namespace ObsaTra.Models
{
    /// <summary>
    /// One extracted address; the rows of one message share its MsgId.
    /// </summary>
    public class MessageRecords
    {
        public int SrNo { get; set; }
        /// <summary>
        /// Shared by every row of one message, and rising by one per message processed.
        /// </summary>
        public int MsgId { get; set; }
        public string EmailId { get; set; }
        public string Subject { get; set; }
        public string Folder { get; set; }
        public string Account { get; set; }
        /// <summary>
        /// Local time formatted as yyyy-MM-dd HH:mm:ss; null when the server gives no internal
        /// date.
        /// </summary>
        public string ReceivedTime { get; set; }
        public string Message { get; set; }
        public UniqueId UId { get; set; }
        public List<AttachmentInfo> Attachments { get; set; } = new List<AttachmentInfo>();
        public int AttachmentCount { get; set; }
        public string AttachmentFile { get; set; } = "";
    }
}
