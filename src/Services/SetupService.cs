/*
 * Serves configuration values from the in-memory cache in Globals.Config and runs startup work.
 * RefreshConfigAsync reloads that cache from the Config table and then reruns LoadSetupAsync.
 * LoadSetupAsync makes sure the avatar upload folder exists and hands a forum definition to
 * ForumRepository.AddOrUpdateAsync.
 */
using belmerel.Data;
using belmerel.Models;
using belmerel.Models.Contents;
using belmerel.Repository;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace belmerel.Services;

public class SetupService : ISetupService
{
    public async Task LoadSetupAsync()
    {
        // Creating a directory that already exists does nothing, so this step can repeat on every
        // refresh.
        Directory.CreateDirectory(Globals.Config.AvatarUploadPath);
        
        //* Forum 테이블에 값 있는지 확인하고 없으면 생성, 값이 변경되었을 경우 업데이트.
        var repo = new ForumRepository();
        var forum = new Forum
        {
            Name = string.Format("꿀타래 게시판 v{0}", Globals.Config.Version),
            Status = true,
            CommentStatus = true,
            Parent = 1,
            PostSize = 10,
            CommentSize = 25,
            UploadSize = 2,
            CommentEditTimeLimit = -1,
            EditTimeLimit = -1
        };
        
        await repo.AddOrUpdateAsync(forum);
    }

    public string? GetConfig(string key)
    {
        // Only the cache is read; until it is filled, every key returns null.
        if (Globals.Config.ConfigCache.TryGetValue(key, out var value))
        {
            return value;
        }

        // default fallback if not found
        return null;
    }

    public async Task RefreshConfigAsync()
    {
        var updated = new ConfigRepository().GetAll();
        Globals.Config.ConfigCache = updated;
        await LoadSetupAsync();
    }
}
