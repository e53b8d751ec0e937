/*
 * Derives permission names from the menu tree. Each node gets five action permissions, and child
 * nodes are prefixed with their parent's derived name.
 */
namespace belmerel.Constants;

public static class Permissions
{
    public static List<string> GeneratePermissionsForMenu(Menu menu, string? parentName = null)
    {
        var allPermissions = new List<string>();
        var actions = new[]
            { "Create", "Treatment", "Reject", "Delete", "Confirm" };

        // A null parentName interpolates as empty. A top-level entry such as FOREX therefore
        // becomes "_FOREX", with permissions "_FOREX.Create" through "_FOREX.Confirm". A child
        // becomes "_Parent_Child", with spaces turned into underscores.
        var menuName = $"{parentName}_{menu.Name.Replace(" ", "_")}";

        allPermissions.AddRange(actions.Select(action => $"{menuName}.{action}"));

        // A leaf returns after its five entries; a parent appends every child's list after its
        // own.
        if (menu.Children == null || menu.Children.Count == 0) return allPermissions;
        {
            allPermissions.AddRange(
                menu.Children.SelectMany(child => GeneratePermissionsForMenu(child, menuName)));
        }

        return allPermissions;
    }

    /// <summary>
    /// With the current menus this gives 37 nodes times 5 actions, which is 185 strings.
    /// </summary>
    public static List<string> GeneratePermissions()
    {
        var allPermissions = new List<string>();
        allPermissions.AddRange(Menus.GetMenus()
            .SelectMany(menu => GeneratePermissionsForMenu(menu)));
        return allPermissions;
    }
}
