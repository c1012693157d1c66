// Stand-in for the data portal web service: one token, a parts catalogue, a basket in memory.
namespace Portal
{
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Http;

    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    internal class Program
    {
        private static void Main(string[] args)
        {
            WebApplication app = WebApplication.CreateBuilder(args).Build();
            string token = app.Configuration["token"];
            string[] lines = File.ReadAllLines(app.Configuration["parts"]);
            Dictionary<string, string> rows = lines.Skip(1).ToDictionary(row => row.Split(';')[0]);
            ConcurrentDictionary<string, bool> basket = new ConcurrentDictionary<string, bool>();

            app.Use(async (context, next) =>
            {
                if (context.Request.Headers.Authorization != "Bearer " + token)
                    context.Response.StatusCode = 401;
                else
                    await next();
            });
            app.MapGet("/parts/{part}/csv", (string part) => rows.ContainsKey(part) ? Results.Text(lines[0] + "\n" + rows[part] + "\n") : Results.NotFound());
            app.MapGet("/parts/{part}/dxf", (string part) => rows.ContainsKey(part) ? Results.Text(Dxf(rows[part])) : Results.NotFound());
            app.MapPost("/basket/{part}", (string part) =>
            {
                if (!rows.ContainsKey(part))
                    return Results.NotFound();
                basket[part] = true;
                return Results.Ok();
            });
            app.MapDelete("/basket/{part}", (string part) => basket.TryRemove(part, out _) ? Results.Ok() : Results.NotFound());
            app.Run();
        }

        // The part's outline, a rectangle of width x height, as four LINE entities.
        private static string Dxf(string row)
        {
            string[] cells = row.Split(';');
            string[] x = { "0", cells[3], cells[3], "0" }, y = { "0", "0", cells[4], cells[4] };
            string dxf = "0\nSECTION\n2\nENTITIES\n";
            for (int i = 0; i < 4; ++i)
                dxf += "0\nLINE\n8\n0\n10\n" + x[i] + "\n20\n" + y[i] + "\n11\n" + x[(i + 1) % 4] + "\n21\n" + y[(i + 1) % 4] + "\n";
            return dxf + "0\nENDSEC\n0\nEOF\n";
        }
    }
}
