/*
 * Reads attributes of a named client through the current identity's service, either one attribute
 * as an object or several at once as an object array.
 */
namespace TIPortal {
	using System.Security.Principal;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using TrafInsp;

	public class ClientUI
	{
		#region public methods
		public static object[] GetAttr(string strClient, params string[] strAttrArr) {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();
			// The cast assumes the service answers a name array with an object array.
			return (object[])TI.APIGetAttr(APIObjectType.APIObjectTypeClient, strClient, strAttrArr);
		}

		public static object GetAttr(string strClient, string strAttr) {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();
			return TI.APIGetAttr(APIObjectType.APIObjectTypeClient, strClient, strAttr);
		}
		#endregion
	}
}
