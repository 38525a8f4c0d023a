/*
 * Node of a navigation menu tree, with a permission delegate that defaults to always allowing.
 */
using System;
using System.Collections.Generic;

public class MenuItem
{
    public string Id { get; set; }
    public string Link { get; set; }
    public string Icon { get; set; }
    public string Title { get; set; }
    public List<MenuItem> SubmenuItems { get; set; } = new List<MenuItem>();
    
    public Func<bool> PermissionCondition { get; set; } = () => true;
    
    public MenuItem(string id, string link, string icon, string title, Func<bool> permissionCondition = null)
    {
        Id = id;
        Link = link;
        Icon = icon;
        Title = title;
        // Passing null keeps the always-true default.
        if (permissionCondition != null)
        {
            PermissionCondition = permissionCondition;
        }
    }
    
    /// <summary>
    /// A null submenu list compares as false, so the permission delegate is skipped; it is
    /// re-invoked on every access.
    /// </summary>
    public bool HasSubmenu => SubmenuItems?.Count > 0 && PermissionCondition();
}
