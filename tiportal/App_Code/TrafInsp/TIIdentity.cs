namespace TrafInsp {
	using System;
	using System.Configuration;
	using System.Web;
	using System.Web.Security;

	/// <summary>
	/// The signed-on user of the portal: its login comes from Forms authentication, its admin
	/// level from the service on the server named by TIServerName.
	/// </summary>
	public class TIIdentity {
		public enum AdminLevels {
			Normal,
			Operator,
			alCanBillBrowse,
			DenyUser,
			Administrator
		}

		public enum APIObjectTypes {
			TypeUser = (int)APIObjectType.APIObjectTypeClient
		}

		public enum APIListTypes {
			TypeUserGroups = (int)APIListType.APIListTypeUserGroup
		}

		private string _LoginName;
		private AdminLevels _AdminLevel;

		public static TIIdentity Current {
			get { return new TIIdentity(HttpContext.Current.User); }
		}

		private TIIdentity(System.Security.Principal.IPrincipal user) {
			if(user != null && user.Identity.IsAuthenticated) {
				string strLevel = Service().AdminLevel(user.Identity.Name);
				if(strLevel != null) {
					_LoginName = user.Identity.Name;
					_AdminLevel = (AdminLevels)Enum.Parse(typeof(AdminLevels), strLevel);
				}
			}
		}

		public bool IsAuthenticated {
			get { return _LoginName != null; }
		}

		public string LoginName {
			get { return _LoginName; }
		}

		public AdminLevels AdminLevel {
			get { return _AdminLevel; }
		}

		public string TIServerName {
			get { return ConfigurationManager.AppSettings["TIServerName"]; }
		}

		/// <summary>
		/// A TI client: signed on with an account that is not an administrator's.
		/// </summary>
		public bool IsTIUser() {
			return IsAuthenticated && _AdminLevel == AdminLevels.Normal;
		}

		/// <summary>
		/// The service, for administrators only; null for a TI client or an anonymous visitor.
		/// </summary>
		public ITrafInspAdmin TIService() {
			if(!IsAuthenticated || _AdminLevel == AdminLevels.Normal)
				return null;
			return Service();
		}

		/// <summary>
		/// True when the service accepts the login and the password.
		/// </summary>
		public static bool Logon(string strLogin, string strPassword) {
			return Service().Logon(strLogin, strPassword);
		}

		private static TrafInspAdmin Service() {
			return new TrafInspAdmin(ConfigurationManager.AppSettings["TIServerName"]);
		}

		/// <summary>
		/// Signs the user off; with bClearSession the session, and the menu kept in it, goes too.
		/// </summary>
		public static void Logoff(bool bClearSession) {
			FormsAuthentication.SignOut();
			if(bClearSession && HttpContext.Current.Session != null)
				HttpContext.Current.Session.Abandon();
		}
	}
}
