/*
 * Writes the forum settings row through a context of its own from ContextFactory, matching rows by
 * Parent.
 */
using belmerel.Data;
using belmerel.Models.Contents;
using Microsoft.EntityFrameworkCore;

namespace belmerel.Repository
{
    public class ForumRepository : IForumRepository
    {
        /// <summary>Keeps one forum row per parent: added when missing, its values replaced otherwise.</summary>
        public async Task AddOrUpdateAsync(Forum forum)
        {
            using var context = ContextFactory.Create;

            var row = await context.Forum.FirstOrDefaultAsync(f => f.Parent == forum.Parent);
            if (row is null)
            {
                context.Forum.Add(forum);
            }
            else
            {
                // The stored key is copied onto the incoming object first, because SetValues also
                // copies ID and the key of a tracked row cannot change.
                forum.ID = row.ID;
                context.Entry(row).CurrentValues.SetValues(forum);
            }
            // One save covers both the insert and the update path.
            await context.SaveChangesAsync();
        }
    }
}
