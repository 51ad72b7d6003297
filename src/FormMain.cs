/*
 * Logs in to the site through the browser control, walks its pages in a fixed order, and shows the
 * player, activity and kanojo data gathered from them. StartUpdate posts the login form; every
 * DocumentCompleted is then parsed according to m_eStep, which moves from login to dashboard,
 * through album pages until one has no kanojo, and then to each kanojo not yet read in detail,
 * before EndUpdate saves and refreshes. m_bUpdating blocks a second start and makes page loads
 * outside an update be ignored. The Doc is read from a binary file beside the executable at start
 * and written back on closing and after an update that logged in. Every view is rebuilt from the
 * Doc by RefreshViews, and an edit to the attribute column is stored on the kanojo before a
 * deferred refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;

namespace BaKaAlbum
{
    /// <summary>
    /// メインウィンドウ
    /// </summary>
    public class FormMain : Form
    {
        /// <summary>
        /// 更新の段階
        /// </summary>
        private enum eStep { Login, Dashboard, Album, Kanojo }

        /// <summary>
        /// ドキュメント
        /// </summary>
        public Doc m_oDoc;

        /// <summary>
        /// 更新中かどうか
        /// </summary>
        public bool m_bUpdating = false;

        /// <summary>
        /// Page the browser was last sent to; OnDocumentCompleted reads it to decide how to parse
        /// the page that just loaded, so it must be set before each navigation starts.
        /// </summary>
        private eStep m_eStep;
        /// <summary>
        /// 1-based number of the album page being loaded, handed to GetKanojos and raised by one
        /// for the next page.
        /// </summary>
        private int m_nAlbumPage;
        /// <summary>
        /// Index into m_aoKanojos of the kanojo page being loaded; it is -1 just before the first
        /// NextKanojo, which increments before testing.
        /// </summary>
        private int m_nKanojo;

        /// <summary>
        /// The same control is handed to the Doc in the constructor and fires OnDocumentCompleted
        /// for every page of an update.
        /// </summary>
        public WebBrowser m_oWebBrowser = new WebBrowser();
        public TextBox m_oTextMail = new TextBox();
        public TextBox m_oTextPassWd = new TextBox();
        public Button m_oButtonUpdate = new Button();
        public ToolStripStatusLabel m_oStatus = new ToolStripStatusLabel();
        public PictureBox m_oPictKareshi = new PictureBox();
        public Label m_oLabelKareshi = new Label();
        public ListView m_oListActivity = new ListView();
        public DataGridView m_oGridKanojo = new DataGridView();
        public ListBox m_oListElement = new ListBox();
        public DataGridView m_oGridElmKanojo = new DataGridView();
        /// <summary>
        /// Parent menu items; InitShowMenu gives each one checkable child per column caption.
        /// </summary>
        public ToolStripMenuItem m_oMenuKanojoList = new ToolStripMenuItem("かのじょリストの列");
        public ToolStripMenuItem m_oMenuElmKanojoList = new ToolStripMenuItem("属性かのじょリストの列");

        /// <summary>
        /// アプリケーションのフォルダ
        /// </summary>
        public static String AppDir {
            // Folder of the running assembly; the data file, the image cache and the html folder
            // all live under it.
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        /// <summary>
        /// ドキュメントの保存先
        /// </summary>
        public static String DocPath {
            // Single file that holds the whole serialized Doc, login text and column settings
            // included.
            get { return Path.Combine(AppDir, "BaKaAlbum.dat"); }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormMain() {
            // コードが書き込むフォルダを作る
            Directory.CreateDirectory(Path.Combine(AppDir, "img_catch", "kareshi"));
            // CreateDirectory also makes missing parent folders and does nothing when the folder
            // already exists, so this runs safely on every start.
            Directory.CreateDirectory(Path.Combine(AppDir, "img_catch", "kanojo"));
            Directory.CreateDirectory(Path.Combine(AppDir, "html"));

            // The Doc must be loaded before InitializeComponent, which reads mail, password and
            // column settings from it, and RefreshViews must come last because it fills the
            // controls built there.
            m_oDoc = LoadDoc();
            m_oDoc.m_pWebBrowser = m_oWebBrowser;
            InitializeComponent();
            RefreshViews();
        }

        /// <summary>
        /// コントロールを配置します
        /// </summary>
        private void InitializeComponent() {
            Text = "BaKaAlbum";
            ClientSize = new Size(900, 600);

            // ログイン
            Panel oPanelLogin = new Panel();
            oPanelLogin.Dock = DockStyle.Top;
            oPanelLogin.Height = 32;
            Label oLabelMail = new Label();
            oLabelMail.Text = "メールアドレス";
            oLabelMail.SetBounds(8, 8, 90, 20);
            m_oTextMail.SetBounds(100, 5, 200, 20);
            m_oTextMail.Text = m_oDoc.m_sMailAddress;
            Label oLabelPassWd = new Label();
            oLabelPassWd.Text = "パスワード";
            oLabelPassWd.SetBounds(310, 8, 70, 20);
            m_oTextPassWd.SetBounds(380, 5, 150, 20);
            m_oTextPassWd.UseSystemPasswordChar = true;
            m_oTextPassWd.Text = m_oDoc.m_sPassWd;
            m_oButtonUpdate.Text = "更新";
            m_oButtonUpdate.SetBounds(540, 4, 80, 24);
            m_oButtonUpdate.Click += delegate { StartUpdate(); };
            oPanelLogin.Controls.AddRange(new Control[] { oLabelMail, m_oTextMail, oLabelPassWd, m_oTextPassWd, m_oButtonUpdate });

            // カレシとアクティビティ
            TabPage oTabKareshi = new TabPage("カレシ");
            Panel oPanelKareshi = new Panel();
            oPanelKareshi.Dock = DockStyle.Top;
            oPanelKareshi.Height = 156;
            m_oPictKareshi.SetBounds(8, 8, 100, 100);
            m_oPictKareshi.SizeMode = PictureBoxSizeMode.Zoom;
            m_oLabelKareshi.SetBounds(120, 8, 500, 140);
            oPanelKareshi.Controls.AddRange(new Control[] { m_oPictKareshi, m_oLabelKareshi });
            m_oListActivity.Dock = DockStyle.Fill;
            m_oListActivity.View = View.Details;
            m_oListActivity.FullRowSelect = true;
            m_oListActivity.Columns.Add("種類", 120);
            m_oListActivity.Columns.Add("内容", 500);
            m_oListActivity.Columns.Add("時刻", 150);
            oTabKareshi.Controls.Add(m_oListActivity);
            oTabKareshi.Controls.Add(oPanelKareshi);

            // かのじょリスト
            TabPage oTabKanojo = new TabPage("かのじょ");
            InitGrid(m_oGridKanojo);
            oTabKanojo.Controls.Add(m_oGridKanojo);

            // 属性
            TabPage oTabElement = new TabPage("属性");
            m_oListElement.Dock = DockStyle.Left;
            m_oListElement.Width = 160;
            m_oListElement.SelectedIndexChanged += delegate { RefreshElmKanojoList(); };
            InitGrid(m_oGridElmKanojo);
            oTabElement.Controls.Add(m_oGridElmKanojo);
            oTabElement.Controls.Add(m_oListElement);

            // ブラウザ
            TabPage oTabBrowser = new TabPage("ブラウザ");
            m_oWebBrowser.Dock = DockStyle.Fill;
            m_oWebBrowser.DocumentCompleted += OnDocumentCompleted;
            oTabBrowser.Controls.Add(m_oWebBrowser);

            TabControl oTab = new TabControl();
            oTab.Dock = DockStyle.Fill;
            oTab.TabPages.AddRange(new TabPage[] { oTabKareshi, oTabKanojo, oTabElement, oTabBrowser });

            // 表示メニュー
            MenuStrip oMenu = new MenuStrip();
            ToolStripMenuItem oMenuShow = new ToolStripMenuItem("表示(&V)");
            oMenuShow.DropDownItems.Add(m_oMenuKanojoList);
            oMenuShow.DropDownItems.Add(m_oMenuElmKanojoList);
            oMenu.Items.Add(oMenuShow);
            InitShowMenu(m_oMenuKanojoList, m_oDoc.m_oConfig.m_oShowCaptionKanojoList);
            InitShowMenu(m_oMenuElmKanojoList, m_oDoc.m_oConfig.m_oShowCaptionElmKanojoList);

            StatusStrip oStatusStrip = new StatusStrip();
            oStatusStrip.Items.Add(m_oStatus);

            Controls.Add(oTab);
            Controls.Add(oPanelLogin);
            Controls.Add(oMenu);
            Controls.Add(oStatusStrip);
            MainMenuStrip = oMenu;
            FormClosing += delegate { SaveDoc(); };
        }

        /// <summary>
        /// かのじょリストのグリッドを設定します(属性の列だけ編集できる)
        /// </summary>
        private void InitGrid(DataGridView oGrid) {
            // Only settings shared by both grids are set here; columns, their ReadOnly flags and
            // rows are rebuilt by FillKanojoGrid on every refresh.
            oGrid.Dock = DockStyle.Fill;
            oGrid.AllowUserToAddRows = false;
            oGrid.AllowUserToDeleteRows = false;
            oGrid.RowHeadersVisible = false;
            // Both grids share one handler, which finds the kanojo through the row Tag, so it
            // serves either grid.
            oGrid.CellValueChanged += OnKanojoCellValueChanged;
        }

        /// <summary>
        /// 表示コラムのメニューを作ります
        /// </summary>
        private void InitShowMenu(ToolStripMenuItem oMenu, DataConfigShowMenu oShow) {
            // Item i stands for caption i, the same column number FillKanojoGrid and GetCellValue
            // use.
            for (int i = 0; i < oShow.m_asCaption.Count; i++) {
                // A copy per iteration: a lambda capturing i would see the shared loop variable,
                // which ends at Count, so every item would toggle the same out-of-range column.
                int nCol = i;
                ToolStripMenuItem oItem = new ToolStripMenuItem(oShow.m_asCaption[i]);
                oItem.Checked = oShow.m_abShow[i];
                // A disabled item cannot be clicked, so its show flag stays as loaded.
                oItem.Enabled = oShow.m_abEnable[i];
                oItem.Click += delegate {
                    // The flag lives in the Doc's config, so the choice is saved with the
                    // document; RefreshViews then rebuilds the grid's columns.
                    oShow.m_abShow[nCol] = !oShow.m_abShow[nCol];
                    oItem.Checked = oShow.m_abShow[nCol];
                    RefreshViews();
                };
                oMenu.DropDownItems.Add(oItem);
            }
        }

        /// <summary>
        /// 保存してあるドキュメントを読み込みます。無ければ新規に作ります
        /// </summary>
        private Doc LoadDoc() {
            // A fresh Doc is used when no file exists yet.
            Doc oDoc = new Doc();
            if (File.Exists(DocPath)) {
                using (FileStream oIn = new FileStream(DocPath, FileMode.Open, FileAccess.Read)) {
                    // The whole object graph comes from the file, so a file written by an
                    // incompatible Doc class fails here with an exception.
                    oDoc = (Doc)new BinaryFormatter().Deserialize(oIn);
                }
                // 逆シリアル化で空になったものを作り直す
                oDoc.m_oKareshi.m_dKanojos = new Dictionary<int, DataKanojo>();
                foreach (DataKanojo rKanojo in oDoc.m_oKareshi.m_aoKanojos) {
                    oDoc.m_oKareshi.m_dKanojos.Add(rKanojo.m_nID, rKanojo);
                }
                // The image helper is a new instance, not the one read from the file.
                oDoc.m_oImages = new DataImage();
            }
            // Init runs on new and loaded documents alike; the tests expect m_oKareshi and
            // m_oActivity to point back to this Doc afterwards.
            oDoc.Init();
            return oDoc;
        }

        /// <summary>
        /// ドキュメントを保存します
        /// </summary>
        public void SaveDoc() {
            // FileMode.Create replaces the whole file on every save.
            using (FileStream oOut = new FileStream(DocPath, FileMode.Create)) {
                new BinaryFormatter().Serialize(oOut, m_oDoc);
            }
        }

        /// <summary>
        /// 状態を表示します
        /// </summary>
        private void SetStatus(String sText) {
            m_oStatus.Text = sText;
        }

        /// <summary>
        /// 公式サイトのページを開きます
        /// </summary>
        private void Navigate(eStep eNext, String sFix, String sStatus) {
            // The step is set before the request starts, so the page's completion is parsed as
            // this step.
            m_eStep = eNext;
            SetStatus(sStatus);
            m_oWebBrowser.Navigate(m_oDoc.m_oConfig.m_sOfficialURL + sFix);
        }

        /// <summary>
        /// アルバムのページを開きます
        /// </summary>
        private void NavigateAlbum(int nPage) {
            m_nAlbumPage = nPage;
            // For page 3 the suffix becomes m_sAlbumFix + "?page=3", and the status reads "アルバム 3
            // ページ目を読み込み中...".
            Navigate(eStep.Album, m_oDoc.m_oConfig.m_sAlbumFix + "?page=" + nPage, "アルバム " + nPage + " ページ目を読み込み中...");
        }

        /// <summary>
        /// 更新を始めます(ログイン → ダッシュボード → アルバム → 各かのじょ)
        /// </summary>
        public void StartUpdate() {
            // A click while an update runs is ignored; the button is disabled as well.
            if (m_bUpdating) {
                return;
            }
            m_bUpdating = true;
            m_oButtonUpdate.Enabled = false;
            // The typed values are stored in the Doc, so they are written to the data file with
            // it.
            m_oDoc.m_sMailAddress = m_oTextMail.Text;
            m_oDoc.m_sPassWd = m_oTextPassWd.Text;

            m_eStep = eStep.Login;
            SetStatus("ログイン中...");
            // Both values are percent-encoded for a form body, e.g. "a+b@x" becomes "a%2Bb%40x",
            // so "+" and "&" in a password cannot split or alter the fields.
            String sPost = "email=" + Uri.EscapeDataString(m_oDoc.m_sMailAddress) + "&password=" + Uri.EscapeDataString(m_oDoc.m_sPassWd);
            // Passing post data makes this a POST with a form content type; the page it returns is
            // handled as the Login step.
            m_oWebBrowser.Navigate(m_oDoc.m_oConfig.m_sOfficialURL + m_oDoc.m_oConfig.m_sLoginFix, "",
                Encoding.UTF8.GetBytes(sPost), "Content-Type: application/x-www-form-urlencoded\r\n");
        }

        /// <summary>
        /// 更新を終えます
        /// </summary>
        private void EndUpdate(String sStatus) {
            // After a failed login m_bLogined is false and the data file is not written here.
            if (m_oDoc.m_bLogined) {
                SaveDoc();
            }
            RefreshViews();
            SetStatus(sStatus);
            m_oButtonUpdate.Enabled = true;
            // Cleared last, so the flag stays set until the views and status show the finished
            // state.
            m_bUpdating = false;
        }

        /// <summary>
        /// ページを読み終えたら、その段階の解析をして次のページへ進みます
        /// </summary>
        private void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
            // Pages loaded when no update runs, such as browsing in the browser tab, pass through
            // untouched.
            if (!m_bUpdating) {
                return;
            }
            // Every parser gets the whole body HTML and the browser's major version.
            String sHTML = m_oWebBrowser.Document.Body.OuterHtml;
            int nIEVer = m_oWebBrowser.Version.Major;

            switch (m_eStep) {
            // ログイン: ダッシュボードが返ってくれば成功
            case eStep.Login:
                // The response to the login post is parsed as a dashboard; finding the player ID
                // and name is the test of success, and both values are dropped because the
                // Dashboard step reads them again.
                int nID = 0;
                String sName = "";
                m_oDoc.m_bLogined = new HtmlDashboard(nIEVer, sHTML).GetKareshiIdName(ref nID, ref sName);
                if (!m_oDoc.m_bLogined) {
                    EndUpdate("ログインできませんでした。メールアドレスとパスワードを確かめてください。");
                    return;
                }
                Navigate(eStep.Dashboard, m_oDoc.m_oConfig.m_sDashBoardFix, "ダッシュボードを読み込み中...");
                break;
            // ダッシュボード
            case eStep.Dashboard:
                // The dashboard fills the player and activity, then album paging starts at page 1.
                ReadDashboard(nIEVer, sHTML);
                NavigateAlbum(1);
                break;
            // アルバム: かのじょがいないページまで読む
            case eStep.Album:
                // GetKanojos merges this page into the shared list and returns true while the page
                // held kanojos, so paging stops at the first empty page.
                HtmlKanojoList oList = new HtmlKanojoList(nIEVer, sHTML, m_oDoc, m_oDoc.m_oKareshi);
                oList.DebugOutputHtml();
                if (oList.GetKanojos(m_oDoc.m_oKareshi.m_aoKanojos, m_nAlbumPage)) {
                    NavigateAlbum(m_nAlbumPage + 1);
                    break;
                }
                // -1 because NextKanojo increments first, so the scan begins at index 0.
                m_nKanojo = -1;
                NextKanojo();
                break;
            // かのじょのページ
            case eStep.Kanojo:
                DataKanojo rKanojo = m_oDoc.m_oKareshi.m_aoKanojos[m_nKanojo];
                HtmlKanojo oHtml = new HtmlKanojo(nIEVer, sHTML, m_oDoc, rKanojo.m_nID);
                oHtml.DebugOutputHtml(rKanojo.m_nID);
                // Fields are copied only when the parsed page has the expected ID; otherwise
                // m_bGetDetail stays false and the kanojo is tried again on the next update.
                if (oHtml.m_oKanojo.m_nID == rKanojo.m_nID) {
                    DataKanojo oRead = oHtml.m_oKanojo;
                    rKanojo.m_sName = oRead.m_sName;
                    rKanojo.m_sBirthDay = oRead.m_sBirthDay;
                    rKanojo.m_sPlaceOfBirth = oRead.m_sPlaceOfBirth;
                    rKanojo.m_sNationality = oRead.m_sNationality;
                    rKanojo.m_sTheSource = oRead.m_sTheSource;
                    rKanojo.m_sCompanyName = oRead.m_sCompanyName;
                    rKanojo.m_sCategory = oRead.m_sCategory;
                    rKanojo.m_oCheckTime = oRead.m_oCheckTime;
                    rKanojo.m_sSteady = oRead.m_sSteady;
                    rKanojo.m_nTotalScanned = oRead.m_nTotalScanned;
                    rKanojo.m_sRank = oRead.m_sRank;
                    rKanojo.m_nFollowers = oRead.m_nFollowers;
                    // Marks the kanojo so later updates skip its page; love level, index and icon
                    // URL keep their album values.
                    rKanojo.m_bGetDetail = true;
                    // The icon is fetched from the URL the album page gave.
                    m_oDoc.m_oImages.DownloadKanojoIcon(rKanojo.m_nID, rKanojo.m_sIconURL);
                }
                NextKanojo();
                break;
            }
        }

        /// <summary>
        /// ダッシュボードをカレシとアクティビティに読み込みます
        /// </summary>
        private void ReadDashboard(int nIEVer, String sHTML) {
            // The same HTML is parsed again by its own parser object, which also writes its debug
            // copy.
            HtmlDashboard oDash = new HtmlDashboard(nIEVer, sHTML);
            oDash.DebugOutputHtml();
            DataKareshi rKareshi = m_oDoc.m_oKareshi;
            // Each getter writes straight into the player's fields through ref.
            oDash.GetKareshiIdName(ref rKareshi.m_nKareshiID, ref rKareshi.m_sName);
            oDash.GetIconURL(ref rKareshi.m_sIconURL, rKareshi.m_nKareshiID);
            oDash.GetKareshiName(ref rKareshi.m_sName);
            oDash.GetKareshiLevel(ref rKareshi.m_nUserLv);
            oDash.GetKareshiMoney(ref rKareshi.m_nMoney);
            oDash.GetKareshiHP(ref rKareshi.m_dHPper);
            // The same time is kept on the player and on the Doc; the Doc's copy appears in the
            // final status and the player label.
            rKareshi.m_oCheckTime = DateTime.Now;
            m_oDoc.m_tLastCheck = rKareshi.m_oCheckTime;
            m_oDoc.m_oImages.DownloadKareshiIcon(rKareshi.m_nKareshiID, rKareshi.m_sIconURL);

            List<String> asActivity = new List<String>();
            oDash.GetActivity(ref asActivity);
            // Only entries not yet recorded are passed on, so repeated updates do not duplicate
            // the log.
            m_oDoc.m_oActivity.AddActivity(GetNewActivities(asActivity));
        }

        /// <summary>
        /// 前回の更新より新しいアクティビティだけを取り出します
        /// </summary>
        /// <param name="asHTML">ダッシュボードのアクティビティ(古い順)</param>
        /// <returns>新規分(古い順)</returns>
        private List<String> GetNewActivities(List<String> asHTML) {
            // Stored activities are newest first, while asHTML is oldest first.
            List<DataActivityDetail> aoOld = m_oDoc.m_oActivity.m_aoActivities;
            int nCount = asHTML.Count;
            int nNew = 0;
            // 新しい方から nNew 件を除いた残りが、記録済みの新しい方からと一致すれば nNew 件が新規分
            for (; nNew < nCount; nNew++) {
                // A suffix can only match when the stored list has at least as many entries as are
                // being compared.
                bool bSame = (nCount - nNew <= aoOld.Count);
                // Compares the i-th newest page entry with the stored entry i - nNew, by type and
                // text only, not by time. E.g. page A B C D E and stored D C B A: at nNew 0, E
                // differs from D; at nNew 1, D C B A all match, so only E is new.
                for (int i = nNew; bSame && i < nCount; i++) {
                    DataActivityDetail oDetail = new DataActivityDetail();
                    oDetail.SetData(asHTML[nCount - 1 - i], m_oDoc.m_oKareshi.m_nKareshiID);
                    bSame = (oDetail.GetTypeText() + oDetail.GetActivityText() == aoOld[i - nNew].GetTypeText() + aoOld[i - nNew].GetActivityText());
                }
                if (bSame) {
                    break;
                }
            }
            // Returns the nNew newest entries, oldest first; with an empty store or no match at
            // any offset, the loop ends with nNew equal to nCount and every entry is new.
            return asHTML.GetRange(nCount - nNew, nNew);
        }

        /// <summary>
        /// まだ詳細を読んでいない次のかのじょのページを開きます。無ければ更新を終えます
        /// </summary>
        private void NextKanojo() {
            // Entries already marked m_bGetDetail are skipped, so only unread kanojos are loaded,
            // in list order.
            List<DataKanojo> aoKanojos = m_oDoc.m_oKareshi.m_aoKanojos;
            for (m_nKanojo++; m_nKanojo < aoKanojos.Count; m_nKanojo++) {
                if (!aoKanojos[m_nKanojo].m_bGetDetail) {
                    // The path is "kanojo/ID/name", e.g. "kanojo/102/ミク"; the status shows the
                    // 1-based position, e.g. "かのじょ 2 / 25".
                    Navigate(eStep.Kanojo, "kanojo/" + aoKanojos[m_nKanojo].m_nID + "/" + aoKanojos[m_nKanojo].m_sName,
                        "かのじょ " + (m_nKanojo + 1) + " / " + aoKanojos.Count + " を読み込み中...");
                    return;
                }
            }
            // The only path that ends an update as a success.
            EndUpdate("更新しました。(" + m_oDoc.m_tLastCheck + ")");
        }

        /// <summary>
        /// キャッシュしたイメージを読み込みます(無いか読めない時は代わりのイメージ)
        /// </summary>
        private Image LoadImage(String sPath, Image oDefault) {
            // The default image is used unless the image helper reports the path as cached.
            if (!m_oDoc.m_oImages.IsCatched(sPath)) {
                return oDefault;
            }
            try {
                // FileShare.ReadWrite allows opening a file that another stream still has open for
                // writing.
                using (FileStream oIn = new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (Image oImage = Image.FromStream(oIn)) {
                    // An Image from FromStream needs its stream kept open, so a copy is made as a
                    // new Bitmap before both are disposed.
                    return new Bitmap(oImage);
                }
            }
            catch (Exception oEx) when (oEx is ArgumentException || oEx is IOException) {
                // ダウンロード中 (書き込み中で開けない場合も)
                return oDefault;
            }
        }

        /// <summary>
        /// 全ての表示を更新します
        /// </summary>
        public void RefreshViews() {
            // Called at start, after an update, on a column toggle and after an attribute edit;
            // every list and grid is cleared and refilled.
            DataKareshi rKareshi = m_oDoc.m_oKareshi;

            // カレシ
            m_oPictKareshi.Image = LoadImage(m_oDoc.m_oImages.GetKareshiIconPath(rKareshi.m_nKareshiID), Properties.Resources.user_profile_image_default);
            // Money is grouped by thousands, e.g. 123456 shows as "123,456".
            m_oLabelKareshi.Text = "ID: " + rKareshi.m_nKareshiID + "\n"
                                 + "名前: " + rKareshi.m_sName + "\n"
                                 + "レベル: " + rKareshi.m_nUserLv + "\n"
                                 + "お金: " + rKareshi.m_nMoney.ToString("#,0") + "\n"
                                 + "スタミナ: " + rKareshi.m_dHPper + "%\n"
                                 + "次の回復: " + m_oDoc.m_oHealTime.GetNextHealTime() + "\n"
                                 + "最終確認: " + m_oDoc.m_tLastCheck;

            // アクティビティ
            m_oListActivity.Items.Clear();
            foreach (DataActivityDetail oDetail in m_oDoc.m_oActivity.m_aoActivities) {
                m_oListActivity.Items.Add(new ListViewItem(new String[] { oDetail.GetTypeText(), oDetail.GetActivityText(), oDetail.GetTimeText() }));
            }

            // かのじょリスト
            FillKanojoGrid(m_oGridKanojo, m_oDoc.m_oConfig.m_oShowCaptionKanojoList, rKareshi.m_aoKanojos);

            // 属性
            int nSel = m_oListElement.SelectedIndex;
            // Clearing the items drops the selection, so the old index was kept in nSel first.
            m_oListElement.Items.Clear();
            foreach (DataElement oElem in m_oDoc.m_oConfig.m_aoElement) {
                m_oListElement.Items.Add(oElem.m_sName);
            }
            // Clamps the old index to the new list; e.g. index 3 with 2 attributes becomes 1, and
            // with none it becomes -1, no selection.
            m_oListElement.SelectedIndex = Math.Min(nSel, m_oListElement.Items.Count - 1);
            // The explicit call keeps the grid in step even when setting SelectedIndex raises no
            // change event.
            RefreshElmKanojoList();
        }

        /// <summary>
        /// 選んだ属性のかのじょリストを更新します
        /// </summary>
        private void RefreshElmKanojoList() {
            // List positions match m_aoElement, since RefreshViews adds the names in that order;
            // with nothing selected the grid keeps its columns but gets no rows.
            int nSel = m_oListElement.SelectedIndex;
            FillKanojoGrid(m_oGridElmKanojo, m_oDoc.m_oConfig.m_oShowCaptionElmKanojoList,
                (nSel < 0) ? new List<DataKanojo>() : m_oDoc.m_oConfig.m_aoElement[nSel].m_arKanojos);
        }

        /// <summary>
        /// かのじょのリストを表示コラム設定に従ってグリッドに表示します
        /// </summary>
        private void FillKanojoGrid(DataGridView oGrid, DataConfigShowMenu oShow, List<DataKanojo> aoKanojos) {
            // Rows and columns are both rebuilt, so a new show setting takes effect on each call.
            oGrid.Rows.Clear();
            oGrid.Columns.Clear();
            for (int i = 0; i < oShow.m_asCaption.Count; i++) {
                if (!oShow.m_abShow[i]) {
                    continue;
                }
                // Caption 1 (the thumbnail) gets an image column; every other caption gets a text
                // column.
                DataGridViewColumn oCol = (i == 1) ? (DataGridViewColumn)new DataGridViewImageColumn() : new DataGridViewTextBoxColumn();
                oCol.HeaderText = oShow.m_asCaption[i];
                // The Tag keeps the caption number, so values are looked up by caption rather than
                // by on-screen position; e.g. with captions 0 and 1 hidden, grid column 0 carries
                // Tag 2.
                oCol.Tag = i;
                // 編集できるのは属性だけ
                oCol.ReadOnly = (i != 13);
                oGrid.Columns.Add(oCol);
            }
            for (int n = 0; n < aoKanojos.Count; n++) {
                // Sized by GetShowCount, which has to equal the number of columns just added for
                // every grid column to get a value.
                object[] aoCells = new object[oShow.GetShowCount()];
                for (int c = 0; c < aoCells.Length; c++) {
                    // The row number goes in too, so the No column is the 1-based position in this
                    // list, e.g. 2 on the second row.
                    aoCells[c] = GetCellValue((int)oGrid.Columns[c].Tag, n, aoKanojos[n]);
                }
                // Rows.Add returns the new row index; the row Tag keeps the kanojo for
                // OnKanojoCellValueChanged.
                oGrid.Rows[oGrid.Rows.Add(aoCells)].Tag = aoKanojos[n];
            }
        }

        /// <summary>
        /// コラム番号(DataConfigShowMenu の順)に対応する値を取得します
        /// </summary>
        private object GetCellValue(int nCol, int nRow, DataKanojo rKanojo) {
            // nCol is the caption number stored in the column Tag, not the grid position.
            switch (nCol) {
            case 0:  return nRow + 1;
            // The default picture is used while the icon is missing or cannot be read yet.
            case 1:  return LoadImage(m_oDoc.m_oImages.GetKanojoIconPath(rKanojo.m_nID), Properties.Resources.Kanojo);
            case 2:  return rKanojo.m_nID;
            case 3:  return rKanojo.m_sName;
            case 4:  return rKanojo.m_nLoveLevel;
            case 5:  return rKanojo.m_sBirthDay;
            case 6:  return rKanojo.m_sPlaceOfBirth;
            case 7:  return rKanojo.m_sNationality;
            case 8:  return rKanojo.m_sCategory;
            case 9:  return rKanojo.m_sCompanyName;
            case 10: return rKanojo.m_sTheSource;
            case 11: return rKanojo.m_nFollowers;
            // m_nIndex is 1-based (the 25th kanojo has 25), so it is made 0-based here.
            case 12: return m_oDoc.m_oKareshi.GetAppPosString(rKanojo.m_nIndex - 1);
            // Caption 13 and any higher number show the attribute string.
            default: return rKanojo.GetElementString();
            }
        }

        /// <summary>
        /// 属性が書き換えられたらかのじょに設定します
        /// </summary>
        private void OnKanojoCellValueChanged(object sender, DataGridViewCellEventArgs e) {
            DataGridView oGrid = (DataGridView)sender;
            // RowIndex -1 is the header row; a row without a kanojo Tag is ignored as well.
            DataKanojo rKanojo = (e.RowIndex < 0) ? null : (DataKanojo)oGrid.Rows[e.RowIndex].Tag;
            if (rKanojo == null) {
                return;
            }
            // Convert.ToString of a null cell value gives an empty string, which is then handed to
            // SetElement.
            rKanojo.SetElement(Convert.ToString(oGrid[e.ColumnIndex, e.RowIndex].Value));
            // 編集中のグリッドは作り直せないので後で
            BeginInvoke((MethodInvoker)RefreshViews);
        }
    }
}
