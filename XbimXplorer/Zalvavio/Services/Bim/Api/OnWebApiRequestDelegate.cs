/*
 * Signature of an asynchronous handler for a named command with arguments.
 */
namespace Zalvavio.Services.Bim.Api
{
    using System.Threading.Tasks;
    using Zalvavio.Core;

    public delegate Task<Result> OnWebApiRequestDelegate(string command, object[] args);
}
