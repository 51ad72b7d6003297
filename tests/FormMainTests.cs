/*
 * Drives FormMain as a user would against the site set up for the "site" collection, covering
 * folders, login, dashboard, activity log, album and kanojo pages, grids, column menus, attributes
 * and saved HTML. Sharing one xUnit collection keeps these tests from running in parallel, since
 * they share the data file and folders under AppDir. Several tests close one form and open a new
 * FormMain, which reloads BaKaAlbum.dat, to check what was saved. Expected counts such as 25
 * kanojos and 14 activities come from the pages that site serves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BaKaAlbum.Tests
{
    /// <summary>
    /// 利用者と同じくメインウィンドウから、スタンドインのサイトに対して各機能を確かめる
    /// </summary>
    [Collection("site")]
    public class FormMainTests
    {
        /// <summary>
        /// Header texts in display order.
        /// </summary>
        private static List<String> Headers(DataGridView oGrid) {
            return oGrid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).ToList();
        }

        /// <summary>
        /// GetPixel(25, 25) needs an image at least 26 pixels wide and high.
        /// </summary>
        private static bool IsDownloaded(Image oImage) {
            // スタンドインのアイコンは中央が桃色、代わりのイメージは白
            return ((Bitmap)oImage).GetPixel(25, 25).ToArgb() != Color.White.ToArgb();
        }

        [Fact]
        public void StartCreatesFoldersAndMakesTheSavedDocumentWhole() {
            using (FormMain oForm = App.StartNew()) {
                foreach (String sDir in new String[] { "img_catch/kareshi", "img_catch/kanojo", "html" }) {
                    Assert.True(Directory.Exists(Path.Combine(FormMain.AppDir, sDir)), sDir);
                }
                // The back-reference is already set on a brand new document.
                Assert.Same(oForm.m_oDoc, oForm.m_oDoc.m_oActivity.m_pDoc);
                App.Update(oForm);
            }
            // This form loads the file the first block's update saved, so the dictionary must have
            // been rebuilt from the list, with key 101 mapping to the first kanojo.
            using (FormMain oForm = new FormMain()) {
                Doc oDoc = oForm.m_oDoc;
                Assert.Same(oDoc, oDoc.m_oKareshi.m_pDoc);
                Assert.Same(oDoc, oDoc.m_oActivity.m_pDoc);
                Assert.NotNull(oDoc.m_oImages);
                Assert.Same(oForm.m_oWebBrowser, oDoc.m_pWebBrowser);
                Assert.Equal(25, oDoc.m_oKareshi.m_dKanojos.Count);
                Assert.Same(oDoc.m_oKareshi.m_aoKanojos[0], oDoc.m_oKareshi.m_dKanojos[101]);
            }
        }

        [Fact]
        public void LoginRefusesAWrongPasswordAndLeavesTheDataAsItWas() {
            using (FormMain oForm = App.StartNew()) {
                // A wrong password ends at the Login step, so the player ID stays 0: that step
                // throws away the ID it parsed.
                App.Update(oForm, App.MAIL, "wrong");
                Assert.False(oForm.m_oDoc.m_bLogined);
                Assert.Contains("ログインできません", oForm.m_oStatus.Text);
                Assert.Equal(0, oForm.m_oDoc.m_oKareshi.m_nKareshiID);

                App.Update(oForm);
                Assert.True(oForm.m_oDoc.m_bLogined);

                // A failed login after a good one keeps the earlier kanojos and activities;
                // nothing is cleared.
                App.Update(oForm, App.MAIL, "");
                Assert.False(oForm.m_oDoc.m_bLogined);
                Assert.Contains("ログインできません", oForm.m_oStatus.Text);
                Assert.Equal(25, oForm.m_oDoc.m_oKareshi.m_aoKanojos.Count);
                Assert.Equal(14, oForm.m_oDoc.m_oActivity.m_aoActivities.Count);
            }
        }

        [Fact]
        public void DashboardFillsThePlayerAndShowsTheDownloadedIcon() {
            using (FormMain oForm = App.StartNew()) {
                // Before any update no icon is cached, so the default picture shows.
                Assert.False(IsDownloaded(oForm.m_oPictKareshi.Image));
                App.Update(oForm);
                DataKareshi oKareshi = oForm.m_oDoc.m_oKareshi;
                Assert.Equal(1001, oKareshi.m_nKareshiID);
                Assert.Equal("taro", oKareshi.m_sName);
                Assert.Equal(12, oKareshi.m_nUserLv);
                Assert.Equal(123456, oKareshi.m_nMoney);
                Assert.Equal(80, oKareshi.m_dHPper);
                Assert.Equal("http://www.barcodekanojo.com/profile_images/user/1001/1/icon.png", oKareshi.m_sIconURL);
                // The player icon is stored under img_catch/kareshi and named by the player ID.
                Assert.True(File.Exists(Path.Combine(FormMain.AppDir, "img_catch", "kareshi", "1001.png")));
                Assert.True(IsDownloaded(oForm.m_oPictKareshi.Image));
                Assert.Contains("名前: taro", oForm.m_oLabelKareshi.Text);
                Assert.Contains("次の回復: ", oForm.m_oLabelKareshi.Text);
            }
        }

        [Fact]
        public void ActivityLogShowsEveryKindAndAddsOnlyNewOnes() {
            using (FormMain oForm = App.StartNew()) {
                App.Update(oForm);
                List<DataActivityDetail> aoActivities = oForm.m_oDoc.m_oActivity.m_aoActivities;
                // Each of the seven kinds appears twice, once from a Japanese entry and once from
                // an English one.
                Assert.Equal(14, oForm.m_oListActivity.Items.Count);
                // 日本語と英語で一つずつ
                foreach (String sType in new String[] { "【自】LvUp", "【自】生成", "【自】NTR", "【自】フレ登録", "【被】フレ登録", "【被】アプローチ", "【被】NTR" }) {
                    Assert.Equal(2, aoActivities.Count(a => a.GetTypeText() == sType));
                }
                // The first row is the newest entry.
                Assert.Equal("‘jiro’は、‘アヤ’にアプローチしました。", oForm.m_oListActivity.Items[0].SubItems[1].Text);
                Assert.Equal("‘レイ’は、‘hanako’に奪われました。 ", aoActivities[4].GetActivityText());
                Assert.Equal("レベル 12 になりました。 ", aoActivities[5].GetActivityText());
                Assert.Equal("レベル 11 になりました。 ", aoActivities[12].GetActivityText());
                Assert.Equal(DateTime.Now.AddMonths(-2).Year + "year", aoActivities[13].GetTimeText());

                // Unchanged dashboard: every entry matches at offset 0, so nothing is added.
                App.Update(oForm);
                Assert.Equal(14, aoActivities.Count);

                // 新しい二つを忘れさせると、その二つだけが先頭に戻る
                DataActivityDetail oThird = aoActivities[2];
                aoActivities.RemoveRange(0, 2);
                App.Update(oForm);
                Assert.Equal(14, aoActivities.Count);
                Assert.Equal("【被】アプローチ", aoActivities[0].GetTypeText());
                Assert.Same(oThird, aoActivities[2]);
            }
        }

        [Fact]
        public void AlbumPagesFillTheKanojoListAndUpdateKnownOnes() {
            using (FormMain oForm = App.StartNew()) {
                App.Update(oForm);
                List<DataKanojo> aoKanojos = oForm.m_oDoc.m_oKareshi.m_aoKanojos;
                Assert.Equal(25, aoKanojos.Count);
                DataKanojo oLast = aoKanojos[24];
                Assert.Equal(125, oLast.m_nID);
                Assert.Equal("チカ", oLast.m_sName);
                Assert.Equal(25, oLast.m_nIndex);
                Assert.Equal(89, oLast.m_nLoveLevel);
                Assert.Equal("http://www.barcodekanojo.com/profile_images/kanojo/125/1/icon.png", oLast.m_sIconURL);

                // 前回は 50 だった
                oLast.m_nLoveLevel = 50;
                App.Update(oForm);
                Assert.Equal(25, aoKanojos.Count);
                Assert.Same(oLast, aoKanojos[24]);
                Assert.Equal(89, oLast.m_nLoveLevel);
                Assert.Equal(50, oLast.m_nLastLoveLv);
            }
        }

        [Fact]
        public void EachKanojoPageIsReadOnceAndItsIconDownloaded() {
            using (FormMain oForm = App.StartNew()) {
                App.Update(oForm);
                List<DataKanojo> aoKanojos = oForm.m_oDoc.m_oKareshi.m_aoKanojos;
                Assert.All(aoKanojos, k => Assert.True(k.m_bGetDetail));
                // Waits until every kanojo icon file exists, since the update can finish before
                // the downloads do.
                App.Pump(() => aoKanojos.All(k => File.Exists(oForm.m_oDoc.m_oImages.GetKanojoIconPath(k.m_nID))));
                DataKanojo oKanojo = aoKanojos[1];
                Assert.Equal("2010-02-02", oKanojo.m_sBirthDay);
                Assert.Equal("大阪", oKanojo.m_sPlaceOfBirth);
                Assert.Equal("日本", oKanojo.m_sNationality);
                Assert.Equal("ポテトチップス", oKanojo.m_sTheSource);
                Assert.Equal("Snack Inc.", oKanojo.m_sCompanyName);
                Assert.Equal("スナック菓子", oKanojo.m_sCategory);
                Assert.Equal(13, oKanojo.m_nTotalScanned);
                Assert.Equal("2位", oKanojo.m_sRank);
                Assert.Equal(2, oKanojo.m_nFollowers);

                // A changed field survives the next update, because pages of kanojos already read
                // are not loaded again.
                oKanojo.m_sBirthDay = "read once";
                App.Update(oForm);
                Assert.Equal("read once", oKanojo.m_sBirthDay);
            }
        }

        [Fact]
        public void KanojoListShowsTheChosenColumnsThumbnailsAndAppPosition() {
            using (FormMain oForm = App.StartNew()) {
                // 取得中のアイコンを表示しても更新は終わる
                App.MenuItem(oForm.m_oMenuKanojoList, "Thumbnail").PerformClick();
                App.Update(oForm);
                Assert.StartsWith("更新しました。", oForm.m_oStatus.Text);
                DataGridView oGrid = oForm.m_oGridKanojo;
                Assert.Equal(new List<String> { "No", "Thumbnail", "ID", "Name", "LoveLevel", "BirthDay", "PlaceOfBirth", "Nationality", "Category", "Company Name", "TheSource", "Follower", "属性" }, Headers(oGrid));
                Assert.Equal(25, oGrid.Rows.Count);
                // Values of the second row without its image cell; the leading 2 is the No column.
                Assert.Equal(new object[] { 2, 102, "ミク", 38, "2010-02-02", "大阪", "日本", "スナック菓子", "Snack Inc.", "ポテトチップス", 2, "" },
                             oGrid.Rows[1].Cells.Cast<DataGridViewCell>().Where(c => c.ColumnIndex != 1).Select(c => c.Value).ToArray());

                // Turning on caption 12 makes 14 columns, so grid column 12 holds the app
                // position.
                oForm.m_oDoc.m_oConfig.m_oShowCaptionKanojoList.m_abShow[12] = true;
                oForm.RefreshViews();
                Assert.Equal(14, oGrid.Columns.Count);
                Assert.True(IsDownloaded((Image)oGrid[1, 0].Value));
                // Twelve per block and four per row: index 13 is the second entry of the second
                // block (upper row, column 2), index 9 is lower row column 2, index 4 is middle
                // row column 1.
                Assert.Equal("[13 - 24 / 25] 上段2列目", oGrid[12, 13].Value);
                Assert.Equal("[1 - 12 / 25] 下段2列目", oGrid[12, 9].Value);
                // 4 列なので 5 番目は 2 段目
                Assert.Equal("[1 - 12 / 25] 中段1列目", oGrid[12, 4].Value);
            }
        }

        [Fact]
        public void ColumnMenusShowAndHideColumnsButDisabledOnesStay() {
            using (FormMain oForm = App.StartNew()) {
                ToolStripMenuItem oName = App.MenuItem(oForm.m_oMenuKanojoList, "Name");
                ToolStripMenuItem oNo = App.MenuItem(oForm.m_oMenuKanojoList, "No");
                ToolStripMenuItem oPos = App.MenuItem(oForm.m_oMenuKanojoList, "iDevicePos");
                Assert.Equal(14, oForm.m_oMenuKanojoList.DropDownItems.Count);
                Assert.True(oName.Enabled && oName.Checked);
                // No and iDevicePos cannot be toggled; PerformClick raises Click only on an
                // enabled item.
                Assert.False(oNo.Enabled || oPos.Enabled);

                oName.PerformClick();
                // The click on the disabled No item does nothing, so No stays shown.
                oNo.PerformClick();
                Assert.False(oName.Checked);
                Assert.DoesNotContain("Name", Headers(oForm.m_oGridKanojo));
                Assert.Contains("No", Headers(oForm.m_oGridKanojo));
                // Twelve columns are shown by default (all but Thumbnail and iDevicePos); hiding
                // Name leaves 11.
                Assert.Equal(11, oForm.m_oDoc.m_oConfig.m_oShowCaptionKanojoList.GetShowCount());
                // 属性のかのじょリストは別の設定
                Assert.Contains("Name", Headers(oForm.m_oGridElmKanojo));
                App.MenuItem(oForm.m_oMenuElmKanojoList, "ID").PerformClick();
                Assert.DoesNotContain("ID", Headers(oForm.m_oGridElmKanojo));
                Assert.Contains("ID", Headers(oForm.m_oGridKanojo));
                // Closing saves the document, so the next form starts with Name hidden.
                oForm.Close();
            }
            using (FormMain oForm = new FormMain()) {
                Assert.False(App.MenuItem(oForm.m_oMenuKanojoList, "Name").Checked);
                Assert.DoesNotContain("Name", Headers(oForm.m_oGridKanojo));
            }
        }

        [Fact]
        public void AttributesGroupKanojosAndSurviveARestart() {
            using (FormMain oForm = App.StartNew()) {
                App.Update(oForm);
                DataGridView oGrid = oForm.m_oGridKanojo;
                // With the default columns, grid column 11 is the attribute column; a
                // comma-separated value gives two attributes, listed in the order first seen.
                App.Edit(oGrid, 11, 0, "メガネ,ツンデレ");
                App.Edit(oGrid, 11, 1, "メガネ");
                Assert.Equal(new object[] { "メガネ", "ツンデレ" }, oForm.m_oListElement.Items.Cast<object>().ToArray());
                oForm.m_oListElement.SelectedIndex = 0;
                // Cells[2] is Name in the attribute grid, which still shows No and ID.
                Assert.Equal(new object[] { "アヤ", "ミク" }, oForm.m_oGridElmKanojo.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value).ToArray());
                oForm.m_oListElement.SelectedIndex = 1;
                Assert.Single(oForm.m_oGridElmKanojo.Rows);

                // A new value replaces the kanojo's previous attributes instead of adding to them.
                App.Edit(oGrid, 11, 0, "ツンデレ");
                Assert.True(oForm.m_oDoc.m_oKareshi.m_aoKanojos[0].IsMyElement("ツンデレ"));
                Assert.False(oForm.m_oDoc.m_oKareshi.m_aoKanojos[0].IsMyElement("メガネ"));
                oForm.Close();
            }
            // After a restart the grouping comes from the saved kanojos: メガネ keeps only ミク and
            // ツンデレ only アヤ.
            using (FormMain oForm = new FormMain()) {
                Assert.Equal(25, oForm.m_oGridKanojo.Rows.Count);
                Assert.Equal(14, oForm.m_oListActivity.Items.Count);
                Assert.Contains("名前: taro", oForm.m_oLabelKareshi.Text);
                oForm.m_oListElement.SelectedIndex = 0;
                Assert.Equal(new object[] { "ミク" }, oForm.m_oGridElmKanojo.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value).ToArray());
                oForm.m_oListElement.SelectedIndex = 1;
                Assert.Equal(new object[] { "アヤ" }, oForm.m_oGridElmKanojo.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value).ToArray());
            }
        }

        [Fact]
        public void PagesAreWrittenToHtmlAndTheConsoleStillWorks() {
            using (FormMain oForm = App.StartNew()) {
                App.Update(oForm);
                String sDir = Path.Combine(FormMain.AppDir, "html");
                // Each parser writes the HTML it read under html: dashboard.html, Kabojos.html for
                // album pages and one file per kanojo ID.
                Assert.Contains("View as another", File.ReadAllText(Path.Combine(sDir, "dashboard.html")));
                Assert.Contains("<TITLE>album</TITLE>", File.ReadAllText(Path.Combine(sDir, "Kabojos.html")));
                Assert.Contains("Followers : 0", File.ReadAllText(Path.Combine(sDir, "101.html")));
                Console.WriteLine("console");
            }
        }

        [Fact]
        public void ImagesDownloadOneAfterAnother() {
            DataImage oImages = new DataImage();
            App.StartNew().Dispose();
            oImages.DownloadKanojoIcon(201, "http://www.barcodekanojo.com/profile_images/kanojo/201/1/icon.png");
            oImages.DownloadKanojoIcon(202, "http://www.barcodekanojo.com/profile_images/kanojo/202/1/icon.png");
            App.Pump(() => new int[] { 201, 202 }.All(n => File.Exists(oImages.GetKanojoIconPath(n)) && new FileInfo(oImages.GetKanojoIconPath(n)).Length > 0));
        }
    }
}
