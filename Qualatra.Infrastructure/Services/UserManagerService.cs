/*
 * Tracks whether the single admin account is signed in, and gates operations on that flag. Login
 * and ChangePwd compare the given password with the hash kept in preferences, and ChangePwd writes
 * a new hash back to the same key. Login and Logout set the shared IsAdminConnected flag and then
 * publish AdminConnectionChangedEvent so subscribers can react. ChangePwd and CanAccess only read
 * the flag, so a password change needs a successful Login first.
 */
#region Usings

using Prism.Events;
using Qualatra.Core;
using Qualatra.Core.Events;
using Qualatra.Core.Extensions;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using static Qualatra.Core.Helpers.Constants;

#endregion

namespace Qualatra.Infrastructure.Services
{
    public class UserManagerService : IUserManagerService
    {
        private readonly IPrefsService _prefsService;
        private readonly IEventAggregator _eventAggregator;
        private readonly INotifUserService _notifUserService;

        public UserManagerService(IPrefsService prefsService,
            IEventAggregator eventAggregator,
            INotifUserService notifUserService)
        {
            _prefsService = prefsService;
            _eventAggregator = eventAggregator;
            _notifUserService = notifUserService;
        }

        /// <summary>
        /// Kept only in memory, so every new instance starts with no admin connected.
        /// </summary>
        private bool _isAdminConnected;

        public bool IsAdminConnected
        {
            get => _isAdminConnected;
            set => _isAdminConnected = value;
        }

        /// <summary>
        /// Null, empty or mismatching input gives a failed result with WrongPwd and clears the
        /// admin flag.
        /// </summary>
        public Core.Helpers.OperationResults Login(string pwd)
        {
            Core.Helpers.OperationResults result = new Core.Helpers.OperationResults();
            if (pwd.HasValue())
            {
                // Compares against DefaultCryptedPwd when no hash has been stored yet.
                string superAdminCryptedPwd = _prefsService.GetString(PrefsCryptedPwd, DefaultCryptedPwd);
                if (!Core.Helpers.SecurityUtils.CheckHashEquality(pwd, superAdminCryptedPwd))
                {
                    result.Success = false;
                    result.AddMessage(WrongPwd);
                    IsAdminConnected = false;
                    return result;
                }
                IsAdminConnected = true;
                result.AddMessage(AdminAccountActive);
            }
            else
            {
                result.Success = false;
                result.AddMessage(WrongPwd);
                IsAdminConnected = false;
                return result;
            }
          
            // Reached only on success; failed attempts return earlier without publishing, even
            // when they ended an existing admin session.
            _eventAggregator.GetEvent<AdminConnectionChangedEvent>().Publish();
            return result;
        }

        /// <summary>
        /// Always succeeds and always publishes, even when no admin was connected.
        /// </summary>
        public Core.Helpers.OperationResults Logout()
        {
            Core.Helpers.OperationResults result = new Core.Helpers.OperationResults();
            IsAdminConnected = false;
            result.AddMessage(AdminAccountDisconnected);
            _eventAggregator.GetEvent<AdminConnectionChangedEvent>().Publish();
            return result;
        }

        public Core.Helpers.OperationResults ChangePwd(string oldPwd, string newPwd)
        {
            Core.Helpers.OperationResults result = new Core.Helpers.OperationResults();
            if (!IsAdminConnected)
            {
                result.Success = false;
                result.AddMessage(AccessDenied);
                return result;
            }

            if (!oldPwd.HasValue() || !newPwd.HasValue())
            {
                result.Success = false;
                result.AddMessage(PwdCannotBeNull);
                return result;
            }

            // The old password is checked against the same stored hash that Login uses.
            string superAdminCryptedPwd = _prefsService.GetString(PrefsCryptedPwd, DefaultCryptedPwd);
            if (!Core.Helpers.SecurityUtils.CheckHashEquality(oldPwd, superAdminCryptedPwd))
            {
                result.Success = false;
                result.AddMessage(InvalidOldPwd);
                return result;
            }

            // Only the hash of the new password is stored, and the session flag is left unchanged,
            // so the admin stays connected.
            _prefsService.SetString(PrefsCryptedPwd, Core.Helpers.SecurityUtils.GetHash(newPwd));
            result.AddMessage(PwdSuccefullyChanged);
            return result;
        }

        /// <summary>
        /// Access is granted when the admin is connected or when the preference named by the right
        /// is true, with a missing preference read as false. A null or empty right is refused and
        /// always shows a toast, whatever displayNotif says.
        /// </summary>
        public bool CanAccess(string acessRight, bool displayNotif = false)
        {
            if (string.IsNullOrEmpty(acessRight))
            {
                _notifUserService.DisplayToast(TitleAuthoz, AccessDenied, Core.Helpers.Constants.NotifType.Warning, Core.Helpers.Constants.ToastPos.Bottom);
                return false;
            }

            var grant = IsAdminConnected || _prefsService.GetBool(acessRight, false);
            if (!grant && displayNotif)
            {
                _notifUserService.DisplayToast(TitleAuthoz, AccessDenied, Core.Helpers.Constants.NotifType.Warning, Core.Helpers.Constants.ToastPos.Bottom);
            }
            return grant;
        }
    }
}
