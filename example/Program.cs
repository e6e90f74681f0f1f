/*
 * Example host that does the CMS site's part: it registers the add-on, serves a public page
 * through its middleware, and stands in for the CMS sign-in (/login?role=...) and admin menu
 * (/episerver/cms/admin), which are not rebuilt here.
 */
using System.Net;
using System.Security.Claims;
using EPiServer.Shell.Navigation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Ralmevan.ReplacementTokens.Infrastructure;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllersWithViews();
builder.Services.AddReplacementTokens();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(options => options.LoginPath = "/login");

var app = builder.Build();
app.UseReplacementTokens();
app.UseDefaultFiles();
app.UseStaticFiles();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();

// Stand-in sign-in: signs in a user in the role named in the request.
app.MapGet("/login", async (HttpContext context, string role) =>
{
    var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, role), new Claim(ClaimTypes.Role, role) },
        CookieAuthenticationDefaults.AuthenticationScheme);
    await context.SignInAsync(new ClaimsPrincipal(identity));
    return Results.Redirect("/episerver/cms/admin");
});

// Stand-in admin menu: lists the available items of every [MenuProvider] in the application parts.
app.MapGet("/episerver/cms/admin", (HttpContext context, ApplicationPartManager parts) =>
{
    var links = parts.ApplicationParts.OfType<AssemblyPart>()
        .SelectMany(part => part.Types)
        .Where(type => type.IsDefined(typeof(MenuProviderAttribute), false) && typeof(IMenuProvider).IsAssignableFrom(type))
        .SelectMany(type => ((IMenuProvider)Activator.CreateInstance(type)).GetMenuItems())
        .Where(item => item.IsAvailable(context))
        .OrderBy(item => item.SortIndex)
        .Select(item => $"<li><a href=\"{WebUtility.HtmlEncode(item.Url)}\">{WebUtility.HtmlEncode(item.Text)}</a></li>");
    return Results.Content($"<h1>Admin</h1><ul>{string.Concat(links)}</ul>", "text/html");
});

app.MapControllers();
app.Run();
