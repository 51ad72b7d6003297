/*
 * Pulls kareshi data out of a scanned dashboard page with regular expressions written for the
 * exact markup text: ID and name, icon URL, display name, level, money, stamina percent and the
 * raw HTML of each activity block. Each getter returns false when its pattern is not found, and
 * then leaves its output unchanged. The stamina pattern depends on the browser version given to
 * the constructor, because the expected attribute order differs. The page HTML can also be written
 * to a file beside the executable.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;


namespace BaKaAlbum
{
    public class HtmlDashboard      // ＨＴＭＬのダッシュボードクラス
    {
        // メンバ変数
        public string               m_sHTML;                // スキャンしたページのＨＴＭＬ
        /// <summary>
        /// Values of 7 or less select the first stamina pattern; anything higher selects the
        /// second.
        /// </summary>
        public int                  m_nIEVersion = 7;

        // コンストラクタ
        public HtmlDashboard(int nIEVer, string sHTML)
        {
            m_nIEVersion        = nIEVer;
            m_sHTML             = sHTML;
        }

        // 彼氏のＩＤ，名前を取得する
        public bool GetKareshiIdName(ref int nID, ref string sName)
        {
            string sPattern     = "";
            // Group 1 is the ID, and group 2, the path part after it, is returned as the name; the
            // whole sidebar link must appear with no spaces between the tags.
            sPattern            += "<DIV class=bb_bt_sidebar>" + "<A href=\"/user/" + "([0-9]*?)" + "/" + "([^\"]*?)" + "\">" + "View as another" + "</A>" + "</DIV>" + "</DIV>";

            Regex regex         = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            if (oMatches.Count == 0) return false;

            int.TryParse(oMatches[0].Groups[1].Value, out nID);
            sName               = oMatches[0].Groups[2].Value;
            return true;
        }

        // アイコンＵＲＬを取得する
        public bool GetIconURL(ref string sURL, int nKareshiID)
        {
            // The ID is put into the pattern, so only this kareshi's profile image path matches.
            Regex regex         = new Regex("/profile_images/user/" + nKareshiID.ToString() + "/([0-9^/]*?)/(.*?)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            if (oMatches.Count == 0) return false;

            // Group 0 is the whole match, from the path through the closing quote, appended to the
            // fixed site host.
            sURL                = "http://www.barcodekanojo.com" + oMatches[0].Groups[0].Value;
            // Drops the trailing quote taken in by the match, so the URL ends at the file name.
            sURL                = sURL.Substring(0, sURL.Length - 1);
            return true;
        }

        // 彼氏の名前を取得する
        public bool GetKareshiName(ref string sName)
        {
            Regex regex         = new Regex("<H1 class=name_user>" + "(.*?)" + "</H1>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            if (oMatches.Count == 0) return false;

            sName               = oMatches[0].Groups[1].Value;
            return true;
        }

        // 彼氏のレベルを取得する
        public bool GetKareshiLevel(ref int nLevel)
        {
            // The doubled backslashes give the regex escape \r\n, so the label and value cells
            // must be separated by exactly one CRLF.
            Regex regex         = new Regex("Level</TD>\\r\\n<TD class=user_info width=([^>]*?)>([0-9]*?)</TD>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            if (oMatches.Count == 0) return false;

            // Group 2 holds the level digits; an empty or bad value parses to 0 while the method
            // still returns true.
            int.TryParse(oMatches[0].Groups[2].Value, out nLevel);
            return true;
        }

        // 彼氏の金を取得する
        public bool GetKareshiMoney(ref int nMoney)
        {
            Regex regex         = new Regex("Money</TD>\\r\\n<TD class=user_info width=([^>]*?)>([0-9,]*?)</TD></TR>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            if (oMatches.Count == 0) return false;

            string sMoney       = oMatches[0].Groups[2].Value;
            // Thousands separators are removed before parsing, e.g. "12,345" gives 12345.
            int.TryParse(sMoney.Replace(",", ""), out nMoney);
            return true;
        }

        // 彼氏のＨＰを取得する
        public bool GetKareshiHP(ref double dHP)
        {
            string sPattern = "";

            // Both patterns match the same stamina bar and differ only in attribute order; group 2
            // is the width percent, e.g. width="62.5%" gives 62.5.
            if (m_nIEVersion <= 7)
            {
                sPattern            += "<TD class=user_info style=\"COLOR: #aaa\" width=\"35%\">Stamina</TD>\r\n";
                sPattern            += "<TD class=user_info width=\"65%\">\r\n";
                sPattern            += "<DIV class=bb_indicator><IMG class=bb_indicator_bar style=\"BORDER-RIGHT: #999 1px solid\" height=12 src=\"/img/others/([^.]*).png\" width=\"([0-9.]*?)%\"></DIV></TD></TR>";
            }
            else
            {
                sPattern            += "<TD style=\"COLOR: #aaa\" class=user_info width=\"35%\">Stamina</TD>\r\n";
                sPattern            += "<TD class=user_info width=\"65%\">\r\n";
                sPattern            += "<DIV class=bb_indicator><IMG style=\"BORDER-RIGHT: #999 1px solid\" class=bb_indicator_bar src=\"/img/others/([^.]*).png\" width=\"([0-9.]*?)%\" height=12></DIV></TD></TR>";
            }

            Regex regex         = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            if (oMatches.Count == 0) return false;

            double.TryParse(oMatches[0].Groups[2].Value, out dHP);
            return true;
        }

        // アクティビティを取得する
        public bool GetActivity(ref List<string> asActivity)
        {
            string sPattern     = "";
            // Each match runs from the activities box opening through the closing tags, and group
            // 0 keeps all of that HTML.
            sPattern            += "<DIV class=activities_box>" + "<!-- left -->" + "\r\n";
            sPattern            += "(.*?)";
            sPattern            += "</SPAN> </DIV></DIV>";

            Regex regex         = new Regex(sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection oMatches = regex.Matches(m_sHTML);
            if (oMatches.Count == 0) return false;

            for (int nIdx = 0; nIdx < oMatches.Count; nIdx++) {
                // Every block is inserted at index 0, so blocks end up in reverse page order ahead
                // of anything already in the list, which must not be null.
                asActivity.Insert(0, oMatches[nIdx].Groups[0].Value);
            }

            return true;
        }

        // ダッシュボードをファイル出力する
        public void DebugOutputHtml()
        {
            // The html folder must already exist beside the executable; otherwise creating the
            // writer throws.
            string sPath        = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "html" + "\\" + "dashboard" + ".html";
            // Passing false overwrites any earlier dump instead of appending to it.
            StreamWriter oOut   = new StreamWriter(sPath, false, System.Text.Encoding.UTF8);
            oOut.WriteLine(m_sHTML);
            // Dispose flushes the buffered text and closes the file; an exception before this line
            // leaves the writer open.
            oOut.Dispose();

        }
    }
}
