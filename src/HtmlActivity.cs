/*
 * Reads one activity entry's HTML with regular expressions. GetActivityType classifies the entry
 * by matching fixed Japanese and English sentence fragments, and for friend entries it calls
 * GetEnemy to decide which side acted. The other methods pull single values from the same HTML:
 * the level after a level-up, the first kanojo link, the first user link that is not our own
 * kareshi, and a relative "N units ago" time turned into an absolute time plus a coarseness grade.
 * Every method reads the HTML and kareshi ID given to the constructor and changes no state.
 */
using System;
using System.Text.RegularExpressions;

namespace BaKaAlbum
{
    class HtmlActivity  // ＨＴＭＬのアクティビティクラス
    {
        /*********************************************
         *  メンバ変数
         *********************************************/
        private string              m_sHTML;                // スキャンしたページのＨＴＭＬ
        /// <summary>
        /// GetEnemy skips user links with this ID, so it must match the ID of the kareshi whose
        /// page was scanned.
        /// </summary>
        public  int                 m_nMyKareshiID;         // 自分の彼氏の番号

        /*********************************************
         *  コンストラクタ
         *********************************************/
        public HtmlActivity(string sHTML, int nKareshiID)
        {
            m_sHTML             = sHTML;
            m_nMyKareshiID      = nKareshiID;
        }

        // Activity Type
        public eActivity GetActivityType()
        {
            // Checks run in a fixed order and the first match wins, so an entry matching several
            // fragments gets the earliest type below; each type is tried in Japanese first, then
            // in English.
            string sPattern     = "";

            // ALL LANGUAGE
            // 書く群
            sPattern            = "</A> にアプローチしました。</SPAN><BR><SPAN>"; Regex regexDamage              = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches            = regexDamage.Matches(m_sHTML);
            // Approach entries are always reported as the U kind, with no check of who approached.
            if (oMatches.Count > 0)     return eActivity.eActivity_U_Damage;

            sPattern            = "</A> approached <A href="; regexDamage                   = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexDamage.Matches(m_sHTML);
            if (oMatches.Count > 0)     return eActivity.eActivity_U_Damage;
            //
            sPattern            = "</A> を友達リストに追加しました。</SPAN><BR><SPAN>"; Regex regexFriend               = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexFriend.Matches(m_sHTML);
            // A friend entry counts as U_Friend when the HTML links to some user other than our
            // kareshi, and as I_Friend when every user link is our own or there is none.
            if (oMatches.Count > 0) {
                int nEnemyID    = 0;
                string sEnemyName = "";
                if (GetEnemy(ref nEnemyID, ref sEnemyName) == false) return eActivity.eActivity_I_Friend;
                return eActivity.eActivity_U_Friend;
            }

            sPattern            = "</A> added <A href=";        regexFriend                 = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexFriend.Matches(m_sHTML);
            if (oMatches.Count > 0) {
                int nEnemyID    = 0;
                string sEnemyName = "";
                if (GetEnemy(ref nEnemyID, ref sEnemyName) == false) return eActivity.eActivity_I_Friend;
                return eActivity.eActivity_U_Friend;
            }

            sPattern            = "</A> から奪いました。</SPAN><BR><SPAN>"; Regex regexNtr                = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexNtr.Matches(m_sHTML);
            // The "stole" wording maps to I_Ntr, while "was stolen by" below maps to U_Ntr.
            if (oMatches.Count > 0)     return eActivity.eActivity_I_Ntr;

            sPattern            = "</A> stole <A href=";        regexNtr                    = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexNtr.Matches(m_sHTML);
            if (oMatches.Count > 0)     return eActivity.eActivity_I_Ntr;

            //
            sPattern            = "</A> に奪われました。</SPAN><BR><SPAN>"; Regex regexShitNtr             = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexShitNtr.Matches(m_sHTML);
            if (oMatches.Count > 0)     return eActivity.eActivity_U_Ntr;

            sPattern            = "</a> was stolen by <a href="; regexShitNtr               = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexShitNtr.Matches(m_sHTML);
            if (oMatches.Count > 0)     return eActivity.eActivity_U_Ntr;

            //
            sPattern            = "は、レベル \"([0-9].*?)\" になりました。</SPAN><BR><SPAN>"; Regex regexLvup               = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexLvup.Matches(m_sHTML);
            if (oMatches.Count > 0)     return eActivity.eActivity_I_LvUp;

            sPattern            = "</A> became Lev.\"([0-9].*?)\"."; regexLvup              = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexLvup.Matches(m_sHTML);
            if (oMatches.Count > 0)     return eActivity.eActivity_I_LvUp;

            // 生成群
            sPattern            = "で生成されました。</SPAN><BR><SPAN>"; Regex regexCreate              = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexCreate.Matches(m_sHTML);
            // Generated entries are tried last, so an entry that also contains any earlier
            // fragment is classified by that one.
            if (oMatches.Count > 0)     return eActivity.eActivity_I_Create;

            sPattern            = "</a> was generated from "; regexCreate                   = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            oMatches            = regexCreate.Matches(m_sHTML);
            if (oMatches.Count > 0)     return eActivity.eActivity_I_Create;


            // Any HTML with none of the fragments, including an empty string, is reported as
            // unknown.
            return eActivity.eActivity_Unknown;
        }

        // レベルを取得する( Lvup用)
        public int GetLevel()
        {
            int nLevel          = 0;

            string sPattern     = "";
            // Matches either wording before the quoted number, e.g. became Lev."12" yields 12.
            sPattern            += "(?:レベル |became Lev\\.)\"(" + "[0-9]*?" + ")\"";

            Regex regex         = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            // Returns 0 both when no level text is found and when the digits cannot be parsed.
            if (oMatches.Count == 0) return nLevel;

            int.TryParse(oMatches[0].Groups[1].Value, out nLevel);
            return nLevel;
        }

        // 彼女のＩＤ、名前を取得する
        public bool GetKanojo(ref int nKanojoID, ref string sKanojoName)
        {
            string sPattern     = "";
            // Group 1 is the ID, group 2 the path part after it and group 3 the link text used as
            // the name; only the first kanojo link counts.
            sPattern            += "<A href=\"/kanojo/" + "([0-9^/]*?)" + "/" + "([^\"]*?)" + "\">" + "([^<]*?)" + "</A>";

            Regex regex         = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            if (oMatches.Count == 0) return false;

            // If the ID text does not parse, TryParse writes 0 into nKanojoID while the method
            // still returns true.
            int.TryParse(oMatches[0].Groups[1].Value, out nKanojoID);
            sKanojoName         = oMatches[0].Groups[3].Value;
            return true;
        }

        // 敵キャラのＩＤ、名前を取得する
        public bool GetEnemy(ref int nEnemyID, ref string sEnemyName)
        {
            string sPattern     = "";
            sPattern            += "<A href=\"/user/" + "([0-9^/]*?)" + "/" + "([^\"]*?)" + "\">" + "([^<]*?)" + "</A>";

            Regex regex         = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            if (oMatches.Count == 0) return false;

            // Links are read in page order and the first ID that differs from our own wins.
            for (int nIdx = 0; nIdx < oMatches.Count; nIdx++) {
                int.TryParse(oMatches[nIdx].Groups[1].Value, out nEnemyID);
                // nEnemyID is overwritten on every pass, so on a false return it holds the last
                // parsed ID rather than its old value.
                if (nEnemyID != m_nMyKareshiID) {
                    sEnemyName      = oMatches[nIdx].Groups[3].Value;
                    return true;
                }
            }
            return false;
        }

        // @@日前、などを取得する
        public bool GetPastTime(ref DateTime rTime, ref int nQuality)
        {
            string sPattern     = "";
            // Expects text such as "@&nbsp;5 mins ago": group 1 is the count and group 2 the unit
            // word.
            sPattern            += "@&nbsp;" + "([0-9]*?)" + " " + "(.*?)" + " ago";

            Regex regex         = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            if (oMatches.Count == 0) return false;

            int nTerm;
            // A missing or bad count parses to 0, which gives the current time for any known unit.
            int.TryParse(oMatches[0].Groups[1].Value, out nTerm);
            string sType        = oMatches[0].Groups[2].Value;

            // The grade rises with unit size, from 0 for seconds to 5 for months, so a larger
            // grade means a coarser time; "5 mins" gives grade 1 and now minus 5 minutes.
            if (sType == "month" || sType == "months") {
                nQuality        = 5;
                rTime           = DateTime.Now.AddMonths(-nTerm);
            } else if (sType == "week" || sType == "weeks") {
                nQuality        = 4;
                rTime           = DateTime.Now.AddDays(-nTerm * 7);
            } else if (sType == "day" || sType == "days") {
                nQuality        = 3;
                rTime           = DateTime.Now.AddDays(-nTerm);
            } else if (sType == "hour" || sType == "hours") {
                nQuality        = 2;
                rTime           = DateTime.Now.AddHours(-nTerm);
            } else if (sType == "min" || sType == "mins") {
                nQuality        = 1;
                rTime           = DateTime.Now.AddMinutes(-nTerm);
            } else if (sType == "sec" || sType == "secs") {
                nQuality        = 0;
                rTime           = DateTime.Now.AddSeconds(-nTerm);
            } else {
                // An unknown unit leaves rTime and nQuality untouched and reports failure.
                return false;
            }

            return true;
        }
    }
}
