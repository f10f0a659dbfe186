/*
 * Drives the program's real mainForm on the test thread, reaching its private fields and methods
 * by reflection. A WinForms timer answers every modal dialog with `answer` and records it in
 * `seen`, while an HttpListener on a background thread plays the version service and counts
 * requests in `asked`. Serve must run before form.Show, because showing the form makes its single
 * version request. StartsUpdate watches /proc for new processes to tell whether the update program
 * was launched. Dispose stops the sound, disposes the form and closes the listener.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace JalbeFen.Tests
{
    // The program's own form, as Program and InitializeComponent join it, under Mono and Xvfb.
    // Every dialog that opens is noted ("caption|text") and answered with `answer`.
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Each test gets a fresh form, since xunit builds a new instance of the class for every
        /// test.
        /// </summary>
        readonly mainForm form = new mainForm();
        /// <summary>
        /// A WinForms timer ticks only while this thread pumps messages; a modal dialog's own loop
        /// pumps them, so dialogs get answered while ShowDialog blocks.
        /// </summary>
        readonly Timer dialogs = new Timer { Interval = 100 };
        readonly List<string> seen = new List<string>();
        DialogResult answer = DialogResult.OK;
        /// <summary>
        /// Stays null in tests that never call Serve, such as the one where the service is down.
        /// </summary>
        HttpListener server;
        /// <summary>
        /// Written on the listener thread and read on the test thread, without a lock.
        /// </summary>
        int asked;

        /// <summary>
        /// Runs once, before the first instance, so paths built from BaseDirectory, as in Colour,
        /// already see the separator.
        /// </summary>
        static MainFormTests()
        {
            // As beside the program's exe, the base directory ends with a separator: xunit's AppDomain under Mono leaves it off.
            ((AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(AppDomain.CurrentDomain)).ApplicationBase += "/";
        }

        public MainFormTests()
        {
            dialogs.Tick += delegate
            {
                // The list is copied because answering a dialog closes it and changes OpenForms
                // while the loop runs.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Skips non-modal forms and dialogs already answered but not yet closed, so
                    // each dialog is recorded once.
                    if (!f.Modal || f.DialogResult != DialogResult.None) continue;
                    // Every modal form is taken to be a message box with a msgbox_text field.
                    seen.Add(f.Text + "|" + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    // Giving a modal form a DialogResult ends its ShowDialog with that value.
                    f.DialogResult = answer;
                }
            };
            dialogs.Start();
        }

        public void Dispose()
        {
            dialogs.Dispose();
            // Stops a sound left looping by the flashing tests.
            Field<SoundPlayer>("sp").Stop();
            form.Dispose();
            // Closing makes the pending GetContext throw, which ends the listener thread's loop.
            if (server != null) server.Close();
        }

        // The version service at the VersionUrl of the app.config beside the tests, answering `version`.
        void Serve(string version)
        {
            // The URL comes from the form's own ReadSetting, so tests and form agree; the prefix
            // keeps everything up to the last '/', e.g. a URL ending in /v/version listens on the
            // prefix ending in /v/.
            string versionUrl = (string)Call("ReadSetting", "VersionUrl");
            server = new HttpListener();
            server.Prefixes.Add(versionUrl.Substring(0, versionUrl.LastIndexOf('/') + 1));
            server.Start();
            // Background, so it never keeps the test process alive; every request under the prefix
            // gets the same body.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = server.GetContext();
                        // Counted before answering, so the start test can demand exactly one
                        // request.
                        asked++;
                        byte[] body = Encoding.ASCII.GetBytes(version);
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Invokes a private instance method of the form; reflection wraps any exception it throws
        /// in TargetInvocationException.
        /// </summary>
        object Call(string method, params object[] args)
        {
            return typeof(mainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        T Field<T>(string name)
        {
            return (T)typeof(mainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        bool Flashing
        {
            get { return Field<Timer>("tmFlash").Enabled; }
        }

        /// <summary>
        /// Keeps the message loop running for `ms` milliseconds, checking every 10 ms, so the
        /// form's timers and the dialog timer can tick.
        /// </summary>
        static void Pump(int ms)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(10))
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Icons are told apart by the single pixel at (8, 8); the tests comparing favicon.ico and
        /// favicon1.ico rely on that pixel differing.
        /// </summary>
        static Color Colour(Icon icon)
        {
            return icon.ToBitmap().GetPixel(8, 8);
        }

        static Color Colour(string res)
        {
            return Colour(new Icon(AppDomain.CurrentDomain.BaseDirectory + @"\Res\" + res));
        }

        // Runs `action` and tells whether a new process running Update.exe showed up during it or in the 2 s after.
        static bool StartsUpdate(Action action)
        {
            // Shared by both threads without locks; `stop` ends the watch once the wait is over.
            bool found = false, stop = false;
            // Only directories absent from this snapshot, that is, new processes, are checked.
            string[] before = Directory.GetDirectories("/proc");
            Thread watch = new Thread(() =>
            {
                while (!found && !stop)
                {
                    foreach (string p in Directory.GetDirectories("/proc").Except(before))
                    {
                        try
                        {
                            // A process may end before its cmdline is read; the error is ignored.
                            found |= File.ReadAllText(p + "/cmdline").Contains("Update.exe");
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            });
            watch.Start();
            action();
            // Waits up to 2 s after the action, or less once a match is found.
            watch.Join(2000);
            stop = true;
            return found;
        }

        // Shown, the served version equal to Ver, then hidden and alerted: the tray icon flashing, the sound
        // looping (given time to start: Mono's SoundPlayer loops on if Stop comes before its thread runs).
        void ShowThenFlashHidden()
        {
            Serve("1");
            form.Show();
            form.Hide();
            // Hidden first, since BeginFlash does nothing while the form is visible.
            form.BeginFlash();
            Pump(500);
        }

        [Fact]
        public void Start_ShowsWindowAndTrayIcon_ChecksVersionOnce()
        {
            // The served version equals Ver, so no dialog is expected.
            Serve("1");
            form.Show();
            Assert.True(form.Visible);
            Assert.Equal("天天报", form.Text);
            NotifyIcon tray = Field<NotifyIcon>("ntfIcon");
            Assert.True(tray.Visible);
            Assert.Equal(Colour("favicon.ico"), Colour(tray.Icon));
            Assert.Equal("注销", tray.ContextMenuStrip.Items[0].Text);
            Assert.Equal("退出", tray.ContextMenuStrip.Items[1].Text);
            // Script in the page can reach the form's public members.
            Assert.Same(form, Field<WebBrowser>("wbMain").ObjectForScripting);
            Assert.Empty(seen);
            Assert.Equal(1, asked);
        }

        [Fact]
        public void VersionCheck_NewerVersion_Cancel_GoesOn()
        {
            // A version higher than Ver triggers the update prompt.
            Serve("2");
            answer = DialogResult.Cancel;
            // Cancel must leave no update process, one prompt and the form shown.
            Assert.False(StartsUpdate(form.Show));
            Assert.Equal(new[] { "版本更新|检测到新版本，是否现在更新？" }, seen);
            Assert.True(form.Visible);
        }

        [Fact]
        public void VersionCheck_NewerVersion_OK_StartsUpdateAndExits()
        {
            Serve("2");
            // A second window shows that exiting closes every form, not only the main one.
            Form other = new Form();
            other.Show();
            // CheckVersion is called directly, with the form never shown.
            Assert.True(StartsUpdate(() => Call("CheckVersion")));
            Application.DoEvents(); // takes the quit that Application.Exit posts
            Assert.True(other.IsDisposed);
            Assert.Equal(new[] { "版本更新|检测到新版本，是否现在更新？" }, seen);
            Assert.True(Field<bool>("isExit"));
        }

        [Fact]
        public void VersionCheck_ServiceDown_ShowsOneErrorAndGoesOn()
        {
            // With nothing listening, the request fails and exactly one error box with an empty
            // caption appears.
            form.Show();
            Assert.Single(seen);
            Assert.StartsWith("|获取版本号错误:", seen[0]);
            Assert.True(form.Visible);
        }

        [Fact]
        public void Close_HidesToTray_KeepsRunning()
        {
            Serve("1");
            form.Show();
            // Closing only hides; the form stays open and undisposed.
            form.Close();
            Assert.False(form.Visible);
            Assert.False(form.IsDisposed);
            Assert.Contains(form, Application.OpenForms.Cast<Form>());
        }

        [Fact]
        public void BeginFlash_Visible_DoesNotFlash_Hidden_AlternatesTrayIcon()
        {
            Serve("1");
            form.Show();
            form.BeginFlash();
            Assert.False(Flashing);

            form.Hide();
            form.BeginFlash();
            Assert.True(Flashing);
            NotifyIcon tray = Field<NotifyIcon>("ntfIcon");
            List<Color> shown = new List<Color>();
            // Three samples half a second apart must catch both icons while it alternates.
            for (int tick = 0; tick < 3; tick++)
            {
                Pump(500);
                shown.Add(Colour(tray.Icon));
            }
            Assert.Contains(Colour("favicon.ico"), shown);
            Assert.Contains(Colour("favicon1.ico"), shown);
        }

        [Fact]
        public void TrayClick_Left_StopsFlashingAndShows_Right_ChangesNothing()
        {
            ShowThenFlashHidden();
            NotifyIcon tray = Field<NotifyIcon>("ntfIcon");
            // Calling OnMouseClick raises MouseClick as a real click on the tray icon would.
            MethodInfo click = typeof(NotifyIcon).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
            click.Invoke(tray, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0) });
            Assert.True(Flashing);
            Assert.False(form.Visible);

            click.Invoke(tray, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
            Assert.False(Flashing);
            Assert.True(form.Visible);
            // Stopping the flash leaves the normal icon in place.
            Assert.Equal(Colour("favicon.ico"), Colour(tray.Icon));
        }

        [Fact]
        public void LogOut_StopsFlashingAndShows()
        {
            ShowThenFlashHidden();
            // Item 0 is the 注销 entry.
            Field<NotifyIcon>("ntfIcon").ContextMenuStrip.Items[0].PerformClick();
            Assert.False(Flashing);
            Assert.True(form.Visible);
        }

        [Fact]
        public void Exit_EndsApplicationRun()
        {
            Serve("1");
            int ticks = 0;
            // The first tick clicks 退出; a second tick would end the loop by force, so `ticks`
            // staying 1 proves the exit itself ended Run.
            dialogs.Tick += delegate
            {
                if (ticks++ == 0) Field<NotifyIcon>("ntfIcon").ContextMenuStrip.Items[1].PerformClick();
                else Application.ExitThread();
            };
            Application.Run(form);
            Assert.Equal(1, ticks);
            // Exiting disposes the form instead of hiding it.
            Assert.True(form.IsDisposed);
        }
    }
}
