/*
 * Builds a bare service collection through AddReplacementTokens and checks what it registers: the
 * reader, the ReplacementTokens authorization policy and the protected module entry.
 */
using System.Linq;
using EPiServer.Shell.Modules;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Ralmevan.ReplacementTokens.Infrastructure;
using Ralmevan.ReplacementTokens.Repositories.Readers;
using Xunit;

namespace Ralmevan.ReplacementTokens.Tests
{
    public class ServiceCollectionExtensionsTests
    {
        [Fact]
        public void AddReplacementTokens_registers_the_reader_the_Administrators_policy_and_one_module()
        {
            // Called twice on purpose: the module must still be listed only once.
            var services = new ServiceCollection().AddReplacementTokens().AddReplacementTokens().BuildServiceProvider();

            // Resolved from a scope, as a request would resolve it.
            Assert.IsType<DdsReader>(services.CreateScope().ServiceProvider.GetRequiredService<IDdsReader>());
            var policy = services.GetRequiredService<IOptions<AuthorizationOptions>>().Value.GetPolicy("ReplacementTokens");
            // Without a callback, the policy holds one roles requirement that admits only
            // Administrators.
            Assert.Equal(new[] { "Administrators" }, policy.Requirements.OfType<RolesAuthorizationRequirement>().Single().AllowedRoles);
            Assert.Single(services.GetRequiredService<IOptions<ProtectedModuleOptions>>().Value.Items, module => module.Name == "Ralmevan.ReplacementTokens");
        }

        [Fact]
        public void AddReplacementTokens_takes_the_callers_policy_rules()
        {
            // The callback's RequireRole WebAdmins must replace the default rules, leaving a
            // single roles requirement.
            var services = new ServiceCollection().AddReplacementTokens(policy => policy.RequireRole("WebAdmins")).BuildServiceProvider();

            var policy = services.GetRequiredService<IOptions<AuthorizationOptions>>().Value.GetPolicy("ReplacementTokens");
            Assert.Equal(new[] { "WebAdmins" }, policy.Requirements.OfType<RolesAuthorizationRequirement>().Single().AllowedRoles);
        }
    }
}
