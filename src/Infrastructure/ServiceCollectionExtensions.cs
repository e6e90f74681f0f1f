/*
 * Registers the package's services: a scoped IDdsReader, an authorization policy named
 * "ReplacementTokens", and a protected shell module entry. The overload without a parameter
 * supplies a policy that requires the Administrators role, and the other overload lets the host
 * pass its own policy rules.
 */
using EPiServer.Shell.Modules;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using Ralmevan.ReplacementTokens.Repositories.Readers;

namespace Ralmevan.ReplacementTokens.Infrastructure
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// This default rule is used only by the overload that takes no parameter.
        /// </summary>
        private static readonly Action<AuthorizationPolicyBuilder> DefaultAuthorizationPolicyConfig =
         p => p.RequireRole("Administrators");

        public static IServiceCollection AddReplacementTokens(this IServiceCollection services)
        {
            return services.AddReplacementTokens(DefaultAuthorizationPolicyConfig);
        }

        public static IServiceCollection AddReplacementTokens(this IServiceCollection services, Action<AuthorizationPolicyBuilder> policyConfig)
        {
            return services
                .AddScoped<IDdsReader, DdsReader>()
                .AddAuthorization(options =>
                {
                    options.AddPolicy(Constants.AuthorizationPolicyName, policyConfig);
                })
                .Configure<ProtectedModuleOptions>(options =>
                {
                    // The check means that calling AddReplacementTokens more than once, or a host
                    // that already lists the module, leaves a single module entry, matched without
                    // regard to case.
                    if (!options.Items.Any(module => module.Name.Equals(Constants.ModuleName, StringComparison.OrdinalIgnoreCase)))
                    {
                        options.Items.Add(new ModuleDetails { Name = Constants.ModuleName });
                    }
                });
        }

    }
}
