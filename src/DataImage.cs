using System;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.ComponentModel;

namespace BaKaAlbum
{
    /// <summary>
    /// カレシ、カノジョのイメージを管理するデータベース
    /// </summary>
    public class DataImage
    {
        /// <summary>
        /// ダウンロードに使用するWebClient
        /// </summary>
        [NonSerialized()]
        private WebClient downloadClient;

        /// <summary>
        /// キャッチしてあるかどうかを判定します
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public Boolean IsCatched(String sPath) {
            // Existence of the file alone counts as cached; a failed download is deleted, but one
            // cut short without an error still counts.
            return System.IO.File.Exists(sPath);
        }

        /// <summary>
        /// かれしアイコンのパスを取得します
        /// </summary>
        /// <param name="nKareshiID"></param>
        /// <returns></returns>
        public String GetKareshiIconPath(Int32 nKareshiID) {
            String sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sPath = sPath + "\\img_catch\\kareshi\\" + nKareshiID.ToString() + ".png";
            return sPath;
        }

        /// <summary>
        /// かのじょアイコンのパスを取得します
        /// </summary>
        /// <param name="nKanojoID"></param>
        /// <returns></returns>
        public String GetKanojoIconPath(Int32 nKanojoID) {
            String sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sPath = sPath + "\\img_catch\\kanojo\\" + nKanojoID.ToString() + ".png";
            return sPath;
        }

        /// <summary>
        /// カレシのアイコンをダウンロードします
        /// </summary>
        /// <param name="nKareshiID"></param>
        /// <param name="sURL"></param>
        public void DownloadKareshiIcon(Int32 nKareshiID, String sURL) {
            String sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sPath = sPath + "\\img_catch\\kareshi\\" + nKareshiID.ToString() + ".png";
            // Kareshi icons are always downloaded and overwrite any cached file, unlike kanojo
            // icons.
            DownloadImage(sPath, sURL);
        }

        /// <summary>
        /// カノジョのアイコンをダウンロードします
        /// </summary>
        /// <param name="nKanojoID"></param>
        /// <param name="sURL"></param>
        public void DownloadKanojoIcon(Int32 nKanojoID, String sURL) {
            String sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sPath = sPath + "\\img_catch\\kanojo\\" + nKanojoID.ToString() + ".png";

            // Kanojo icons are fetched only once; a later icon URL change is not reflected.
            if (System.IO.File.Exists(sPath)) {
                return;
            }

            DownloadImage(sPath, sURL);
        }
        
        /// <summary>
        /// イメージをダウンロードします
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="sURL"></param>
        /// <returns></returns>
        public void DownloadImage(String sPath, String sURL) {
            // 引数エラー
            if ((sPath == "") || (sURL == "")) {
                return;
            }

            // ダウンロード開始
            System.Uri oUri = new System.Uri(sURL);
            // WebClient がNULLか、前のダウンロード中なら作成する
            if ((downloadClient == null) || downloadClient.IsBusy) {
                downloadClient = new WebClient();
                downloadClient.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadClient_DownloadFileCompleted);
            }
            downloadClient.DownloadFileAsync(oUri, sPath, sPath);

        }

        /// <summary>
        /// ダウンロード完了時に呼び出されるメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void downloadClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
            // エラーの場合 (途中のファイルはキャッシュ済みとみなされるので消す)
            if (e.Error != null) {
                System.IO.File.Delete((String)e.UserState);
                return;
            }
            // キャンセルの場合
            if (e.Cancelled == true) {
                return;
            }
            System.Console.WriteLine("ダウンロードが完了しました。");
        }

    }
}
