namespace ObsaTra.Models
{
    /// <summary>
    /// A remembered user: id is the address and p1 its password encrypted with Fun.Encrypt.
    /// </summary>
    public class UserInfos
    {
        public string id { get; set; }
        public string p1 { get; set; }
    }
}
