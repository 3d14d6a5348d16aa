// Stand-in for Prism.Navigation parameters, results and view-model callbacks (Prism.Forms).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Prism.Navigation
{
    public enum NavigationMode { Back, New, Forward, Refresh }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        int Count { get; }
        IEnumerable<string> Keys { get; }
        object this[string key] { get; set; }
        T GetValue<T>(string key);
        IEnumerable<T> GetValues<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        /// <summary>How the page was reached; kept apart from the key/value entries.</summary>
        internal NavigationMode? Mode { get; set; }

        public NavigationParameters() { }

        /// <summary>Parameters from a query string such as "a=1&amp;b=2" (values stay strings).</summary>
        public NavigationParameters(string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return;
            foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                Add(WebUtility.UrlDecode(kv[0]), kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : null);
            }
        }

        internal NavigationParameters(IEnumerable<KeyValuePair<string, object>> source, NavigationMode mode)
        {
            if (source != null) _entries.AddRange(source);
            Mode = mode;
        }

        public int Count => _entries.Count;

        public IEnumerable<string> Keys => _entries.Select(e => e.Key).ToList();

        public object this[string key]
        {
            get
            {
                foreach (var e in _entries)
                    if (e.Key == key) return e.Value;
                return null;
            }
            set
            {
                var i = _entries.FindIndex(e => e.Key == key);
                if (i < 0) _entries.Add(new KeyValuePair<string, object>(key, value));
                else _entries[i] = new KeyValuePair<string, object>(key, value);
            }
        }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        /// <summary>
        /// A value that is present but cannot be converted to T gives default here, where Prism's
        /// GetValue throws an InvalidCastException.
        /// </summary>
        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

        public IEnumerable<T> GetValues<T>(string key)
        {
            foreach (var e in _entries)
                if (e.Key == key && TryConvert(e.Value, out T v)) yield return v;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var e in _entries)
                if (e.Key == key) return TryConvert(e.Value, out value);
            value = default;
            return false;
        }

        private static bool TryConvert<T>(object source, out T value)
        {
            value = default;
            if (source == null) return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            if (source is T t) { value = t; return true; }
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (target.IsEnum)
                    value = (T)(source is string s ? Enum.Parse(target, s) : Enum.ToObject(target, source));
                else
                    value = (T)Convert.ChangeType(source, target, System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class INavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
            => (parameters as NavigationParameters)?.Mode ?? throw new ArgumentNullException(nameof(parameters), "The parameters carry no navigation mode.");
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
        /// <summary>The parameters the navigation carried (not in Prism 7.2; some callers read it).</summary>
        INavigationParameters Parameters { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
        public INavigationParameters Parameters { get; set; }
    }

    public class NavigationException : Exception
    {
        public NavigationException(string message, Exception inner = null) : base(message, inner) { }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IDestructible
    {
        void Destroy();
    }
}
