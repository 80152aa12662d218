using System;
using System.Data;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using TrafInsp;

public partial class MasterPage : System.Web.UI.MasterPage
{
    /// <summary>
    /// Prefix for menu label resource keys, so an item with id "Exit" takes its text from
    /// "MasterMenu_Exit".
    /// </summary>
    public string strMM = "MasterMenu_";
    public string strPageName, strMenuID;
    private XmlNamespaceManager nsmgr;
    /// <summary>
    /// Set by CreateTreeNode whenever a node matches the current page; if several match, the last
    /// one created wins.
    /// </summary>
    private TreeNode treeNodeSelected;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Both flags are read only for an authenticated user, so the true default of bAllowAdmin
        // never affects anonymous visitors.
        bool  bAllowAdmin = true;
        bool  bUserCurrent = false;
        if (TIIdentity.Current.IsAuthenticated == true)
        {
            bUserCurrent = true;
            bAllowAdmin = !(TIIdentity.Current.AdminLevel == TIIdentity.AdminLevels.Normal);
        }

        ServerName.Text = TIIdentity.Current.TIServerName;
        ServerTime.Text = Resources.tiportal.Master_TimeLabel + DateTime.Now.GetDateTimeFormats('F')[0];
        CopyRight.Text = Resources.tiportal.CopyRight;

        string  strApplPath = HostingEnvironment.ApplicationVirtualPath.TrimEnd('/');
        strPageName = this.Request.Path;
        // The application path is matched in any case and without its trailing slash, so a site
        // installed at the root keeps the page's leading slash.
        if (strPageName.StartsWith (strApplPath, StringComparison.OrdinalIgnoreCase) == true)
        { strPageName = strPageName.Remove (0, strApplPath.Length); }
        // For an application at "/tiportal", the path "/tiportal/Default.aspx" becomes
        // "~/Default.aspx", the form compared with the ref attributes below.
        strPageName = "~" + strPageName;

        string  strPhysPath = HostingEnvironment.ApplicationPhysicalPath;
        XmlDocument xdocMenus = (XmlDocument) this.Session ["xdocMenus"];

        // The file is read and validated once per session; later requests reuse the cached
        // document, so edits show only in new sessions.
        if (xdocMenus == null)
        {
            XmlReaderSettings rdrSettings = new XmlReaderSettings();
            rdrSettings.Schemas.Add("http://tempuri.org/menus.xsd", strPhysPath + @"App_Data\menus.xsd");
            rdrSettings.ValidationType = ValidationType.Schema;
            xdocMenus = new XmlDocument();
            using (XmlReader rdr = XmlReader.Create(strPhysPath + @"App_Data\menus.xml", rdrSettings))
            { xdocMenus.Load (rdr); }

            // The handler turns errors and warnings alike into exceptions, so an invalid file
            // stops the page before the document is stored in the session.
            ValidationEventHandler      xevhHandler = new ValidationEventHandler(ValidationEventHandler);
            xdocMenus.Validate (xevhHandler);

            this.Session.Add ("xdocMenus", xdocMenus);
        }

        nsmgr = new XmlNamespaceManager (xdocMenus.NameTable);
        nsmgr.AddNamespace ("mn", "http://tempuri.org/menus.xsd");

        // A page entry may name a menuID, letting the page highlight a menu item other than the
        // one whose ref is this page.
        XmlElement    xnodeChild = (XmlElement) xdocMenus.DocumentElement.SelectSingleNode (string.Format("mn:pages/mn:page[@ref='{0}']", strPageName), nsmgr);
        if (xnodeChild != null)
        {
            XmlAttribute    xattrMenu = xnodeChild.Attributes ["menuID"];
            if (xattrMenu != null)
            { strMenuID = xattrMenu.Value; }
        }

#region Build TreeView of Menu extensions
        if (tvMM.Nodes.Count > 0)
        { tvMM.Nodes.Clear(); }

        XmlNode     xnodeRoot = xdocMenus.DocumentElement.SelectSingleNode ("mn:menus", nsmgr);
        XmlNodeList xnodes = xnodeRoot.SelectNodes ("child::mn:menu", nsmgr);

        for (int i = 0; i < xnodes.Count; i++)
        {
            bool  bStore = true;
            bool  bAdd = false;
            TreeNode    tn = null;
            // Exit is hidden from anonymous visitors; for signed-in users AdminDefault appears
            // only above the Normal admin level and UserDefault always appears, and only these two
            // get nested submenus. Every other item, and both defaults for anonymous visitors, is
            // added without children.
            if (xnodes[i].Attributes ["id"].Value == "Exit" && bUserCurrent == false)
            { bStore = false; }

            if (bUserCurrent == true)
            {
                if (xnodes[i].Attributes ["id"].Value == "AdminDefault")
                { bStore = bAllowAdmin;     // If An admin user is current - include admin default page
                    bAdd = bAllowAdmin; }
                if (xnodes[i].Attributes ["id"].Value == "UserDefault")
                { bStore = true; bAdd = true; }     // if any user current - include user default page 
            }

            if (bStore == true)
            {   tn = CreateTreeNode (xnodes[i]);
                tvMM.Nodes.Add (tn);  }
            if (bAdd == true)
            { AddTreeNodeExtension (xnodes[i], tn); }
        }

        // Opening every ancestor, and the node itself when it has children, keeps the selected
        // item visible in the tree.
        if (treeNodeSelected != null)
        {
            if (treeNodeSelected.Depth > 0)
            {
                for (TreeNode tn1 = treeNodeSelected.Parent; tn1 != null; tn1 = tn1.Parent)
                { tn1.Expand ();  }
            }
            if (treeNodeSelected.ChildNodes.Count > 0)
            { treeNodeSelected.Expand(); }
        }
#endregion 
    }

    /// <summary>
    /// Adds child menu elements depth first, so the tree mirrors the XML nesting at any depth.
    /// </summary>
    public void AddTreeNodeExtension (XmlNode xmlNode, TreeNode treeNode)
    {
        XmlNodeList xnodes = xmlNode.SelectNodes ("child::mn:menu", nsmgr);

        for (int i = 0; i < xnodes.Count; i++)
        {
            TreeNode    tn = CreateTreeNode (xnodes[i]);
            treeNode.ChildNodes.Add (tn);

            AddTreeNodeExtension (xnodes[i], tn);
        }
    }

    public TreeNode CreateTreeNode (XmlNode xmlNode)
    {
        string  strValue = xmlNode.Attributes ["id"].Value;
        string  strText = Resources.tiportal.ResourceManager.GetString (strMM + strValue);
        string  strNavigate = xmlNode.Attributes ["ref"].Value;
        XmlAttribute   xattrImage = xmlNode.Attributes ["imageRef"]; 

        TreeNode    tnRet = new TreeNode (strText, strValue);
        tnRet.NavigateUrl = strNavigate;
        if (IsSelectedItem (xmlNode) == true)
        {
            tnRet.Selected = true;
            treeNodeSelected = tnRet;
        }

        if (xattrImage != null)
        { tnRet.ImageUrl = xattrImage.Value; }

        return tnRet;
    }

    /// <summary>
    /// When the page entry gave a menuID, only ids are compared: for menuID "Reports" just the item
    /// with id "Reports" matches. Otherwise the item whose ref equals the page name matches.
    /// </summary>
    public bool IsSelectedItem (XmlNode xmlNode)
    {
        if (strMenuID != null)
        { return strMenuID == xmlNode.Attributes ["id"].Value; }

        if (strPageName == xmlNode.Attributes ["ref"].Value)
        { return true; }

        return false;
    }

    private static void ValidationEventHandler (object sender, ValidationEventArgs e)
    {
        switch (e.Severity) 
        {
            case XmlSeverityType.Error: 
                throw new Exception("Schema validation error - " + e.Message);
            case XmlSeverityType.Warning:
                throw new Exception("Schema validation warning - " + e.Message);
            default:
                break;
        }
    } 
}
