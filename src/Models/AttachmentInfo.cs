/*
 * Pairs an attachment's body part with its 1-based position in its message.
 */
using MailKit;

namespace ObsaTra.Models
{
    public class AttachmentInfo
    {
        public int Id { get; set; }
        public BodyPartBasic Attachment { get; set; }
    }
}
