/*
 * View model that hands the board index both the boards and their groups.
 */
using belmerel.Models.BBS;

namespace belmerel.Models.Views
{
    public class BoardIndexViewModel
    {
        public List<Board> Boards { get; set; } = new();
        public List<BoardGroup> Groups { get; set; } = new();
    }
}
