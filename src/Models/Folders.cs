namespace ObsaTra.Models
{
    /// <summary>
    /// A mailbox folder of an account; only ticked folders are extracted.
    /// </summary>
    public class Folders
    {
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }
}
