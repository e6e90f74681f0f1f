/*
 * Stand-in for the CMS shell: the menu provider contract and the protected module list that the
 * add-on registers with. The shell itself is not rebuilt; the example host lists the menu.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;

namespace EPiServer.Shell.Navigation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MenuProviderAttribute : Attribute
    {
    }

    public interface IMenuProvider
    {
        IEnumerable<MenuItem> GetMenuItems();
    }

    public class MenuItem
    {
        public MenuItem(string text, string path, string url)
        {
            Text = text;
            Path = path;
            Url = url;
        }

        public string Text { get; }
        public string Path { get; }
        public string Url { get; }
        public Func<HttpContext, bool> IsAvailable { get; set; } = context => true;
        public int SortIndex { get; set; }
        public string AuthorizationPolicy { get; set; }
    }

    public class UrlMenuItem : MenuItem
    {
        public UrlMenuItem(string text, string path, string url) : base(text, path, url)
        {
        }
    }
}

namespace EPiServer.Shell.Modules
{
    public class ModuleDetails
    {
        public string Name { get; set; }
    }

    public class ProtectedModuleOptions
    {
        public IList<ModuleDetails> Items { get; } = new List<ModuleDetails>();
    }
}
