/*
 * Parses one page of the album's kanojo list and merges the entries into the kareshi's kanojo
 * dictionary held by the document. GetKanojos builds a version-specific regular expression and
 * turns each match into a DataKanojo. It then either refreshes the stored entry with the same ID
 * or adds the new one to both the dictionary and the caller's list. As a result, the caller's list
 * receives only kanojos not known before this call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BaKaAlbum
{
    /// <summary>
    /// かのじょリストHTML
    /// </summary>
    class HtmlKanojoList
    {
        /// <summary>
        /// データベース
        /// </summary>
        private Doc m_pDoc = null;

        /// <summary>
        /// HTML
        /// </summary>
        public String m_sHTML;

        /// <summary>
        /// カレシ
        /// </summary>
        private DataKareshi m_pKareshi;

        /// <summary>
        /// IEのバージョン
        /// </summary>
        public int m_nIEVersion = 7;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nIEVer"></param>
        /// <param name="sHTML"></param>
        public HtmlKanojoList(int nIEVer, String sHTML, Doc pDoc, DataKareshi pKareshi) {
            // Only stores the inputs; nothing is parsed until GetKanojos is called.
            m_nIEVersion = nIEVer;
            m_sHTML = sHTML;
            m_pDoc = pDoc;
            m_pKareshi = pKareshi;
        }

        /// <summary>
        /// HTMLからかのじょの情報を抜き出す
        /// かのじょリストにアクセスしたときにしか呼ばれない
        /// HTMLからかのじょ情報を取得して、かのじょデータベースに追加します
        /// すでに存在する場合は恋話Lvを更新します 
        /// </summary>
        /// <param name="rKanojos">抜き出した結果を代入する配列</param>
        /// <returns>成功時はtrue</returns>
        public Boolean GetKanojos(List<DataKanojo> rKanojos, Int32 nKanojoPage) {
            // 正規表現の作成
            String sRegex = "";
            // For versions above 7 the gauge image carries an extra height attribute and the
            // icon's border attribute moves before alt. Both variants require CRLF breaks at the
            // same places. The groups used below are 1 for the ID, 3 for the name, 4 for the text
            // after "from", 7 for the gauge width percentage and 11 for the icon src.
            if (m_nIEVersion <= 7) {
                sRegex += "<DIV class=chara_status_info>\r\n";
                sRegex += "<H4><A href=\"/kanojo/([0-9]*?)/(.*?)\">(.*?)</A> </H4>\r\n";
                sRegex += "<DIV>from (.*?)</DIV><SPAN>\r\n";
                sRegex += "(.*?)src=\"/img/others/([^.]*).png\" width=\"([0-9]*?)%\"></DIV></SPAN></DIV>\r\n";
                sRegex += "<DIV class=chara_status_icon><A href=\"/kanojo/([0-9^/]*?)/(.*?)\"><IMG class=icon alt=(.*?) src=\"(.*?)\" width=50 border=0></A></DIV></DIV>";
            }
            else {
                sRegex += "<DIV class=chara_status_info>\r\n";
                sRegex += "<H4><A href=\"/kanojo/([0-9]*?)/(.*?)\">(.*?)</A> </H4>\r\n";
                sRegex += "<DIV>from (.*?)</DIV><SPAN>\r\n";
                sRegex += "(.*?)src=\"/img/others/([^.]*).png\" width=\"([0-9]*?)%\" height=12></DIV></SPAN></DIV>\r\n";
                sRegex += "<DIV class=chara_status_icon><A href=\"/kanojo/([0-9^/]*?)/(.*?)\"><IMG class=icon border=0 alt=(.*?) src=\"(.*?)\" width=50></A></DIV></DIV>";
            }
            Regex cRegex = new Regex(sRegex, RegexOptions.Singleline | RegexOptions.IgnoreCase);

            // 正規表現にマッチする文字列を取得
            MatchCollection mcKanojos = cRegex.Matches(m_sHTML);

            // はじめてalbum見たときはかのじょがいないので
            // 解析失敗するが、失敗も正常なので大丈夫
            if (mcKanojos.Count == 0) {
                // In this case rKanojos and the dictionary are left untouched.
                return false;
            }

            // かのじょの個数分ループ
            for (Int32 i = 0; i < mcKanojos.Count; i++) {
                // かのじょを作成する
                DataKanojo rKanojo = new DataKanojo();
                // Both back-references are set before it is known whether this object is kept. For
                // an already-known ID it is dropped once its values are copied.
                rKanojo.m_pDoc = this.m_pDoc;
                rKanojo.m_pKareshi = this.m_pKareshi;

                // 現在の順位： =(表示ページ数-1)*1ページの表示数+順番が何番目か+1
                // e.g. 3ページで2番目左端なら = (3-1)*20+0+1 = 41番目
                rKanojo.m_nIndex = (nKanojoPage - 1) * 20 + i + 1;
                // ID
                Int32.TryParse(mcKanojos[i].Groups[1].Value, out rKanojo.m_nID);
                // かのじょ名
                rKanojo.m_sName = mcKanojos[i].Groups[3].Value;
                // にっかん
                rKanojo.m_sTheSource = mcKanojos[i].Groups[4].Value;
                // 恋話Lv（アイコンはlist用画像、Value用画像、解析文字列のIEVersionによりグループが異なる
                // Love level is read from the width percentage of the gauge image; on a parse
                // failure TryParse leaves 0.
                Int32.TryParse(mcKanojos[i].Groups[7].Value, out rKanojo.m_nLoveLevel);
                // アイコンURL
                rKanojo.m_sIconURL = mcKanojos[i].Groups[11].Value;
                // The HTML encodes & as &amp; in the src attribute; it must be decoded before the
                // URL is requested.
                rKanojo.m_sIconURL = rKanojo.m_sIconURL.Replace("&amp;","&");

                // 既に登録されている場合は恋話Lvのみ更新、未登録なら新規追加
                if (m_pDoc.m_oKareshi.m_dKanojos.ContainsKey(rKanojo.m_nID)) {
                    // For a known ID, the previous love level moves into m_nLastLoveLv before
                    // being overwritten, so the prior and new values sit side by side. Name and
                    // source are not refreshed.
                    m_pDoc.m_oKareshi.m_dKanojos[rKanojo.m_nID].m_nIndex = rKanojo.m_nIndex;
                    m_pDoc.m_oKareshi.m_dKanojos[rKanojo.m_nID].m_nLastLoveLv = m_pDoc.m_oKareshi.m_dKanojos[rKanojo.m_nID].m_nLoveLevel;
                    m_pDoc.m_oKareshi.m_dKanojos[rKanojo.m_nID].m_nLoveLevel = rKanojo.m_nLoveLevel;
                    m_pDoc.m_oKareshi.m_dKanojos[rKanojo.m_nID].m_sIconURL = rKanojo.m_sIconURL;
                }
                else {
                    // The dictionary checked and filled is m_pDoc.m_oKareshi, not the m_pKareshi
                    // given to the constructor. If an ID appears twice on one page, the second
                    // occurrence takes the update branch.
                    rKanojos.Add(rKanojo);
                    m_pDoc.m_oKareshi.m_dKanojos.Add(rKanojo.m_nID, rKanojo);
                }
            }

            // true means at least one entry matched, even if every entry was already known and
            // rKanojos gained nothing.
            return true;
        }

        /// <summary>
        /// デバッグ用HTMLを出力します
        /// </summary>
        public void DebugOutputHtml() {
            String sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Always writes the same file name, overwriting the previous dump; the html folder
            // beside the executable must already exist.
            sPath = sPath + "\\html\\" + "Kabojos.html";
            StreamWriter sw = new StreamWriter(sPath, false, System.Text.Encoding.GetEncoding("utf-8"));
            sw.WriteLine(m_sHTML);
            sw.Dispose();
        }
    }
}
