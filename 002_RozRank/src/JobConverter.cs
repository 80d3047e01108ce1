using System;
using System.Windows.Data;
using System.Globalization;

namespace RozRank
{
    /// <summary>
    /// Turns a Job value into its Korean display name for the combo boxes, the job column and the
    /// export.
    /// </summary>
    public sealed class JobConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-Job value yields null, so the cell stays blank rather than throwing.
            if (!(value is LibRoz.Job))
            {
                return null;
            }

            // The four AnyClass values and All are group filters, not real jobs; each suffix-2
            // value is the transcended form of the same base job.
            var job = (LibRoz.Job)value;
            switch (job)
            {
                case LibRoz.Job.AnyClass: return "전승 2차";
                case LibRoz.Job.AnyClass1: return "전승 1차";
                case LibRoz.Job.AnyClass2: return "비전승 2차";
                case LibRoz.Job.AnyClass3: return "비전승 1차";
                case LibRoz.Job.All: return "모든 직업";
                case LibRoz.Job.Novice: return "노비스";
                case LibRoz.Job.Swordman: return "소드맨";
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
                case LibRoz.Job.Novice2: return "노비스 하이";
                case LibRoz.Job.Swordman2: return "소드맨 하이";
                case LibRoz.Job.Magician2: return "매지션 하이";
                case LibRoz.Job.Archer2: return "아처 하이";
                case LibRoz.Job.Acolyte2: return "어콜라이트 하이";
                case LibRoz.Job.Merchant2: return "머첸트 하이";
                case LibRoz.Job.Thief2: return "씨프 하이";
                case LibRoz.Job.Knight2: return "로드나이트";
                case LibRoz.Job.Priest2: return "하이프리스트";
                case LibRoz.Job.Wizard2: return "하이위저드";
                case LibRoz.Job.Blacksmith2: return "화이트스미스";
                case LibRoz.Job.Hunter2: return "스나이퍼";
                case LibRoz.Job.Assassin2: return "어쌔신크로스";
                case LibRoz.Job.Crusader2: return "팔라딘";
                case LibRoz.Job.Monk2: return "챔피언";
                case LibRoz.Job.Sage2: return "프로페서";
                case LibRoz.Job.Rogue2: return "스토커";
                case LibRoz.Job.Alchemist2: return "크리에이터";
                case LibRoz.Job.Bard2: return "클로운";
                case LibRoz.Job.Dancer2: return "집시";
                // A Job with no case here shows as an empty cell and exports as an empty string.
                default: return null;
            }
        }

        /// <summary>
        /// Display only; a binding that writes back hits this exception.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
