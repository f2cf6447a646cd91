namespace ObsaTra.Models
{
    /// <summary>
    /// A column of the results list; ColumnName is the MessageRecords property it shows.
    /// </summary>
    public class ListViewColumns
    {
        public string ColumnName { get; set; }
        public bool IsSelected { get; set; }
    }
}
