/*
 * Test support for the main window: a shared fixture starts the Python stub site on a free
 * loopback port and makes it the process-wide web proxy. The helpers then drive the form as a user
 * would, by clearing saved state, editing grid cells, clicking update and pumping messages until
 * work finishes. Parallel runs are off because the proxy setting and the single stub process are
 * shared by all tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BaKaAlbum.Tests
{
    /// <summary>
    /// stubs/site.py を空いたポートで起動し、プロキシとして使う
    /// </summary>
    public class SiteFixture : IDisposable
    {
        private Process m_oSite;

        public SiteFixture() {
            // Port 0 lets the OS pick a free port; the listener is stopped so the script can bind
            // that same port.
            TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            int nPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
            oListener.Stop();

            String sDir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test output folder toward the root until a folder holding
            // stubs/site.py is found.
            while (!File.Exists(Path.Combine(sDir, "stubs", "site.py"))) {
                sDir = Path.GetDirectoryName(sDir);
            }
            ProcessStartInfo oInfo = new ProcessStartInfo("python3", "\"" + Path.Combine(sDir, "stubs", "site.py") + "\" " + nPort);
            oInfo.UseShellExecute = false;
            oInfo.RedirectStandardOutput = true;
            m_oSite = Process.Start(oInfo);
            // Blocks until the script writes its first line, taken as the sign that it is
            // listening.
            m_oSite.StandardOutput.ReadLine();
            // WebRequests that do not set their own proxy now go through the stub.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", nPort);
        }

        public void Dispose() {
            m_oSite.Kill();
        }
    }

    /// <summary>
    /// Tests marked with the "site" collection share one SiteFixture instance.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    /// <summary>
    /// 利用者と同じようにメインウィンドウを動かす
    /// </summary>
    public static class App
    {
        /// <summary>
        /// Default credentials that Update types into the form.
        /// </summary>
        public const String MAIL = "kareshi@example.com";
        public const String PASSWD = "barcode";

        /// <summary>
        /// 保存したドキュメントもキャッシュも無い状態で起動する
        /// </summary>
        public static FormMain StartNew() {
            File.Delete(FormMain.DocPath);
            foreach (String sDir in new String[] { "img_catch", "html" }) {
                if (Directory.Exists(Path.Combine(FormMain.AppDir, sDir))) {
                    Directory.Delete(Path.Combine(FormMain.AppDir, sDir), true);
                }
            }
            FormMain oForm = new FormMain();
            oForm.Show();
            return oForm;
        }

        /// <summary>
        /// かのじょリストのセルを書き換えて、表示が作り直されるのを待つ
        /// </summary>
        public static void Edit(DataGridView oGrid, int nCol, int nRow, String sValue) {
            oGrid[nCol, nRow].Value = sValue;
            // One message pass lets handlers raised by the value change run.
            Application.DoEvents();
        }

        /// <summary>
        /// 更新ボタンを押して終わるまで待つ
        /// </summary>
        public static void Update(FormMain oForm, String sMail = MAIL, String sPassWd = PASSWD) {
            oForm.m_oTextMail.Text = sMail;
            oForm.m_oTextPassWd.Text = sPassWd;
            oForm.m_oButtonUpdate.PerformClick();
            // Returns once the form's m_bUpdating flag reads false.
            Pump(() => !oForm.m_bUpdating);
        }

        /// <summary>
        /// 条件が満たされるまでメッセージを処理する
        /// </summary>
        public static void Pump(Func<bool> fDone) {
            DateTime tLimit = DateTime.Now.AddSeconds(60);
            while (!fDone()) {
                // Fails the test with "timeout" after 60 seconds.
                Assert.True(DateTime.Now < tLimit, "timeout");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// 表示メニューの項目
        /// </summary>
        public static ToolStripMenuItem MenuItem(ToolStripMenuItem oMenu, String sCaption) {
            // Only an exact text match counts; the first match is returned, or null when none
            // matches.
            foreach (ToolStripMenuItem oItem in oMenu.DropDownItems) {
                if (oItem.Text == sCaption) {
                    return oItem;
                }
            }
            return null;
        }
    }
}
