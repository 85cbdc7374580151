/*
 * Defines the error codes and a Result that carries either success data or an error record. Both
 * setters return the same Result, so calls can be chained.
 */
namespace Zalvavio.Core
{
    public enum ErrorCode
    {
        None = 0,
        Error,
        InvalidArgument,
        InvalidResult,
        InitializeLog,
        UserNotLogged,
        AjaxResponseErrorMessage,
        EXTERNAL_IFCFILENOTSET,
        EXTERNAL_IFCFILENOTFOUND,
        VALIDATIONS_WEBAPI_MODEL_NOT_LOADED,
        VALIDATIONS_WEBAPI_UNEXPECTED_ERROR,
        /// <summary>
        /// InvokeFail is set apart at 256, while the codes above it run from 0 to 10 in order.
        /// </summary>
        InvokeFail = 256
    }

    public class ResultError
    {
        public ErrorCode Code { get; set; }
        public object Data { get; set; }
        public string Description { get; set; }
        public string HelpLink { get; set; }
    }

    /// <summary>
    /// Outcome of an operation: Success with its Data, or the Error that stopped it.
    /// </summary>
    public class Result
    {
        public bool Success { get; set; }
        public object Data { get; set; }
        public ResultError Error { get; set; }

        public Result() { }
        public Result(ErrorCode code) { SetError(code); }

        public Result SetSuccess(object data)
        {
            Success = true;
            Data = data;
            // Clearing Error lets a Result that once failed be reused for success.
            Error = null;
            return this;
        }

        public Result SetError(ErrorCode code) => SetError(code, null, null, null);

        public Result SetError(ErrorCode code, object data, string description, string helpLink)
        {
            // Data is left as it was, so a failed Result may still carry earlier success data.
            Success = false;
            // With no description, the code's name is used; for example, ErrorCode.InvalidArgument
            // gives "InvalidArgument".
            Error = new ResultError { Code = code, Data = data, Description = description ?? code.ToString(), HelpLink = helpLink };
            return this;
        }
    }
}
