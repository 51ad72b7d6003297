// スタンドイン: Internet Explorer のブラウザコントロール(System.Windows.Forms.WebBrowser)の代わり。
// Mono の WebBrowser はここではページを読まないので、Windows 以外のビルドではこちらを使う。
// プログラムが呼ぶメンバだけを同じシグネチャで持ち、ページは HttpWebRequest で取得して
// その本文をそのまま Document.Body.OuterHtml として返す(描画はしない)。
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BaKaAlbum
{
    public class WebBrowser : Control
    {
        /// <summary>
        /// 取得したページ(Document.Body.OuterHtml で本文を返す)
        /// </summary>
        public class HtmlPage
        {
            public String OuterHtml = "";
            public HtmlPage Body { get { return this; } }
        }

        /// <summary>
        /// セッションのクッキー
        /// </summary>
        private CookieContainer m_oCookies = new CookieContainer();

        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        public Uri Url { get; private set; }

        public HtmlPage Document { get; private set; }

        /// <summary>
        /// 真似ているIEのバージョン(7のシリアライズ)
        /// </summary>
        public Version Version { get { return new Version(7, 0); } }

        public void Navigate(String urlString) {
            Navigate(urlString, null, null, null);
        }

        /// <summary>
        /// targetFrameName and additionalHeaders are ignored and the body is always decoded as
        /// UTF-8, unlike the real control; a failed request with no response still raises
        /// DocumentCompleted with an empty page.
        /// </summary>
        public void Navigate(String urlString, String targetFrameName, byte[] postData, String additionalHeaders) {
            // UIスレッドへ戻すためにハンドルを作っておく
            if (!IsHandleCreated) {
                CreateHandle();
            }
            ThreadPool.QueueUserWorkItem(delegate {
                HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(urlString);
                oRequest.CookieContainer = m_oCookies;
                HttpWebResponse oResponse;
                try {
                    if (postData != null) {
                        oRequest.Method = "POST";
                        oRequest.ContentType = "application/x-www-form-urlencoded";
                        using (Stream oOut = oRequest.GetRequestStream()) {
                            oOut.Write(postData, 0, postData.Length);
                        }
                    }
                    oResponse = (HttpWebResponse)oRequest.GetResponse();
                }
                catch (WebException ex) {
                    oResponse = (HttpWebResponse)ex.Response;
                }
                HtmlPage oPage = new HtmlPage();
                Uri oUrl = new Uri(urlString);
                if (oResponse != null) {
                    using (StreamReader oIn = new StreamReader(oResponse.GetResponseStream(), Encoding.UTF8)) {
                        oPage.OuterHtml = oIn.ReadToEnd();
                    }
                    oUrl = oResponse.ResponseUri;
                    oResponse.Close();
                }
                BeginInvoke((MethodInvoker)delegate {
                    Url = oUrl;
                    Document = oPage;
                    if (DocumentCompleted != null) {
                        DocumentCompleted(this, new WebBrowserDocumentCompletedEventArgs(oUrl));
                    }
                });
            });
        }
    }
}
