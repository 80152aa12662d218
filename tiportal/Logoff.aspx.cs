/*
 * Signs the current user out, then redirects to the Redirect parameter if IsLocalUrl accepts it as
 * a local relative path, or to the home page otherwise.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TrafInsp;

public partial class Logoff : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        TIIdentity.Logoff (true);

        string  strRedirect = Request.Params["Redirect"];
        if (strRedirect == null || IsLocalUrl (strRedirect) == false)
        { strRedirect = "~/Default.aspx"; }

        Response.Redirect (strRedirect);
    }

    private static bool IsLocalUrl (string url)
    {
        if (string.IsNullOrEmpty (url) || char.IsWhiteSpace (url[0]))
        { return false; }
        // Only the tilde is dropped, so "~//host" is caught below as "//host".
        if (url.StartsWith ("~/"))
        { url = url.Substring (1); }
        if (url.StartsWith ("//") || url.IndexOf ('\\') >= 0)
        { return false; }
        foreach (char ch in url)
        {
            if (char.IsControl (ch))
            { return false; }
        }
        Uri  uri;
        return Uri.TryCreate (url, UriKind.Relative, out uri);
    }
}
