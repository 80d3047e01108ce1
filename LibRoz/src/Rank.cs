/*
 * Fetches a character ranking for one server and job from a web service, page by page, and exposes
 * it as a lazily fetched sequence of RankItem values. CreateUri builds each request address. It
 * picks either the JSON count endpoint or the HTML listing endpoint, and it expands job categories
 * into lists of codes. On the first page, GetNextPage asks for a count and picks a minimum level
 * that keeps the result near the cap. Each call then downloads one HTML page and parses it into
 * pageRank. GetEnumerator keeps calling GetNextPage until it returns false and yields each parsed
 * page in sorted order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using HtmlAgilityPack;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LibRoz
{
    /// <summary>
    /// One parsed character row; Job holds the base job with the baby offset removed, and Baby
    /// records whether that offset was present.
    /// </summary>
    public struct RankItem
    {
        public string Name { get; set; }
        public string Guild { get; set; }
        public Job Job { get; set; }
        public bool Baby { get; set; }
        public bool Female { get; set; }
        public uint BLv { get; set; }
        public uint JLv { get; set; }
        public uint MHp { get; set; }
        public uint MSp { get; set; }
        public uint Hp { get; set; }
        public uint Sp { get; set; }
    }

    /// <summary>
    /// Paging state lives in instance fields that every enumerator taken from this object shares;
    /// nextPage is never reset to 1.
    /// </summary>
    public sealed class Rank : IEnumerable<RankItem>
    {
        /// <summary>
        /// When the unfiltered count exceeds this, GetNextPage narrows every listing request with a
        /// minimum level.
        /// </summary>
        const uint maxCount = 1000;

        public Server Server { get; private set; }
        public Job Job { get; private set; }
        public bool Baby { get; private set; }

        /// <summary>
        /// isCount picks the JSON count endpoint, otherwise the HTML listing; characterName is
        /// fixed to an underscore, and Job.All adds no jobCode parameter at all.
        /// </summary>
        static Uri CreateUri(Server server, Job job, bool baby, bool isCount, uint minLevel, uint page)
        {
            var uriString = new StringBuilder("http://roz.gnjoy.com/community/character/");
            uriString.Append(isCount ? "JsonResult.asp?" : "HtmlResult.asp?");
            uriString.Append(string.Format("gameServerNum={0}&characterName=_", (int)server));
            uriString.Append(string.Format("&minLevel={0}&curPage={1}", minLevel, page));
            if(job != Job.All)
            {
                uriString.Append("&jobCode=");
                // Categories expand to comma-separated codes; for babies each base code gets the
                // Baby offset, so Swordsman 1 becomes 4024.
                if(job == Job.AllFirst)
                {
                    uriString.Append(string.Format("{0},", 1 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 2 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 3 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 4 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 5 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 6 + (baby ? (int)Job.Baby : 0)));
                    // Ninja is 25, but a baby Ninja is sent as 4222 rather than 25 plus the
                    // offset.
                    uriString.Append(string.Format("{0}", baby ? 4222 : 25));
                }
                else if(job == Job.AllSecond)
                {
                    uriString.Append(string.Format("{0},", 7 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 8 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 9 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 10 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 11 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 12 + (baby ? (int)Job.Baby : 0)));
                    // Code 13 is skipped, so TaeKwonKid is not part of this category.
                    uriString.Append(string.Format("{0},", 14 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 15 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 16 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 17 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 18 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0},", 19 + (baby ? (int)Job.Baby : 0)));
                    uriString.Append(string.Format("{0}", 20 + (baby ? (int)Job.Baby : 0)));
                }
                else if(job == Job.AllFirstTranscendent)
                {
                    // Transcendent lists use fixed codes and ignore the baby flag.
                    uriString.Append(string.Format("{0},", 4002));
                    uriString.Append(string.Format("{0},", 4003));
                    uriString.Append(string.Format("{0},", 4004));
                    uriString.Append(string.Format("{0},", 4005));
                    uriString.Append(string.Format("{0},", 4006));
                    uriString.Append(string.Format("{0}", 4007));
                }
                else if(job == Job.AllSecondTranscendent)
                {
                    uriString.Append(string.Format("{0},", 4008));
                    uriString.Append(string.Format("{0},", 4009));
                    uriString.Append(string.Format("{0},", 4010));
                    uriString.Append(string.Format("{0},", 4011));
                    uriString.Append(string.Format("{0},", 4012));
                    uriString.Append(string.Format("{0},", 4013));
                    // 4014 is not listed, so TaekwonMaster is left out of this category.
                    uriString.Append(string.Format("{0},", 4015));
                    uriString.Append(string.Format("{0},", 4016));
                    uriString.Append(string.Format("{0},", 4017));
                    uriString.Append(string.Format("{0},", 4018));
                    uriString.Append(string.Format("{0},", 4019));
                    uriString.Append(string.Format("{0},", 4020));
                    uriString.Append(string.Format("{0}", 4021));
                }
                else if(job == Job.Ninja & baby)
                {
                    // The same special code that the AllFirst list uses for a baby Ninja.
                    uriString.Append(4222);
                }
                else
                {
                    // A single job is its own code, plus the offset when baby; Knight with baby
                    // gives 7 + 4023 = 4030.
                    uriString.Append(string.Format("{0}", (int)job + (baby ? (int)Job.Baby : 0)));
                }
            }
            return new Uri(uriString.ToString());
        }

        /// <summary>
        /// Page number that the next GetNextPage call requests; the value 1 also triggers the level
        /// search.
        /// </summary>
        uint nextPage;
        /// <summary>
        /// Count from the JSON endpoint; each level-search probe overwrites it.
        /// </summary>
        uint totalCount;
        /// <summary>
        /// Minimum level sent with every listing request; it is set on the first page and reused
        /// for all later pages.
        /// </summary>
        uint minLevel;

        /// <summary>
        /// Sorted items of the most recently fetched page, which GetEnumerator reads after each
        /// successful GetNextPage.
        /// </summary>
        IEnumerable<RankItem> pageRank;

        public Rank(Server server, Job job, bool baby)
        {
            Server = server;
            Job = job;
            Baby = baby;
            totalCount = 0;
            minLevel = 1;
            nextPage = 1;
        }

        /// <summary>
        /// Parses one page into pageRank. It returns false when the listing request fails or the
        /// page has no character sections, and that ends enumeration. All requests block on Result.
        /// </summary>
        bool GetNextPage()
        {
            using (var client = new HttpClient())
            {
                // timeout: 3min
                client.Timeout = TimeSpan.FromMinutes(3);

                // levels sorted
                if (nextPage == 1)
                {
                    // Count query with no level filter; if it fails, totalCount keeps its previous
                    // value and the level search is skipped.
                    var response = client.GetAsync(CreateUri(Server, Job, Baby, true, 0, 1)).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResult = response.Content.ReadAsStringAsync().Result;
                        // The JSON response is an array whose first element carries the total
                        // under tot.
                        totalCount = JToken.Parse(jsonResult)[0].Value<uint>("tot");
                    }

                    // more than 1000
                    if (totalCount > maxCount)
                    {
                        // Over the cap, the level search starts at 99 and lowers the minimum by 2
                        // until at least maxCount characters qualify or it reaches 1. For example,
                        // it tries 97, then 95, and so on.
                        totalCount = 0;

                        // adaptive test
                        minLevel = 99;
                        do
                        {
                            minLevel -= 2;
                            response = client.GetAsync(CreateUri(Server, Job, Baby, true, minLevel, 1)).Result;
                            if (response.IsSuccessStatusCode)
                            {
                                var jsonResult = response.Content.ReadAsStringAsync().Result;
                                totalCount = JToken.Parse(jsonResult)[0].Value<uint>("tot");
                            }
                            else
                            {
                                // A failed probe falls back to level 1 and stops searching.
                                minLevel = 1;
                                break;
                            }
                        } while (totalCount < maxCount && minLevel > 1);
                    }
                    else
                    {
                        // At or under the cap, no level filter is needed.
                        minLevel = 0; // first level
                    }
                }

                // Every page, including the first, uses the minLevel chosen above.
                var htmlResponse = client.GetAsync(CreateUri(Server, Job, Baby, false, minLevel, nextPage)).Result;
                if (htmlResponse.IsSuccessStatusCode)
                {
                    var htmlResult = htmlResponse.Content.ReadAsStringAsync().Result;

                    var document = new HtmlDocument();
                    document.LoadHtml(htmlResult);

                    var characterInfoWraps = document.DocumentNode.SelectNodes("//section[@class='character_info_wrap']");
                    // SelectNodes returns null when nothing matches, and this marks the end of the
                    // listing.
                    if (characterInfoWraps == null)
                    {
                        return false;
                    }

                    var rank = new List<RankItem>(characterInfoWraps.Count);

                    foreach (var wrap in characterInfoWraps)
                    {
                        var charImgNode = wrap.SelectSingleNode("img[@class='img_character']");
                        var charImgUri = new Uri(charImgNode.GetAttributeValue("src", null));
                        // The image file name carries the job code and sex, split on underscores
                        // and dots; a name like 4030_2.png yields the parts 4030, 2 and png.
                        var fileNameParts = charImgUri.Segments.Last().Split('_', '.');

                        var hpLi = wrap.SelectSingleNode("ul/li[@class='ability_point']/ul[2]/li[1]/span[@class='num']");
                        // The HP text holds two numbers separated by a slash; the first goes to
                        // MHp and the second to Hp, and SP is handled the same way.
                        var hps = hpLi.InnerText.Split('/');

                        var spLi = wrap.SelectSingleNode("ul/li[@class='ability_point']/ul[2]/li[2]/span[@class='num']");
                        var sps = spLi.InnerText.Split('/');

                        // A missing node or non-numeric text throws here or below instead of
                        // skipping the character.
                        var jobCode = uint.Parse(fileNameParts[0]);
                        // Guild is the only optional field, and ?. leaves it null without a guild
                        // link. Codes from Baby to 4043 lose the offset, so 4030 becomes Knight
                        // with Baby true; 4222 becomes Ninja with Baby true.
                        rank.Add(new RankItem
                        {
                            Name = wrap.SelectSingleNode("ul/li[@class='character_name']/span").InnerText,
                            Guild = wrap.SelectSingleNode(".//dd[@class='guild_info']/a")?.InnerText,
                            Job = (Job)(jobCode >= (uint)Job.Baby && jobCode <= 4043 ? jobCode - (uint)Job.Baby : jobCode == 4222 ? 25 : jobCode),
                            Baby = jobCode >= (uint)Job.Baby && jobCode <= 4043 || jobCode == 4222,
                            Female = string.Equals(fileNameParts[1], "2"),
                            BLv = uint.Parse(wrap.SelectSingleNode("ul/li[@class='ability_point']/ul[1]/li[1]/em/span").InnerText),
                            JLv = uint.Parse(wrap.SelectSingleNode("ul/li[@class='ability_point']/ul[1]/li[2]/em/span").InnerText),
                            MHp = uint.Parse(hps[0]),
                            MSp = uint.Parse(sps[0]),
                            Hp = uint.Parse(hps[1]),
                            Sp = uint.Parse(sps[1]),
                        });
                    }

                    // Orders the items by BLv descending, then MHp descending, then Name
                    // ascending; the sort applies within one page, not across pages.
                    pageRank = rank.OrderByDescending(item => item.BLv).ThenByDescending(item => item.MHp).ThenBy(item => item.Name);

                    // Advanced only after a successful parse, so a failed request leaves the page
                    // number unchanged.
                    ++nextPage;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each GetNextPage call replaces pageRank before the loop reads it, so a network request
        /// happens only when the caller moves past the end of a page.
        /// </summary>
        public IEnumerator<RankItem> GetEnumerator()
        {
            while (GetNextPage())
            {
                foreach (var item in pageRank)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Non-generic form required by IEnumerable; it delegates to the generic enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
