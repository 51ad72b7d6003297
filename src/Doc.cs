using System;
using System.Windows.Forms;

namespace BaKaAlbum
{
    /// <summary>
    /// このアプリケーションのドキュメントクラス
    /// </summary>
    [Serializable()]
    public class Doc
    {
        /// <summary>
        /// Config設定
        /// </summary>
        public DataConfig m_oConfig = new DataConfig();

        /// <summary>
        /// メールアドレス
        /// </summary>
        public String m_sMailAddress;
        /// <summary>
        /// パスワード
        /// </summary>
        public String m_sPassWd;
        /// <summary>
        /// ログイン中かどうか
        /// </summary>
        public bool m_bLogined= false;

        /// <summary>
        /// 最後に確認した時間
        /// </summary>
        public DateTime m_tLastCheck = new DateTime();


        /// <summary>
        /// カノジョFavoriteβ
        /// </summary>
        public DataKareshi m_oKareshi = new DataKareshi();

        /// <summary>
        /// 公式サーバ時刻
        /// </summary>
        public DataHealTime m_oHealTime = new DataHealTime();

        /// <summary>
        /// アクティビティ
        /// </summary>
        public DataActivity m_oActivity = new DataActivity();

        /// <summary>
        /// イメージ管理DB
        /// </summary>
        [NonSerialized()]
        public DataImage m_oImages = new DataImage();
        /// <summary>
        /// WebBrowseコントローラ
        /// </summary>
        [NonSerialized()]
        public WebBrowser m_pWebBrowser;

        /// <summary>
        /// ドキュメントを初期化します
        /// </summary>
        public void Init() {
            // Back-references are not rebuilt by deserialization as set here, so this must run
            // after loading a Doc before either child uses m_pDoc.
            m_oKareshi.m_pDoc = this;
            m_oActivity.m_pDoc = this;
        }
    }
}
