using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace LibRoz.Tests
{
    /// <summary>
    /// Rank reaches the stand-in site through HttpClient.DefaultProxy, which each test sets; the
    /// tests of one class run one after another.
    /// </summary>
    public sealed class RankTests : IClassFixture<RozSite>
    {
        public RankTests(RozSite site)
        {
            HttpClient.DefaultProxy = site.Proxy;
        }

        [Fact]
        public void EnumeratesEveryRowOfAServerAndJobAcrossPages()
        {
            var items = new Rank(Server.Mjolnir, Job.Knight, false).ToList();

            // Twelve knights on two pages; Dalia and Cedric share level 97, so the higher max HP
            // goes first.
            Assert.Equal(new[] { "Aria", "Borin", "Dalia", "Cedric", "Eamon", "Freya", "Gareth", "Hilde", "Ivar", "Jora", "Kael", "Lunet" },
                items.Select(item => item.Name));
            Assert.All(items, item => Assert.Equal((Job.Knight, false), (item.Job, item.Baby)));

            var aria = items[0];
            Assert.Equal(("Valkyrie", true, 99u, 70u), (aria.Guild, aria.Female, aria.BLv, aria.JLv));
            Assert.Equal((15200u, 14800u, 820u, 640u), (aria.MHp, aria.Hp, aria.MSp, aria.Sp));
            var cedric = items[3];
            Assert.Equal((null, false, 97u, 68u), (cedric.Guild, cedric.Female, cedric.BLv, cedric.JLv));
            Assert.Equal((13800u, 13100u, 760u, 500u), (cedric.MHp, cedric.Hp, cedric.MSp, cedric.Sp));
            Assert.Equal("바람", items[11].Guild);
        }

        [Fact]
        public void GroupFilterReturnsExactlyItsClasses()
        {
            var items = new Rank(Server.Mjolnir, Job.AllFirst, true).ToList();

            // Baby first classes only: not the baby knight or novice, nor the grown swordsman or
            // ninja.
            Assert.Equal(new[] { ("Sora", Job.Ninja), ("Pip", Job.Swordsman), ("Nell", Job.Merchant) },
                items.Select(item => (item.Name, item.Job)));
            Assert.All(items, item => Assert.True(item.Baby));
        }

        [Fact]
        public void BabyCodesMapBackToTheirClass()
        {
            var knight = Assert.Single(new Rank(Server.Mjolnir, Job.Knight, true));
            Assert.Equal(("Mika", Job.Knight, true), (knight.Name, knight.Job, knight.Baby));

            var ninja = Assert.Single(new Rank(Server.Brynhild, Job.Ninja, true));
            Assert.Equal(("Hana", Job.Ninja, true), (ninja.Name, ninja.Job, ninja.Baby));
        }

        [Fact]
        public void CountOverAThousandRaisesTheMinimumLevel()
        {
            // 1110 knights: at 97 and up only 500 count, at 95 and up 1010, so the level-40 ones
            // are left out.
            var data = Path.GetTempFileName();
            File.WriteAllLines(data, new[] { "header" }
                .Concat(Enumerable.Range(0, 1110).Select(i => $"0,K{i},,7,1,{(i < 500 ? 98 : i < 1010 ? 96 : 40)},50,1/1,1/1")));
            try
            {
                using (var site = new RozSite(data))
                {
                    HttpClient.DefaultProxy = site.Proxy;
                    var items = new Rank(Server.Mjolnir, Job.Knight, false).ToList();

                    Assert.Equal(1010, items.Count);
                    Assert.All(items, item => Assert.True(item.BLv >= 95));
                }
            }
            finally
            {
                File.Delete(data);
            }
        }

        [Fact]
        public void UnreachableSiteThrows()
        {
            HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{RozSite.FreePort()}");

            var error = Assert.Throws<AggregateException>(() => new Rank(Server.Mjolnir, Job.Knight, false).ToList());
            Assert.IsType<HttpRequestException>(error.InnerException);
        }
    }
}
