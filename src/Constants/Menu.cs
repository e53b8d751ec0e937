/*
 * Node of the navigation tree, whose Children is null for leaf entries.
 */
namespace belmerel.Constants;

public class Menu
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public string Icon { get; set; } = string.Empty;

    public List<Menu>? Children { get; set; }
}
