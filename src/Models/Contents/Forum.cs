/*
 * Entity for the Forum table. ForumRepository.AddOrUpdateAsync matches rows by Parent, not ID, so
 * each Parent holds one settings row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace belmerel.Models.Contents
{
    /// <summary>The forum's own settings row, written at start by SetupService.</summary>
    [Table("Forum")]
    public class Forum
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }
        public string Name { get; set; } = null!;
        public bool Status { get; set; }
        public bool CommentStatus { get; set; }
        /// <summary>
        /// This is the lookup key when the row is written; ID is then copied from the stored row.
        /// </summary>
        public int Parent { get; set; }
        public int PostSize { get; set; }
        public int CommentSize { get; set; }
        public int UploadSize { get; set; }
        public int CommentEditTimeLimit { get; set; }
        public int EditTimeLimit { get; set; }
    }
}
