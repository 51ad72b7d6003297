/*
 * Holds one kanojo's scanned profile, with counters, URLs and text fields, plus a list of element
 * names. SetElement keeps that list in step with m_pDoc.m_oConfig by unregistering every old name
 * before registering each new one, so m_pDoc must be set before it is called. The element list
 * starts null, and every method that reads it creates an empty list first, so callers never see
 * null from these methods.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;


namespace BaKaAlbum
{
    [Serializable()]
    public class DataKanojo     // 彼女情報
    {
        public Doc                          m_pDoc;
        public DataKareshi                  m_pKareshi          = null;             // 彼氏
        public bool                         m_bGetDetail        = false;            // もう詳細情報を取得しました
        public int                          m_nID               = 0;                // 彼女のＩＤ
        public int                          m_nIndex            = 0;                // 彼女のインデックス（1〜12）
        /// <summary>
        /// Stays at DateTime.MinValue until a check time is assigned.
        /// </summary>
        public DateTime                     m_oCheckTime;                           // チェックを行った時間
        public int                          m_nSteady           = 0;                // 彼女の付き合いレベル
        public int                          m_nLoveLevel        = 0;                // 彼女のLove Level
        public int                          m_nTotalScanned     = 0;                // 彼女の取得数
        public int                          m_nFollowers        = 0;                // 彼女のフォロワー数

        public string                       m_sIconURL          = "";               // 彼女のアイコンＵＲＬ
        public string                       m_sImageURL         = "";               // メイン画像ＵＲＬ

        public string                       m_sName             = "";               // 彼女の名前
        public string                       m_sBirthDay         = "";               // 生年月日
        public string                       m_sPlaceOfBirth     = "";               // 出身地
        public string                       m_sTheSource        = "";               // 作品
        public string                       m_sCompanyName      = "";               // 会社名
        public string                       m_sNationality      = "";               // 国籍・民族
        public string                       m_sCategory         = "";               // 種類
        public string                       m_sSteady           = "";               // 関係
        public string                       m_sRank             = "";               // 貢献
        /// <summary>
        /// Kept beside m_nLoveLevel so the previous value can be compared with the current one.
        /// </summary>
        public int                          m_nLastLoveLv       = 0;                // 前回のLove Level

        public List<string>                 m_asElement         = null;             // 属性
        /// <summary>
        /// Joins the elements with commas and no spaces, e.g. ["a","b"] gives "a,b", and an empty
        /// list gives "".
        /// </summary>
        public string GetElementString()
        {
            string sRes         = "";

            if (m_asElement == null) {
                m_asElement     = new List<string>();
            }
            for (int nIdx = 0; nIdx < m_asElement.Count; nIdx++) {
                if (nIdx != 0) {
                    sRes        += ",";
                }
                sRes            += m_asElement[nIdx];
            }
            return sRes;
        }
        public void SetElement(string sElements)
        {
            if (m_asElement == null) {
                m_asElement     = new List<string>();
            }
            // Every old name is unregistered from the config before the list is cleared; otherwise
            // the config would still link this kanojo to names it no longer has.
            for (int _nIdx = 0; _nIdx < m_asElement.Count; _nIdx++) {
				m_pDoc.m_oConfig.RemoveKanojoElement( m_asElement[_nIdx], this );
            }
            m_asElement.Clear();

            // Split keeps empty pieces, so "" yields one empty name and "a,,b" yields three names,
            // each added and registered as given.
            string[] asElem     = sElements.Split( ',');
            for (int _nIdx = 0; _nIdx < asElem.Count(); _nIdx++) {
                m_asElement.Add(asElem[_nIdx]);
                m_pDoc.m_oConfig.RegistElement(asElem[_nIdx], this);
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison against each stored name; returns false when the list
        /// is empty.
        /// </summary>
        public bool IsMyElement(string sElement)
        {
            if (m_asElement == null) {
                m_asElement     = new List<string>();
            }
            for (int _nIdx = 0; _nIdx < m_asElement.Count; _nIdx++) {
                if (m_asElement[_nIdx] == sElement) {
                    return true;
                }
            }
            return false;
        }
    }
}
