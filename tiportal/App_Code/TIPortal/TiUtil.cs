/*
 * Holds shared constants and small page helpers: a browser alert, choosing a display unit for byte
 * counts, mapping bill-type names to the enum, and keeping URL-encoded strings in cookies.
 */
namespace TIPortal {
    using System;
	using System.Security.Principal;
	using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
	using TrafInsp;

    public class TiUtil {
		public const string strColon = ":";
		public const string strSpace = " ";
		public const string strComma = ", ";
		public const string strFF2 = "f2";
		public const string strFF3 = "f3";
		public const ulong ulcMb = 1024 * 1024;
		public const ulong ulcKb = 1024;
		public const string strVoidIp = "0.0.0.0";
		public const string strVoidMac = "000000000000";
		/// <summary>
		/// GroupUI uses this value to mean users outside every group.
		/// </summary>
		public const string strVoidGuid = "{00000000-0000-0000-0000-000000000000}";

		#region MessageBox
		/// <summary>
		/// Shows the message in the user's browser, as an alert raised by the current page.
		/// </summary>
		public static void MsgShow(string strMsg) {
			((Page)HttpContext.Current.Handler).ClientScript.RegisterStartupScript(typeof(TiUtil), "MsgShow",
				"alert('" + HttpUtility.JavaScriptStringEncode(Resources.tiportal.MasterMenu_Error + "\n" + strMsg) + "');", true);
		}
		#endregion

		#region GetUnit
		/// <summary>
		/// Thresholds are strict: 2,000,000 gives Mb with factor 1,048,576; exactly 1,048,576 gives
		/// Kb with factor 1024; 1024 or less gives bytes with factor 1. ulfactor is the divisor
		/// that matches the returned unit.
		/// </summary>
		public static string GetUnit(ulong ulMax, out ulong ulfactor) {
			string strUnit;

			if(ulMax > ulcMb) {
				strUnit = Resources.tiportal.Form_MbText;
				ulfactor = ulcMb;
			}
			else if(ulMax > ulcKb) {
				strUnit = Resources.tiportal.Form_KbText;
				ulfactor = ulcKb;
			}
			else {
				strUnit = Resources.tiportal.Form_ByteText;
				ulfactor = 1;
			}
			return strUnit;
		}
		#endregion

		#region Get  APIBillType
		/// <summary>
		/// Unrecognized names, null included, fall back to APITraffBillTypeIn.
		/// </summary>
		public static APITraffBillType GetAPIBillType(string strAPIBillType) {
			APITraffBillType billType = TrafInsp.APITraffBillType.APITraffBillTypeIn;
			switch(strAPIBillType) {
				case "APITraffBillTypeIn":
					billType = TrafInsp.APITraffBillType.APITraffBillTypeIn;
					break;
				case "APITraffBillTypeOut":
					billType = TrafInsp.APITraffBillType.APITraffBillTypeOut;
					break;
				case "APITraffBillTypeSumm":
					billType = TrafInsp.APITraffBillType.APITraffBillTypeSumm;
					break;
				case "APITraffBillTypeMax":
					billType = TrafInsp.APITraffBillType.APITraffBillTypeMax;
					break;
				default :
					break;
			}
			return billType;
		}
		#endregion

		#region cookies
		public static void WriteCookieXmlString(HttpResponse Response, string strFormName, 
			string strParamName, string strXml) {
			//cookies
			HttpCookie cookie = new HttpCookie(strFormName);
			// The cookie lasts a year from now.
			cookie.Expires = DateTime.Now.AddYears(1);
			// URL-encoding keeps characters such as ';' and '=' in the XML from breaking the
			// cookie's subkey format.
			string strEncodedXml = System.Web.HttpUtility.UrlEncode(strXml);
			cookie[strParamName] = strEncodedXml;
			Response.Cookies.Add(cookie);
		}

		public static string GetCookieXmlString(HttpRequest Request, string strFormName,
			string strParamName) {
			string strXml = null;
			// Returns null when the cookie is absent; a missing subkey also gives null, because
			// UrlDecode returns null for null input.
			HttpCookie cookie = Request.Cookies[strFormName];
			if(cookie != null) {
				strXml = cookie[strParamName];
				strXml = System.Web.HttpUtility.UrlDecode(strXml);
			}
			return strXml;
		}
		#endregion
	}
}
