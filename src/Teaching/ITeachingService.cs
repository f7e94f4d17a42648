/*
 * Service-side counterpart of IFISTeaching with the same members. The differences are that it
 * extends IService rather than IDisposable and that upload also takes a WELSAVOUploadStatus.
 */
using MelmeNix.Lorvizo;
using MelmeNix.Vid;
using System;
using System.Collections.Generic;

namespace MelmeNix.Teaching
{
    public interface ITeachingService : IService
    {
        event EventHandler<WELSAVOStudentAccountState> StudentAccountStateChanged;
        event EventHandler<WELSAVOVidDataChangedEventArgs> CaptureDataChanged;
        /// <summary>
        /// Login returns the resulting WELSAVOStudentAccountState, such as Connected or
        /// WrongPassword.
        /// </summary>
        WELSAVOStudentAccountState StudentLogin(string accountName, string password);
        void StudentLogOff();
        /// <summary>
        /// The status is a WELSAVOUploadStatus value, such as Waiting or Fail.
        /// </summary>
        void UploadCaptureData(string filePath, WELSAVOUploadStatus status);
        void ReUploadCaptureData(IEnumerable<string> captureDataFilePathList);
        string GetUniqueCode();

        WELSAVOStudentInfo GetCurrentStudentInfo();

        void DeleteCaptureData(string filePath);
    }
}
