namespace TIPortal {
	using System;

	public class PubFunc {
		/// <summary>
		/// The text of a client's block reason, 0 (not blocked) to 10; any other number reads as
		/// reason 10, the unknown one.
		/// </summary>
		public static string BlockReasonAsStr(int iReason) {
			string[] strArrReasons = {
				Resources.tiportal.UserDefault_BlockReasonInfo0, Resources.tiportal.UserDefault_BlockReasonInfo1,
				Resources.tiportal.UserDefault_BlockReasonInfo2, Resources.tiportal.UserDefault_BlockReasonInfo3,
				Resources.tiportal.UserDefault_BlockReasonInfo4, Resources.tiportal.UserDefault_BlockReasonInfo5,
				Resources.tiportal.UserDefault_BlockReasonInfo6, Resources.tiportal.UserDefault_BlockReasonInfo7,
				Resources.tiportal.UserDefault_BlockReasonInfo8, Resources.tiportal.UserDefault_BlockReasonInfo9,
				Resources.tiportal.UserDefault_BlockReasonInfo10 };
			if(iReason < 0 || iReason >= strArrReasons.Length)
				iReason = strArrReasons.Length - 1;
			return strArrReasons[iReason];
		}
	}
}
