/*
 * Lists the command states of an after-sales task, as held by IFISAfterSalesTask.Status, with
 * explicit values running from zero through seven.
 */
namespace MelmeNix.AfterSales
{
    public enum AfterSalesCommandStatus
    {
        None = 0,                    // 空，未接受命令
        Requesting = 1,

        RequestDeny = 2,             // 错误的请求，请切换请求
        Progressing = 3,             // 上次请求未完成，有不到完成的进度条
        Cancelling = 4,              // 正在终止请求
        Cancelled = 5,               // 请求被终止
        RequestSuccess = 6,          // 请求成功
        RequestFailed = 7,           // 请求失败
    }
}
