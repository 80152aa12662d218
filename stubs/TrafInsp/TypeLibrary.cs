// Stand-in for the TrafInsp gateway service's type library: the service's interface and enums,
// with the members and the call forms that the site's pages use. Names that several versions of
// the library give to one service value share that value.
namespace TrafInsp
{
    public enum APIObjectType
    {
        APIObjectTypeClient = 1, otUser = 1,
        APIObjectTypeUserGroup = 2, apiotUserGroup = 2,
        APIObjectTypeServiceControl = 3
    }

    public enum APIListType
    {
        APIListTypeUserGroup = 1, ltUserGroup = 1, listtpUserGroups = 1,
        ListType_GlobalMIMEList = 2,
        TypeClientsNetStat = 3,
        TypeCtrlExCountNetStat = 4, extc = 4,
        TypeInfExCountNetStat = 5, extinf = 5,
        TypeViolTrafInfNetStat = 6
    }

    public enum APIListKind
    {
        listkindAll = 0,
        listkindGroup = 1
    }

    public enum APILogType
    {
        TypeProxyLog = 1, LogType_Request = 1,
        linet = 2,
        logBilling = 3,
        logEvents = 4
    }

    public enum APITraffBillType
    {
        APITraffBillTypeIn = 0, apibilltrinput = 0,
        APITraffBillTypeOut = 1, apibilltroutput = 1,
        APITraffBillTypeSumm = 2, apibilltrsummary = 2,
        APITraffBillTypeMax = 3, apibilltrmaximum = 3
    }

    /// <summary>
    /// The service's administration interface. Answers come as objects, as over COM: lists and
    /// logs are strings of XML, several attributes an object array.
    /// </summary>
    public interface ITrafInspAdmin
    {
        object APIGetAttr(APIObjectType objType, string objName, object attrs);
        void APISetAttr(APIObjectType objType, string objName, object attrs, object values, bool save);
        object APIGetBillProp(APIObjectType objType, string groupGuid);
        object APIGetListXML(APIListType listType, object parent, object filter, int kind);
        void APIInsertListXML(APIListType listType, object parent, string xml);
        object APIGetUserState(string user);
        void APISetUserState(string user, double cash, int condition, string operatorName, string note);
        object APIReadLogXML2(APILogType logType, object from, object to, string objName, int sort);
        object APIGetNetStat(int statType, string objName);
        object APIIPProtoAsString(int proto);
        void APIMessPopup(string user, string message, int flags);
        object APIGetPluginIntf(object pluginId);
    }
}
