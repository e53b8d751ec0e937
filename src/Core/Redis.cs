/*
 * Gives callers a RedisService over one Redis connection that the whole process shares, opened
 * lazily from the Redis section of the configuration. Each service can publish on the broadcast
 * channel. StaticHelperSet builds the reload message as JSON from the queue ID's name and the UTC
 * time.
 */
using belmerel.Constants;
using StackExchange.Redis;

namespace belmerel.Core.Implements.Services.Databases
{
    using belmerel.Core.Abstractions.Services.Storages;

    public class ConnectionRedisServicesProvider
    {
        public static ConnectionRedisServicesProvider Instance { get; } = new();

        /// <summary>
        /// The connection opens on the first CreateService call, not at start. Every service
        /// created afterwards reuses it.
        /// </summary>
        private readonly Lazy<ConnectionMultiplexer> connection = new(() =>
            Repository.RedisRepository.Connect(global::Program.Configuration.GetSection("Redis").Get<Repository.RedisConfig>()!));

        public RedisService CreateService() => new(connection.Value);
    }

    /// <summary>Publishes on the channel that every server listens to.</summary>
    public class RedisBroadcast(ISubscriber subscriber)
    {
        public Task<long> PublishAsync(string message) =>
            subscriber.PublishAsync(RedisChannel.Literal(RedisMQ.BroadcastChannel), message);
    }

    public class RedisService(ConnectionMultiplexer connection)
    {
        public RedisBroadcast? Broadcast { get; } = new(connection.GetSubscriber());

        /// <summary>
        /// Returns a new default Result, whose Success is true. Unlike StorageService.Do, it does
        /// not catch, so an exception from the work reaches the caller.
        /// </summary>
        public async Task<Result> Do(Func<RedisService, Task> work)
        {
            await work(this);
            return new Result();
        }
    }
}

namespace belmerel.Core
{
    /// <summary>
    /// For Banner, the JSON has id "Banner" and at set to the current UTC time.
    /// </summary>
    public static class StaticHelperSet
    {
        /// <summary>The message that tells the servers which data to reload.</summary>
        public static string CreateQueueMessage(RedisMQ.MessageQueueID id) =>
            System.Text.Json.JsonSerializer.Serialize(new { id = id.ToString(), at = DateTime.UtcNow });
    }
}
