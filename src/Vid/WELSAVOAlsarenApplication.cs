/*
 * Immutable record of one application entry: the constructor copies five values into get-only
 * properties, so nothing can change after construction, and no value is checked for null or
 * duplicates.
 */
using System;

namespace MelmeNix.Vid
{
    public class WELSAVOAlsarenApplication
    {
        public string ApplicationId { get; }
        public string ApplicationOriginalId { get; }
        public string ApplicationName { get; }
        public string ApplicationCategoryName { get; }
        public bool IsUserDefined { get; }

        public WELSAVOAlsarenApplication(string applicationId, string applicationOriginalId, string applicationName, string applicationCategoryName, bool isUserDefined)
        {
            ApplicationId = applicationId;
            ApplicationOriginalId = applicationOriginalId;
            ApplicationName = applicationName;
            ApplicationCategoryName = applicationCategoryName;
            IsUserDefined = isUserDefined;
        }
    }
}
