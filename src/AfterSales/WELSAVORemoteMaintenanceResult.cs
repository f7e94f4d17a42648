/*
 * Holds one remote-maintenance outcome for SendRemoteMaintenanceResultToServer, with all six
 * get-only values set once in the constructor.
 */
namespace MelmeNix.AfterSales
{
    public class WELSAVORemoteMaintenanceResult
    {
        public string TargetId { get; }
        public string Content { get; }
        public bool IsSuccess { get; }
        public string Result { get; }
        public WELSAVORemoteMaintenanceType RemoteMaintenanceType { get; }
        public byte[] FileData { get; }
        /// <summary>
        /// No argument is checked, so null strings or a null FileData pass straight into the
        /// properties.
        /// </summary>
        public WELSAVORemoteMaintenanceResult(string targetId, string content, bool isSuccess, string result, WELSAVORemoteMaintenanceType remoteMaintenanceType, byte[] fileData)
        {
            TargetId = targetId;
            Content = content;
            IsSuccess = isSuccess;
            Result = result;
            RemoteMaintenanceType = remoteMaintenanceType;
            FileData = fileData;
        }
    }
}
