/*
 * Hosts a web application in an embedded browser and keeps the program running in the notification
 * area instead of closing. On load it opens the login page, exposes this form to page script so
 * script can call public members such as BeginFlash, and checks for a newer version. Minimizing or
 * closing only hides the window; closing goes through only after isExit has been set by the exit
 * menu item or an accepted update. While the window is hidden, BeginFlash loops a sound and
 * alternates the tray icon on a timer; a left click on the tray icon or the log-out item stops
 * both and restores the window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;
using System.Media;

namespace JalbeFen
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class mainForm : Form
    {
        public readonly string url = "http://app.example/";

        /// <summary>
        /// Picks the icon for the next tick: 0 loads favicon.ico and becomes 1, and 1 loads
        /// favicon1.ico and becomes 0.
        /// </summary>
        int iconIndex = 0;
        /// <summary>
        /// While this is false, FormClosing cancels every close, so the window only hides.
        /// </summary>
        bool isExit = false;

        public mainForm()
        {
            InitializeComponent();
            sp = new SoundPlayer(AppDomain.CurrentDomain.BaseDirectory + @"\Res\msg.wav");
        }

        private void mainForm_Load(object sender, EventArgs e)
        {
            wbMain.Url = new Uri(url + "login");
            // The form is ComVisible so that page script can reach its public members through this
            // object.
            wbMain.ObjectForScripting = this;
            CheckVersion();
        }

        private string ReadSetting(string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(AppDomain.CurrentDomain.BaseDirectory + @"\app.config");
            // Takes the first add element anywhere in app.config whose key equals the name and
            // returns its value attribute.
            XmlNode node = doc.SelectSingleNode("//add[@key='" + name + "']");
            return node.Attributes["value"].Value;
        }

        //检查更新
        private void CheckVersion()
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(ReadSetting("VersionUrl"));
                if (req == null)
                {
                    MessageBox.Show("版本更新服务配置错误。");
                }
                req.Method = "GET";
                StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream());
                string verStr = sr.ReadToEnd();
                sr.Close();
                string ver = ReadSetting("Ver");

                // Both versions are plain integers: a local Ver of 3 and a remote body of 4 offers
                // the update. Exceptions from the request, the settings lookup or Parse are caught
                // below and only shown as a message.
                if (Int32.Parse(ver) < Int32.Parse(verStr))
                {
                    if (MessageBox.Show("检测到新版本，是否现在更新？", "版本更新", MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + @"Update.exe");
                        // Setting isExit before Application.Exit keeps FormClosing from cancelling
                        // the close.
                        isExit = true;
                        Application.Exit();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("获取版本号错误:" + ex.Message + "。");
            }
        }

        //Minimize=>Hide
        private void mainForm_SizeChanged(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                Hide();
            }
        }

        public void BeginFlash()
        {
            // Hidden and not yet flashing starts the timer and looping sound. Hidden and already
            // flashing does nothing, so the loop is not restarted. Visible plays the sound once.
            if (!Visible && !tmFlash.Enabled)
            {
                tmFlash.Enabled = true;
                sp.PlayLooping();
            }
            else if (Visible)
            {
                sp.Play();
                // Turning TopMost on and straight off brings the window forward without leaving it
                // pinned above other windows.
                TopMost = true;
                TopMost = false;
            }
        }

        private void tmFlash_Tick(object sender, EventArgs e)
        {
            if (iconIndex == 0)
            {
                ntfIcon.Icon = new Icon(AppDomain.CurrentDomain.BaseDirectory + @"\Res\favicon.ico");
                iconIndex = 1;
            }
            else
            {
                ntfIcon.Icon = new Icon(AppDomain.CurrentDomain.BaseDirectory + @"\Res\favicon1.ico");
                iconIndex = 0;
            }
        }

        private void wbMain_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (this.wbMain.Document.Title != null && this.wbMain.Document.Title != "")
            {
                this.Text = wbMain.Document.Title;
            }

            foreach (HtmlElement el in this.wbMain.Document.Links)
            {
                if (el.InnerText == "系统管理" && el.GetAttribute("target") == "_blank")
                {
                    el.SetAttribute("target", "_self");
                }
            }

            // IndexOf greater than 0 only adjusts links in the frame named frmTop when the loaded
            // URL contains "top" after its first character.
            if(e.Url.ToString().IndexOf("top")>0)
            {
                foreach (HtmlElement el in this.wbMain.Document.Window.Frames["frmTop"].Document.Links)
                {
                    if (el.InnerText == "返回天天报计划管理平台")
                    {
                        el.InnerText = "返回天天报计划管理平台";
                        el.SetAttribute("target", "_top");
                    }
                    if (el.InnerText == "关闭" && this.wbMain.Url.ToString().IndexOf("Platform") > 0) el.InnerText = "";
                }

            }
            // Compares against the whole document text, so only a page consisting of exactly this
            // message triggers the notice and the step back.
            if (this.wbMain.DocumentText == "权限不足，需要超级管理员才可以进入.")
            {
                MessageBox.Show("权限不足，需要超级管理员才可以进入.");
                this.wbMain.GoBack();
            }
        }

        //FormClose=>Hide
        private void mainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Hide();
            // The window is hidden first even when the close is allowed to go on.
            if (!isExit) e.Cancel = true;
        }

        private void 退出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            isExit = true;
            Application.Exit();
        }

        private void ntfIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Flashing stops and the base icon is restored, so the tray does not stay on the
                // alternate icon.
                tmFlash.Enabled = false;
                sp.Stop();
                ntfIcon.Icon = new Icon(AppDomain.CurrentDomain.BaseDirectory + @"\Res\favicon.ico");
                WindowState = FormWindowState.Maximized;
                Show();
                TopMost = true;
                TopMost = false;
            }
        }

        private void 注销ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Loads the log-out URL, then restores the window with the same steps as a tray click.
            wbMain.Url = new Uri(url + "login?act=out");
            tmFlash.Enabled = false;
            sp.Stop();
            ntfIcon.Icon = new Icon(AppDomain.CurrentDomain.BaseDirectory + @"\Res\favicon.ico");
            WindowState = FormWindowState.Maximized;
            Show();
            TopMost = true;
            TopMost = false;
        }
    }
}
