namespace TIEvents {
	using System;
	using System.Data;
	using System.Globalization;
	using System.Xml;
	using TrafInsp;

	/// <summary>
	/// The service's event log for the events page's ObjectDataSource: one row per event with its
	/// Type (1 info, 2 warning, 3 error, 4 authorization, 5 billing), Time and Descr.
	/// </summary>
	public class edata {
		private int iType;

		/// <summary>
		/// Keeps only the events of one type; 0 keeps every type.
		/// </summary>
		public void SetType(int iEventType) {
			iType = iEventType;
		}

		/// <summary>
		/// Every event the service has logged up to now, sorted by the grid's sort expression
		/// (for example "Time DESC"; empty leaves the log's order).
		/// </summary>
		public DataView GetEvents(string sortExpression) {
			ITrafInspAdmin TI = TIIdentity.Current.TIService();
			DataTable dt = new DataTable("Event");
			dt.Columns.Add("Type", typeof(int));
			dt.Columns.Add("Time", typeof(DateTime));
			dt.Columns.Add("Descr", typeof(string));
			string strXml = (string)TI.APIReadLogXML2(APILogType.logEvents, DateTime.MinValue.ToOADate(),
				DateTime.Now.AddDays(1).ToOADate(), null, 0);
			XmlDocument xmlD = new XmlDocument();
			xmlD.XmlResolver = null;
			xmlD.LoadXml(strXml.Substring(38));
			foreach(XmlElement xEvent in xmlD.SelectNodes("/EventLog/Event")) {
				int iEventType = int.Parse(xEvent.GetAttribute("Type"), CultureInfo.InvariantCulture);
				if(iType != 0 && iEventType != iType)
					continue;
				dt.Rows.Add(iEventType, DateTime.Parse(xEvent.GetAttribute("Time"), CultureInfo.InvariantCulture),
					xEvent.GetAttribute("Descr"));
			}
			DataView dv = dt.DefaultView;
			dv.Sort = sortExpression;
			return dv;
		}
	}
}
