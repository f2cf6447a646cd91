using System.Configuration;

namespace ObsaTra.Properties
{
    /// <summary>
    /// The program's settings; Save writes the user-scoped ones to the user's config file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The remembered users as the JSON of an Accounts; empty until one is remembered.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UserInfos
        {
            get { return (string)this[nameof(UserInfos)]; }
            set { this[nameof(UserInfos)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AppVariant
        {
            get { return (string)this[nameof(AppVariant)]; }
            set { this[nameof(AppVariant)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int LoginState
        {
            get { return (int)this[nameof(LoginState)]; }
            set { this[nameof(LoginState)] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://www.vendor.example/support/")]
        public string SupportUrl
        {
            get { return (string)this[nameof(SupportUrl)]; }
        }
    }
}
