// Stand-in for the AjaxControlToolkit TabContainer, written from the callers in this site. It renders
// a row of tab headers and every panel, the inactive ones hidden; a click on an enabled header posts back
// (__EVENTTARGET = the container's UniqueID, __EVENTARGUMENT = the tab's index), the container makes
// that tab active and raises ActiveTabChanged. The active tab is kept in control state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    // Only TabPanel children are taken from the markup; the whitespace between them is dropped.
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class TabContainer : WebControl, IPostBackEventHandler
    {
        private static readonly object EventActiveTabChanged = new object();
        private int activeTabIndex;

        public TabContainer()
            : base(HtmlTextWriterTag.Div)
        {
        }

        public TabPanelCollection Tabs
        {
            get { return new TabPanelCollection(this); }
        }

        public int ActiveTabIndex
        {
            get { return activeTabIndex; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");
                activeTabIndex = value;
            }
        }

        // The active panel, or null when there are no panels.
        public TabPanel ActiveTab
        {
            get
            {
                TabPanelCollection tabs = Tabs;
                if (tabs.Count == 0)
                    return null;
                if (activeTabIndex >= tabs.Count)
                    return tabs[tabs.Count - 1];
                return tabs[activeTabIndex];
            }
            set
            {
                int i = Tabs.IndexOf(value);
                if (i < 0)
                    throw new ArgumentException("The tab panel does not belong to this container.", "value");
                activeTabIndex = i;
            }
        }

        // Kept for the markup. A header click always posts back here, since only the active panel is rendered.
        public bool AutoPostBack
        {
            get
            {
                object o = ViewState["AutoPostBack"];
                return o == null ? false : (bool)o;
            }
            set { ViewState["AutoPostBack"] = value; }
        }

        public event EventHandler ActiveTabChanged
        {
            add { Events.AddHandler(EventActiveTabChanged, value); }
            remove { Events.RemoveHandler(EventActiveTabChanged, value); }
        }

        protected virtual void OnActiveTabChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventActiveTabChanged];
            if (handler != null)
                handler(this, e);
        }

        protected override void AddParsedSubObject(object obj)
        {
            if (obj is TabPanel)
            {
                Controls.Add((TabPanel)obj);
                return;
            }
            LiteralControl literal = obj as LiteralControl;
            if (literal != null && literal.Text.Trim().Length == 0)
                return;
            throw new HttpException("A TabContainer can only hold TabPanel controls, not " + obj.GetType().Name + ".");
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.RegisterRequiresControlState(this);
        }

        protected override object SaveControlState()
        {
            object baseState = base.SaveControlState();
            if (baseState == null && activeTabIndex == 0)
                return null;
            return new Pair(baseState, activeTabIndex);
        }

        protected override void LoadControlState(object savedState)
        {
            Pair pair = savedState as Pair;
            if (pair == null)
            {
                base.LoadControlState(savedState);
                return;
            }
            base.LoadControlState(pair.First);
            activeTabIndex = (int)pair.Second;
        }

        // Argument: the index of the clicked tab. Only a visible, enabled tab other than the active one
        // is switched to.
        public void RaisePostBackEvent(string eventArgument)
        {
            int index;
            if (!int.TryParse(eventArgument, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                return;
            TabPanelCollection tabs = Tabs;
            if (index < 0 || index >= tabs.Count)
                return;
            TabPanel tab = tabs[index];
            if (!tab.Visible || !tab.Enabled)
                return;
            if (tab == ActiveTab)
                return;
            activeTabIndex = index;
            OnActiveTabChanged(EventArgs.Empty);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registers __doPostBack before the form starts rendering.
            if (Page != null)
                Page.ClientScript.GetPostBackEventReference(this, string.Empty);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // When CssClass is empty, the stub writes its own tab_container class, with tab_header
            // and tab_body inside; the toolkit's TabContainer instead starts with the ajax__tab_xp
            // theme as its CssClass.
            if (string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "tab_container");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            TabPanelCollection tabs = Tabs;
            TabPanel active = ActiveTab;

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "tab_header");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < tabs.Count; i++)
            {
                TabPanel tab = tabs[i];
                if (!tab.Visible)
                    continue;
                string text = HttpUtility.HtmlEncode(tab.HeaderText);
                if (tab == active)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "tab_active");
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_tab" + i.ToString(CultureInfo.InvariantCulture));
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.Write(text);
                    writer.RenderEndTag();
                }
                else if (tab.Enabled && IsEnabled)
                {
                    string script = Page.ClientScript.GetPostBackEventReference(this, i.ToString(CultureInfo.InvariantCulture));
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "tab");
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_tab" + i.ToString(CultureInfo.InvariantCulture));
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + script);
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.Write(text);
                    writer.RenderEndTag();
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "tab_disabled");
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_tab" + i.ToString(CultureInfo.InvariantCulture));
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.Write(text);
                    writer.RenderEndTag();
                }
                writer.Write(" ");
            }
            writer.RenderEndTag();

            // Every panel is in the page, so its fields post back; only the active one shows.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "tab_body");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < tabs.Count; i++)
            {
                if (tabs[i] != active)
                    tabs[i].Style[HtmlTextWriterStyle.Display] = "none";
                tabs[i].RenderControl(writer);
            }
            writer.RenderEndTag();
        }
    }

    // The container's panels, in markup order.
    public class TabPanelCollection : IEnumerable
    {
        private readonly List<TabPanel> panels = new List<TabPanel>();

        public TabPanelCollection(TabContainer owner)
        {
            foreach (Control c in owner.Controls)
            {
                TabPanel panel = c as TabPanel;
                if (panel != null)
                    panels.Add(panel);
            }
        }

        public int Count
        {
            get { return panels.Count; }
        }

        public TabPanel this[int index]
        {
            get { return panels[index]; }
        }

        public int IndexOf(TabPanel panel)
        {
            return panels.IndexOf(panel);
        }

        public IEnumerator GetEnumerator()
        {
            return panels.GetEnumerator();
        }
    }
}
