/*
 * Opens the Redis connection from host, port and an optional password, and keeps a single database
 * handle for the cache operations.
 */
using StackExchange.Redis;

namespace belmerel.Repository
{
    public partial class RedisRepository
    {
        private readonly ConnectionMultiplexer _redis;
        private readonly IDatabase _database;

        public RedisRepository(RedisConfig config)
        {
            _redis = Connect(config);
            _database = _redis.GetDatabase();
        }

        /// <summary>
        /// An empty password becomes null, so no password is sent. With AbortOnConnectFail off,
        /// Connect returns even while the server is unreachable and the multiplexer keeps retrying.
        /// </summary>
        public static ConnectionMultiplexer Connect(RedisConfig config) =>
            ConnectionMultiplexer.Connect(new ConfigurationOptions
            {
                EndPoints = { { config.Host, config.Port } },
                Password = string.IsNullOrEmpty(config.Password) ? null : config.Password,
                AbortOnConnectFail = false,
            });
    }
}
