namespace TIPortal {
	using System.Globalization;
	using System.Threading;
	using System.Security.Principal;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using TrafInsp;

	public class PageUI {
		public static void SetInfo(Label lblInfo, string strInfo) {
			lblInfo.Visible = true;
			lblInfo.ForeColor = System.Drawing.Color.Red;
			lblInfo.Text = strInfo;
		}

		public static string GetCaption(string strRepCaption) {
			//Check is this connection or not.
			ITrafInspAdmin TI = TIIdentity.Current.TIService();
			if(TI != null)
				return TIIdentity.Current.TIServerName + " - " + strRepCaption +
					" - \"" + TIIdentity.Current.LoginName + "\"";
			return strRepCaption;
		}

        public static void PutNoInfo(Label lblNoInfo)
        {
			// Message depends on state: not logged in, logged in without admin data access, or no
			// data.
			if(!TIIdentity.Current.IsAuthenticated)
				lblNoInfo.Text = Resources.tiportal.NoInfo_NeedAuth;
			else {
				if(TIIdentity.Current.IsTIUser()){
                    lblNoInfo.Text = Resources.tiportal.NoInfo_NotTIAdmin1 + " " + TIIdentity.Current.LoginName + " " +
                        Resources.tiportal.NoInfo_NotTIAdmin2;
				}else{
                    lblNoInfo.Text = Resources.tiportal.NoInfo_NoData;
				}
			}
			lblNoInfo.Visible = true;
		}

		/// <summary>
		/// Returns Culture by lang strings. First filled field is most
		/// priority in resource.
		/// </summary>
		/// <param name="strArrUserLang">built in resource lang string array</param>
		/// <returns>culture</returns>
		public static System.Globalization.CultureInfo GetSpecificCulture(string[] strArrUserLang) {
			System.Globalization.CultureInfo ci;
			//built in var
			if(strArrUserLang != null && strArrUserLang.Length > 0) {
				ci = new CultureInfo(strArrUserLang[0]);
			}
			else { //current
				ci = Thread.CurrentThread.CurrentUICulture;
			}
			//read-only .net can fail on days of week.
			//we have to set right culture for current lang
			if(ci.IsNeutralCulture) {
				//take full culture only for current
				CultureInfo[] allCultures = CultureInfo.GetCultures(
					CultureTypes.SpecificCultures);
				bool bSuitableCul = false;
				foreach(CultureInfo cul in allCultures) {
					// No break, so the last matching specific culture in enumeration order wins.
					if(cul.Parent.LCID == ci.LCID) {
						ci = cul;
						bSuitableCul = true;
					}
				}
				// With no specific child the fallback is en-US.
				if(!bSuitableCul) {
					ci = new CultureInfo("en-US");
				}
			}
			return ci;
		}
	}
}
