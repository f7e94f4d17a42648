namespace MelmeNix.Vid
{
    /// <summary>
    /// 创建本质图像数据接口
    /// </summary>
    public interface IFISVid
    {
        /// <summary>
        /// 创建FISAlsarenImageData，本质图像数据
        /// </summary>
        WELSAVOAlsarenImageData CreateWELSAVOAlsarenImageData(string filePath);

        /// <summary>
        /// 打开已存在的本质图像数据
        /// </summary>
        WELSAVOAlsarenImageData OpenWELSAVOAlsarenImageData(string filePath);

        /// <summary>
        /// 创建FISAlsarenCameraExtendedData，摄像头扩展协议数据
        /// </summary>
        WELSAVOAlsarenCameraExtendedData CreateWELSAVOAlsarenCameraExtendedData(string filePath);
    }
}
