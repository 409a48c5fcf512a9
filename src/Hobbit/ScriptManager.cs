/*
 * Object exposed to page script that owns one WebBrowserForm and forwards script calls such as
 * Hide, Resume and error lookups to it. Use creates the form on first need. Open creates a centred
 * child manager whose form is owned by this one and disables it. Done clears the reference before
 * closing the form.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvnoRel
{
    [ComVisible(true)]
    public class ScriptManager
    {
        /// <summary>
        /// Shared by all managers; null falls back to the primary screen.
        /// </summary>
        private static Screen useScreen;
        protected WebBrowserForm form;

        public static Screen UseScreen
        {
            get => useScreen ?? Screen.PrimaryScreen;
            set => useScreen = value;
        }

        public virtual void WhenAssigned(WebBrowserForm webBrowserForm) => form = webBrowserForm;

        protected void Use(string url, Action<WebBrowserForm> shapeMaker)
        {
            // form is used right after this, so SetObjectForScripting must assign it back through
            // WhenAssigned.
            if(form == null)
                new WebBrowserForm().SetObjectForScripting(this);
            form.Use(url, shapeMaker);
        }

        public void Hide() => form.Hide(() => form.Navigate(Sidekick.StartPage));

        public void RegisterActivity(Activity activity) => form.RegisterActivity(activity);

        public virtual void Done()
        {
            var doneForm = form;
            // Clearing form first makes a second call to Done do nothing.
            form = null;
            doneForm?.Done();
        }

        public string GetLastErrorMessage(int messageLineNumber) => form.GetLastErrorMessage(messageLineNumber);

        public void Resume() => form.Resume();

        public void Open(string url, int width, int height)
        {
            var area = UseScreen.WorkingArea;
            var child = new ScriptManager();
            // Example: 400x300 in a 1920x1040 area at 0,0 gives Left 760 and Top 370.
            child.Use(url, childForm => childForm.Bounds = new Rectangle(
                area.Left + (area.Width - width) / 2, area.Top + (area.Height - height) / 2, width, height));
            child.form.Owner = form;
            // The parent is disabled first and then told of the change.
            form.Enabled = false;
            form.FormEnabledOrDisabled();
        }
    }
}
