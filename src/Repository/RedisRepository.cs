/*
 * Stores and reads cache entries in Redis as plain strings or as JSON, with an expiry in minutes.
 * It also deletes keys, checks whether keys exist, and flushes a database. SetObjectAsync and
 * GetObjectAsync both use System.Text.Json, so a value must be read back as a type compatible with
 * the one it was written as.
 */
using Microsoft.EntityFrameworkCore.Storage;
using StackExchange.Redis;
using System.Text.Json;
using System.Threading.Tasks;

namespace belmerel.Repository
{
    /// <summary>
    /// Holds the host, port and password used to reach Redis.
    /// </summary>
    public record RedisConfig(string Host, int Port, string Password);

    public partial class RedisRepository : IRedisRepository
    {
        public async Task SetStringAsync(string key, string value, int expirationMinutes = 10)
        {
            // Writing over an existing key replaces its value and resets its expiry; with the
            // default of 10, the entry expires 600 seconds later.
            await _database.StringSetAsync(key, value, TimeSpan.FromMinutes(expirationMinutes));
        }

        public async Task<string?> GetStringAsync(string key)
        {
            var result = await _database.StringGetAsync(key);
            // IsNullOrEmpty is true for both a missing key and a stored empty string, so both come
            // back as null.
            return result.IsNullOrEmpty ? null : result.ToString();
        }

        public async Task SetObjectAsync<T>(string key, T value, int expirationMinutes = 10)
        {
            var jsonString = JsonSerializer.Serialize(value);
            await _database.StringSetAsync(key, jsonString, TimeSpan.FromMinutes(expirationMinutes));
        }

        public async Task<T?> GetObjectAsync<T>(string key)
        {
            var jsonValue = await _database.StringGetAsync(key);
            // A missing or empty entry returns default(T): null for reference types and 0 for int.
            if (jsonValue.IsNullOrEmpty)
                return default;

            // Deserialize throws a JsonException when the stored text is not valid JSON for T.
            return JsonSerializer.Deserialize<T>((string)jsonValue!);
        }

        public async Task<bool> DeleteAsync(string key)
        {
            // Returns true only when the key existed and was removed.
            return await _database.KeyDeleteAsync(key);
        }  

        public async Task<bool> ExistsAsync(string key)
        {
            return await _database.KeyExistsAsync(key);
        }

        public async Task ClearAllAsync()
        {
            // Only the first endpoint's server is flushed, and flushing is an admin command, so
            // the connection must allow admin operations.
            var endpoints = _redis.GetEndPoints();
            var server = _redis.GetServer(endpoints.First());
            await server.FlushDatabaseAsync();
        }
    }
}
