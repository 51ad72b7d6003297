/*
 * Keeps three parallel lists (caption, show flag and enable flag) that describe list-view columns.
 * Entry i of each list belongs to the same column. AddItem is the only method here that appends,
 * and it appends to all three together so their lengths stay equal.
 */
using System;
using System.Collections.Generic;

namespace BaKaAlbum
{
    /// <summary>
    /// メニューの表示・非表示を管理します
    /// </summary>
    [Serializable()]
    public class DataConfigShowMenu
    {
        /// <summary>
        /// 各コラムの名称
        /// </summary>
        public List<String> m_asCaption = new List<String>();
        /// <summary>
        /// 各コラムを表示するかどうか
        /// </summary>
        public List<Boolean> m_abShow = new List<Boolean>();
        /// <summary>
        /// 使用可能かどうか
        /// コラムを使用しない場合はfalseにする
        /// </summary>
        public List<Boolean> m_abEnable = new List<Boolean>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataConfigShowMenu()
        {
            Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init() {
            // Clearing first turns Init into a reset to defaults rather than appending a second
            // set of 14 columns.
            m_asCaption.Clear();
            m_abShow.Clear();
            m_abEnable.Clear();

            // The order of these calls fixes each column's position in all three lists, so
            // inserting or reordering an item shifts every index after it.
            AddItem("No", true, false);                 // 1 通番の表示・非表示
            AddItem("Thumbnail", false, true);          // 2 サムネイルを読み込む
            AddItem("ID", true, true);                  // 3
            AddItem("Name", true, true);                // 4
            AddItem("LoveLevel", true, true);           // 5
            AddItem("BirthDay", true, true);            // 6
            AddItem("PlaceOfBirth", true, true);        // 7
            AddItem("Nationality", true, true);         // 8
            AddItem("Category", true, true);            // 9
            AddItem("Company Name", true, true);        // 10
            AddItem("TheSource", true, true);           // 11
            AddItem("Follower", true, true);            // 12
            AddItem("iDevicePos", false, false);        // 13
            AddItem("属性", true, true);                // 14
        }

        /// <summary>
        /// 項目を追加します
        /// </summary>
        /// <param name="sCaption">項目名</param>
        /// <param name="bShow">表示フラグ</param>
        public void AddItem(String sCaption, Boolean bShow, Boolean bEnable) {
            m_asCaption.Add(sCaption);
            m_abShow.Add(bShow);
            m_abEnable.Add(bEnable);
        }

        /// <summary>
        /// 表示設定(m_abShow)でTrueになっているものの数を取得します
        /// </summary>
        /// <returns>Trueの個数</returns>
        public int GetShowCount() {
            // Counts only m_abShow and ignores m_abEnable. With the defaults it returns 12, since
            // only Thumbnail and iDevicePos start hidden, and that 12 includes "No", which is
            // disabled.
            int nWork = 0;
            for (int i = 0; i < m_abShow.Count; i++ ) {
                if (m_abShow[i] == true) {
                    nWork++;
                }
            }
            return nWork;
        }

    }
}
