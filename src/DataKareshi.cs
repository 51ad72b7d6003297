/*
 * Holds one kareshi's scanned profile and his list of DataKanojo objects. The list is saved with
 * the object, while a dictionary of the same kanojo is kept out of serialization. GetAppPosString
 * turns a zero-based kanojo index into a page range and a row and column label for a 12-per-page,
 * 4-per-row grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace BaKaAlbum
{
    [Serializable()]
    public class DataKareshi    // 彼氏情報
    {
        public Doc              m_pDoc;
        public int              m_nKareshiID        = 0;                    // 彼氏のＩＤ
        public string           m_sName             = "";                   // 彼氏の名前
        public string           m_sIconURL          = "";                   // アイコンのＵＲＬ

        public int              m_nUserLv           = 0;                    // レベル
        public int              m_nMaxHP            = 0;                    // 最大ＨＰ
        public double           m_dHPper            = 0;                    // ＨＰパーセント
        public int              m_nHP               = 0;                    // ＨＰ
        public int              m_nMoney            = 0;                    // 金

        public DateTime         m_oCheckTime;                               // チェックを行った時間
        public int              m_nLastHP           = 0;                    // 最後のＨＰ
        public int              m_nLastMoney        = 0;                    // 最後の金

        public List<DataKanojo> m_aoKanojos         = new List<DataKanojo>();   // 彼女リスト
        /// <summary>
        /// Marked NonSerialized, so only m_aoKanojos carries the kanojo when the object is saved.
        /// </summary>
        [NonSerialized]
        public Dictionary<int, DataKanojo>  m_dKanojos  = new Dictionary<int, DataKanojo>();    // 彼女リスト


        // コンストラクタ
        public DataKareshi()
        {
            m_dKanojos.Clear();
        }

        // 彼女のインデックスをテキストにする
        public string GetAppPosString(int nIdx)
        {
            // The total printed after the slash is the whole list size, not the count on this
            // page.
            int nMaxGirlCount   = m_aoKanojos.Count;
            // Twelve per page: nIdx 13 gives page 2 and slot 1.
            int nPageIndex      = nIdx / 12 + 1;
            int nIndex          = nIdx % 12;
            
            string sLocation    = "";
            sLocation           += "[";
            sLocation           += ((nPageIndex - 1) * 12 + 1).ToString();
            sLocation           += " - ";
            // The upper bound is not limited to the list size; with 15 kanojo, index 13 still
            // reads "[13 - 24 / 15]".
            sLocation           += ((nPageIndex - 1) * 12 + 12).ToString();
            sLocation           += " / ";
            sLocation           += nMaxGirlCount.ToString();
            sLocation           += "] ";

            // Slots 0 to 3 are the top row, 4 to 7 the middle row and 8 to 11 the bottom row.
            if (nIndex < 4) sLocation += "上段";
            else if (nIndex < 8) sLocation += "中段";
            else sLocation += "下段";
            // Column is slot mod 4 plus one, so slot 1 gives "上段2列目".
            sLocation += ((nIndex % 4) + 1).ToString() + "列目";

            return sLocation;
        }
    }
}
