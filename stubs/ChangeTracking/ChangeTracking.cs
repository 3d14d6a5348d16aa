// Stand-in for ChangeTracking: AsTrackable makes a class proxy (Castle.Core) of the object that carries
// IChangeTrackable<T>, with the object's state copied in and a JSON snapshot (Newtonsoft) taken as the original.
// Only property accessors are intercepted, so SetProperty writes its field before it announces the change.
// IsChanged compares the current JSON with the snapshot; GetOriginal/GetCurrent are plain copies.
// IList<> properties (on assignment too) become trackable lists whose added, deleted (by reference) and
// changed (by JSON) items are measured against the items they held when tracking began.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Castle.DynamicProxy;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ChangeTracking
{
    public interface IChangeTrackable
    {
        bool IsChanged { get; }
        void AcceptChanges();
        void RejectChanges();
        event PropertyChangedEventHandler PropertyChanged;
    }

    public interface IChangeTrackable<T> : IChangeTrackable
    {
        T GetOriginal();
        T GetCurrent();
        TResult GetOriginalValue<TResult>(Expression<Func<T, TResult>> selector);
    }

    public interface IChangeTrackableCollection<T>
    {
        IEnumerable<T> AddedItems { get; }
        IEnumerable<T> DeletedItems { get; }
        IEnumerable<T> ChangedItems { get; }
    }

    public static class Core
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();
        private static readonly AccessorsOnly Hook = new AccessorsOnly();

        public static T AsTrackable<T>(this T target) where T : class
        {
            if (target is IChangeTrackable<T>) return target;
            var tracker = new Tracker<T>();
            var options = new ProxyGenerationOptions(Hook);
            options.AddMixinInstance(tracker);
            var proxy = (T)Generator.CreateClassProxy(target.GetType(), options, new ListInterceptor());
            for (var type = target.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(proxy, field.GetValue(target));
            foreach (var property in target.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
                if (ListInterceptor.Wrap(property.GetValue(proxy), property.PropertyType) is object list) property.SetValue(proxy, list);
            tracker.Proxy = proxy;
            tracker.AcceptChanges();
            return proxy;
        }

        /// <summary>
        /// The items are kept as given and are not turned into trackable proxies, unlike the
        /// library, which makes each item of the collection trackable.
        /// </summary>
        public static IList<T> ToChangeTrackableCollection<T>(this IEnumerable<T> items) => new TrackableList<T>(items);
    }

    public static class Extensions
    {
        public static IChangeTrackable<T> CastToIChangeTrackable<T>(this T target) where T : class => (IChangeTrackable<T>)target;

        public static IChangeTrackableCollection<T> CastToIChangeTrackableCollection<T>(this IList<T> target) =>
            (IChangeTrackableCollection<T>)target;
    }

    internal static class Snapshot
    {
        private sealed class Resolver : DefaultContractResolver
        {
            public override JsonContract ResolveContract(Type type) =>
                base.ResolveContract(typeof(IProxyTargetAccessor).IsAssignableFrom(type) ? type.BaseType : type);
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ContractResolver = new Resolver()
        };

        public static string Of(object value) => JsonConvert.SerializeObject(value, Settings);

        public static T To<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);

        public static void Populate(string json, object target) => JsonConvert.PopulateObject(json, target, Settings);
    }

    internal sealed class Tracker<T> : IChangeTrackable<T> where T : class
    {
        private string _original;

        internal T Proxy;

        public bool IsChanged => Snapshot.Of(Proxy) != _original;

        public T GetOriginal() => Snapshot.To<T>(_original);

        public T GetCurrent() => Snapshot.To<T>(Snapshot.Of(Proxy));

        public TResult GetOriginalValue<TResult>(Expression<Func<T, TResult>> selector) => selector.Compile()(GetOriginal());

        public void AcceptChanges()
        {
            _original = Snapshot.Of(Proxy);
            foreach (var property in Proxy.GetType().BaseType.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
                (property.GetValue(Proxy) as ITrackableList)?.Accept();
        }

        public void RejectChanges()
        {
            Snapshot.Populate(_original, Proxy);
            AcceptChanges();
        }

        /// <summary>
        /// Subscribing does nothing when the tracked class does not itself implement
        /// INotifyPropertyChanged, while the library's proxy raises the event for its tracked
        /// properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { if (Proxy is INotifyPropertyChanged source) source.PropertyChanged += value; }
            remove { if (Proxy is INotifyPropertyChanged source) source.PropertyChanged -= value; }
        }
    }

    internal interface ITrackableList
    {
        void Accept();
    }

    internal sealed class TrackableList<T> : List<T>, IChangeTrackableCollection<T>, ITrackableList
    {
        private List<T> _baseline;
        private List<string> _snapshots;

        public TrackableList(IEnumerable<T> items) : base(items) { Accept(); }

        public void Accept()
        {
            _baseline = new List<T>(this);
            _snapshots = _baseline.Select(i => Snapshot.Of(i)).ToList();
        }

        public IEnumerable<T> AddedItems => this.Where(i => !Holds(_baseline, i)).ToList();

        public IEnumerable<T> DeletedItems => _baseline.Where(i => !Holds(this, i)).ToList();

        public IEnumerable<T> ChangedItems =>
            _baseline.Where((item, n) => Holds(this, item) && Snapshot.Of(item) != _snapshots[n]).ToList();

        private static bool Holds(IEnumerable<T> list, T item) =>
            list.Any(x => typeof(T).IsValueType ? Equals(x, item) : ReferenceEquals(x, item));
    }

    /// <summary>Leaves all but property accessors to the object itself (a ref argument is written back only after an intercepted call).</summary>
    internal sealed class AccessorsOnly : AllMethodsHook
    {
        public override bool ShouldInterceptMethod(Type type, MethodInfo methodInfo) =>
            methodInfo.IsSpecialName && (methodInfo.Name.StartsWith("get_") || methodInfo.Name.StartsWith("set_"));
    }

    /// <summary>Makes a list given to an IList&lt;&gt; property setter trackable.</summary>
    internal sealed class ListInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            var method = invocation.Method;
            if (method.IsSpecialName && method.Name.StartsWith("set_") && invocation.Arguments.Length == 1
                && Wrap(invocation.Arguments[0], method.GetParameters()[0].ParameterType) is object list)
                invocation.SetArgumentValue(0, list);
            invocation.Proceed();
        }

        internal static object Wrap(object value, Type propertyType)
        {
            if (value == null || value is ITrackableList || !propertyType.IsGenericType
                || propertyType.GetGenericTypeDefinition() != typeof(IList<>)) return null;
            var listType = typeof(TrackableList<>).MakeGenericType(propertyType.GetGenericArguments());
            return Activator.CreateInstance(listType, value);
        }
    }
}
