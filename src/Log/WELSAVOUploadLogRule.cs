using System.Collections.Generic;

namespace MelmeNix.Log
{
    /// <summary>
    /// RuleType is read as a number of hours by the expiry check in WELSAVOLog.
    /// </summary>
    public class WELSAVOUploadLogRule
    {
        /// <summary>
        /// 是否上传日志
        /// </summary>
        public bool UploadLogStatus { get; }

        /// <summary>
        /// 上传日志的规则
        /// </summary>
        public int RuleType { get; }

        /// <summary>
        /// 需要上传的日志分类
        /// </summary>
        public IEnumerable<WELSAVODeviceLogCategory> LogCategories { get; }

        public WELSAVOUploadLogRule(bool uploadLogStatus, int ruleType, IEnumerable<WELSAVODeviceLogCategory> logCategories)
        {
            UploadLogStatus = uploadLogStatus;
            RuleType = ruleType;
            // The list is kept as given and not copied; WELSAVOLog calls Contains on it for every
            // write.
            LogCategories = logCategories;
        }
    }
}
