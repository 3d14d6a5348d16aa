// Stand-in for Plugin.Messaging: there is no telephone off-device, so the dialer records the call it is
// asked to make by writing it to the console (the headless host prints it).
using System;

namespace Plugin.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number, string name = null);
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }
    }

    public static class CrossMessaging
    {
        private static IMessaging _current;

        public static IMessaging Current => _current ??= new MessagingImplementation();
    }

    public class MessagingImplementation : IMessaging, IPhoneCallTask
    {
        public IPhoneCallTask PhoneDialer => this;

        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number, string name = null)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            Console.WriteLine($"[phone] call {number} {name}".TrimEnd());
        }
    }
}
