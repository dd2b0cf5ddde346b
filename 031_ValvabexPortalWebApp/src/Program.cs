using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Negotiate;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Serialization;
using Valvabex.Portal.WebApp.Authentication;
using Valvabex.Portal.WebApp.Repositories;

namespace Valvabex.Portal.WebApp
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);

            // The file log keeps the levels of the Logging:LogLevel settings.
            builder.Logging.AddFile(Path.Combine(Path.GetFullPath(builder.Configuration["LogFolder"]), "ValvabexPortal-{Date}.log"),
                levelOverrides: builder.Configuration.GetSection("Logging:LogLevel").Get<Dictionary<string, LogLevel>>());

            // Newtonsoft.Json writes the DataTables of the DTOs as arrays of row objects, keyed by
            // the column names as the DTOs list them.
            builder.Services.AddControllers().AddNewtonsoftJson(options =>
                options.SerializerSettings.ContractResolver = new DefaultContractResolver());
            builder.Services.AddSingleton<PortalSettingsRepository>();
            builder.Services.AddSingleton(typeof(TemplateRepository<>));

            // Roles are Windows groups. In Development the header stand-in signs requests in.
            if (builder.Environment.IsDevelopment())
            {
                builder.Services.AddAuthentication(HeaderAuthenticationHandler.SchemeName)
                    .AddScheme<AuthenticationSchemeOptions, HeaderAuthenticationHandler>(HeaderAuthenticationHandler.SchemeName, null);
            }
            else
            {
                builder.Services.AddAuthentication(NegotiateDefaults.AuthenticationScheme).AddNegotiate();
            }
            builder.Services.AddAuthorization();

            var app = builder.Build();
            app.Use(ReportErrors);
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            app.Run();
        }

        /// <summary>
        /// A failed request answers with the exception's message: 400 for bad input (an
        /// ArgumentException, such as a template or sheet that doesn't fit, or a malformed ID or
        /// date), 404 for a missing file, 500 otherwise.
        /// </summary>
        static async Task ReportErrors(HttpContext context, Func<Task> next)
        {
            try
            {
                await next();
            }
            catch (Exception ex) when (!context.Response.HasStarted)
            {
                context.RequestServices.GetRequiredService<ILogger<Program>>().LogError(ex, "{Method} {Path} failed", context.Request.Method, context.Request.Path);
                context.Response.StatusCode = ex is FileNotFoundException ? StatusCodes.Status404NotFound
                    : ex is ArgumentException || ex is FormatException ? StatusCodes.Status400BadRequest
                    : StatusCodes.Status500InternalServerError;
                context.Response.ContentType = "text/plain";
                await context.Response.WriteAsync(ex.Message);
            }
        }
    }
}
