namespace ObsaTra.Models
{
    /// <summary>
    /// Element type of AttachmentFilterDialog.DomainFilter, which nothing fills yet.
    /// </summary>
    public class EmailDomainStats
    {
    }
}
