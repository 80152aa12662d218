// Stand-ins for the AjaxControlToolkit ToggleButtonExtender, CollapsiblePanelExtender and
// ToolkitScriptManager, written from the callers in this site. They keep the properties the site sets
// and render nothing of their own (the controls they extend work as plain controls without them).
using System;
using System.Web.UI;

namespace AjaxControlToolkit
{
    // The base of the two extenders: the ID of the control it extends.
    public abstract class ExtenderControlStandIn : Control
    {
        public string TargetControlID
        {
            get { return GetString("TargetControlID"); }
            set { ViewState["TargetControlID"] = value; }
        }

        protected string GetString(string key)
        {
            object o = ViewState[key];
            return o == null ? string.Empty : (string)o;
        }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    // Stand-in for the ToggleButtonExtender: the check box it targets stays a plain check box.
    public class ToggleButtonExtender : ExtenderControlStandIn
    {
        public int ImageHeight
        {
            get
            {
                object o = ViewState["ImageHeight"];
                return o == null ? 0 : (int)o;
            }
            set { ViewState["ImageHeight"] = value; }
        }

        public int ImageWidth
        {
            get
            {
                object o = ViewState["ImageWidth"];
                return o == null ? 0 : (int)o;
            }
            set { ViewState["ImageWidth"] = value; }
        }

        public string CheckedImageUrl
        {
            get { return GetString("CheckedImageUrl"); }
            set { ViewState["CheckedImageUrl"] = value; }
        }

        public string UncheckedImageUrl
        {
            get { return GetString("UncheckedImageUrl"); }
            set { ViewState["UncheckedImageUrl"] = value; }
        }
    }

    // Stand-in for the CollapsiblePanelExtender: the panel it targets stays always expanded.
    public class CollapsiblePanelExtender : ExtenderControlStandIn
    {
        public string ExpandControlID
        {
            get { return GetString("ExpandControlID"); }
            set { ViewState["ExpandControlID"] = value; }
        }

        public string CollapseControlID
        {
            get { return GetString("CollapseControlID"); }
            set { ViewState["CollapseControlID"] = value; }
        }

        public bool Collapsed
        {
            get
            {
                object o = ViewState["Collapsed"];
                return o == null ? false : (bool)o;
            }
            set { ViewState["Collapsed"] = value; }
        }

        public string CollapsedText
        {
            get { return GetString("CollapsedText"); }
            set { ViewState["CollapsedText"] = value; }
        }

        public string ExpandedText
        {
            get { return GetString("ExpandedText"); }
            set { ViewState["ExpandedText"] = value; }
        }

        public string TextLabelID
        {
            get { return GetString("TextLabelID"); }
            set { ViewState["TextLabelID"] = value; }
        }

        public string ImageControlID
        {
            get { return GetString("ImageControlID"); }
            set { ViewState["ImageControlID"] = value; }
        }

        public string ExpandedImage
        {
            get { return GetString("ExpandedImage"); }
            set { ViewState["ExpandedImage"] = value; }
        }

        public string CollapsedImage
        {
            get { return GetString("CollapsedImage"); }
            set { ViewState["CollapsedImage"] = value; }
        }

        public bool SuppressPostBack
        {
            get
            {
                object o = ViewState["SuppressPostBack"];
                return o == null ? false : (bool)o;
            }
            set { ViewState["SuppressPostBack"] = value; }
        }
    }

    // Stand-in for the ToolkitScriptManager: nothing to manage, renders nothing.
    public class ToolkitScriptManager : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
