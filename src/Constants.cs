/*
 * Holds the package's module name and authorization policy name as shared compile-time strings.
 */
namespace Ralmevan.ReplacementTokens
{
    /// <summary>
    /// Constants for Replacement Tokens package
    /// </summary>
    public static class Constants
    {
        public const string AuthorizationPolicyName = "ReplacementTokens";
        public const string ModuleName = "Ralmevan.ReplacementTokens";
    }
}
