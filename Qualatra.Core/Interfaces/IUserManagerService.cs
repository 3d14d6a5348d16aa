/*
 * Contract for user sessions: logging in with a password, logging out, changing the password,
 * telling whether an admin is connected, and checking an access right with an optional
 * notification.
 */
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services
{
    public interface IUserManagerService
    {
        bool IsAdminConnected { get; }
        OperationResults Login(string pwd);
        OperationResults Logout();
        OperationResults ChangePwd(string oldPwd, string newPwd);
        bool CanAccess(string acessRight, bool displayNotif = false);
    }
}
