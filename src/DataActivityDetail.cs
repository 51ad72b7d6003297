/*
 * Turns one notification-history HTML fragment into a serializable record of a single activity,
 * then renders that record as display strings. SetData must run first. It hands the HTML to
 * HtmlActivity, stores the detected type, and copies only the fields that type uses, plus the
 * action time and how precisely that time is known. GetTypeText and GetActivityText read those
 * fields back keyed on m_nActivityType, and GetTimeText keyed on m_nPastTimeQuality.
 */
using System;

namespace BaKaAlbum
{
    /// <summary>
    /// アクティビティの構造体
    /// </summary>
    [Serializable()]
    public class DataActivityDetail
    {
        /// <summary>
        /// LVアップした場合のレベル
        /// </summary>
        public Int32 m_nLevel = 0;

        /// <summary>
        /// かのじょID
        /// </summary>
        public Int32 m_nKanojoID = 0;
        /// <summary>
        /// NTRタイプの場合の相手ID
        /// </summary>
        public Int32 m_nEnemyID = 0;

        /// <summary>
        /// 経過時間の厳密さ
        /// 0 3hまで分単位で表示
        /// 1 12hまで時間単位で表示
        /// 2 48hまで時間単位で表示
        /// 3 30dayまで日単位で表示
        /// 4 1年以上月単位で表示
        /// </summary>
        public int m_nPastTimeQuality = 0;

        /// <summary>
        /// アクティビティの種類
        /// </summary>
        public eActivity m_nActivityType = eActivity.eActivity_I_LvUp;

        /// <summary>
        /// かのじょ名
        /// </summary>
        public String m_sKanojoName = "";

        /// <summary>
        /// 相手の名前
        /// </summary>
        public String m_sEnemyName = "";

        /// <summary>
        /// アクション時刻
        /// </summary>
        public DateTime m_oActTime = new DateTime();

        /// <summary>
        /// 登録時刻
        /// </summary>
        public DateTime m_oRegistTime = new DateTime();


        /// <summary>
        /// 通知履歴を解析して表示用の構造体に変換します
        /// </summary>
        /// <param name="sHTML">解析するHTML</param>
        /// <param name="nMyKareshiID">私の彼氏のID</param>
        public void SetData(String sHTML, Int32 nMyKareshiID) {
            // The parser gets the caller's kareshi ID together with the HTML. Every value stored
            // below comes from its getters, and this method does no parsing of its own.
            HtmlActivity oHtmlActivity = new HtmlActivity(sHTML, nMyKareshiID);
            m_nActivityType = oHtmlActivity.GetActivityType();

            // Fields a type does not use are not cleared, so reusing an instance for a different
            // activity keeps the earlier level or names. eActivity_Unknown, and any type not
            // listed, fills none of them.
            switch (m_nActivityType) {
                // レベルアップ
            case eActivity.eActivity_I_LvUp:
                m_nLevel = oHtmlActivity.GetLevel();
                break;
                // 自動生成
            case eActivity.eActivity_I_Create:
                oHtmlActivity.GetKanojo(ref m_nKanojoID, ref m_sKanojoName);
                break;
                // フレ登録
            case eActivity.eActivity_I_Friend:
                oHtmlActivity.GetKanojo(ref m_nKanojoID, ref m_sKanojoName);
                break;
                // NTR(自)、フレ登録(相)、スキャン(相)、NTR(相)の場合
            case eActivity.eActivity_I_Ntr:    
            case eActivity.eActivity_U_Friend: 
            case eActivity.eActivity_U_Damage: 
            case eActivity.eActivity_U_Ntr:    
                oHtmlActivity.GetKanojo(ref m_nKanojoID, ref m_sKanojoName);
                oHtmlActivity.GetEnemy(ref m_nEnemyID, ref m_sEnemyName);
                break;
            }
            // Runs whatever the type, including eActivity_Unknown.
            oHtmlActivity.GetPastTime(ref m_oActTime, ref m_nPastTimeQuality);

            // Local time at parsing, kept apart from m_oActTime, which holds when the activity
            // itself happened.
            m_oRegistTime = System.DateTime.Now;
        }

        /// <summary>
        /// タイプをあらわす文字列を取得します
        /// 
        /// e.g. 【自】NTR
        /// </summary>
        /// <returns></returns>
        public String GetTypeText() {
            // A type without a case here falls through to the empty string at the end.
            switch (m_nActivityType) {
            case eActivity.eActivity_Unknown:
                return "【謎】不明";
            case eActivity.eActivity_I_LvUp:
                return "【自】LvUp";
            case eActivity.eActivity_I_Create:
                return "【自】生成";
            case eActivity.eActivity_I_Ntr:
                return "【自】NTR";
            case eActivity.eActivity_I_Friend:
                return "【自】フレ登録";
            case eActivity.eActivity_U_Friend:
                return "【被】フレ登録";
            case eActivity.eActivity_U_Damage:
                return "【被】アプローチ";
            case eActivity.eActivity_U_Ntr:
                return "【被】NTR";
            }
            return "";
        }

        /// <summary>
        /// アクティビティの内容を表す文字列を取得します
        /// 
        /// e.g. ‘かのじょ’を‘相手’から奪いました。
        /// </summary>
        /// <returns></returns>
        public String GetActivityText() {
            // This initial single space is what comes back for eActivity_Unknown and for any type
            // without a case below.
            String sResult = " ";
            switch (m_nActivityType) {
                // LvUp
            case eActivity.eActivity_I_LvUp:
                sResult = "レベル " + m_nLevel.ToString() + " になりました。 ";
                break;
                // 自動生成
            case eActivity.eActivity_I_Create:
                sResult = "‘" + this.m_sKanojoName + "’を生成しました。 ";
                break;
                // NTR(自)
            case eActivity.eActivity_I_Ntr:
                sResult = "‘" + this.m_sKanojoName + "’を‘" + m_sEnemyName + "’から奪いました。 ";
                break;
                // フレ登録(自)
            case eActivity.eActivity_I_Friend:
                sResult = "‘" + this.m_sKanojoName + "’を友達リストに追加しました。";
                break;
                // フレ登録(相)
            case eActivity.eActivity_U_Friend:
                // For U_Friend and U_Damage the enemy is the subject and the kanojo the object.
                // U_Ntr instead makes the kanojo the subject, taken by the enemy.
                sResult = "‘" + this.m_sEnemyName + "’は、‘" + this.m_sKanojoName + "’を友達リストに追加しました。";
                break;
                // スキャン(相)
            case eActivity.eActivity_U_Damage:
                sResult = "‘" + this.m_sEnemyName + "’は、‘" + this.m_sKanojoName + "’にアプローチしました。";
                break;
                // NTR(相)
            case eActivity.eActivity_U_Ntr:
                sResult = "‘" + this.m_sKanojoName + "’は、‘" + m_sEnemyName + "’に奪われました。 ";
                break;
            }
            return sResult;
        }

        /// <summary>
        /// アクション時間を表す文字列を取得します
        /// 
        /// </summary>
        /// <returns></returns>
        public String GetTimeText() {
            String sResult = "";
            // Each higher quality value drops one more time component. 0 keeps seconds, 1 keeps
            // minutes, 2 keeps the hour with an "h" suffix, 3 keeps the day with "day", 4 keeps
            // the month with "mon", and 5 keeps only the year with "year". Any other value returns
            // the empty string. Components use plain ToString with no zero padding, so hour 9,
            // minute 7, second 4 prints as "9:7:4".
            switch (m_nPastTimeQuality) {
            // 3時間以内
            case 0:
                sResult = m_oActTime.Year.ToString() + "/" + m_oActTime.Month.ToString()
                        + "/" + m_oActTime.Day.ToString() + " " + m_oActTime.Hour.ToString()
                        + ":" + m_oActTime.Minute.ToString() + ":" + m_oActTime.Second.ToString();
                break;
            // 12時間以内
            case 1:
                sResult = m_oActTime.Year.ToString() + "/" + m_oActTime.Month.ToString()
                        + "/" + m_oActTime.Day.ToString() + " " + m_oActTime.Hour.ToString()
                        + ":" + m_oActTime.Minute.ToString();
                break;
            // 48時間以内
            case 2:
            {
                sResult = m_oActTime.Year.ToString() + "/" + m_oActTime.Month.ToString()
                        + "/" + m_oActTime.Day.ToString() + " " + m_oActTime.Hour.ToString() + "h";
                break;
            }
            // 30日以内
            case 3:
            {
                sResult = m_oActTime.Year.ToString() + "/" + m_oActTime.Month.ToString()
                        + "/" + m_oActTime.Day.ToString() + "day";
                break;
            }
            // それ以上
            case 4:
            {
                sResult = m_oActTime.Year.ToString() + "/" + m_oActTime.Month.ToString() + "mon";
                break;
            }
            case 5:
            {
                sResult = m_oActTime.Year.ToString() + "year";
                break;
            }
            }
            return sResult;
        }
    }
}
