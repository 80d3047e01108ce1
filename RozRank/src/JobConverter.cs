/*
 * One-way WPF converter that gives each LibRoz.Job value its Korean display name. Group filters
 * and real jobs are handled alike. Anything that is not a Job, or a Job without a case below,
 * yields null, so the bound element shows nothing. Converting back is unsupported.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace RozRank
{
    public sealed class JobConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test also rejects null, so a missing value returns null rather than
            // throwing on the cast below.
            if (!(value is LibRoz.Job))
            {
                return null;
            }

            // The four All* group values and All are filters, not real jobs; each value from
            // NoviceHigh on is the transcended form of a base job.
            var job = (LibRoz.Job)value;
            // Each case returns at once, so the order of cases carries no meaning. A Job added to
            // the enum needs its own case here, or it displays blank.
            switch (job)
            {
                case LibRoz.Job.AllSecondTranscendent: return "전승 2차";
                case LibRoz.Job.AllFirstTranscendent: return "전승 1차";
                case LibRoz.Job.AllSecond: return "비전승 2차";
                case LibRoz.Job.AllFirst: return "비전승 1차";
                case LibRoz.Job.All: return "모든 직업";
                case LibRoz.Job.Novice: return "노비스";
                case LibRoz.Job.Swordsman: return "소드맨";
                case LibRoz.Job.Magician: return "매지션";
                case LibRoz.Job.Archer: return "아처";
                case LibRoz.Job.Acolyte: return "어콜라이트";
                case LibRoz.Job.Merchant: return "머첸트";
                case LibRoz.Job.Thief: return "씨프";
                case LibRoz.Job.Knight: return "나이트";
                case LibRoz.Job.Priest: return "프리스트";
                case LibRoz.Job.Wizard: return "위저드";
                case LibRoz.Job.Blacksmith: return "블랙스미스";
                case LibRoz.Job.Hunter: return "헌터";
                case LibRoz.Job.Assassin: return "어쌔신";
                case LibRoz.Job.Crusader: return "크루세이더";
                case LibRoz.Job.Monk: return "몽크";
                case LibRoz.Job.Sage: return "세이지";
                case LibRoz.Job.Rogue: return "로그";
                case LibRoz.Job.Alchemist: return "알케미스트";
                case LibRoz.Job.Bard: return "바드";
                case LibRoz.Job.Dancer: return "댄서";
                case LibRoz.Job.Ninja: return "닌자";
                case LibRoz.Job.NoviceHigh: return "노비스 하이";
                case LibRoz.Job.SwordsmanHigh: return "소드맨 하이";
                case LibRoz.Job.MagicianHigh: return "매지션 하이";
                case LibRoz.Job.ArcherHigh: return "아처 하이";
                case LibRoz.Job.AcolyteHigh: return "어콜라이트 하이";
                case LibRoz.Job.MerchantHigh: return "머첸트 하이";
                case LibRoz.Job.ThiefHigh: return "씨프 하이";
                case LibRoz.Job.LordKnight: return "로드나이트";
                case LibRoz.Job.HighPriest: return "하이프리스트";
                case LibRoz.Job.HighWizard: return "하이위저드";
                case LibRoz.Job.Whitesmith: return "화이트스미스";
                case LibRoz.Job.Sniper: return "스나이퍼";
                case LibRoz.Job.AssassinCross: return "어쌔신크로스";
                case LibRoz.Job.Paladin: return "팔라딘";
                case LibRoz.Job.Champion: return "챔피언";
                case LibRoz.Job.Professor: return "프로페서";
                case LibRoz.Job.Stalker: return "스토커";
                case LibRoz.Job.Creator: return "크리에이터";
                case LibRoz.Job.Minstrel: return "클로운";
                case LibRoz.Job.Gypsy: return "집시";
                // Catches enum members not listed above, including any integer cast to Job.
                default: return null;
            }
        }

        /// <summary>
        /// This throws, so every binding that uses this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
