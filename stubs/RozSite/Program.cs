// Stand-in for the game site's character ranking (community/character/JsonResult.asp and
// HtmlResult.asp). It answers every query from the characters in characters.csv beside it, or in
// the file that --data names, and listens where --urls says.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.CreateBuilder(args).Build();

// Columns: server, name, guild (empty for none), job code, sex (2 = female), base level, job
// level, "MHp/Hp", "MSp/Sp".
var characters = File.ReadLines(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "characters.csv"))
    .Skip(1)
    .Select(line => line.Split(','))
    .Select(f => new Character(f[0], f[1], f[2], f[3], f[4], uint.Parse(f[5]), f[6], f[7], f[8]))
    .ToList();

// The characters of the asked server and jobs at or above minLevel, from the highest base level.
List<Character> Matching(IQueryCollection query)
{
    var minLevel = uint.Parse(query["minLevel"]);
    var jobCodes = query.ContainsKey("jobCode") ? query["jobCode"].ToString().Split(',') : null;
    return characters
        .Where(c => c.Server == query["gameServerNum"] && c.Level >= minLevel && (jobCodes == null || jobCodes.Contains(c.Job)))
        .OrderByDescending(c => c.Level)
        .ToList();
}

app.MapGet("/community/character/JsonResult.asp", (HttpRequest request) =>
    Results.Content($"[{{\"tot\": {Matching(request.Query).Count}}}]", "application/json"));

// Ten rows a page; a page past the end holds no character section.
app.MapGet("/community/character/HtmlResult.asp", (HttpRequest request) =>
{
    var page = int.Parse(request.Query["curPage"]);
    var html = new StringBuilder("<html><body>");
    foreach (var c in Matching(request.Query).Skip((page - 1) * 10).Take(10))
    {
        html.Append("<section class=\"character_info_wrap\">");
        html.Append($"<img class=\"img_character\" src=\"{request.Scheme}://{request.Host}/images/character/{c.Job}_{c.Sex}.png\">");
        html.Append($"<ul><li class=\"character_name\"><span>{c.Name}</span></li>");
        html.Append($"<li class=\"ability_point\"><ul><li><em><span>{c.Level}</span></em></li><li><em><span>{c.JobLevel}</span></em></li></ul>");
        html.Append($"<ul><li><span class=\"num\">{c.Hp}</span></li><li><span class=\"num\">{c.Sp}</span></li></ul></li></ul>");
        if (c.Guild != "")
        {
            html.Append($"<dl><dd class=\"guild_info\"><a>{c.Guild}</a></dd></dl>");
        }
        html.Append("</section>");
    }
    html.Append("</body></html>");
    return Results.Content(html.ToString(), "text/html; charset=utf-8");
});

app.Run();

record Character(string Server, string Name, string Guild, string Job, string Sex, uint Level, string JobLevel, string Hp, string Sp);
