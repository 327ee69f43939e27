// Stand-in for ServiceStack's cache client, written from this project's callers (ConfigureAuth
// registers a MemoryCacheClient as ICacheClient; the auth feature keeps the sessions in it): not
// ServiceStack's own code.
using System;
using System.Collections.Concurrent;

namespace ServiceStack.Caching
{
    public interface ICacheClient
    {
        /// <summary>The value under the key, or the default when it is missing, expired or of another type.</summary>
        T Get<T>(string key);

        void Set<T>(string key, T value, TimeSpan expiresIn);

        void Remove(string key);
    }

    /// <summary>An in-process cache; values are kept as they are (not copied) until they expire.</summary>
    public class MemoryCacheClient : ICacheClient
    {
        private readonly ConcurrentDictionary<string, Entry> entries = new ConcurrentDictionary<string, Entry>();

        public T Get<T>(string key)
        {
            if (!entries.TryGetValue(key, out var entry))
            {
                return default;
            }

            if (entry.ExpiresAt <= DateTime.UtcNow)
            {
                entries.TryRemove(key, out _);
                return default;
            }

            return entry.Value is T value ? value : default;
        }

        public void Set<T>(string key, T value, TimeSpan expiresIn) =>
            entries[key] = new Entry(value, DateTime.UtcNow + expiresIn);

        public void Remove(string key) => entries.TryRemove(key, out _);

        private sealed class Entry
        {
            public Entry(object value, DateTime expiresAt)
            {
                Value = value;
                ExpiresAt = expiresAt;
            }

            public object Value { get; }

            public DateTime ExpiresAt { get; }
        }
    }
}
