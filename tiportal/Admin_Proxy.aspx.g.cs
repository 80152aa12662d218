#pragma warning disable 1591

    #line 1 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    
    #line default
    #line hidden
    
    #line 2 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    
    #line default
    #line hidden
    
    #line 3 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    
    #line default
    #line hidden
    
    #line 4 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    
    #line default
    #line hidden
    
    #line 5 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    
    #line default
    #line hidden
    
    #line 6 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    
    #line default
    #line hidden
    
    #line 7 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    using System.Web;
    
    #line default
    #line hidden
    
    #line 8 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    using System.Web.Security;
    
    #line default
    #line hidden
    
    #line 9 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    using System.Web.UI;
    
    #line default
    #line hidden
    
    #line 10 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    using System.Web.UI.HtmlControls;
    
    #line default
    #line hidden
    
    #line 11 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    using System.Web.UI.WebControls;
    
    #line default
    #line hidden
    
    #line 12 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    using System.Web.UI.WebControls.WebParts;
    
    #line default
    #line hidden
    
    #line 13 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    using eWorld.UI;
    
    #line default
    #line hidden
    
    #line 21 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    
    #line default
    #line hidden
    
    #line 7 "C:\SWE\Portal_Build_Succeeded\TIPortal\Admin_Proxy.aspx"
    using System.Web.Profile;
    
    #line default
    #line hidden
    using System.Web.SessionState;
    using AjaxControlToolkit;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web", "2.0.50727.1434")]
    public partial class Admin_Proxy : global::System.Web.UI.Page {
        
        protected global::System.Web.UI.WebControls.Label lblNoInfo;
        
        protected global::AjaxControlToolkit.ToolkitScriptManager ScriptManager1;
        
        protected global::System.Web.UI.WebControls.ImageButton imgParam;
        
        protected global::System.Web.UI.WebControls.Label lblParam;
        
        protected global::System.Web.UI.WebControls.Panel pnlParamHeader;
        
        protected global::System.Web.UI.WebControls.Label lblUserGroup;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlUserGroup;
        
        protected global::System.Web.UI.WebControls.Label lblUser;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        
        protected global::System.Web.UI.WebControls.Label lblHost;
        
        protected global::System.Web.UI.WebControls.TextBox txbHost;
        
        protected global::System.Web.UI.WebControls.Button btnHostClear;
        
        protected global::System.Web.UI.WebControls.Label lblType;
        
        protected global::System.Web.UI.WebControls.DropDownList ddListContType;
        
        protected global::System.Web.UI.WebControls.Label FormFromDate;
        
        protected global::System.Web.UI.WebControls.TextBox txbFDateStart;
        
        protected global::System.Web.UI.HtmlControls.HtmlImage eCal1;
        
        protected global::System.Web.UI.WebControls.Label FormToDate;
        
        protected global::System.Web.UI.WebControls.TextBox txbFDateEnd;
        
        protected global::System.Web.UI.HtmlControls.HtmlImage eCal2;
        
        protected global::System.Web.UI.WebControls.Button btnShow;
        
        protected global::System.Web.UI.WebControls.Button btnDateNow;
        
        protected global::System.Web.UI.WebControls.Button btnDateYest;
        
        protected global::System.Web.UI.WebControls.Button btnThisMonth;
        
        protected global::System.Web.UI.WebControls.Button btnLastMonth;
        
        protected global::System.Web.UI.WebControls.Panel pnlParam;
        
        protected global::AjaxControlToolkit.CollapsiblePanelExtender cpePanel;
        
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valFromDate1;
        
        protected global::System.Web.UI.WebControls.CompareValidator valFromDate2;
        
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valToDate1;
        
        protected global::System.Web.UI.WebControls.CompareValidator valToDate2;
        
        protected global::System.Web.UI.WebControls.GridView gvRepProxy;
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
    }

#pragma warning restore 1591
