/*
 * Extracts one kanojo's profile from a profile page's HTML into a new DataKanojo. The constructor
 * stores the page, document and requested ID and parses at once, so m_oKanojo is ready when
 * construction returns. Each getter applies a regular expression to the stored HTML and takes the
 * first match. Most choose between two patterns by m_nIEVersion, because the expected HTML orders
 * the class and style attributes differently for version 7 and below than for later versions.
 * Profile fields are filled only when the page's kanojo ID equals the requested one.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;

namespace BaKaAlbum
{
    /// <summary>
    /// かのじょHTML
    /// </summary>
    class HtmlKanojo
    {
        /// <summary>
        /// データベース
        /// </summary>
        private Doc m_pDoc = null;

        /// <summary>
        /// HTML
        /// </summary>
        private String m_sHTML;

        /// <summary>
        /// かのじょID
        /// </summary>
        private Int32 m_nID;

        /// <summary>
        /// IEのバージョン
        /// </summary>
        public int m_nIEVersion = 7;

        /// <summary>
        /// 作成されたかのじょデータ
        /// </summary>
        public DataKanojo m_oKanojo = new DataKanojo();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nIEVer"></param>
        /// <param name="sHTML"></param>
        public HtmlKanojo(int nIEVer, String sHTML, Doc pDoc, Int32 nID) {
            // m_nIEVersion must be set before CreateKanojoData runs, because every
            // version-dependent getter reads it.
            m_nIEVersion = nIEVer;
            m_sHTML = sHTML;
            m_pDoc = pDoc;
            m_nID = nID;

            // All parsing happens here, so no separate call is needed after construction.
            CreateKanojoData();
        }

        /// <summary>
        /// HTMLからかのじょ情報を取得します。
        /// </summary>
        private void CreateKanojoData() {
            // かのじょ情報の取得
            Boolean bResult = GetKanojoID(ref m_oKanojo.m_nID);
            // 正常に解析されて、かつ要求したIDと同じかのじょの場合のみ登録
            if ((bResult == true) && (m_nID == m_oKanojo.m_nID)) {
                // お名前
                GetKanojoName(ref m_oKanojo.m_sName);
                // プロフィール
                GetKanojoDetail(ref m_oKanojo.m_sBirthDay, ref m_oKanojo.m_sPlaceOfBirth, ref m_oKanojo.m_sNationality, ref m_oKanojo.m_sTheSource);
                // 会社名
                GetCompanyName(ref m_oKanojo.m_sCompanyName);
                // カテゴリ
                GetCategory(ref m_oKanojo.m_sCategory);
                // 確認時刻
                m_oKanojo.m_oCheckTime = DateTime.Now;
                // 恋話者
                m_oKanojo.m_sSteady = "";
                // スキャン度合い
                GetTotalScan(ref m_oKanojo.m_nTotalScanned);
                // より親密さ
                GetRank(ref m_oKanojo.m_sRank);
                // フォロワー
                GetFollowers(ref m_oKanojo.m_nFollowers);
            }
        }

        /// <summary>
        /// かのじょIDを取得します
        /// </summary>
        /// <param name="nID"></param>
        /// <returns></returns>
        private Boolean GetKanojoID(ref Int32 nID) {
            // The lazy digit group stops at the next slash, so the capture is the ID segment of
            // the first profile-image path in document order.
            String sRegex = "http://www.barcodekanojo.com/profile_images/kanojo/([0-9]*?)/";
            Regex cRegex = new Regex(sRegex, RegexOptions.Singleline | RegexOptions.IgnoreCase);

            MatchCollection mcIDs = cRegex.Matches(m_sHTML);

            // No match means the page is not a recognizable profile, and CreateKanojoData then
            // leaves m_oKanojo at its defaults.
            if (mcIDs.Count == 0) {
                return false;
            }

            // The result of TryParse is ignored. An empty or overflowing capture stores 0 and the
            // method still reports success, so such a page passes the check in CreateKanojoData
            // only when 0 was the requested ID.
            Int32.TryParse(mcIDs[0].Groups[1].Value, out nID);

            return true;
        }

        /// <summary>
        /// かのじょの名前を取得します
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        private Boolean GetKanojoName(ref String sName) {
            String sRegex;
            // HTML解析文字列
            if (m_nIEVersion <= 7) {
                // Group 1 captures the heading's pixel width and group 2 the name; only group 2 is
                // used. In the other pattern the style attribute comes before class.
                sRegex = @"<H1 class=name_kanojo style=""WIDTH: ([0-9].*?)px\"">(.*?)</H1>";
            }
            else {
                sRegex = @"<H1 style=""WIDTH: ([0-9].*?)px\"" class=name_kanojo>(.*?)</H1>";
            }
            Regex cRegex = new Regex(sRegex, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection mcNames = cRegex.Matches(m_sHTML);

            if (mcNames.Count == 0) {
                // Returning false leaves sName untouched. CreateKanojoData ignores every getter's
                // result, so any field that fails to parse simply keeps its default.
                return false;
            }

            // The heading's inner text is taken as is; entities or tags inside it are not decoded.
            sName = mcNames[0].Groups[2].Value;

            return true;
        }

        /// <summary>
        /// かのじょのプロフィールを取得します
        /// </summary>
        /// <param name="sBirthDay"></param>
        /// <param name="sPlaceOfBirth"></param>
        /// <param name="sNationality"></param>
        /// <param name="sTheSource"></param>
        /// <returns></returns>
        private Boolean GetKanojoDetail(ref String sBirthDay, ref String sPlaceOfBirth, ref String sNationality, ref String sTheSource) {
            // ここはIEVerによって変わる
            // HTML解析文字列
            String sRegex = "";
            // The four table rows must appear in this order, separated by exactly the CRLF breaks
            // written into the pattern. Otherwise nothing matches and all four fields keep their
            // previous values.
            if (m_nIEVersion <= 7) {
                sRegex += "<TR ([^v]*)vAlign=top([^>]*)>\r\n";
                sRegex += "<TD class=user_info style=\"COLOR: #aaa\" width=\"35%\">Birthday</TD>\r\n";
                sRegex += "<TD class=user_info width=\"65%\">([0-9-]*?)</TD></TR>\r\n";
                sRegex += "<TR ([^v]*)vAlign=top([^>]*)>\r\n";
                sRegex += "<TD class=user_info style=\"COLOR: #aaa\" width=\"35%\">Place of birth</TD>\r\n";
                sRegex += "<TD class=user_info width=\"65%\">(.*?)</TD></TR>\r\n";
                sRegex += "<TR ([^v]*)vAlign=top([^>]*)>\r\n";
                sRegex += "<TD class=user_info style=\"COLOR: #aaa\" width=\"35%\">Nationality</TD>\r\n";
                sRegex += "<TD class=user_info width=\"65%\">(.*?)</TD></TR>\r\n";
                sRegex += "<TR ([^v]*)vAlign=top([^>]*)>\r\n";
                sRegex += "<TD class=user_info style=\"COLOR: #aaa\" width=\"35%\">The source</TD>\r\n";
                sRegex += "<TD class=user_info width=\"65%\"><A id=show_product_info href=\"#\"(.*?)>(.*?)</A></TD></TR>";
            }
            else {
                sRegex += "<TR ([^v]*)vAlign=top([^>]*)>\r\n";
                sRegex += "<TD style=\"COLOR: #aaa\" class=user_info width=\"35%\">Birthday</TD>\r\n";
                sRegex += "<TD class=user_info width=\"65%\">([0-9-]*?)</TD></TR>\r\n";
                sRegex += "<TR ([^v]*)vAlign=top([^>]*)>\r\n";
                sRegex += "<TD style=\"COLOR: #aaa\" class=user_info width=\"35%\">Place of birth</TD>\r\n";
                sRegex += "<TD class=user_info width=\"65%\">(.*?)</TD></TR>\r\n";
                sRegex += "<TR ([^v]*)vAlign=top([^>]*)>\r\n";
                sRegex += "<TD style=\"COLOR: #aaa\" class=user_info width=\"35%\">Nationality</TD>\r\n";
                sRegex += "<TD class=user_info width=\"65%\">(.*?)</TD></TR>\r\n";
                sRegex += "<TR ([^v]*)vAlign=top([^>]*)>\r\n";
                sRegex += "<TD style=\"COLOR: #aaa\" class=user_info width=\"35%\">The source</TD>\r\n";
                sRegex += "<TD class=user_info width=\"65%\"><A id=show_product_info href=\"#\"(.*?)>(.*?)</A></TD></TR>";
            }
            // Singleline lets the lazy (.*?) groups span line breaks, so a value cell containing a
            // newline still matches.
            Regex cRegex = new Regex(sRegex, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection mcProfile = cRegex.Matches(m_sHTML);

            if (mcProfile.Count == 0) {
                return false;
            }

            // Each row contributes two TR attribute groups followed by one value group, putting
            // the values at 3, 6 and 9. The last row adds a group for the anchor's extra
            // attributes (12), which puts the source text at 13. Adding a group to any earlier row
            // shifts all of these numbers.
            sBirthDay = mcProfile[0].Groups[3].Value;
            sPlaceOfBirth = mcProfile[0].Groups[6].Value;
            sNationality = mcProfile[0].Groups[9].Value;
            sTheSource = mcProfile[0].Groups[13].Value;
            return true;
        }

        /// <summary>
        /// かのじょの社名を取得します
        /// </summary>
        /// <param name="sCompany"></param>
        /// <returns></returns>
        private Boolean GetCompanyName(ref String sCompany) {
            String sRegex = "";
            // HTML解析文字列
            if (m_nIEVersion <= 7) {
                // The company value cell is matched with width 65%, unlike the 75% used for the
                // Category, Total Scanned and Rank cells.
                sRegex += "<TD class=product_info style=\"COLOR: #aaa\" width=\"25%\">Company Name</TD>\r\n";
                sRegex += "<TD class=product_info width=\"65%\">(.*?)</TD>";
            }
            else {
                sRegex += "<TD style=\"COLOR: #aaa\" class=product_info width=\"25%\">Company Name</TD>\r\n";
                sRegex += "<TD class=product_info width=\"65%\">(.*?)</TD>";
            }
            Regex cRegex = new Regex(sRegex, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection mcCompany = cRegex.Matches(m_sHTML);

            // 社名が見あたらない
            if (mcCompany.Count == 0) {
                // On failure sCompany keeps whatever it held, so a missing company leaves the
                // default in m_oKanojo.
                return false;
            }

            sCompany = mcCompany[0].Groups[1].Value;

            return true;
        }

        /// <summary>
        /// かのじょのカテゴリを取得します
        /// </summary>
        /// <param name="sCategory"></param>
        /// <returns></returns>
        private Boolean GetCategory(ref String sCategory) {
            String sRegex = "";
            // HTML解析文字列
            if (m_nIEVersion <= 7) {
                sRegex += "<TD class=product_info style=\"COLOR: #aaa\" width=\"25%\">Category</TD>\r\n";
                sRegex += "<TD class=product_info width=\"75%\">(.*?)</TD>";
            }
            else {
                sRegex += "<TD style=\"COLOR: #aaa\" class=product_info width=\"25%\">Category</TD>\r\n";
                sRegex += "<TD class=product_info width=\"75%\">(.*?)</TD>";
            }
            Regex cRegex = new Regex(sRegex, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection mcCategory = cRegex.Matches(m_sHTML);

            // カテゴリが見あたらない
            if (mcCategory.Count == 0) {
                return false;
            }

            // Captures the cell text up to the first closing TD, keeping any nested markup in the
            // string.
            sCategory = mcCategory[0].Groups[1].Value;

            return true;
        }

        /// <summary>
        /// かのじょの合計スキャンを取得します
        /// </summary>
        /// <param name="nTotalScan"></param>
        /// <returns></returns>
        private Boolean GetTotalScan(ref Int32 nTotalScan) {
            String sRegex = "";
            // HTML解析文字列
            if (m_nIEVersion <= 7) {
                // The trailing </TR> is required, so the value must be the last cell of its row.
                sRegex += "<TD class=product_info style=\"COLOR: #aaa\" width=\"25%\">Total Scanned</TD>\r\n";
                sRegex += "<TD class=product_info width=\"75%\">(.*?)</TD></TR>";
            }
            else {
                sRegex += "<TD style=\"COLOR: #aaa\" class=product_info width=\"25%\">Total Scanned</TD>\r\n";
                sRegex += "<TD class=product_info width=\"75%\">(.*?)</TD></TR>";
            }
            Regex cRegex = new Regex(sRegex, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection mcTotalScan = cRegex.Matches(m_sHTML);

            // 合計スキャンが見あたらない
            if (mcTotalScan.Count == 0) {
                return false;
            }

            // A non-numeric count, such as one containing a thousands separator, fails TryParse
            // and stores 0.
            Int32.TryParse(mcTotalScan[0].Groups[1].Value, out nTotalScan);

            return true;
        }

        /// <summary>
        /// かのじょの親密さ/ランクを取得します
        /// </summary>
        /// <param name="sRank"></param>
        /// <returns></returns>
        private Boolean GetRank(ref String sRank) {
            String sRegex = "";
            // HTML解析文字列
            if (m_nIEVersion <= 7) {
                sRegex += "<TD class=product_info style=\"COLOR: #aaa\" width=\"25%\">Rank</TD>\r\n";
                // The rank text must sit in a DIV on the line after the opening cell, hence the
                // CRLF inside the second pattern line.
                sRegex += "<TD class=product_info width=\"75%\">\r\n<DIV>(.*?)</DIV></TD></TR>";
            }
            else {
                sRegex += "<TD style=\"COLOR: #aaa\" class=product_info width=\"25%\">Rank</TD>\r\n";
                sRegex += "<TD class=product_info width=\"75%\">\r\n<DIV>(.*?)</DIV></TD></TR>";
            }
            Regex cRegex = new Regex(sRegex, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection mcRank = cRegex.Matches(m_sHTML);

            // ランクが見あたらない
            if (mcRank.Count == 0) {
                return false;
            }

            sRank = mcRank[0].Groups[1].Value;
           
            return true;
        }

        /// <summary>
        /// かのじょのフォロワーを取得します
        /// </summary>
        /// <param name="nFollowers"></param>
        /// <returns></returns>
        private Boolean GetFollowers(ref Int32 nFollowers) {
            // HTML解析文字列
            String sRegex = "";
            // One pattern serves every IE version, since the heading has a single class attribute
            // and no ordering to vary. The lazy digits run up to the closing tag, so the whole
            // number is captured.
            sRegex = @"<H1 class=corner_name>Followers : ([0-9]*?)</H1>";
            Regex cRegex = new Regex(sRegex, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection mcFollowers = cRegex.Matches(m_sHTML);

            // フォロワーが見あたらない
            if (mcFollowers.Count == 0) {
                return false;
            }

            Int32.TryParse(mcFollowers[0].Groups[1].Value, out nFollowers);

            return true;
        }

        /// <summary>
        /// デバッグ用HTMLを出力します
        /// </summary>
        public void DebugOutputHtml(int nID) {
            String sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sPath = sPath + "\\html\\" + nID.ToString() + ".html";
            // The file goes in an html folder beside the executable and is named after the given
            // ID, not m_nID. It is overwritten each time, and the folder must already exist.
            StreamWriter sw = new StreamWriter(sPath, false, System.Text.Encoding.GetEncoding("utf-8"));
            sw.WriteLine(m_sHTML);
            sw.Dispose();
        }
    }
}
