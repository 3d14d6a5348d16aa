/*
 * Places phone calls through the injected messaging plugin and reports the outcome as an
 * OperationResults instead of throwing.
 */
using Plugin.Messaging;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using System;

namespace Qualatra.Infrastructure.Services
{
    public class CommunicationService : ICommunicationService
    {
        private readonly IMessaging _messaging;
        public CommunicationService(IMessaging messaging)
        {
            _messaging = messaging;
        }
        public OperationResults MakePhoneCall(string number, string name = null)
        {
            OperationResults response = new OperationResults();
            try
            {
                // CanMakePhoneCall is checked first, so a device without calling support gets
                // CantMakePhoneCall and no dial attempt.
                if (!_messaging.PhoneDialer.CanMakePhoneCall)
                {
                    response.Success = false;
                    response.AddMessage(Constants.CantMakePhoneCall);
                    return response;
                }

                _messaging.PhoneDialer.MakePhoneCall(number, name);
            }
            catch (Exception ex)
            {
                // Exceptions from the dialer are caught, and their message is returned in a failed
                // result.
                response.Success = false;
                response.AddMessage(ex.Message);
                return response;
            }
            return response;
        }

        public OperationResults SendEmail(string to = null, string subject = null, string message = null)
        {
            // Email is not offered: every call throws NotSupportedException, whatever the
            // arguments.
            throw new NotSupportedException();
        }
    }
}
