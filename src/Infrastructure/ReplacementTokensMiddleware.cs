/*
 * Buffers each public response in memory, then swaps every "[[key]]" in the text for the value of
 * the token stored under that key before writing the text back to the client. Requests whose path
 * contains "/episerver" skip the buffering and go straight to the rest of the pipeline. Tokens are
 * read from the store on every request through the static reader factory, not through dependency
 * injection. UseReplacementTokens adds the middleware. Only responses produced by components later
 * in the pipeline pass through it.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ralmevan.ReplacementTokens.Repositories.Factories;

namespace Ralmevan.ReplacementTokens.Infrastructure
{
    public class ReplacementTokensMiddleware
    {
        private readonly RequestDelegate _next;
        private static readonly string[] TextContentTypes = { "text/", "json", "xml", "javascript" };

        public ReplacementTokensMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            // The real client stream is kept so that it can be put back after buffering, whether
            // the pipeline succeeds or throws.
            var originalBodyStream = context.Response.Body;

            if (context.Request.Path.Value != null)
            {
                // The match is on a substring and ignores case, so any path containing
                // "/EPiServer", including paths below other segments, is passed through untouched.
                if (context.Request.Path.Value.Contains("/episerver", StringComparison.InvariantCultureIgnoreCase))
                {
                    await _next(context);
                    return;
                }
            }

            try
            {
                // Later components write into this memory stream, so the whole body is read back
                // as one string when it is text.
                using var responseBody = new MemoryStream();
                context.Response.Body = responseBody;

                await _next(context);

                responseBody.Seek(0, SeekOrigin.Begin);

                // Images, downloads and compressed bodies are sent on byte for byte, since decoding
                // them as text would corrupt them.
                var contentType = context.Response.ContentType;
                if (context.Response.Headers.ContentEncoding.Count > 0 || (contentType != null && !TextContentTypes.Any(type => contentType.Contains(type, StringComparison.OrdinalIgnoreCase))))
                {
                    context.Response.Body = originalBodyStream;
                    await responseBody.CopyToAsync(originalBodyStream);
                    return;
                }

                using var reader = new StreamReader(responseBody);

                var text = await reader.ReadToEndAsync();

                var tokens = DdsReaderFactory.Instance.GetAllItems<Data.Models.ReplacementTokenDdsModel>();
                if (tokens != null)
                {
                    foreach (var token in tokens)
                    {
                        if (text != null)
                        {
                            // Keys match without regard to case, and tokens are applied one after
                            // another. For example, with greeting = "Hello", both "[[greeting]]"
                            // and "[[Greeting]]" become "Hello". If a value contains another
                            // token's "[[key]]", a later pass in the loop can replace it as well.
                            text = text.Replace($"[[{token.Key}]]", token.Value, StringComparison.InvariantCultureIgnoreCase);
                        }
                    }
                }

                // The body must be pointed back at the client stream before writing, otherwise
                // WriteAsync would go into the memory buffer and the client would receive nothing.
                context.Response.Body = originalBodyStream;
                // The replaced text can differ in length from the buffered body, so a length set
                // by a later component (static files set one) no longer holds.
                context.Response.ContentLength = null;
                await context.Response.WriteAsync(text);
            }
            finally
            {
                // Restores the client stream even when the downstream pipeline throws, so that
                // error handlers do not write into a disposed buffer.
                context.Response.Body = originalBodyStream;
            }
        }
    }

    public static class ReplacementTokensMiddlewareExtensions
    {
        public static IApplicationBuilder UseReplacementTokens(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<ReplacementTokensMiddleware>();
        }
    }
}
