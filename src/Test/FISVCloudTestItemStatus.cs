namespace MelmeNix.Test
{
    /// <summary>
    /// 单个项目测试状态
    /// </summary>
    public enum FISVCloudTestItemStatus
    {
        /// <summary>
        /// None is 0, the default, so an item that has never been tested reads as None.
        /// </summary>
        None,
        /// <summary>
        /// 测试开始
        /// </summary>
        TestBeginned,
        /// <summary>
        /// 测试成功
        /// </summary>
        TestDone,
        /// <summary>
        /// 测试失败
        /// </summary>
        TestFailed,
        /// <summary>
        /// 测试项可跳过（WELSAVO.VCloud测试提示跳过，WELSAVO.VCloud不涉及该项）
        /// </summary>
        CanSkipped,
        /// <summary>
        /// 已跳过测试项
        /// </summary>
        Skipped,
        /// <summary>
        /// 测试超时
        /// </summary>
        TestTimeout
    }
}
