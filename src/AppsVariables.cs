/*
 * Holds process-wide static state that windows share. It covers the server addresses, the
 * application's identity and version values, alert and reset text, the sort state, three rows of
 * filter state and two string lists. Every field is a plain mutable static with no locking, so all
 * readers and writers see the same values for the life of the process. ProgressDialog, for
 * example, reads SavedFileName to decide whether its button opens anything.
 */
using System.Collections.Generic;

namespace ObsaTra
{
    class AppsVariables
    {
        internal static bool AppProduction = true;

        /// <summary>
        /// ApiBase is a path fragment kept apart from the server roots above it.
        /// </summary>
        internal static string ApiMainServer = "https://www.vendor.example/app/";
        internal static string ApiFallbackServer = "https://www.vendor-mirror.example/app/";
        internal static string ApiTestServer = "https://localhost:44369/";
        internal static string ApiBase = "api/init=";

        internal static string UserDashboardUrl = "https://www.vendor.example/manage/";

        internal static string ApiAuthorizationCode = "YOUR_API_AUTHORIZATION_CODE";

        internal static int OnUserPanel = 0;
        internal static bool CanSkipFirstLogin = true;
        
        /// <summary>
        /// Alert_Message and Alert_Title start empty and are shared, so whatever a writer sets
        /// stays until the next write.
        /// </summary>
        internal static string Alert_Message = "";
        internal static string Alert_Title = "";

        /// <summary>
        /// ErrorState and fallCount both start at zero.
        /// </summary>
        internal static int ErrorState = 0;
        internal static int fallCount = 0;

        internal static int App_Id = 21;
        internal static string App_Code = "MS-IMEXP021";
        internal static string App_Name = "MS IMAP Extractor Pro";
        internal static string App_Version = "12.2";
        internal static int App_Build = 2304;
        internal static int App_Revision = 29;
        internal static string App_Variant = "Premium Trial";
        internal static string Update_Message = "";
        internal static string Custom_Message = "";

        internal static string ResetEmail = "";
        internal static string ResetPass = "";

        internal static bool dialogResult = false;
        /// <summary>
        /// An empty value here means no saved file. ProgressDialog's button does nothing until this
        /// holds a path.
        /// </summary>
        internal static string SavedFileName = "";

        #region ***** Sort Order *****

        /// <summary>
        /// Sorting starts unapplied, with order 0 on the EmailId column.
        /// </summary>
        internal static bool SortApplied = false;
        internal static int SortOrder = 0;
        internal static string SortColumnName = "EmailId";

        #endregion

        #region ***** 1st Row Filter *****

        /// <summary>
        /// The first and second filter rows start with the same values: 0 for the filter and name
        /// selectors, 7 for the count, "25" as the first value, an empty second value and the row
        /// turned off.
        /// </summary>
        internal static int defFilter = 0;
        internal static int defCount = 7;
        internal static int defName = 0;
        internal static string strName = "";
        internal static string strValue1 = "25";
        internal static string strValue2 = "";
        internal static bool filterDomain = false;

        #endregion

        #region ***** 2nd Row Filter *****

        internal static int defFilterUser = 0;
        internal static int defCountUser = 7;
        internal static int defNameUser = 0;
        internal static string strNameUser = "";
        internal static string strValueUser1 = "25";
        internal static string strValueUser2 = "";
        internal static bool filterUser = false;

        #endregion

        #region ***** 3rd Row Filter *****

        /// <summary>
        /// The third row pairs two numeric selectors that default to 0, plus a flag that starts
        /// true and selects the And operator.
        /// </summary>
        internal static int defFilterNumber1 = 0;
        internal static int defFilterNumber2 = 0;
        internal static bool defFilterOperatorAnd = true;
        internal static string strValueNumber1 = "(";
        internal static string strValueNumber2 = "";
        internal static bool filterContent = false;

        #endregion

        internal static string filter = "";

        /// <summary>
        /// Both lists are created when the class is first used, so callers can add to them without
        /// checking for null.
        /// </summary>
        internal static List<string> lstRestricted1 = new List<string>();
        internal static List<string> lstRestricted2 = new List<string>();
    }
}
