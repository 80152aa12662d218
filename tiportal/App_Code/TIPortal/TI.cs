/*
 * Queries the current identity's service: IsAdmin is true only when a service is present and the
 * admin level is not Operator, and GetCommonAttr reads service-wide attributes, passing a null
 * object name.
 */
namespace TIPortal {
	using System.Security.Principal;
	using System.Web;
	using TrafInsp;

	/// <summary>
	/// Internal utilities to get information from trafficview.
	/// </summary>
	public class TI {

		public static bool IsAdmin() {
			bool bIsAdm = false;
			ITrafInspAdmin TISvr = TIIdentity.Current.TIService();
			if(TISvr != null) {
				if (TIIdentity.Current.AdminLevel != TrafInsp.TIIdentity.AdminLevels.Operator){
					bIsAdm = true;
				}
			}
			return bIsAdm;
		}

		public static object GetCommonAttr(string strAttr) {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();
			return TI.APIGetAttr(APIObjectType.APIObjectTypeServiceControl, null, strAttr);
		}

		public static object[] GetCommonAttr(string[] strAttrArr) {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();
			return (object[])TI.APIGetAttr(APIObjectType.APIObjectTypeServiceControl,
				null, strAttrArr);
		}
	}
}
