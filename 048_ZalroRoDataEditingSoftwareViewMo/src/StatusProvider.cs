/*
 * Turns raw 32-bit device readings into display text for a status screen, driven by a
 * status-display settings file that Initialize loads. Each group query finds a Group by type in
 * settings_ and checks the group's support flag, either by reading device memory or against a
 * support word the caller already holds. It then either reads the items' memory ranges through
 * IMonitorStatusService or takes a data list from the caller. Each value is paired by index with
 * its Item and formatted into a DeviceStatus or, for the alarm group, an AlarmWarningStatus
 * resolved through a dictionary built from the alarm-warning file. Initialize must run before the
 * other instance members, because settings_, the unit caption dictionary and the alarm dictionary
 * are filled only there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Status;
using static ZalroRo.Application.Data.GlobalVariableSet;
using static ZalroRo.Application.Windows.ResourceUtility;
using DeviceStatus = ZalroRo.Service.IOData.DeviceStatus;
using Unit = ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Unit;

namespace ZalroRo.DataEditingSoftware.ViewModels
{
    /// <summary>
    /// ステータスデータの作成
    /// </summary>
    public class StatusProvider : IStatusProvider
    {
        /// <summary>ログID</summary>
        private const int LOG_EVENT_ID = 1010204;

        /// <summary>デバイスへの接続情報</summary>
        private ConnectingDevice connectingDevice_;

        /// <summary>ステータス画面表示設定</summary>
        private WindowSettings.StatusDisplay.StatusDisplay settings_;

        /// <summary>アラームウォーニングファイルのノードリスト</summary>
        private XmlNodeList almWngnodeList_;

        /// <summary>
        /// ステータス画面表示設定
        /// </summary>
        public WindowSettings.StatusDisplay.StatusDisplay Setting
        {
            // Returns null until Initialize has loaded the settings file.
            get { return settings_; }
        }

        /// <summary>アラームファイルリスト</summary>
        private Dictionary<string, AlarmItem> alarmItemDictinary = new Dictionary<string, AlarmItem>();

        /// <summary>単位ファイル変換辞書</summary>
        private Dictionary<string, string> unitCaptionDic_ = new Dictionary<string, string>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StatusProvider() 
        {
            // 処理なし
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connectingDevice">デバイスへの接続情報</param>
        public StatusProvider(ConnectingDevice connectingDevice)
        {
            // Every service lookup in this class uses this connection. The parameterless
            // constructor leaves it null.
            this.connectingDevice_ = connectingDevice;
        }

        /// <summary>
        /// ステータスを受信して、<see cref="DeviceStatus"/>のデータを生成して返します。<br />
        /// 同時にステータスの精査を行い、フラグが立っているデバイスステータスを返します。
        /// </summary>
        /// <param name="label">ラベル</param>
        /// <returns>変換されたデバイスステータス<br/>
        /// サポートしていない機能は<see langword="null"/></returns>
        /// <exception cref="ServiceException">デバイスとの通信に失敗した場合</exception>
        DeviceStatus IStatusProvider.RecieveStatus(string label)
        {
            // ステータスからラベルで検索してItemをもってくる
            // 見つかったらStatusDeviceInformationを使ってDeviceMemoryのlistを作る
            // 対応をチェック
            // 取ってきたデータをStatusDeviceInformationを使ってDeviceStatusのListをつくる          
            Group hitGroup = null;
            // Both stay null unless a match is found. The pair is only used together, so the group
            // is kept to read its support flag.
            Item hitItem = null;
            // Groups are scanned in settings order and the first item with an equal label wins. A
            // label that appears in two groups therefore always resolves to the earlier group.
            foreach (Group group in settings_.GroupList)
            {
                // List.Find returns null when no item matches, which keeps the loop going to the
                // next group.
                hitItem = group.ItemList.Find(i => i.Label == label);

                if (hitItem != null)
                {
                    hitGroup = group;
                    break;
                }
            }

            // An unknown label gives null rather than an exception. Callers get the same null as
            // they would for an unsupported group.
            if (hitGroup == null ||
                hitItem == null)
            {
                return null;
            }

            // The check is made against the group's flag, not the item's. This overload reads the
            // flag's memory from the device, so it costs one extra device round trip before the
            // status read.
            if (!IsSupported(
                connectingDevice_,
                hitGroup.SupportFlag))
            {
                return null;
            }

            // アイテムをリストにして、デバイスメモリの情報をつくる
            List<Item> itemList = new List<Item>() { hitItem };
            // The list holds exactly one range, built from the single matched item.
            List<MemoryRange> memoryRangeList = CreateMemoryRangeList(itemList);

            // ステータスケーブスとの通信処理
            List<int> status = ServiceFactory.Instance.GetService<IMonitorStatusService>(connectingDevice_).RecieveStatus(memoryRangeList);
            // The common unit is read from the device on every call rather than cached, so a unit
            // change on the device shows on the next read. A failed read is logged and rethrown by
            // ReciveCommonUnit.
            UnitProvider unitProvider = ReciveCommonUnit();
           
            // The item list has one entry, so index 0 is its status. CreateDeviceStatusList throws
            // if the service returned no value.
            return CreateDeviceStatusList(itemList, status, unitProvider)[0];
        }

        /// <summary>
        /// ステータスを受信して、変換されたステータスのリストを返します。<br />
        /// 同時にステータスの精査を行い、フラグが立っているデバイスステータスのみリストに含みます。
        /// </summary>
        /// <returns>
        /// 変換されたデバイスステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/>
        /// </returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        public List<DeviceStatus> RecieveDeviceStatus()
        {
            // Always reads the support flag from the device. ReceiveDeviceStatus(false) skips that
            // read.
            return RecieveDeviceStatus(GroupTypes.DeviceStatus, true);
        }

        /// <summary>
        /// デバイスステータスを受信して、変換されたステータスのリストを返します。
        /// </summary>
        /// <param name="isSupportCheck">グループのサポートフラグをデバイスで確認するかどうか</param>
        /// <returns>変換されたデバイスステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        public List<DeviceStatus> ReceiveDeviceStatus(bool isSupportCheck)
        {
            // Only the support check is optional here. The status values are always read from the
            // device.
            return RecieveDeviceStatus(GroupTypes.DeviceStatus, isSupportCheck);
        }

        /// <summary>
        /// ステータス情報(ステータスグループ)を受信して、変換されたステータスのリストを返します。
        /// </summary>
        /// <param name="isSupportCheck">グループのサポートフラグをデバイスで確認するかどうか</param>
        /// <returns>変換されたステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        public List<DeviceStatus> ReceiveStatusInfo(bool isSupportCheck)
        {
            // The Status group takes the same path as device status; only the group type differs.
            return RecieveDeviceStatus(GroupTypes.Status, isSupportCheck);
        }

        /// <summary>
        /// モニタデータからステータス情報(ステータスグループ)のリストを生成します
        /// </summary>
        /// <param name="unitValue">単位(32bitの値)</param>
        /// <param name="supportFlagValue">サポートフラグ(32bitの値)</param>
        /// <param name="dataList">ステータスデータ(32bitの値)</param>
        /// <returns>変換されたステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        public List<DeviceStatus> CreateStatusInfo(int unitValue, int supportFlagValue, List<int> dataList)
        {
            // Create methods take the unit, the support word and the data that the caller already
            // has, so the status values are not read from the device here.
            return CreateDeviceStatus(GroupTypes.Status, unitValue, supportFlagValue, dataList);
        }

        /// <summary>
        /// モニタデータからステータスのリストを生成します
        /// </summary>
        /// <param name="unitValue">単位(32bitの値)</param>
        /// <param name="supportFlagValue">サポートフラグ(32bitの値)</param>
        /// <param name="dataList">ステータスデータ(32bitの値)</param>
        /// <returns>
        /// 変換されたデバイスステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/>
        /// </returns>
        public List<DeviceStatus> CreateDeviceStatus(int unitValue, int supportFlagValue, List<int> dataList)
        {
            // Same conversion as CreateStatusInfo, applied to the DeviceStatus group.
            return CreateDeviceStatus(GroupTypes.DeviceStatus, unitValue, supportFlagValue, dataList);
        }

        /// <summary>
        /// モニタデータからステータスのリストを生成します
        /// </summary>
        /// <param name="groupType">グループ種別</param>
        /// <param name="unitValue">単位(32bitの値)</param>
        /// <param name="supportFlagValue">サポートフラグ(32bitの値)</param>
        /// <param name="dataList">ステータスデータ(32bitの値)</param>
        /// <returns>変換されたデバイスステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/>
        /// </returns>
        private List<DeviceStatus> CreateDeviceStatus(GroupTypes groupType, int unitValue, int supportFlagValue, List<int> dataList)
        {
            // A group type absent from the settings gives null, the same result as an unsupported
            // group.
            Group group = settings_.GroupList.Find(g => g.Type == groupType);
            if (group == null)
            {
                return null;
            }

            // The three-argument IsSupported tests the caller's support word against the flag's
            // bit instead of reading the flag's memory range.
            if (!IsSupported(connectingDevice_,
                             supportFlagValue,
                             group.SupportFlag))
            {
                return null;
            }

            List<Item> itemList = group.ItemList;
            // The unit is built from the caller's 32-bit value. Unlike the Receive path, there is
            // no ReciveCommonUnit call and no device read for it.
            UnitProvider unitProvider = new UnitProvider(new ZalroRo.Service.UnitSystem.Unit(unitValue));

            // dataList needs at least one entry per item, in the group's item order, because
            // CreateDeviceStatusList pairs them by index.
            return CreateDeviceStatusList(itemList, dataList, unitProvider);
        }

        /// <summary>
        /// ステータスを受信して、変換されたステータスのリストを返します。<br />
        /// </summary>
        /// <param name="groupType"><see cref="GroupTypes"/>のグループ種別</param>
        /// <param name="isSupportCheck">グループのサポートフラグをデバイスで確認するかどうか</param>
        /// <returns>
        /// 変換されたデバイスステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/>
        /// </returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        private List<DeviceStatus> RecieveDeviceStatus(GroupTypes groupType, bool isSupportCheck)
        {
            // リストからグループタイプで各要素を検索してくる
            // 対応をチェック
            // StatusDeviceInformationを使ってDeviceMemoryのlistを作る
            // 取ってきたデータをStatusDeviceInformationを使ってDeviceStatusのListをつくる

            // 指定したグループタイプをリストから探してくる
            Group group = settings_.GroupList.Find(g => g.Type == groupType);
            // A group type absent from the settings gives null without contacting the device.
            if (group == null)
            {
                return null;
            }

            // 対応のチェック処理
            if (isSupportCheck &&
                !IsSupported(connectingDevice_,
                             group.SupportFlag))
            {
                // When isSupportCheck is false this return is never reached, and the group's items
                // are read and formatted even if the device lacks the feature.
                return null;
            }

            // Itemを取得して、メモリリストを作る
            List<Item> itemList = group.ItemList;
            // Ranges are built in item order. CreateDeviceStatusList matches the returned values
            // to items by that same index.
            List<MemoryRange> memoryRangeList = CreateMemoryRangeList(itemList);

            // ケーブルとの通信処理
            List<int> status = ServiceFactory.Instance.GetService<IMonitorStatusService>(connectingDevice_).RecieveStatus(memoryRangeList);
            // The unit is read after the status values, as a second device request.
            UnitProvider unitProvider = ReciveCommonUnit();

            // ステータス変換処理
            return CreateDeviceStatusList(itemList, status, unitProvider);
        }

        /// <summary>
        /// アラームウォーニングステータスを受信して、変換されたアラームウォーニングステータスのリストを返します。
        /// </summary>
        /// <returns>変換されたアラームウォーニングステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        public List<AlarmWarningStatus> RecieveAlarmWarningStatus()
        {
            // GroupTypeからアラームグループを探してくる
            // 対応をチェック
            // アイテム(アドレスとサイズ)をもってくる
            // IMonitorStatusServiceでステータス受信する
            // 取ってきたデータをStatusDeviceInformationを使ってDeviceStatusのListをつくる

            IMonitorStatusService service = ServiceFactory.Instance.GetService<IMonitorStatusService>(connectingDevice_);

            // 指定したグループタイプをリストから探してくる
            Group group = settings_.GroupList.Find(g => g.Type == GroupTypes.AlarmWarning);
            // The service was already obtained above, but nothing has been sent to the device yet
            // when this null is returned.
            if (group == null)
            {
                return null;
            }

            // 対応のチェック処理
            if (!IsSupported(connectingDevice_,
                             group.SupportFlag))
            {
                // This check reads the alarm group's support flag from the device before the alarm
                // values are requested.
                return null;
            }

            // The returned list is the settings' own item list. It is only read here, never
            // changed.
            List<Item> itemList = group.ItemList;

            List<MemoryRange> memoryRangeList = CreateMemoryRangeList(itemList);
            // One request covers every alarm and warning item. The reply is expected to hold one
            // int per range, in range order.
            List<int> status = service.RecieveStatus(memoryRangeList);

            // No unit provider is needed: alarm items are converted through the alarm dictionary,
            // not through ConvertToData.
            return CreateAlarmWarningStatusList(itemList, status);
        }

        /// <summary>
        /// モニタデータからアラームウォーニングステータスのリストを生成します
        /// </summary>
        /// <param name="supportFlagValue">サポートフラグ(32bitの値)</param>
        /// <param name="dataList">アラームウォーニングステータスデータ(32bitの値)</param>
        /// <returns>
        /// 変換されたアラームウォーニングステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/>
        /// </returns>
        public List<AlarmWarningStatus> CreateAlarmWarningStatus(int supportFlagValue, List<int> dataList)
        {
            IMonitorStatusService service = ServiceFactory.Instance.GetService<IMonitorStatusService>(connectingDevice_);

            // 指定したグループタイプをリストから探してくる
            Group group = settings_.GroupList.Find(g => g.Type == GroupTypes.AlarmWarning);
            if (group == null)
            {
                return null;
            }

            // 対応のチェック処理
            if (!IsSupported(connectingDevice_,
                             supportFlagValue,
                             group.SupportFlag))
            {
                return null;
            }

            // The caller's dataList must follow the order of the group's items, because values are
            // paired with items by index.
            return CreateAlarmWarningStatusList(group.ItemList, dataList);
        }

        /// <summary>
        /// アラームステータスを受信して、アラーム項目のリストを返します。
        /// </summary>
        /// <returns>変換されたアラームステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        public List<AlarmWarningStatus> ReceiveAlarmStatus()
        {
            // Reads the whole alarm group and keeps the non-warning items. Calling this and
            // ReceiveWarningStatus therefore reads the group from the device twice.
            return SelectAlarmWarningStatus(RecieveAlarmWarningStatus(), false);
        }

        /// <summary>
        /// モニタデータからアラームステータス(アラーム項目)のリストを生成します
        /// </summary>
        /// <param name="supportFlagValue">サポートフラグ(32bitの値)</param>
        /// <param name="dataList">警報グループのステータスデータ(32bitの値)</param>
        /// <returns>変換されたアラームステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        public List<AlarmWarningStatus> CreateAlarmStatus(int supportFlagValue, List<int> dataList)
        {
            // Same split as ReceiveAlarmStatus, but over data supplied by the caller, so nothing
            // is read for the values.
            return SelectAlarmWarningStatus(CreateAlarmWarningStatus(supportFlagValue, dataList), false);
        }

        /// <summary>
        /// ワーニングステータスを受信して、ワーニング項目のリストを返します。
        /// </summary>
        /// <returns>変換されたワーニングステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        public List<AlarmWarningStatus> ReceiveWarningStatus()
        {
            // The same full group read as ReceiveAlarmStatus, keeping only the items labelled as
            // warnings.
            return SelectAlarmWarningStatus(RecieveAlarmWarningStatus(), true);
        }

        /// <summary>
        /// モニタデータからワーニングステータス(ワーニング項目)のリストを生成します
        /// </summary>
        /// <param name="supportFlagValue">サポートフラグ(32bitの値)</param>
        /// <param name="dataList">警報グループのステータスデータ(32bitの値)</param>
        /// <returns>変換されたワーニングステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        public List<AlarmWarningStatus> CreateWarningStatus(int supportFlagValue, List<int> dataList)
        {
            // A null from CreateAlarmWarningStatus (no group or unsupported) passes through as
            // null.
            return SelectAlarmWarningStatus(CreateAlarmWarningStatus(supportFlagValue, dataList), true);
        }

        /// <summary>
        /// 通知ステータスを受信します。
        /// </summary>
        /// <returns>ステータス画面表示設定に通知のグループがないため、常に<see langword="null"/></returns>
        public List<AlarmWarningStatus> ReceiveNotificationStatus()
        {
            return null;
        }

        /// <summary>
        /// モニタデータから通知ステータスのリストを生成します
        /// </summary>
        /// <param name="supportFlagValue">サポートフラグ(32bitの値)</param>
        /// <param name="dataList">通知ステータスデータ(32bitの値)</param>
        /// <returns>ステータス画面表示設定に通知のグループがないため、常に<see langword="null"/></returns>
        public List<AlarmWarningStatus> CreateNotificationStatus(int supportFlagValue, List<int> dataList)
        {
            return null;
        }

        /// <summary>
        /// Warnings stand in the alarm group beside the alarms; an item is a warning when its label
        /// is one of the warning codes (present and latest warning), any other item is an alarm.
        /// </summary>
        /// <param name="statusList">警報グループのステータスのリスト</param>
        /// <param name="isWarning">ワーニング項目を取り出すかどうか</param>
        /// <returns>取り出したステータスのリスト。元が<see langword="null"/>なら<see langword="null"/></returns>
        private static List<AlarmWarningStatus> SelectAlarmWarningStatus(List<AlarmWarningStatus> statusList, bool isWarning)
        {
            // Null from a missing or unsupported group is passed on, so callers see one null
            // convention throughout.
            if (statusList == null)
            {
                return null;
            }

            // An item is kept when its is-warning test equals isWarning, so the two calls split
            // the group into lists that do not overlap and together hold every item. For isWarning
            // false, an item labelled WARNING_PRESENT gives true == false and is dropped.
            return statusList.FindAll(s =>
                (s.Label == ZalroRo.Application.Windows.Device.DeviceStatus.AlarmCode.WARNING_PRESENT ||
                 s.Label == ZalroRo.Application.Windows.Device.DeviceStatus.AlarmCode.WARNING_LATEST) == isWarning);
        }

        /// <summary>
        /// エンコーダステータスを受信して、変換されたエンコーダステータスのリストを返します。
        /// </summary>
        /// <returns>変換されたエンコーダステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        public List<DeviceStatus> RecieveEncoderStatus()
        {
            // Always checks the encoder group's support flag against the device.
            return RecieveDeviceStatus(GroupTypes.EncoderStatus, true);
        }

        /// <summary>
        /// エンコーダステータスを受信して、変換されたエンコーダステータスのリストを返します。
        /// </summary>
        /// <param name="isSupportCheck">グループのサポートフラグをデバイスで確認するかどうか</param>
        /// <returns>変換されたエンコーダステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        public List<DeviceStatus> ReceiveEncoderStatus(bool isSupportCheck)
        {
            // Skipping the check still sends the encoder value read to the device.
            return RecieveDeviceStatus(GroupTypes.EncoderStatus, isSupportCheck);
        }

        /// <summary>
        /// モニタデータからエンコーダステータスのリストを生成します
        /// </summary>
        /// <param name="unitValue">単位(32bitの値)</param>
        /// <param name="supportFlagValue">サポートフラグ(32bitの値)</param>
        /// <param name="dataList">エンコーダステータスデータ(32bitの値)</param>
        /// <returns>
        /// 変換されたエンコーダステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/>
        /// </returns>
        public List<DeviceStatus> CreateEncoderStatus(int unitValue, int supportFlagValue, List<int> dataList)
        {
            // The unit comes from the caller's value, not from a device read.
            return CreateDeviceStatus(GroupTypes.EncoderStatus, unitValue, supportFlagValue, dataList);
        }

        /// <summary>
        /// モータステータスを受信して、変換されたモータステータスのリストを返します。<br />
        /// </summary>
        /// <returns>変換されたモータステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        public List<DeviceStatus> RecieveMotorStatus()
        {
            // Always checks the motor group's support flag against the device.
            return RecieveDeviceStatus(GroupTypes.MotorStatus, true);
        }

        /// <summary>
        /// モータステータスを受信して、変換されたモータステータスのリストを返します。
        /// </summary>
        /// <param name="isSupportCheck">グループのサポートフラグをデバイスで確認するかどうか</param>
        /// <returns>変換されたモータステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/></returns>
        /// <exception cref="ServiceException">デバイスとの通信処理の途中に失敗した場合</exception>
        public List<DeviceStatus> ReceiveMotorStatus(bool isSupportCheck)
        {
            // Same path as the encoder and device groups, with the motor group type.
            return RecieveDeviceStatus(GroupTypes.MotorStatus, isSupportCheck);
        }

        /// <summary>
        /// モニタデータからモータステータスのリストを生成します
        /// </summary>
        /// <param name="unitValue">単位(32bitの値)</param>
        /// <param name="supportFlagValue">サポートフラグ(32bitの値)</param>
        /// <param name="dataList">モータステータスデータ(32bitの値)</param>
        /// <returns>
        /// 変換されたモータステータスのリスト<br />
        /// サポートしていない機能は<see langword="null"/>
        /// </returns>
        public List<DeviceStatus> CreateMotorStatus(int unitValue, int supportFlagValue, List<int> dataList)
        {
            // The caller supplies the unit, the support word and the motor data, in item order.
            return CreateDeviceStatus(GroupTypes.MotorStatus, unitValue, supportFlagValue, dataList);
        }

        /// <summary>
        /// 初期化処理を行います
        /// </summary>
        public void Initialize()
        {
            // The settings file name depends on the model and motor class held in
            // GlobalVariableSet, so those must be set before Initialize runs.
            string path = MakeSettingFilePath();
            // Every other instance member reads settings_. Until this line runs they fail on a
            // null reference.
            settings_ = StatusDisplayReader.LoadSettingsFile(path);

            // The alarm dictionary does not use settings_, so its place in this order is free. The
            // unit dictionary below does need the loaded settings.
            ReadAlarmFile();

            // 単位ファイルから対応ラベルの辞書を作る
            CreateUnitDictionary(this.settings_);
        }

        /// <summary>単位ごとに翻訳ファイルを集めて、単位を変換する辞書を作ります</summary>
        /// <param name="setting">翻訳ファイル</param>
        private void CreateUnitDictionary(WindowSettings.StatusDisplay.StatusDisplay setting)
        {
            // The dictionary is replaced rather than cleared, so a reload starts from an empty
            // map.
            this.unitCaptionDic_ = new Dictionary<string, string>();
            // Covers every group, so ConvertToUnit finds an entry for any unit in the loaded
            // settings.
            foreach (Group group in setting.GroupList)
            {
                foreach(Item item in group.ItemList)
                {
                    Unit unit = item.Unit;
                    if (unit != null)
                    {
                        string unitCaption = unit.Caption;
                        // Captions shared by several items are translated once; the first
                        // occurrence fills the entry.
                        if (!unitCaptionDic_.ContainsKey(unitCaption))
                        {
                            string unitCaptionTranslated = LanguageXmlSettings.getTranslatedValue(unitCaption);
                            this.unitCaptionDic_.Add(unitCaption, unitCaptionTranslated);
                        }

                        // A referenced unit also adds its suffix as its own key, because
                        // ConvertToUnit looks up the suffix, not the caption, for such units.
                        Reference reference = unit.Reference;
                        if (reference != null)
                        {
                            string refUnit = reference.Suffix;
                            if (!unitCaptionDic_.ContainsKey(refUnit))
                            {
                                string refUnitTranslated = LanguageXmlSettings.getTranslatedValue(refUnit);
                                this.unitCaptionDic_.Add(refUnit, refUnitTranslated);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>アラームウォーニングファイルのパスを作ります</summary>
        /// <returns>アラームウォーニングファイルのパス</returns>
        public static string MakeAlarmWarningFilePath()
        {
            // Unlike the settings file, the name is built from the *_ALL constants rather than the
            // current model and motor class, so it does not change with them. Filtering by device
            // series happens later, in ReadAlarmFile.
            string fileName = GetFileName(
                FileName.Default,
                MODEL_TYPE_ALL,
                FUNCTION_ALL,
                FileType.STD_AlarmWarningList,
                MOTORCLS_ALL,
                string.Empty, true);
            // The folder depends on the data version from GlobalVariableSet, so a version change
            // selects a different file.
            return Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion()), fileName);
        }

        /// <summary>
        /// 設定ファイルのパスを作る
        /// </summary>
        /// <returns>設定ファイルのパス</returns>
        private static string MakeSettingFilePath()
        {
            // The current model and motor class both feed the file name below.
            GlobalVariableSet gv = GlobalVariableSet.Instance;
            string mct = gv.GetStringValue(GlobalKeys.Model);
            string motorClass = gv.GetStringValue(GlobalKeys.MotorClass);

            FileType ft = FileType.GUI_StateDisplay;
            // FUNCTION_AUTO is passed where the alarm file uses FUNCTION_ALL.
            string fileName = GetFileName(FileName.Default, mct, FUNCTION_AUTO, ft, motorClass, string.Empty, true);
            // Only a relative path is formed here. StatusDisplayReader resolves and reads it.
            return Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion()), fileName);
        }

        /// <summary>
        /// デバイスの値を共通単位にコンバートした表示文字列を作る
        /// </summary>
        /// <param name="unitProvider">単位を抽象化したクラス</param>
        /// <param name="item">設定情報の項目</param>
        /// <param name="status">デバイスの値</param>
        /// <returns>表示文字列</returns>
        public static string ConvertToData(UnitProvider unitProvider, Item item, int status)
        {
            // 前処理
            status = ConvertDeviceValue(item.ConvertType, status);

            // ここから章末まで単位に関する処理
            // refが優先
            double precision = 1;
            // The value first goes through ConvertDeviceValue. A Precision with a Reference takes
            // its scale from the device's common unit; otherwise it uses the fixed Value. With no
            // Precision the scale stays 1, which shows the integer as is.
            Precision dataPrecision = item.Precision;
            if (dataPrecision != null)
            {
                if (dataPrecision.Reference != null)
                {
                    // Example: if the common unit's precision is 0.01, a value of 250 is shown
                    // from 2.5.
                    precision = unitProvider.Precision;
                }
                else
                {
                    precision = dataPrecision.Value;
                }
            }

            // 3つの表示方法
            switch (item.Format)
            {
                // Example: status 1234 with precision 0.1 gives 123.4, and the precision is passed
                // along with it.
                case FormatTypes.Normal:
                    return DeviceValue.DisplayValueToText(status * precision, precision);
                // Data format ignores precision and matches the preprocessed integer against the
                // item's data table.
                case FormatTypes.Data:
                    return ConvertToData(item.DataList, status);
                // The cast reads the bits as unsigned, so status -1 becomes 4294967295 before it
                // is scaled.
                case FormatTypes.Unsigned:
                    return DeviceValue.DisplayValueToText((uint)status * precision, precision);
                // ASCII format packs characters in the integer and ignores precision.
                case FormatTypes.ASCII:
                    return MakeASCII(status, item.ASCIIFormat);
                // Signed gives the same result as Normal, since int is already signed.
                case FormatTypes.Signed:
                    return DeviceValue.DisplayValueToText(status * precision, precision);
                // A format not listed here shows as an empty string rather than failing.
                default:
                    return string.Empty;
            }
        }

        /// <summary>単位をサフィックス用に変換します</summary>
        /// <param name="unitProvider">単位を抽象化したクラス</param>
        /// <param name="unit">単位情報</param>
        /// <returns>変換した単位文字列</returns>
        public string ConvertToUnit(UnitProvider unitProvider, Unit unit)
        {
            // A null unit gives an empty suffix, so items without units show only their value.
            if (unit == null)
            {
                return string.Empty;
            }

            // リファレンスがnullだったらcaption、ではなければ共通単位+ファイル単位
            Reference reference = unit.Reference;
            // Without a reference, the translated caption alone is the suffix.
            if (reference == null)
            {
                // The indexer throws KeyNotFoundException for a caption that CreateUnitDictionary
                // did not collect, so the unit must come from the loaded settings.
                return unitCaptionDic_[unit.Caption];
            }
            else
            {
                // The common unit's caption comes first, then the translated suffix. Example:
                // caption "mm" with suffix "/s" gives "mm/s".
                return unitProvider.Caption + unitCaptionDic_[reference.Suffix];
            }
        }

        /// <summary>
        /// デバイスの値をアラームまたはワーニング番号と内容に変換します
        /// </summary>
        /// <param name="status">デバイスの値</param>
        /// <param name="item">データ情報</param>
        /// <param name="alarmNoValue">アラームNO(値)</param>
        /// <param name="alarmNo">アラームNO(文字列)</param>
        /// <param name="data">データ</param>
        public void ConvertToAlarmNoAndData(int status, Item item, out int alarmNoValue, out string alarmNo, out string data)
        {
            // The format value only affects how the number is rendered by GetAlarmNo.
            int alarmNoFormatValue = item.AlarmNoFormatValue;

            // disp、ex_board、ex_board_typeで辞書に検索をかける
            string dicKey = status.ToString() + "_" + 0.ToString() + "_" + 0.ToString();
            // The key fixes both extension fields at 0, so it matches only entries whose ex_board
            // and ex_board_type were absent or "0". Example: status 12 looks up "12_0_0", which
            // matches an entry whose trimmed no is "12".
            if (alarmItemDictinary.ContainsKey(dicKey))
            {
                AlarmItem target = alarmItemDictinary[dicKey];

                // The number and name come from the alarm file entry, and target.No is formatted
                // rather than the raw status.
                alarmNoValue = target.NoValue;
                alarmNo = ZalroRo.Application.Windows.Device.DeviceStatus.GetAlarmNo(target.No, alarmNoFormatValue);
                data = target.Name;
            }
            else
            {
                // For a value not in the dictionary, the raw value serves as the number and
                // DeviceStatus supplies the text.
                alarmNoValue = status;
                alarmNo = ZalroRo.Application.Windows.Device.DeviceStatus.GetAlarmNo(status.ToString(), alarmNoFormatValue);
                data = ZalroRo.Application.Windows.Device.DeviceStatus.GetAlarmData(alarmNo);
            }
        }

        #region 対応チェック
        /// <summary>
        /// サポートフラグによる対応の判定を行う
        /// </summary>
        /// <param name="connectingDevice">デバイスへの接続情報</param>
        /// <param name="supportFlag">サポートフラグ</param>
        /// <returns>対応の判定</returns>
        /// <exception cref="ServiceException">デバイスサポートの確認処理に失敗した場合</exception>
        /// <exception cref="CommunicationException">通信中に失敗した場合</exception>
        public static bool IsSupported(ConnectingDevice connectingDevice, SupportFlag supportFlag)
        {
            // サポートフラグがnullだったら無条件でサポート
            if (supportFlag == null)
            {
                // A null flag counts as supported without contacting the device.
                return true;
            }

            IMonitorStatusService service = ServiceFactory.Instance.GetService<IMonitorStatusService>(connectingDevice);

            // The range covers the flag's address and data size from the settings. The service
            // reads it and tests the bit.
            MemoryRange deviceMemoryRange = new MemoryRange(new ZalroRo.DeviceValue.DeviceAddress(supportFlag.DeviceAddress), supportFlag.DeviceDataSize);

            // The bit is passed as an int, so SupportFlag.Bit holds a bit position that the
            // service interprets.
            return service.IsSupported(
                deviceMemoryRange,
                (int)supportFlag.Bit);
        }

        /// <summary>
        /// サポートフラグによる対応の判定を行う(データ無しverのためメモリにアクセスしない)
        /// </summary>
        /// <param name="connectingDevice">デバイスへの接続情報</param>
        /// <param name="data">判定用の値</param>
        /// <param name="supportFlag">サポートフラグ</param>
        /// <returns>対応の判定</returns>
        /// <exception cref="ServiceException">デバイスサポートの確認処理に失敗した場合</exception>
        /// <exception cref="CommunicationException">通信中に失敗した場合</exception>
        public static bool IsSupported(ConnectingDevice connectingDevice, int data, SupportFlag supportFlag)
        {
            // サポートフラグがnullだったら無条件でサポート
            if (supportFlag == null)
            {
                // Same null rule as the other overload, so both agree for groups without a flag.
                return true;
            }

            IMonitorStatusService service = ServiceFactory.Instance.GetService<IMonitorStatusService>(connectingDevice);
            // The caller's support word is tested against the bit; no memory range is built here.
            return service.IsSupported(data, (int)supportFlag.Bit);
        }
        #endregion

        // ここからprivateメソッド
        #region private

        /// <summary>
        /// メモリレンジリストを作ります
        /// </summary>
        /// <returns>メモリレンジのリスト</returns>
        public List<MemoryRange> CreateDeviceMemoryList()
        {
            // Returns an empty list when the settings lack the group, so a caller's read asks for
            // nothing.
            return CreateMemoryRangeList(GroupTypes.DeviceStatus);
        }

        /// <summary>
        /// メモリレンジリストを作ります
        /// </summary>
        /// <returns>メモリレンジのリスト</returns>
        public List<MemoryRange> CreateAlarmMemoryList()
        {
            // The same list serves alarms and warnings, since both are items of one group.
            return CreateMemoryRangeList(GroupTypes.AlarmWarning);
        }

        /// <summary>
        /// メモリレンジリストを作ります
        /// </summary>
        /// <returns>メモリレンジのリスト</returns>
        public List<MemoryRange> CreateEncoderMemoryList()
        {
            // Same item-order ranges that RecieveEncoderStatus reads.
            return CreateMemoryRangeList(GroupTypes.EncoderStatus);
        }

        /// <summary>
        /// メモリレンジリストを作ります
        /// </summary>
        /// <returns>メモリレンジのリスト</returns>
        public List<MemoryRange> CreateMotorMemoryList()
        {
            // Same item-order ranges that RecieveMotorStatus reads.
            return CreateMemoryRangeList(GroupTypes.MotorStatus);
        }

        /// <summary>
        /// ステータス情報(ステータスグループ)のメモリレンジリストを作ります
        /// </summary>
        /// <returns>メモリレンジのリスト</returns>
        public List<MemoryRange> CreateStatusMemoryList()
        {
            // Ranges follow the Status group's item order, which CreateStatusInfo expects its
            // dataList to match.
            return CreateMemoryRangeList(GroupTypes.Status);
        }

        /// <summary>
        /// ワーニングのメモリレンジリストを作ります。ワーニングは警報グループの項目なので、警報グループのメモリレンジリストです
        /// </summary>
        /// <returns>メモリレンジのリスト</returns>
        public List<MemoryRange> CreateWarningMemoryList()
        {
            // Delegating keeps the warning ranges identical to the alarm ranges, so one read can
            // serve both splits.
            return CreateAlarmMemoryList();
        }

        /// <summary>
        /// 通知のメモリレンジリストを作ります
        /// </summary>
        /// <returns>ステータス画面表示設定に通知のグループがないため、空のリスト</returns>
        public List<MemoryRange> CreateNotificationMemoryList()
        {
            // An empty list rather than null, so callers can iterate it without a check.
            return new List<MemoryRange>();
        }

        /// <summary>
        /// サポートフラグ確認用のメモリレンジを作ります
        /// </summary>
        /// <returns>メモリレンジ</returns>
        public MemoryRange CreateDeviceSupportMemory()
        {
            // Null when the group is missing or has no support flag.
            return CreateSupportMemoryRange(GroupTypes.DeviceStatus);
        }

        /// <summary>
        /// サポートフラグ確認用のメモリレンジを作ります
        /// </summary>
        /// <returns>メモリレンジ</returns>
        public MemoryRange CreateAlarmSupportMemory()
        {
            // The range the caller reads here gives the support word to pass to
            // CreateAlarmWarningStatus.
            return CreateSupportMemoryRange(GroupTypes.AlarmWarning);
        }

        /// <summary>
        /// サポートフラグ確認用のメモリレンジを作ります
        /// </summary>
        /// <returns>メモリレンジ</returns>
        public MemoryRange CreateEncoderSupportMemory()
        {
            // Null when the encoder group is missing or has no flag.
            return CreateSupportMemoryRange(GroupTypes.EncoderStatus);
        }

        /// <summary>
        /// サポートフラグ確認用のメモリレンジを作ります
        /// </summary>
        /// <returns>メモリレンジ</returns>
        public MemoryRange CreateMotorSupportMemory()
        {
            // Null when the motor group is missing or has no flag.
            return CreateSupportMemoryRange(GroupTypes.MotorStatus);
        }

        /// <summary>
        /// ステータス情報(ステータスグループ)のサポートフラグ確認用のメモリレンジを作ります
        /// </summary>
        /// <returns>メモリレンジ</returns>
        public MemoryRange CreateStatusSupportMemory()
        {
            // The support word read from this range goes to CreateStatusInfo.
            return CreateSupportMemoryRange(GroupTypes.Status);
        }

        /// <summary>
        /// ワーニングのサポートフラグ確認用のメモリレンジを作ります(警報グループのサポートフラグ)
        /// </summary>
        /// <returns>メモリレンジ</returns>
        public MemoryRange CreateWarningSupportMemory()
        {
            // Warnings share the alarm group's flag, so both checks read the same range.
            return CreateAlarmSupportMemory();
        }

        /// <summary>
        /// 通知のサポートフラグ確認用のメモリレンジを作ります
        /// </summary>
        /// <returns>ステータス画面表示設定に通知のグループがないため、<see langword="null"/></returns>
        public MemoryRange CreateNotificationSupportMemory()
        {
            // Null matches the other Create*SupportMemory methods' result for a group without a
            // flag.
            return null;
        }

        /// <summary>
        /// ステータスの各項目のサポートフラグを受信します
        /// </summary>
        /// <returns>ラベルと対応の判定の辞書</returns>
        /// <exception cref="ServiceException">デバイスサポートの確認処理に失敗した場合</exception>
        public Dictionary<string, bool> RecieveSupportFlagsForStatus()
        {
            // A missing Status group gives an empty dictionary, not null.
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            Group group = settings_.GroupList.Find(g => g.Type == GroupTypes.Status);
            if (group != null)
            {
                foreach (Item item in group.ItemList)
                {
                    // Here the flag is the item's own, not the group's, so items within one group
                    // can differ.
                    SupportFlag supportFlag = item.SupportFlag;
                    // Items without a flag are left out of the dictionary rather than mapped to
                    // true, so an absent label means the item has no flag.
                    if (supportFlag != null)
                    {
                        // One device read per flagged item.
                        bool isSupported = IsSupported(connectingDevice_, supportFlag);
                        // Add throws ArgumentException if two items in the group share a label.
                        result.Add(item.Label, isSupported);
                    }
                }
            }

            // The dictionary may be empty when no item carries a flag.
            return result;
        }

        /// <summary>
        /// モータステータスの各項目のサポートフラグを受信します
        /// </summary>
        /// <returns>ラベルと対応の判定の辞書</returns>
        /// <exception cref="ServiceException">デバイスサポートの確認処理に失敗した場合</exception>
        public Dictionary<string, bool> RecieveSupportFlagsForMotor()
        {
            // Same pattern as RecieveSupportFlagsForStatus, applied to the motor group.
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            Group group = settings_.GroupList.Find(g => g.Type == GroupTypes.MotorStatus);
            if (group != null)
            {
                foreach (Item item in group.ItemList)
                {
                    SupportFlag supportFlag = item.SupportFlag;
                    // Unflagged items are left out of the result.
                    if (supportFlag != null)
                    {
                        // Each flagged item costs its own device read.
                        bool isSupported = IsSupported(connectingDevice_, supportFlag);
                        // Duplicate labels in the group throw ArgumentException.
                        result.Add(item.Label, isSupported);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// メモリレンジリスト(指定した単位)を作ります
        /// </summary>
        /// <param name="groupType"><see cref="GroupTypes"/>のグループ種別</param>
        /// <returns>メモリレンジのリスト<br />
        /// グループがない場合は空のリスト</returns>
        private List<MemoryRange> CreateMemoryRangeList(GroupTypes groupType)
        {
            // 指定したグループのリストを取り出してくる
            Group group = settings_.GroupList.Find(g => g.Type == groupType);
            // A missing group has no ranges to read, so the measuring tasks read nothing for it.
            if (group == null)
            {
                return new List<MemoryRange>();
            }

            // The ranges follow the group's item order.
            return CreateMemoryRangeList(group.ItemList);
        }

        /// <summary>
        /// メモリレンジリストを作ります
        /// </summary>
        /// <param name="itemList"><see cref="Item"/>のリスト</param>
        /// <returns>メモリレンジのリスト</returns>
        private static List<MemoryRange> CreateMemoryRangeList(List<Item> itemList)
        {
            // リストからアドレスを取り出して、メモリレンジのリスト作って返す
            List<MemoryRange> result = new List<MemoryRange>();
            // One range per item, in item order. The index pairing in CreateDeviceStatusList and
            // CreateAlarmWarningStatusList relies on that order.
            foreach (Item item in itemList)
            {
                // The settings' address value is wrapped for the service; its parsing happens in
                // DeviceAddress.
                ZalroRo.DeviceValue.DeviceAddress address = new ZalroRo.DeviceValue.DeviceAddress(item.DeviceAddress);
                result.Add(new MemoryRange(address, item.DeviceDataSize));
            }
            return result;
        }

        /// <summary>
        /// サポートフラグ確認用のメモリレンジを作ります。<br />
        /// 取得失敗したらnullを返す
        /// </summary>
        /// <param name="groupType">サポートフラグのグループ種別</param>
        /// <returns>メモリレンジ</returns>
        private MemoryRange CreateSupportMemoryRange(GroupTypes groupType)
        {
            // 指定したグループのサポートフラグから作る
            Group group = settings_.GroupList.Find(g => g.Type == groupType);
            // A missing group gives null rather than an empty range.
            if (group == null)
            {
                return null;
            }

            SupportFlag supportFlag = group.SupportFlag;
            // A group without a flag has nothing to check, which IsSupported also treats as
            // supported.
            if (supportFlag == null)
            {
                return null;
            }

            // Built the same way IsSupported builds its range, so a caller reading it gets the
            // same support word.
            return new MemoryRange(new ZalroRo.DeviceValue.DeviceAddress(supportFlag.DeviceAddress), supportFlag.DeviceDataSize);
        }

        /// <summary>
        /// 前処理を行う
        /// </summary>
        /// <param name="convertType">単位に対する前処理タイプ</param>
        /// <param name="deviceValue">デバイスの値</param>
        /// <returns>前処理したデバイスの値</returns>
        private static int ConvertDeviceValue(ConvertTypes convertType, int deviceValue)
        {
            switch (convertType)
            {
                // Keeps the last decimal digit: 1234 gives 4. The C# remainder keeps the sign, so
                // -1234 gives -4.
                case ConvertTypes.OneDigit:
                    return deviceValue % 10;
                case ConvertTypes.Lower8bit:
                    // NOTE:BitConverterを通してエンディアンを合わせる(結果は使わない)
                    BitConverter.GetBytes(deviceValue);
                    // Keeps bits 0 to 7: 0x1234 gives 0x34, and -1 gives 255.
                    return (deviceValue & 0xFF);
                case ConvertTypes.Upper8bit:
                    // Keeps bits 8 to 15 shifted down: 0x1234 gives 0x12, and bits above 15 are
                    // dropped.
                    return (deviceValue & 0xFF00) >> 8;
                default:
                    // Other convert types pass the value through unchanged.
                    return deviceValue;
            }
        }

        /// <summary>
        /// デバイス値の表示文字列を生成する
        /// </summary>
        /// <param name="dataList">表示文字列と出力条件のリスト</param>
        /// <param name="deviceValue">デバイスの値</param>
        /// <returns>表示文字列<br />
        /// 見つからなかったら、「未登録のデータ」</returns>
        private static string ConvertToData(List<Data> dataList, int deviceValue)
        {
            // The first entry with an equal DeviceValue wins if the table repeats a value.
            Data hitData = dataList.Find(d => d.DeviceValue == deviceValue);
            if (hitData == null)
            {
                // The unregistered text is a format string that receives the value, so unknown
                // codes still show their number.
                return string.Format(LanguageXmlSettings.getValue("statusViewUnregistered"), deviceValue);
            }

            // The caption is translated on every call rather than cached.
            return LanguageXmlSettings.getTranslatedValue(hitData.Caption);
        }

        /// <summary>
        /// デバイス値を文字列に変換する
        /// </summary>
        /// <param name="deviceValue">デバイスの値</param>
        /// <param name="asciiFormat">ASCIIの文字列設定</param>
        /// <returns>文字列</returns>
        private static string MakeASCII(int deviceValue, ASCIIFormat asciiFormat)
        {
            // 数制系
            int decimalism = 10;

            // デバイス上の値16進数の時
            if (asciiFormat.BaseType == ASCIIBaseTypes.Hexadecimal)
            {
                // In hexadecimal mode each character occupies one byte of the value.
                decimalism = 16;
            }

            // #2バイト
            decimalism = (int)Math.Pow(decimalism, 2);

            // 最大桁
            int maxDigitDevice = (int)Math.Pow(decimalism, asciiFormat.Length - 1);

            // Characters are appended from the most significant position down. Example (decimal,
            // Length 2): the base becomes 100 and maxDigit 100, so 6566 gives the codes 65 then
            // 66.
            StringBuilder targetStr = new StringBuilder();
            // The loop ends when i reaches 0 by integer division, giving Length characters.
            // Example (hex, Length 2): the base is 256, and 0x4142 gives 65 then 66.
            for (int i = maxDigitDevice; 0 < i; i /= decimalism)
            {
                // Each step takes one base-sized digit as a character code, so a digit of 0 adds a
                // NUL character before the replacement step.
                targetStr.Append((char)((deviceValue / i) % decimalism));
            }

            // 許可されていない文字を省く処理
            return StringManipulations.ReplaceAllowedStr(targetStr.ToString(), " ");
        }

        /// <summary>
        ///アラームウォーニングファイルを読み取る 
        /// </summary>
        private void ReadAlarmFile()
        {
            // ファイルを読み取る
            XmlDocument document = XmlDocuments.GetXmlDocument(MakeAlarmWarningFilePath());

            // Only AlarmWarning elements are read; the list is kept in almWngnodeList_.
            almWngnodeList_ = document.GetElementsByTagName("AlarmWarning");
            foreach (XmlNode node in almWngnodeList_)
            {
                XmlAttributeCollection attributeCollection = node.Attributes;
                AlarmItem item = new AlarmItem();

                // 拡張AMS-AMPの通知種別、拡張AMSボードタイプがない時は"0"をいれる
                bool existExBoard = false;
                bool existExBoardType = false;

                // Attributes are matched by exact name. Other attributes are ignored.
                foreach (XmlAttribute attribute in attributeCollection)
                {
                    if (attribute.Name == "no")
                    {
                        // The translated no is trimmed when it has text, so the dictionary key
                        // carries no spaces.
                        if (!string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute)))
                        {
                            item.No = LanguageXmlSettings.getTranslatedValue(attribute).Trim();
                        }
                        else
                        {
                            item.No = LanguageXmlSettings.getTranslatedValue(attribute);
                        }
                    }
                    else if (attribute.Name == "type")
                    {
                        item.Type = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == "name")
                    {
                        item.Name = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == "seg")
                    {
                        item.Seg = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == "disp")
                    {
                        item.Disp = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == "ex_board")
                    {
                        // An empty ex_board counts as absent and gets the "0" default below.
                        if (!string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute)))
                        {
                            item.Ex_board = LanguageXmlSettings.getTranslatedValue(attribute);
                            existExBoard = true;
                        }
                    }
                    else if (attribute.Name == "ex_board_type")
                    {
                        if (!string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute)))
                        {
                            item.Ex_board_type = LanguageXmlSettings.getTranslatedValue(attribute);
                            existExBoardType = true;
                        }
                    }
                }

                // Defaults give every entry a full three-part key, matching the "_0_0" keys that
                // ConvertToAlarmNoAndData builds.
                if (!existExBoard)
                {
                    item.Ex_board = "0";
                }

                if (!existExBoardType)
                {
                    item.Ex_board_type = "0";
                }

                // 表示判定から必要なものだけを辞書に保持する
                string[] displayNums = item.Disp.Split('|');
                // The device series from GlobalVariableSet decides which entries are kept.
                string resourceCategory = GlobalVariableSet.Instance.GetStringValue(GlobalKeys.DeviceSeries);

                // disp holds series names separated by '|'; empty pieces such as one from a
                // trailing '|' are skipped.
                foreach (string strDisplay in displayNums)
                {
                    if (!string.IsNullOrEmpty(strDisplay))
                    {
                        // The comparison is exact and case-sensitive.
                        if (resourceCategory == strDisplay)
                        {
                            try
                            {
                                // Key is no, ex_board and ex_board_type joined by underscores,
                                // e.g. "12_0_0".
                                alarmItemDictinary.Add(item.No + "_" + item.Ex_board + "_" + item.Ex_board_type, item);
                            }
                            catch (Exception)
                            {
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 共通単位の変換を行うクラスのオブジェクトを作り、受信を行なう
        /// </summary>
        /// <returns>共通単位の変換を行うクラスのオブジェクト</returns>
        /// <exception cref="ServiceException">共通単位の受信処理に失敗した場合</exception>
        private UnitProvider ReciveCommonUnit()
        {
            // The unit service is looked up for the same connection as the status service.
            ZalroRo.Service.UnitSystem.IProvideUnitService unitService = ServiceFactory.Instance.GetService<ZalroRo.Service.UnitSystem.IProvideUnitService>(connectingDevice_);

            // 共通単位を取る
            try
            {
                return new UnitProvider(unitService.RecieveUnit());
            }
            catch (ServiceException serviceEx)
            {
                // The failure is logged under this class's event id, then rethrown as is, so
                // callers still receive the ServiceException.
                Logger.ErrorException(LOG_EVENT_ID, serviceEx);
                throw;
            }
        }

        /// <summary>
        /// <see cref="Item"/>のリスト、ステータスのリスト、<see cref="UnitProvider"/>を元にして、<see cref="DeviceStatus"/>のリストを作る
        /// </summary>
        /// <param name="itemList"><see cref="Item"/>のリスト</param>
        /// <param name="dataList">デバイスデータ</param>
        /// <param name="unitProvider"><see cref="UnitProvider"/></param>
        /// <returns><see cref="DeviceStatus"/>のリスト</returns>
        private List<DeviceStatus> CreateDeviceStatusList(List<Item> itemList, List<int> dataList, UnitProvider unitProvider)
        {
            // <see cref="Item"/>のリストを回しながら、ステータスを作る
            List<DeviceStatus> statusList = new List<DeviceStatus>();
            // Iterates over the items, so dataList needs at least itemList.Count values; extra
            // values are ignored.
            for (int i = 0; i < itemList.Count; i++)
            {
                Item sharedItem = itemList[i];
                // The value at the same index as the item; a shorter list throws
                // ArgumentOutOfRangeException.
                int data = dataList[i];
                DeviceStatus currentStatus = new DeviceStatus();

                currentStatus.Label = sharedItem.Label;
                currentStatus.Caption = LanguageXmlSettings.getTranslatedValue(sharedItem.Caption);
                // Formatting goes through ConvertToData, so precision, convert type and format all
                // apply here.
                currentStatus.Data = ConvertToData(unitProvider, sharedItem, data);
                // ConvertToUnit needs the unit dictionary from Initialize.
                currentStatus.Unit = ConvertToUnit(unitProvider, sharedItem.Unit);
                // The raw value is kept alongside the text so callers can test it without parsing.
                currentStatus.DeviceValue = data;

                statusList.Add(currentStatus);
            }

            return statusList;
        }

        /// <summary>
        /// <see cref="Item"/>のリスト、ステータスのリストを元にして、<see cref="AlarmWarningStatus"/>のリストを作る
        /// </summary>
        /// <param name="itemList"><see cref="Item"/>のリスト</param>
        /// <param name="dataList">デバイスデータ</param>
        /// <returns><see cref="AlarmWarningStatus"/>のリスト</returns>
        private List<AlarmWarningStatus> CreateAlarmWarningStatusList(List<Item> itemList, List<int> dataList)
        {
            // <see cref="Item"/>のリストを回しながら、ステータスを作る
            List<AlarmWarningStatus> statusList = new List<AlarmWarningStatus>();
            for (int i = 0; i < itemList.Count; i++)
            {
                Item sharedItem = itemList[i];
                AlarmWarningStatus currentStatus = new AlarmWarningStatus();

                // AlarmWarningStatusには値を格納しておく
                currentStatus.Label = sharedItem.Label;
                currentStatus.Caption = LanguageXmlSettings.getTranslatedValue(sharedItem.Caption);
                // Placeholders only; ConvertToAlarmNoAndData always assigns the out values.
                int alarmNoValue = 0;
                string alarmNo = string.Empty;
                string data = string.Empty;

                // The numeric alarm number is computed but not stored on the status; only its text
                // form is kept.
                this.ConvertToAlarmNoAndData(dataList[i], sharedItem, out alarmNoValue, out alarmNo, out data);
                currentStatus.AlarmNo = alarmNo;
                currentStatus.Data = data;

                statusList.Add(currentStatus);
            }

            return statusList;
        }

        /// <summary>
        /// テキストの改行コードをすべて空白に変換する
        /// </summary>
        /// <param name="text">元のテキスト</param>
        /// <returns>影響を受けたテキスト</returns>
        private static string ConvertToOutputText(string text)
        {
            // Only the exact Environment.NewLine sequence is replaced, so on Windows a lone "\n"
            // stays in the text.
            return text.Replace(Environment.NewLine, " ");
        }
        #endregion
    }
}
