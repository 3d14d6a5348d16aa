using System;
using System.Reflection;

namespace Qualatra.Tests.Core
{
    // Interface double for tests: every call goes to the handler given.
    public class Fake : DispatchProxy
    {
        Func<MethodInfo, object[], object> handler;

        public static T Of<T>(Func<MethodInfo, object[], object> handler) where T : class
        {
            var proxy = Create<T, Fake>();
            ((Fake)(object)proxy).handler = handler;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args) => handler(method, args);
    }
}
