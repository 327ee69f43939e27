// Stand-in for the FENNEDOR cloud API: a small program that serves the routes FennedorClient calls,
// keeping its data in memory. Start: FennedorServer --urls http://127.0.0.1:5090 [--Data data.json]
// where the data file holds organizations (members, master keys, trusted domains) and product versions.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using ServiceStack;

namespace FennedorServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var dataFile = builder.Configuration.GetValue<string>("Data");
            Store.Current.Load(string.IsNullOrEmpty(dataFile) ? null : File.ReadAllText(dataFile).FromJson<ServerData>());

            var app = builder.Build();
            app.UseServiceStack(new AppHost());
            app.Run();
        }
    }
}
