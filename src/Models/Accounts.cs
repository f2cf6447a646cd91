using System.Collections.Generic;

namespace ObsaTra.Models
{
    /// <summary>
    /// The remembered users, stored as one JSON string in Settings.UserInfos.
    /// </summary>
    public class Accounts
    {
        public UserAccounts UserAccounts { get; set; }
    }

    public class UserAccounts
    {
        public List<UserInfos> UI { get; set; }
    }
}
