/*
 * HasSubmenu is true only while the item has submenu items and its PermissionCondition, once set,
 * returns true.
 */
using Xunit;

namespace Audit.UI.Tests;

public class MenuItemTests
{
    [Fact]
    public void HasSubmenu_needs_items_and_permission()
    {
        var item = new MenuItem("audit", "audit", "icon", "Audit");
        Assert.False(item.HasSubmenu);

        item.SubmenuItems.Add(new MenuItem("docs", "audit/documents", "icon", "Docs"));
        Assert.True(item.HasSubmenu);

        item.PermissionCondition = () => false;
        Assert.False(item.HasSubmenu);
    }
}
