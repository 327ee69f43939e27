/*
 * Registers static-file serving from a local directory under a URL prefix, either as a single-page
 * application with an index.html fallback or as plain static files. Relative directories are
 * resolved against the binary directory by AppService. In the single-page variant, one
 * StaticFileOptions instance is shared by file serving and the fallback page, so both get the same
 * provider and cache headers.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;

namespace Solterix.NetCore;

public static class ApplicationBuilderExtensions
{
    /// <param name="app">The <see cref="IApplicationBuilder"/> to add the middleware to.</param>
    /// <param name="physicalPath">The directory on the local file system to serve.</param>
    /// <param name="requestPath">The URL base path to serve from.</param>
    public static void AddQuasarApplication(this IApplicationBuilder app, string physicalPath, string requestPath = "")
    {
        // Files with unrecognized extensions are still served rather than rejected with 404.
        var staticFileOptions = new StaticFileOptions()
        {
            ServeUnknownFileTypes = true,
            RequestPath = new PathString(requestPath),
            FileProvider = new PhysicalFileProvider(AppService.ResolveAbsolutePath(physicalPath)),
            OnPrepareResponse = ctx =>
            {
                PathString path = ctx.Context.Request.Path;
                // StartsWithSegments matches whole segments: with requestPath "/app",
                // "/app/js/main.js" gets a one-year public cache, while "/app/jsx/a.js" does not.
                if (path.StartsWithSegments(requestPath + "/css") ||
                    path.StartsWithSegments(requestPath + "/fonts") ||
                    path.StartsWithSegments(requestPath + "/js"))
                {
                    ctx.Context.Response.GetTypedHeaders().CacheControl = new Microsoft.Net.Http.Headers.CacheControlHeaderValue()
                    {
                        Public = true,
                        MaxAge = TimeSpan.FromDays(365)
                    };
                }
                else
                {
                    // All other files, including index.html, get max-age zero, so clients treat
                    // their copy as stale at once and fetch fresh markup that references current
                    // assets.
                    ctx.Context.Response.GetTypedHeaders().CacheControl = new Microsoft.Net.Http.Headers.CacheControlHeaderValue()
                    {
                        Public = true,
                        MaxAge = TimeSpan.Zero
                    };
                }
            }
        };

        app.Map(new PathString(requestPath), spaApp =>
        {
            app.UseSpaStaticFiles(staticFileOptions);
            spaApp.UseSpa(configuration =>
            {
                // Requests under the prefix that match no file are served this page, for example
                // "/app/index.html" for requestPath "/app", so client-side routes still load the
                // application.
                configuration.Options.DefaultPage = requestPath + "/index.html";
                // The fallback page reuses the same options, so it is read from the same directory
                // and gets the zero max-age.
                configuration.Options.DefaultPageStaticFileOptions = staticFileOptions;
            });
        });
    }

    /// <param name="app">The <see cref="IApplicationBuilder"/> to add the middleware to.</param>
    /// <param name="physicalPath">The directory on the local file system to serve.</param>
    /// <param name="requestPath">The URL base path to serve from.</param>
    public static void AddStaticFiles(this IApplicationBuilder app, string physicalPath, string requestPath)
    {
        var staticFileOptions = new StaticFileOptions()
        {
            ServeUnknownFileTypes = true,
            RequestPath = new PathString(requestPath),
            FileProvider = new PhysicalFileProvider(AppService.ResolveAbsolutePath(physicalPath)),
            OnPrepareResponse = ctx =>
            {
                // Every file gets public caching with max-age zero, so browsers revalidate instead
                // of reusing stale copies.
                ctx.Context.Response.GetTypedHeaders().CacheControl = new Microsoft.Net.Http.Headers.CacheControlHeaderValue()
                {
                    Public = true,
                    MaxAge = TimeSpan.Zero
                };
            }
        };
        
        app.UseStaticFiles(staticFileOptions);
    }
}
