/*
 * Contract for placing a phone call to a number, with an optional name, and reporting the outcome
 * as OperationResults.
 */
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services
{
    public interface ICommunicationService
    {
        OperationResults MakePhoneCall(string number, string name = null);
    }
}
