// Stand-in for the AjaxControlToolkit TabPanel, written from the callers in this site: one page of a
// TabContainer with a header text and a ContentTemplate whose controls become fields of the page.
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class TabPanel : WebControl
    {
        private ITemplate contentTemplate;
        private bool contentCreated;

        public TabPanel()
            : base(HtmlTextWriterTag.Div)
        {
        }

        // The text of the tab's header. Kept in ViewState, since the pages set it on the first request only.
        public string HeaderText
        {
            get
            {
                object o = ViewState["HeaderText"];
                return o == null ? string.Empty : (string)o;
            }
            set { ViewState["HeaderText"] = value; }
        }

        // Single instance: the controls inside become fields of the page, as in the site's markup.
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(TabPanel))]
        [TemplateInstance(TemplateInstance.Single)]
        public ITemplate ContentTemplate
        {
            get { return contentTemplate; }
            set { contentTemplate = value; }
        }

        // The template is instantiated during Init, which runs before the page's own OnInit, so the
        // page's fields for the controls inside are already set when the page's OnInit runs.
        protected override void OnInit(EventArgs e)
        {
            EnsureContent();
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            EnsureContent();
        }

        private void EnsureContent()
        {
            if (contentCreated || contentTemplate == null)
                return;
            contentCreated = true;
            contentTemplate.InstantiateIn(this);
        }

        public override ControlCollection Controls
        {
            get
            {
                EnsureContent();
                return base.Controls;
            }
        }
    }
}
