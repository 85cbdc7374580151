/*
 * Plain data carriers: a progress report whose Type field marks a BimEngineProgressType stage,
 * with job, operation, message, time delta and Result, and an error code with its message.
 */
using Zalvavio.Core;

namespace Zalvavio.Bim
{
    public struct BimEngineProgress
    {
        public BimEngineProgressType Type;
        public string JobId;
        public string Operation;
        public string Message;
        public double TimeDelta;
        public Result Result;
    }

    public enum BimEngineProgressType
    {
        Ready,
        StepStart,
        Step,
        StepProgress,
        StepFinish,
        Finished,
    } // BimEngineProgressType

    public struct Error
    {
        public int ErrorCode;
        public string ErrorMessage;
    } // Error
}
