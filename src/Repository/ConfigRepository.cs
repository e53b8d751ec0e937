/*
 * Reads and writes the Config table, each method opening and disposing its own context from
 * ContextFactory.Create so no tracked entity outlives a call. GetByKey checks the in-memory cache
 * behind SetupService.GetConfig before it queries. GetAll builds the dictionary that
 * RefreshConfigAsync installs as that cache.
 */
using belmerel.Data;
using belmerel.Models;
using belmerel.Models.Account;
using belmerel.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;

namespace belmerel.Repository
{
    public class ConfigRepository : IConfigRepository
    {
        public Config? GetByKey(string key)
        {
            using var context = ContextFactory.Create;
            
            // A key absent from the cached snapshot returns null without a query, so a row added
            // after the last refresh stays invisible here until the cache is reloaded.
            if (new SetupService().GetConfig(key) is null)
            {
                return null;
            }

            return context.Config.FirstOrDefault(c => c.Key == key);
        }
        
        public Dictionary<string, string> GetAll()
        {
            using var context = ContextFactory.Create;
            return context.Config
                               .Where(c => !c.Key.Contains("status"))
                               .Select(c => new
                               {
                                   c.Key,
                                   c.Value
                               })
                               .ToDictionary(c => c.Key, c => c.Value ?? string.Empty);
        }
        
        public void Add(Config config)
        {
            using var context = ContextFactory.Create;
            
            context.Config.Add(config);
            context.SaveChanges();
        }
        
        public void Update(Config config)
        {
            using var context = ContextFactory.Create;
            
            context.Config.Update(config);
            context.SaveChanges();
        }
        
        public void Replace(Config config) //* Key 기준 Upsert (없으면 Insert, 있으면 Value 갱신)
        {
            using var context = ContextFactory.Create;
            
            // Run issues the statement itself instead of going through the change tracker, which
            // is why no SaveChanges call follows.
            context.Config.Upsert(config)
                          .On(config => config.Key)
                          .WhenMatched(config => new Config { Value = config.Value })
                          .Run();
        }

        public void DeleteByID(int id)
        {
            using var context = ContextFactory.Create;
            
            if (context.Config.Find(id) is not Config c)
            {
                return;
            }
            context.Config.Remove(c);
            context.SaveChanges();
        }
        
        public void DeleteByKey(string key)
        {
            using var context = ContextFactory.Create;

            // Deletes only when exactly one row carries the key; zero or several matches leave the
            // table untouched.
            if (context.Config
                       .Where(c => c.Key == key)
                       .ToArray() is not Config[] configs || configs.Count() != 1)
            {
                return;
            }

            context.Config.Remove(configs.First());
            context.SaveChanges();
        }
    }
}
