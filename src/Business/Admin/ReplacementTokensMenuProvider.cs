/*
 * Adds a single admin menu entry labelled Tokens that opens the controller's Index route. The
 * shell finds this provider through the MenuProvider attribute.
 */
using System;
using System.Collections.Generic;
using EPiServer.Shell;
using EPiServer.Shell.Navigation;
using Microsoft.AspNetCore.Http;

namespace Ralmevan.ReplacementTokens.Business.Admin
{
    [MenuProvider]
    public class ReplacementTokensMenuProvider : IMenuProvider
    {
        public IEnumerable<MenuItem> GetMenuItems()
        {
            // IsAvailable always returns true, so whether the entry shows depends on the cmsadmin
            // authorization policy.
            var replacementTokensMenu = new UrlMenuItem("Tokens", "/global/cms/admin/replacementtokens", "/ReplacementTokens/Index")
            {
                IsAvailable = (context) => true,
                SortIndex = 1000,
                AuthorizationPolicy = "episerver:cmsadmin"
            };

            return new List<MenuItem>
            {
                replacementTokensMenu
            };
        }
    }
}
