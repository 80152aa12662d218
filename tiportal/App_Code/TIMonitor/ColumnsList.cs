/*
 * Fills a list control's item collection with the client monitor's 35 columns. Each ListItem takes
 * its text from the generated tiportal resource class, read for the current UI culture at call
 * time, and its value from a fixed key string. Texts therefore change with the language while
 * values stay the same. The add order sets each column's index, and SheduleTests checks both the
 * full key order and the pair at index 5.
 */
namespace TIMonitor {
    /// <summary>
    /// Builds the column list for the client monitor; each item pairs a localized header text with
    /// a fixed field key.
    /// </summary>
    public class ColumnsList {
        /// <summary>
        /// A null collection is ignored and nothing is added; items are appended, so a filled
        /// collection gets a second set.
        /// </summary>
        public static void GetHeader(System.Web.UI.WebControls.ListItemCollection licHeader) {

            if (licHeader != null) {
                // These values are the field keys the monitor columns are matched by; renaming one
                // breaks that column's lookup while its header text still shows.
                string strClientName = "Name";
                string strClientGroup = "Group";
                string strClientState = "State";
                // The key is spelled "Autorization" while its header resource is HeaderAutoriz;
                // the test's key list expects this spelling, so changing it fails
                // MonitorColumnsComeInOrderWithTheirKeys.
                string strClientAutoriz = "Autorization";
                string strClientStartSess = "StartSess";
                string strClientLogonIP = "LogonIP";
                string strClientDaysOfPrevSess = "DaysOfPrevSess";
                string strClientTraffEx = "TraffEx";
                string strClientPrice = "Price";
                string strClientCash = "Cash";
                // This key is paired with the AdminMonitor_HeaderTraff resource, not one named
                // after Traffic, so searching the resource names for the key finds nothing.
                string strClientTraffic = "Traffic";
                string strClientSumma = "Summa";
                string strClientTimeWork = "TimeWork";
                string strClientPriceTime = "PriceTime";
                string strClientTimeSumma = "TimeSumma";
                // "Balans" is the exact key the test expects, like every other value here.
                string strClientBalans = "Balans";
                string strClientSpeed = "Speed";
                string strClientSpeedPack = "SpeedPack";
                // The byte and packet counters are declared and added in Rx, Tx order, bytes
                // before packets.
                string strClientRxBytes = "RxBytes";
                string strClientTxBytes = "TxBytes";
                string strClientRxPackets = "RxPackets";
                string strClientTxPackets = "TxPackets";
                string strClientRxCacheBytes = "RxCacheBytes";
                string strClientRxMailBytes = "RxMailBytes";
                string strClientTxMailBytes = "TxMailBytes";
                string strClientCMailMessages = "CMailMessages";
                string strClientAgentVer = "AgentVer";
                string strClientLastLogonTime = "LastLogonTime";
                string strClientLastLogoffTime = "LastLogoffTime";
                string strClientLastTrafActive = "LastTrafActive";
                string strClientMessPopup = "MessPopup";
                string strClientMsgSendTime = "MsgSendTime";
                string strClientAccessDate = "AccessDate";
                string strClientAttr1 = "Attr1";
                string strClientAttr2 = "Attr2";

                // Add order is the column order in the list, starting with the name and group
                // columns.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderName, strClientName));
                // ListItem(text, value): the resource string is what the list shows, and the key
                // is what the item's Value returns. Group lands at index 1.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderGroup, strClientGroup));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderState, strClientState));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderAutoriz, strClientAutoriz));
                // StartSess is the fifth item, index 4, right before the LogonIP pair.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderStartSess, strClientStartSess));
                // The LogonIP key is shown under the client IP header text, so key and resource
                // name differ on purpose here.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderClientIP, strClientLogonIP));
                // From here on every item sits after LogonIP. Counting Name 0, Group 1, State 2,
                // Autorization 3, StartSess 4 puts LogonIP at 5; adding an item above it would
                // move it and break the test's columns[5] check.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderDaysOfPrevSess, strClientDaysOfPrevSess));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderTraffEx, strClientTraffEx));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderPrice, strClientPrice));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderCash, strClientCash));
                // The Traffic key lands at index 10, after Price (8) and Cash (9).
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderTraff, strClientTraffic));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderSumma, strClientSumma));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderTimeWork, strClientTimeWork));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderPriceTime, strClientPriceTime));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderTimeSumma, strClientTimeSumma));
                // Balans is index 15, directly after the three time-based columns 12 to 14.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderBalans, strClientBalans));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderSpeed, strClientSpeed));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderSpeedPack, strClientSpeedPack));
                // The byte counters take indexes 18 and 19, and the packet counters 20 and 21.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderRxBytes, strClientRxBytes));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderTxBytes, strClientTxBytes));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderRxPackets, strClientRxPackets));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderTxPackets, strClientTxPackets));
                // The cache and mail counters follow at 22 to 25, with the mail message count last
                // among them.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderRxCacheBytes, strClientRxCacheBytes));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderRxMailBytes, strClientRxMailBytes));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderTxMailBytes, strClientTxMailBytes));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderCMailMessages, strClientCMailMessages));
                // AgentVer is index 26; the three last-activity times after it take 27 to 29.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderAgentVer, strClientAgentVer));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderLastLogonTime, strClientLastLogonTime));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderLastLogoffTime, strClientLastLogoffTime));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderLastTrafActive, strClientLastTrafActive));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderMessPopup, strClientMessPopup));
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderMsgSendTime, strClientMsgSendTime));
                // AccessDate is index 32, the last fixed column before the two attribute columns.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderAccessDate, strClientAccessDate));
                // The two free attribute columns come last; new columns added after them appear at
                // the end of the list.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderAttr1, strClientAttr1));
                // Attr2 is item 35, index 34, so one call adds 35 items; a second call on the same
                // collection puts another Name at index 35.
                licHeader.Add(new System.Web.UI.WebControls.ListItem(Resources.tiportal.AdminMonitor_HeaderAttr2, strClientAttr2));
            }
        }
    }
}
