/*
 * Keeps a serializable list of DataActivityDetail entries for the kareshi reached through m_pDoc.
 * AddActivity turns HTML snippets into entries and puts them ahead of the existing ones, so m_pDoc
 * and its m_oKareshi must be set first.
 */
using System;
using System.Collections.Generic;


namespace BaKaAlbum
{
    [Serializable()]
    public class DataActivity   // アクティビティ記録
    {
        public Doc                      m_pDoc;
        public List<DataActivityDetail> m_aoActivities = new List<DataActivityDetail>();

        // コンストラクタ
        public DataActivity()
        {
        }

        public void AddActivity(List<string> asHTML)
        {
            List<DataActivityDetail> aoNew  = new List<DataActivityDetail>();

            // 新規分のアクティビティを生成
            for (int nIdx = asHTML.Count - 1; nIdx >= 0; nIdx--)
            {
                DataActivityDetail oDetail = new DataActivityDetail();
                oDetail.SetData(asHTML[nIdx], m_pDoc.m_oKareshi.m_nKareshiID);
                aoNew.Add(oDetail);
            }

            // 配列が正順になるように昇順で登録する
            for (int nIdx = aoNew.Count - 1; nIdx >= 0; nIdx--)
            {
                // Inserting the reversed copy back to front leaves the batch in reverse of asHTML
                // order, e.g. [a,b,c] puts c,b,a ahead of older entries.
                m_aoActivities.Insert(0, aoNew[nIdx]);
            }
        }
    }
}
