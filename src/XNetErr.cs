/*
 * Maps status codes received for each kind of request to message text and to process-wide error
 * numbers carried by XNetException. XNetErr's static constructor builds nine tables, one per
 * request kind; each XNetErrItem takes the next number from a counter shared by all items, and
 * each XNetErr adds itself to a shared list. Check looks a code up in one table and throws when
 * the item's text, chosen by its ShowMode in ErrString, is not empty. Codes missing from the table
 * get a number above the counter, and GetErrInfo turns any number back into text.
 */
using System;
using System.Collections.Generic;


namespace XNetSocketClient
{

    /// <summary>
    /// One entry in a status table: the code as received, its message text and how ErrString shows
    /// it, plus a process-wide number given at construction.
    /// </summary>
    internal struct XNetErrItem
    {
        public int ErrNo;
        /// <summary>
        /// Matched against the received byte in Check.
        /// </summary>
        public byte Code;
        string nInfo;
        public string Info
        {
            get
            {
                // nInfo holds the bilingual text, and each read passes it through
                // XNetUtility.NationString.
                return XNetUtility.NationString(nInfo);
            }
        }
        /// <summary>
        /// Selects how ErrString renders the item, and so whether Check throws.
        /// </summary>
        public XNetErrShowEnum ShowMode;
        /// <summary>
        /// Shared by every item: it starts at 1, and each constructor takes the current value and
        /// then adds one, so after the tables are built it stands just above the highest item
        /// number.
        /// </summary>
        static int GlobalErrCounter = 1;
        /// <summary>
        /// Maps a code not found in a table to a number above the counter, clear of the item
        /// numbers; e.g. with the counter at 60, code 7 maps to 67 and UnknowErr_GlobalToInner
        /// turns 67 back into 7. Throws when the sum passes 500.
        /// </summary>
        public static int UnknowErr_InnerToGlobal(int err)
        {
            if (GlobalErrCounter + err > 500)
                throw new Exception("unknow error:"+ err);
            return GlobalErrCounter + err;
        }
        public static int UnknowErr_GlobalToInner(int err)
        {
            return err - GlobalErrCounter;
        }
        /// <summary>
        /// Items are numbered in construction order, so the order of the tables in XNetErr's static
        /// constructor fixes every ErrNo.
        /// </summary>
        public XNetErrItem(byte code, string info, XNetErrShowEnum showMode)
        {
            ErrNo = GlobalErrCounter++;
            Code = code;
            nInfo = info;
            ShowMode = showMode;
        }
        /// <summary>
        /// Gives the code in decimal, then the text; e.g. code 0x13 shows as 19.
        /// </summary>
        public override string ToString()
        {
            return Code + ":" + Info;
        }
    }
    /// <summary>
    /// One status table for a request kind: a display name and its items, registered in a shared
    /// list when built.
    /// </summary>
    class XNetErr
    {
        string nName;
        /// <summary>
        /// Used in the Unknow Error message that Check throws.
        /// </summary>
        public string Name
        {
            get
            {
                return XNetUtility.NationString(nName);
            }
        }
        /// <summary>
        /// OutTime and Failure give the prefix text that ErrString puts before the code for those
        /// show modes.
        /// </summary>
        public string OutTime
        {
            get
            {
                return XNetUtility.NationString("超时_en:Out Time");
            }
        }
        public string Failure
        {
            get
            {
                return XNetUtility.NationString("失败_en:Failure");
            }
        }
        /// <summary>
        /// Check and GetErrInfo search these entries in list order.
        /// </summary>
        public List<XNetErrItem> Items;
        /// <summary>
        /// Field initializers run before the static constructor body, so this list already exists
        /// when the constructor registers each table.
        /// </summary>
        static List<XNetErr> _xnetErrs = new List<XNetErr>();
        /// <summary>
        /// Private, so only the static constructor creates tables, and each one is added to
        /// _xnetErrs.
        /// </summary>
        XNetErr(string name,List<XNetErrItem> items)
        {
            this.nName = name;
            this.Items = items;
            _xnetErrs.Add(this);
        }
        /// <summary>
        /// Turns a number carried by XNetException back into text: 0 means no error and gives an
        /// empty string, a table item's number gives that item's ErrString text, and any other
        /// number is treated as coming from UnknowErr_InnerToGlobal.
        /// </summary>
        public static string GetErrInfo(int errNo)
        {
            if (errNo == 0)
                return "";
            // Linear search over every table; the first item with that number wins.
            foreach (XNetErr err in _xnetErrs)
            {
                foreach (XNetErrItem item in err.Items)
                {
                    if (item.ErrNo == errNo)
                        return ErrString(err, item);
                }
            }
            // Subtracting the counter recovers the original code; e.g. with the counter at 60, 67
            // gives 7.
            return "Unknow Error:" + XNetErrItem.UnknowErr_GlobalToInner(errNo);
        }
        /// <summary>
        /// Builds the tables in a fixed order, each in its own block so the local names can repeat;
        /// this order sets the item numbers.
        /// </summary>
        static XNetErr()
        {
            {
                string name = "关闭TCP连接_en:delete socket";
                List<XNetErrItem> items = new List<XNetErrItem>(new[]{
                    new XNetErrItem( 0x00,"确认收到_en:Acknowledgment of receipt",XNetErrShowEnum.Success)
                });
                Manage_delete_socket = new XNetErr(name, items);
            }
            {
                string name = "配置通信端口_en:serialport config";
                List<XNetErrItem> items = new List<XNetErrItem>(new[]{
                    new XNetErrItem( 0x00,"打开成功_en:open success",XNetErrShowEnum.Success),
                    new XNetErrItem(0x01,"非法的端口号_en:illegal port",XNetErrShowEnum.NotShowing),
                    new XNetErrItem(0x02,"打开端口失败(占用或驱动问题)_en:Failed to open port (occupied or driven problem)",XNetErrShowEnum.AllShowing)
                });
                Manage_config_comport = new XNetErr(name, items);
            }
            {
                string name = "删除通信端口_en:delete serialport";
                List<XNetErrItem> items = new List<XNetErrItem>(
                    new[]{
                    new XNetErrItem( 0x00,"删除成功_en:delete serialport success",XNetErrShowEnum.Success),
                    new XNetErrItem(0x01,"非法的端口号_en:illegal port",XNetErrShowEnum.NotShowing),
                    new XNetErrItem(0x02,"端口不存在_en:port not exist",XNetErrShowEnum.NotShowing),
                    new XNetErrItem(0x03,"端口未使用_en:port not used",XNetErrShowEnum.NotShowing)
                    }
                    );
                Manage_delete_comport = new XNetErr(name, items);
            }
            {
                string name = "查找设备_en:find device";
                List<XNetErrItem> items = new List<XNetErrItem>(
                    new[]{
                    new XNetErrItem( 0x00,"查找成功_en:find device success",XNetErrShowEnum.Success),
                     new XNetErrItem(0x02,"非法的端口号_en:illegal port",XNetErrShowEnum.NotShowing),
                      new XNetErrItem(0x03,"服务未启用此端口_en:the service is not enabled for this port",XNetErrShowEnum.NotShowing),
                       new XNetErrItem(0x04,"查找设备超时_en:find device timeout",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0x05,"打开端口失败_en:bind device failure",XNetErrShowEnum.NotShowing)
                    }
                    );
                Common_find_device = new XNetErr(name, items);
            }
            {
                string name = "配置请求_en:config network";
                List<XNetErrItem> items = new List<XNetErrItem>
                    (
                    new[]{
                    new XNetErrItem(0x00,"配置成功_en:config success",XNetErrShowEnum.Success),
                    new XNetErrItem(0xC9,"DLL接收错误_en:DLL receive error",XNetErrShowEnum.OnlyErrCode),
                    new XNetErrItem(0xCA,"DLL发送超时_en:DLL send out time",XNetErrShowEnum.OnlyErrCode),
                    new XNetErrItem(0xCB,"DLL接收超时_en:DLL receive out time",XNetErrShowEnum.OnlyErrCode),
                    new XNetErrItem(0xCC,"SL接收超时_en:SL receive out time",XNetErrShowEnum.OnlyErrCode),
                    new XNetErrItem(0xCD,"AL读取配置超时_en:AL read config out time",XNetErrShowEnum.OutTime)
                    }
                    );
                // The field names here differ from the AccessType names: this table goes into
                // Manage_config_network_read, and the stream table into Common_Stream_Apply_Read.
                Manage_config_network_read = new XNetErr(name, items);
            }

            {
                string name = "BWO请求_en:word/bit object";
                List<XNetErrItem> items = new List<XNetErrItem>
                (new[]{
                new XNetErrItem(0x00,"成功_en:success",XNetErrShowEnum.Success),
                new XNetErrItem(0x01,"AL对象类型错误_en:AL object type error",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x02,"AL对象序号错误_en:AL object num error",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x03,"AL对象数量错误_en:AL object count error",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x04,"设备:从站忙_en:Device:Busy from the station",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x05,"设备:非法地址或长度_en:Device:illegal address or length",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x06,"设备:内存异常_en:Device:Memory exception",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0xC8,"其他错误_en:other errors",XNetErrShowEnum.Failure),
                new XNetErrItem(0xC9,"DLL接收错误_en:DLL receive error",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0xCA,"DLL发送超时_en:DLL send out time",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0xCB,"DLL接收超时_en:DLL receive out time",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0xCC,"SL接收超时_en:SL receive out time",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0xCD,"AL读取配置超时_en:AL read config out time",XNetErrShowEnum.OutTime)
                }
                );
                Common_BitWord = new XNetErr(name, items);
            }
            {
                string name = "SO请求_en:apply for SO";
                List<XNetErrItem> items = new List<XNetErrItem>
                 (new[]{
                new XNetErrItem(0x00,"成功_en:success",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x01,"AL对象类型错误_en:AL object type error",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x02,"AL对象号码错误_en:AL object num error",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x03,"设备:无法打开文件/无法新建文件_en:Device:Unable to open file/Unable to create new file",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x04,"设备:正在写/写入flash失败_en:Device:Writing to/write flash failed",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x05,"UL正在读_en:UL is reading",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0x06,"UL流对象长度不够_en:UL stream object length is not enough",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0xC8,"其他错误_en:other errors",XNetErrShowEnum.Failure),
                new XNetErrItem(0xC9,"DLL接收错误_en:DLL receive error",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0xCA,"DLL发送超时_en:DLL send out time",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0xCB,"DLL接收超时_en:DLL receive out time",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0xCC,"SL接收超时_en:SL receive out time",XNetErrShowEnum.OnlyErrCode),
                new XNetErrItem(0xCD,"AL读取配置超时_en:AL read config out time",XNetErrShowEnum.OutTime)
                }
                 );
                Common_Stream_Apply_Read = new XNetErr(name, items);
            }
            {
                string name = "连接远程设备_en:connect remote device";
                List<XNetErrItem> items = new List<XNetErrItem>
                    (new[]{
                        new XNetErrItem(0x00,"成功_en:success",XNetErrShowEnum.Success),
                        new XNetErrItem(0x01,"设备连接异常_en:device connection is abnormal",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0x10,"发起方未登录_en:the sponsor did not log in",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0x11,"接收方未登录_en:recipient not logged in",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0x12,"使用的安全模式不一致_en:use the safe mode inconsistent",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0x13,"密码错误_en:password error",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0x20,"未注册的发起方_en:unregistered sponsors",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0x21,"发起方口令错误_en:sponsor password error",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0x22,"不被允许的发起方_en:unenable sponsor",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0x23,"未注册的接收方_en:unregistered recipient",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0x24,"接收方口令错误_en:receiver password error",XNetErrShowEnum.AllShowing),
                        new XNetErrItem(0xff,"登录失败_en:login failed",XNetErrShowEnum.AllShowing)

                    }
                    );
                Common_connect_remote_device = new XNetErr(name, items);
            }
            {
                string name = "以太网扫描_en:scan ethernet";
                List<XNetErrItem> items = new List<XNetErrItem>(new XNetErrItem[]{
                    new XNetErrItem(0x00,"成功_en:success",XNetErrShowEnum.Success),
                    new XNetErrItem(0x01,"打开适配器失败或找不到对应适配器_en:failed to open the adapter or could not find the corresponding adapter",XNetErrShowEnum.NotShowing)
                });
                Common_Scan_Ethernet = new XNetErr(name, items);
            }
        }
        /// <summary>
        /// Set once by the static constructor; callers pass one of these to Check along with a
        /// received code.
        /// </summary>
        public static XNetErr Manage_delete_socket;
        public static XNetErr Manage_config_comport;
        public static XNetErr Manage_delete_comport;
        public static XNetErr Common_find_device;
        public static XNetErr Manage_config_network_read;
        public static XNetErr Common_BitWord;
        public static XNetErr Common_Stream_Apply_Read;
        public static XNetErr Common_connect_remote_device;
        public static XNetErr Common_Scan_Ethernet;
        /// <summary>
        /// Looks errCode up in err by Code and throws an XNetException carrying that item's number
        /// when its ErrString text is not empty. Check returns quietly only when the code is listed
        /// and its text is empty, as with NotShowing entries.
        /// </summary>
        public static void Check(XNetErr err, byte errCode)
        {
            int index = err.Items.FindIndex(item=>{
                return item.Code.Equals(errCode);
            });
            // A code missing from the table throws with a number from UnknowErr_InnerToGlobal, so
            // GetErrInfo can still build an Unknow Error text from it.
            if (index != -1)
            {
                string errString = ErrString(err, err.Items[index]);
                if (errString != string.Empty)
                    throw new XNetException(err.Items[index].ErrNo, errString);
            }
            else
                throw new XNetException(XNetErrItem.UnknowErr_InnerToGlobal(errCode), string.Format("{0},Unknow Error:{1}!", err.Name, errCode));
        }
        /// <summary>
        /// Chooses the text by the item's show mode; e.g. with OnlyErrCode, code 0xC9 gives "201";
        /// with OutTime, 0xCD gives the timeout prefix then ":205"; with AllShowing, 0x13 gives
        /// "19:" plus the message.
        /// </summary>
        public static string ErrString(XNetErr err, XNetErrItem item)
        {
            string state = string.Empty;
            switch (item.ShowMode)
            {
                case XNetErrShowEnum.Success:
                    state = item.Info;
                    break;
                case XNetErrShowEnum.OnlyErrCode:
                    // byte.ToString gives decimal, not hex.
                    state = item.Code.ToString();
                    break;
                case XNetErrShowEnum.NotShowing:
                    // Empty text makes Check return without throwing.
                    state = string.Empty;
                    break;
                case XNetErrShowEnum.AllShowing:
                    state = item.ToString();
                    break;
                case XNetErrShowEnum.OutTime:
                    state = string.Format("{0}:{1}", err.OutTime, item.Code);
                    break;
                case XNetErrShowEnum.Failure:
                    // Code 0xC8 shows as the failure prefix, then ":200".
                    state = string.Format("{0}:{1}", err.Failure, item.Code);
                    break;
            }
            return state;
        }
    }

}
