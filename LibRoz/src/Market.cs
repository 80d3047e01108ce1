/*
 * Empty sealed class with a parameterless constructor and no state.
 */
using System.Net.Http;
using HtmlAgilityPack;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LibRoz
{
    public sealed class Market
    {
        public Market()
        {
        }
    }
}
