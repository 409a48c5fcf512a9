/*
 * Borderless, always-on-top form that hosts one embedded browser. It starts on a start page and
 * switches to an error page when navigation fails, keeping the failed url for Resume and the
 * status code for GetLastErrorMessage. Callers attach the script object, then call Use to
 * navigate, apply an optional shape callback and show the form; the callback runs again on every
 * paint. Done finishes the script object, closes the form and restores an owning WebBrowserForm.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;

namespace EvnoRel
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class WebBrowserForm : Form
    {
        private Action<WebBrowserForm> shapeModifier;
        private string resumeUrl;
        private int lastError;
        /// <summary>
        /// A value of -1 or less leaves that axis free; MoveEventHandler is attached only by Fixed.
        /// </summary>
        private int fixedLeft;
        private int fixedTop;
        private AdvancedWebBrowser webBrowser;
        private System.ComponentModel.IContainer components = null;

        public WebBrowserForm()
        {
            InitializeComponent();
            // Without a debug setting, the browser's context menu and script error dialogs are
            // turned off.
            if(string.IsNullOrEmpty(ConfigurationManager.AppSettings["debug"]))
            {
                webBrowser.IsWebBrowserContextMenuEnabled = false;
                webBrowser.ScriptErrorsSuppressed = true;
            }
            webBrowser.NavigateError += NavigateError;
            webBrowser.ScrollBarsEnabled = false;
            Navigate(Sidekick.StartPage);
        }

        private void MoveEventHandler(object sender, EventArgs e)
        {
            if(fixedLeft > -1)
                Left = fixedLeft;
            if(fixedTop > -1)
                Top = fixedTop;
        }

        public IWindowProcedureSuplement WindowProcedureSuplement { get; set; }
        public string Version => webBrowser.Version.ToString();
        public string Url => webBrowser.Url.OriginalString;
        public object ObjectForScripting => webBrowser.ObjectForScripting;

        public void SetObjectForScripting(ScriptManager objectForScripting)
        {
            webBrowser.ObjectForScripting = objectForScripting;
            // The script object is attached before WhenAssigned, so it is already set on the
            // browser when the notification runs.
            objectForScripting.WhenAssigned(this);
        }

        public void Use(string url, Action<WebBrowserForm> shapeMaker = null)
        {
            shapeModifier = shapeMaker;
            Navigate(url);
            ShapeAndShow();
        }

        public void Navigate(Uri uri) => webBrowser.Navigate(uri);

        public void Navigate(string url) => Navigate(new Uri(url));

        public void Hide(Action afterHide)
        {
            // When the browser is disabled, the form stays visible and the callback is not run.
            if(!webBrowser.Enabled)
                return;
            Hide();
            afterHide();
        }

        public void Done()
        {
            // Owner is read before Close. The OnFormClosing handler is removed first because a
            // Close call counts as a user close, which that handler would cancel.
            var owner = (WebBrowserForm) Owner;
            ((ScriptManager) webBrowser.ObjectForScripting).Done();
            FormClosing -= OnFormClosing;
            Close();
            if(owner == null)
                return;
            owner.Enabled = true;
            owner.FormEnabledOrDisabled();
            owner.RefreshContent();
        }

        public void RefreshContent() =>
            webBrowser.Refresh(WebBrowserRefreshOption.Completely);

        public void Resume() => Navigate(resumeUrl);

        /// <summary>
        /// Nothing is sent while no document is loaded; otherwise the enum name, such as "Hide", is
        /// passed to the page's script function.
        /// </summary>
        public void RegisterActivity(Activity activity) =>
            webBrowser.Document?.InvokeScript("SendAppStatistics", new object[] { activity.ToString() });

        public void FormEnabledOrDisabled() => webBrowser.Enabled = Enabled;

        private void ShapeAndShow()
        {
            shapeModifier?.Invoke(this);
            Show();
            FormEnabledOrDisabled();
        }

        protected override void OnPaint(PaintEventArgs e) => shapeModifier?.Invoke(this);

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // User closes are cancelled; any other reason, such as Windows shutdown, finishes the
            // script object and lets the close go ahead.
            if(e.CloseReason != CloseReason.UserClosing)
                ((ScriptManager) webBrowser.ObjectForScripting).Done();
            else
                e.Cancel = true;
        }

        protected override void WndProc(ref Message message)
        {
            // The supplement sees the message first and may change it, because it is passed by
            // reference.
            WindowProcedureSuplement?.WndProc(ref message);
            base.WndProc(ref message);
        }

        private void NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            resumeUrl = e.Url;
            lastError = e.StatusCode;
            Navigate(Sidekick.ErrorPage);
        }

        public string GetLastErrorMessage(int messageLineNumber)
        {
            // Negative codes are printed in hex and others in decimal, so -5 gives " [FFFFFFFB]"
            // and 404 gives " [404]"; a code of zero means no error and returns an empty string.
            string statusInformation = " [" + lastError.ToString(lastError < 0 ? "X" : "D") + "]";
            if(lastError == 0)
                return "";
            // A messageLineNumber of 1 gets the message with the code appended, and any other
            // value gets the short hint. This one code has its own pair of texts, and every other
            // nonzero code gets the no-connection pair.
            if(lastError == -2146697212)
                return messageLineNumber == 1
                           ? "Wystąpiły problemy techniczne z połączeniem." + statusInformation
                           : "Spróbuj później";
            return messageLineNumber == 1
                       ? "Brak połączenia z Internetem." + statusInformation
                       : "Sprawdź ustawienia sieciowe";
        }

        public void Fixed(int left = -1, int top = -1)
        {
            fixedLeft = left;
            fixedTop = top;
            // Both coordinates must be non-negative to pin the form; calling Fixed() with its
            // defaults unpins it.
            if(left < 0 || top < 0)
                Move -= MoveEventHandler;
            else
                Move += MoveEventHandler;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            webBrowser = new AdvancedWebBrowser();
            SuspendLayout();
            webBrowser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            webBrowser.Location = new Point(0, 0);
            webBrowser.MinimumSize = new Size(20, 20);
            webBrowser.Name = "webBrowser";
            webBrowser.Size = new Size(200, 200);
            webBrowser.TabIndex = 0;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(200, 200);
            ControlBox = false;
            Controls.Add(webBrowser);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "WebBrowserForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            FormClosing += OnFormClosing;
            ResumeLayout(false);
        }
    }
}
