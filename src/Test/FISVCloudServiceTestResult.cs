/*
 * Read-only result of one test item: its id and status, plus an optional error message and message
 * parameter that both default to null.
 */
namespace MelmeNix.Test
{
    public class FISVCloudServiceTestResult
    {
        public string TestItemId { get; }
        public FISVCloudTestItemStatus Status { get; }
        public string ErrorMessage { get; }
        public object MessageParam { get; }

        public FISVCloudServiceTestResult(string testItemId, FISVCloudTestItemStatus status, string errorMessage = null, object messageParam = null)
        {
            TestItemId = testItemId;
            Status = status;
            ErrorMessage = errorMessage;
            MessageParam = messageParam;
        }
    }
}
