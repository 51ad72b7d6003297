/*
 * Holds the application-wide settings that are serialized with the document: the two
 * column-visibility menus, the site address pieces, and the list of named elements. The lookup and
 * registration methods keep each element's m_nIndex equal to its position in m_aoElement. This
 * matters because IsExistElement returns that stored index and its callers use it directly as a
 * list subscript.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BaKaAlbum
{
    /// <summary>
    /// アプリケーション全体のコンフィグ設定を管理するクラス
    /// </summary>
    [Serializable()]
    public class DataConfig
    {
        /// <summary>
        /// 現在使用しているの要素の一覧
        /// </summary>
        public List<DataElement> m_aoElement = new List<DataElement>();

        /// <summary>
        /// かのじょリストの表示コラム設定
        /// </summary>
        public DataConfigShowMenu m_oShowCaptionKanojoList = new DataConfigShowMenu();

        /// <summary>
        /// 要素かののじょページの表示コラム設定
        /// </summary>
        public DataConfigShowMenu m_oShowCaptionElmKanojoList = new DataConfigShowMenu();

        /// <summary>
        /// 公式サイトURL
        /// </summary>
        public String m_sOfficialURL = "http://www.barcodekanojo.com/";

        /// <summary>
        /// ログイン先URL
        /// </summary>
        public String m_sLoginFix = "login";

        /// <summary>
        /// ダッシュボード
        /// </summary>
        public String m_sDashBoardFix = "dashboard";

        /// <summary>
        /// アルバム(ページ番号は page で渡す)
        /// </summary>
        public String m_sAlbumFix = "album";

        /// <summary>
        /// 要素が存在するかを確認します
        /// 
        /// 存在する場合はそのインデックス、無い場合は-1を返します
        /// </summary>
        public int IsExistElement(String sElem) {
            // Linear scan with exact, case-sensitive string equality. If names repeat, the first
            // match wins, and an empty list returns -1.
            for (int i = 0; i < m_aoElement.Count; i++) {
                if (m_aoElement[i].m_sName == sElem) {
                    return m_aoElement[i].m_nIndex;
                }
            }
            return -1;
        }

        /// <summary>
        /// 要素にレジストしようと試みます
        /// 
        /// もし存在しない場合は新規に作ります
        /// </summary>
        /// <returns></returns>
        public DataElement RegistElement(String sElemName) {
            int n = IsExistElement(sElemName);

            // 要素が存在した場合は、その参照を返す
            if (n >= 0) {
                return m_aoElement[n];
            }

            // ない場合は追加して返す
            DataElement rElem = new DataElement();
            rElem.m_sName = sElemName;
            // Assigned before Add, so the index equals the element's position once added. For
            // example, with three elements already stored, the new one gets 3.
            rElem.m_nIndex = m_aoElement.Count;

            m_aoElement.Add(rElem);
            return rElem;
        }

        /// <summary>
        /// かのじょ情報を要素にレジストしようと試みます
        /// 
        /// もし存在しない場合は新規につくります
        /// </summary>
        /// <returns></returns>
        public DataElement RegistElement(String sElemName, DataKanojo rKanojo) {
            int n = IsExistElement(sElemName);

            // 要素が存在した場合は、その参照を返す
            if (n >= 0) {
                // An existing element receives the kanojo through its own AddKanojo, while a new
                // element below has it appended straight to m_arKanojos.
                m_aoElement[n].AddKanojo(rKanojo);
                return m_aoElement[n];
            }

            // ない場合は追加して返す
            DataElement rElem = new DataElement();
            rElem.m_sName = sElemName;
            rElem.m_nIndex = m_aoElement.Count;
            // かのじょ追加
            rElem.m_arKanojos.Add(rKanojo);

            m_aoElement.Add(rElem);
            return rElem;
        }

        /// <summary>
        /// かのじょ情報を要素から削除しようと試みます
        /// 
        /// もし存在しない場合は何もしません
        /// </summary>
        public void RemoveKanojoElement(String sElemName, DataKanojo rKanojo) {
            int n = IsExistElement(sElemName);

            // 要素が存在した場合は、かのじょを削除する
            if (n >= 0) {
                // An unknown element name is ignored, so the caller need not check registration
                // before removing.
                m_aoElement[n].RemoveKanojo(rKanojo);
            }
        }
    }
}
