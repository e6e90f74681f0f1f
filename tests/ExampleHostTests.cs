using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Ralmevan.ReplacementTokens.Data.Models;
using Ralmevan.ReplacementTokens.Repositories.Factories;
using Xunit;

namespace Ralmevan.ReplacementTokens.Tests
{
    /// <summary>
    /// Runs the example host as it starts, signed in through its stand-in sign-in.
    /// </summary>
    public class ExampleHostTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _factory;

        public ExampleHostTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            // Without this, tokens saved by the previous test would show up in page bodies and
            // break the Single checks.
            DdsReaderFactory.Instance.DeleteStore(typeof(ReplacementTokenDdsModel));
        }

        private async Task<HttpClient> SignInAsync(string role = "Administrators")
        {
            // Redirects are not followed, so the login's redirect to the admin page is never
            // fetched and the refused-access test can read redirect statuses. The client keeps the
            // sign-in cookie for later calls.
            var client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            await client.GetAsync($"/login?role={role}");
            return client;
        }

        /// <summary>
        /// Posts the fields as a form and reads the reply as JSON. With no fields the form is
        /// empty, as for DeleteAll.
        /// </summary>
        private static async Task<JsonElement> PostAsync(HttpClient client, string url, params (string Name, string Value)[] fields)
        {
            var response = await client.PostAsync(url, new FormUrlEncodedContent(fields.Select(field => KeyValuePair.Create(field.Name, field.Value))));
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }

        /// <summary>
        /// A StoreId of 0 creates a new token, and a stored token's StoreId edits that token.
        /// </summary>
        private static Task<JsonElement> SaveAsync(HttpClient client, long storeId, string key, string value) =>
            PostAsync(client, "/ReplacementTokens/Save", ("StoreId", storeId.ToString()), ("Key", key), ("Value", value));

        private static IList<ReplacementTokenDdsModel> StoredTokens() =>
            DdsReaderFactory.Instance.GetAllItems<ReplacementTokenDdsModel>();

        private static void AssertResult(JsonElement result, bool success, string message = null)
        {
            Assert.Equal(success, result.GetProperty("success").GetBoolean());
            // The message is checked only when the caller names one.
            if (message != null)
                Assert.Equal(message, result.GetProperty("message").GetString());
        }

        [Fact]
        public async Task Public_page_comes_back_whole_with_the_stored_tokens_replaced()
        {
            var client = await SignInAsync();
            // The value is much longer than [[siteName]], so the replaced page is longer than the
            // file on disk.
            await SaveAsync(client, 0, "siteName", "A site name much longer than its token");
            await SaveAsync(client, 0, "greeting", "Hi");

            // A new client with no cookie, because the public page needs no sign-in.
            var response = await _factory.CreateClient().GetAsync("/");
            var bytes = await response.Content.ReadAsByteArrayAsync();
            var body = System.Text.Encoding.UTF8.GetString(bytes);

            // A length sent with the page must be the replaced body's, or a browser cuts it short.
            Assert.True(response.Content.Headers.ContentLength is null || response.Content.Headers.ContentLength == bytes.Length);

            Assert.Contains("<title>A site name much longer than its token</title>", body);
            Assert.Contains("<p>Hi, visitor.", body);
            Assert.DoesNotContain("[[", body);
            // Ending on </html> shows the page was not cut off at the file's original length.
            Assert.EndsWith("</html>", body.TrimEnd());

            // An image passes through byte for byte, not as text.
            bytes = await _factory.CreateClient().GetByteArrayAsync("/pixel.png");
            // The length and the first four bytes must match the file as stored.
            Assert.Equal(69, bytes.Length);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, bytes[..4]);
        }

        [Fact]
        public async Task Episerver_paths_pass_untouched()
        {
            await SaveAsync(await SignInAsync(), 0, "siteName", "Site");

            // Even with siteName stored, a page under /episerver keeps its token text as written.
            Assert.Contains("[[siteName]]", await _factory.CreateClient().GetStringAsync("/episerver/index.html"));
        }

        [Fact]
        public async Task Admin_menu_lists_Tokens_linking_the_admin_screen()
        {
            // Fetched signed out, so the Tokens item must be available to a request with no user.
            var body = await _factory.CreateClient().GetStringAsync("/episerver/cms/admin");

            Assert.Contains("<a href=\"/ReplacementTokens/Index\">Tokens</a>", body);
        }

        [Fact]
        public async Task Admin_actions_are_refused_signed_out_or_in_another_role()
        {
            var signedOut = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            var response = await signedOut.GetAsync("/ReplacementTokens/Index");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            // The cookie handler sends a signed-out request to its LoginPath, /login.
            Assert.StartsWith("/login", response.Headers.Location.PathAndQuery);

            foreach (var role in new[] { "Editors", "CmsAdmin" })
            {
                // The host registers the default policy, which admits Administrators alone.
                response = await (await SignInAsync(role)).PostAsync("/ReplacementTokens/DeleteAll", null);
                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                // A signed-in user without the role is sent to the cookie handler's default
                // AccessDeniedPath.
                Assert.StartsWith("/Account/AccessDenied", response.Headers.Location.PathAndQuery);
            }
        }

        [Fact]
        public async Task Index_lists_the_saved_tokens()
        {
            var client = await SignInAsync();
            // The page must also load while the store is empty.
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/ReplacementTokens/Index")).StatusCode);

            await SaveAsync(client, 0, "siteName", "Site");
            await SaveAsync(client, 0, "greeting", "Hello");
            var body = await client.GetStringAsync("/ReplacementTokens/Index");

            Assert.Contains("<td>siteName</td>", body);
            Assert.Contains("<td>Hello</td>", body);
        }

        [Fact]
        public async Task Save_creates_a_token_and_edits_it_by_StoreId()
        {
            var client = await SignInAsync();
            AssertResult(await SaveAsync(client, 0, "greeting", "Hello"), true);
            var storeId = Assert.Single(StoredTokens()).Id.StoreId;

            // Editing by StoreId may change the key's case without tripping the duplicate check,
            // since the stored key belongs to this same token.
            AssertResult(await SaveAsync(client, storeId, "Greeting", "Hi"), true);

            var token = Assert.Single(StoredTokens());
            Assert.Equal(("Greeting", "Hi"), (token.Key, token.Value));
        }

        [Fact]
        public async Task Save_refuses_an_empty_key_an_empty_value_and_a_key_stored_under_another_StoreId()
        {
            var client = await SignInAsync();
            await SaveAsync(client, 0, "Name", "Site");

            AssertResult(await SaveAsync(client, 0, "", "Site"), false, "Key can't be empty");
            AssertResult(await SaveAsync(client, 0, "key", ""), false, "Value can't be empty");
            // NAME clashes with the stored Name, so keys are compared without regard to case.
            AssertResult(await SaveAsync(client, 0, "NAME", "Other"), false, "The Key is duplicated.");
            // None of the refused saves may change the stored token.
            Assert.Equal("Site", Assert.Single(StoredTokens()).Value);
        }

        [Fact]
        public async Task Delete_removes_one_token()
        {
            var client = await SignInAsync();
            await SaveAsync(client, 0, "siteName", "Site");
            await SaveAsync(client, 0, "greeting", "Hello");
            var storeId = StoredTokens().Single(token => token.Key == "siteName").Id.StoreId;

            // Delete takes the StoreId in a form field named id.
            AssertResult(await PostAsync(client, "/ReplacementTokens/Delete", ("id", storeId.ToString())), true);

            Assert.Equal("greeting", Assert.Single(StoredTokens()).Key);
        }

        [Fact]
        public async Task DeleteAll_empties_the_store()
        {
            var client = await SignInAsync();
            await SaveAsync(client, 0, "siteName", "Site");
            await SaveAsync(client, 0, "greeting", "Hello");

            AssertResult(await PostAsync(client, "/ReplacementTokens/DeleteAll"), true);

            Assert.Empty(StoredTokens());
        }
    }
}
