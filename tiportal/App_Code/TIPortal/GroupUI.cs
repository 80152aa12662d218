/*
 * Builds drop-down lists of user groups and of users from the current identity's service. Group
 * data comes from APIGetListXML as UserGroupItem elements with GUID and DisplayName attributes.
 * User data comes from APIGetBillProp as one object array per user, where slot 0 is the item text,
 * slot 1 the user GUID and slot 2 the group id, null when the user has no group.
 * TiUtil.strVoidGuid stands for users outside every group: it is sent to the service as an empty
 * string and the answer is narrowed to entries whose group slot is null.
 */
namespace TIPortal {
	using System;
	using System.Collections.Generic;
	using System.Security.Principal;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Xml;
	using TrafInsp;

	public class GroupUI {
		/// <summary>
		/// GetUpperBound(0) + 1 is the array length. For the out-of-group value only null-group
		/// entries count, e.g. 5 entries of which 2 have a null group give 2. A null answer from
		/// the service gives 0.
		/// </summary>
		public static int CountUsersOfGroup(string GrGUID) {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();
			string GrGUIDtmp = GrGUID;
			// The sentinel is sent as an empty string; the loop below then keeps only entries with
			// no group.
			if(GrGUID == TiUtil.strVoidGuid)
				GrGUIDtmp = "";
			object[] Res = (object[])TI.APIGetBillProp(APIObjectType.APIObjectTypeClient, GrGUIDtmp);
			if(Res != null) {
				//Count
				int iUsCount = Res.GetUpperBound(0) + 1;
				if(GrGUID == TiUtil.strVoidGuid) {//Without all groups
					object[] UserAttrs;
					string GrIDInRes;
					int nLocalGr = 0;
					for(int i = 0; i < iUsCount; i++) {
						UserAttrs = (object[])Res[i];
						GrIDInRes = (string)UserAttrs[2];
						if(GrIDInRes == null) {
							++nLocalGr;
						}
					}
					iUsCount = nLocalGr;
				}
				return iUsCount;
			}
			return 0;
		}

        /// <summary>
        /// Fills ddl list with items.
        /// </summary>
        /// <param name="ddList">list to fill</param>
        /// <param name="lic">source</param>
        public static void FillddList(System.Web.UI.WebControls.DropDownList ddList,
            System.Web.UI.WebControls.ListItemCollection lic) {

			// Items are cleared even when lic is null or empty, so a failed lookup leaves the list
			// blank rather than stale.
			if(ddList == null)
				return;
			ddList.Items.Clear();
            if (lic != null && lic.Count > 0)
            {
                System.Web.UI.WebControls.ListItem[] arrLi = new System.Web.UI.WebControls.ListItem[lic.Count];
                // The collection is copied into an array because AddRange takes an array.
                lic.CopyTo(arrLi, 0);
                ddList.Items.AddRange(arrLi);
            }
        }

		/// <summary>
		/// Each group costs one extra service call through CountUsersOfGroup, and groups with no
		/// users are left out.
		/// </summary>
		public static System.Web.UI.WebControls.ListItemCollection GetGroupList() {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();

			//In this case, we want to display only groups in which
			//there are users, which we can see.
			string strXml = (string)TI.APIGetListXML(APIListType.APIListTypeUserGroup,
				null, null, 0);
			System.Xml.XmlDocument xmlD = new XmlDocument();
			xmlD.LoadXml(strXml);
			//take from xml list of groups
			XmlNodeList xNod = xmlD.GetElementsByTagName("UserGroupItem");
			int iGrCount = xNod.Count;
			ListItemCollection licGroupList = new ListItemCollection();
			string strGrGuid, strGrName;
			for(int i = 0; i < iGrCount; i++) {
				strGrGuid = xNod.Item(i).Attributes.GetNamedItem("GUID").Value;
				strGrName = xNod.Item(i).Attributes.GetNamedItem("DisplayName").Value;
				if(CountUsersOfGroup(strGrGuid) > 0) {
					licGroupList.Add(new ListItem(strGrName, strGrGuid));
				}
			}
			// Worked case: 2 non-empty groups plus ungrouped users make iGrCount 3, so the list
			// reads all (value empty), out of group, then the two groups. One group and no
			// ungrouped users adds neither item.
			bool boolOutOfAllGroups = CountUsersOfGroup(TiUtil.strVoidGuid) > 0;
			//for more than 1 group set field for all
			//we wont need field for all, if we will have only 1 groups.
			iGrCount = licGroupList.Count;
			if(boolOutOfAllGroups == true)
				++iGrCount;
			int iLocalInsPos = 0;
			if(iGrCount > 1)
                licGroupList.Insert(iLocalInsPos++, new ListItem(Resources.tiportal.Form_AllText, ""));
			if(boolOutOfAllGroups == true)
                licGroupList.Insert(iLocalInsPos, new ListItem(Resources.tiportal.Admin_OutOfGroup,
					TiUtil.strVoidGuid));
			return licGroupList;
		}

		/// <summary>
		/// Unlike GetGroupList, keeps every group including empty ones, always puts the
		/// out-of-group item first and adds no all item.
		/// </summary>
		public static System.Web.UI.WebControls.ListItemCollection GetGroupListWithEmpty() {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();

			string strXml = (string)TI.APIGetListXML(APIListType.APIListTypeUserGroup,
				null, null, 0);
			System.Xml.XmlDocument xmlD = new XmlDocument();
			xmlD.LoadXml(strXml);
			//take from xml list of groups
			XmlNodeList xNod = xmlD.GetElementsByTagName("UserGroupItem");
			string strGrGuid, strGrName;
			ListItemCollection licGroupList = new ListItemCollection();

			licGroupList.Add(new ListItem(Resources.tiportal.Admin_OutOfGroup,
                TiUtil.strVoidGuid));
			int iGrCount = xNod.Count;
			for(int i = 0; i < iGrCount; i++) {
				strGrGuid = xNod.Item(i).Attributes.GetNamedItem("GUID").Value;
				strGrName = xNod.Item(i).Attributes.GetNamedItem("DisplayName").Value;
				licGroupList.Add(new ListItem(strGrName, strGrGuid));
			}
			return licGroupList;
		}

		/// <summary>
		/// Returns early so no service calls are made for a null list.
		/// </summary>
		public static void FillGroupList(System.Web.UI.WebControls.DropDownList ddlUserGroup) {
			if(ddlUserGroup == null)
				return;
			FillddList(ddlUserGroup, GetGroupList());
		}

		/// <summary>
		/// Returns null when the service answers null, which FillddList turns into an empty list.
		/// The all item, with an empty value, leads only when the group has more than one counted
		/// user; CountUsersOfGroup asks the service again for the same data.
		/// </summary>
		public static System.Web.UI.WebControls.ListItemCollection GetUserList(string GrGUID) {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();

			string GrGUIDtmp = GrGUID;
			if(GrGUID == TiUtil.strVoidGuid)
				GrGUIDtmp = "";
			object[] Res = (object[])TI.APIGetBillProp(APIObjectType.APIObjectTypeClient,
				GrGUIDtmp);
			if(Res != null) {
				ListItemCollection licUserList = new ListItemCollection();
				if(CountUsersOfGroup(GrGUID) > 1)
                    licUserList.Add(new ListItem(Resources.tiportal.Form_AllText, ""));
				string strUsAutoriz, strUsGuid, strUsGroup;
				object[] UserAttrs;
				for(int i = 0; i < Res.GetUpperBound(0) + 1; i++) {
					UserAttrs = (object[])Res[i];
					strUsGuid = (string)UserAttrs[1];
					strUsAutoriz = (string)UserAttrs[0];
					//for out of all groups we count who are from void group
					if(GrGUID == TiUtil.strVoidGuid) {
						strUsGroup = (string)UserAttrs[2];
						if(strUsGroup != null)
							continue;
					}
					licUserList.Add(new ListItem(strUsAutoriz, strUsGuid));
				}
				return licUserList;
			}
			return null;
		}

		public static void FillUserList(System.Web.UI.WebControls.DropDownList ddlUser, string GrGUID) {
			ListItemCollection licUserList = GetUserList(GrGUID);
			FillddList(ddlUser, licUserList);
		}

		public static string GetGroupGuidByClientName(string strClientName) {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();
			// Takes a client name, not a group name, and returns the client's User_Group attribute
			// cast to string.
			return (string)TI.APIGetAttr(APIObjectType.APIObjectTypeClient, strClientName, "User_Group");
		}

		public static object GetAttr(string strGroup, string strAttr) {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();
			return TI.APIGetAttr(APIObjectType.APIObjectTypeUserGroup, strGroup, strAttr);
		}

		/// <summary>
		/// The array parameter is not params here, unlike ClientUI.GetAttr, so callers pass an
		/// explicit string array.
		/// </summary>
		public static object[] GetAttr(string strGroup, string[] strAttrArr) {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();
			return (object[])TI.APIGetAttr(APIObjectType.APIObjectTypeUserGroup, strGroup, strAttrArr);
		}
	}
}
