/*
 * Drives one group of the status display and, through recursion, its sub-groups. A group has
 * either a flat list of status items or a set of child groups. A leaf group turns its configured
 * items into view items and indexes them by device type and number. It also builds a monitoring
 * task over the items' memory ranges and turns each value the task reports into display text on
 * the UI thread. A parent group creates, initializes and tears down its children. While a child is
 * selected, the monitoring, support, clear and refresh members pass through to that child.
 * Connection, DisplayVM, StatusProvider and UnitProvider must be assigned before Initialize,
 * because initialization and sub-group creation read them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Status;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Application.Xml;

namespace ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay
{
    public class StatusGroupViewModel : ViewModelBase
    {
        private const int LOG_EVENT_ID = 11153;

        /// <summary>
        /// Snapshot of every view item the group built at initialization; RecreateItemList filters
        /// from this copy, so items hidden by one set of support flags can come back with the next.
        /// It stays null for parent groups and empty groups, which makes Reflect(supportFlags) skip
        /// the item and task rebuild for them.
        /// </summary>
        protected ObservableCollection<StatusInfoViewItem> orgItemList_;
        /// <summary>
        /// Current monitoring task; null for parent groups, empty groups, and SYSTEM or USER_CUSTOM
        /// groups until Reflect(supportFlags) builds one.
        /// </summary>
        protected IMonitorStatus monitorStatus_;
        private bool isMonitoring_;
        private StatusDisplayViewModel displayVM_;
        private StatusProvider statusProvider_;
        private UnitProvider unitProvider_;
        /// <summary>
        /// When non-null, most state and commands of this group pass through to this child instead
        /// of the group's own items.
        /// </summary>
        private StatusGroupViewModel selectedGroup_ = null;
        private string caption_ = string.Empty;
        private ObservableCollection<StatusGroupViewModel> subGroupList_ = new ObservableCollection<StatusGroupViewModel>();
        private StatusInfoViewItemList itemList_ = new StatusInfoViewItemList();
        private string clearConfirmMessage_ = string.Empty;
        protected ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Group setting_ = null;
        /// <summary>
        /// Maps a (device type, device number) pair to every view item at that address, so one
        /// received value updates all items that share it.
        /// </summary>
        private Dictionary<Tuple<DeviceTypes, int>, List<StatusInfoViewItem>> addressToViewItem_ = new Dictionary<Tuple<DeviceTypes, int>, List<StatusInfoViewItem>>();
        /// <summary>
        /// Ranges of items flagged IsClearTarget, rebuilt on each CreateMonitorStatusTask;
        /// ClearStatus sends exactly this list.
        /// </summary>
        private List<MemoryRange> clearTargetList_ = new List<MemoryRange>();

         public int No
        {
            get { return setting_.No; }
        }

        public string Caption
        {
            get { return caption_; }
        }

        public bool IsMonitoring
        {
            // Checks in order: the selected child's state, then the task's IsRunning, and only for
            // a group with neither the locally stored flag.
            get
            {
                if (selectedGroup_ != null)
                {
                    return selectedGroup_.IsMonitoring;
                }
                else if(monitorStatus_ != null)
                {
                    return monitorStatus_.IsRunning;
                }
                else
                {
                    return isMonitoring_;
                }
            }
            // Starts or suspends this group's own task first (nothing if it is null), then passes
            // the value to the selected child; the local field is written only when there is no
            // task. The log line reads setting_, so it assumes OnInitialize has run.
            set
            {
                SwitchMonitoring(value, monitorStatus_);

                if (selectedGroup_ != null)
                {
                    selectedGroup_.IsMonitoring = value;
                }
                else if (monitorStatus_ == null)
                {
                    isMonitoring_ = value;
                }

                RaisePropertyChanged(() => IsMonitoring);
                Logger.Debug(LOG_EVENT_ID, "Switch Monitoring {0}/{1} to {2}", Caption, setting_.Type, value);
            }
        }
       
        /// <summary>
        /// サブグループ一覧を取得します。
        /// </summary>
        public ObservableCollection<StatusGroupViewModel> SubGroupList
        {
            get { return subGroupList_; }
        }

        /// <summary>
        /// 選択されているサブグループを取得します。
        /// </summary>
        public StatusGroupViewModel SelectedGroup
        {
            get { return selectedGroup_; }
            // Calls into displayVM_, so DisplayVM must be set before a parent group selects a
            // child during AddSubGroupList.
            set
            {
                selectedGroup_ = value;
                RaisePropertyChanged(() => SelectedGroup);

                displayVM_.ReflectCanClearStatus();
            }
        }

        /// <summary>
        /// ステータス一覧を取得します。
        /// </summary>
        public StatusInfoViewItemList ItemList
        {
            get
            {
                return itemList_;
            }
        }

        /// <summary>
        /// モニタリングステータスを取得します。
        /// </summary>
        public IMonitorStatus MonitorStatus
        {
            get { return monitorStatus_; }
        }

        /// <summary>
        /// サポートしているか
        /// </summary>
        public bool IsSupported
        {
            // Reads and writes the selected child's flag when there is one, otherwise the
            // list-level flag that Reflect(List<DeviceStatus>) sets.
            get
            {
                if (selectedGroup_ != null)
                {
                    return selectedGroup_.IsSupported;
                }

                return ItemList.IsSupported;
            }
            set
            {
                if (selectedGroup_ != null)
                {
                    selectedGroup_.IsSupported = value;
                }
                else
                {
                    ItemList.IsSupported = value;
                }

                RaisePropertyChanged(() => IsSupported);
            }
        }

        /// <summary>
        /// クリア確認メッセージ
        /// </summary>
        public string ClearConfirmMessage
        {
            // Comes from the selected child if any, otherwise from this group's own captions of
            // clear-target items; empty when no item is a clear target.
            get
            {
                if (selectedGroup_ != null)
                {
                    return selectedGroup_.ClearConfirmMessage;
                }

                return clearConfirmMessage_;
            }
        }

        /// <summary>
        /// 設定する
        /// </summary>
        public StatusDisplayViewModel DisplayVM
        {
            // Used for connection error handling, the connect indicator and re-evaluating whether
            // clearing is allowed, so it must be set before Initialize.
            set { displayVM_ = value; }
        }

        /// <summary>
        /// ステータスのプロバイダを設定する
        /// </summary>
        public StatusProvider StatusProvider
        {
            set { statusProvider_ = value; }
        }

        /// <summary>
        /// 単位プロバイダを設定する
        /// </summary>
        public UnitProvider UnitProvider
        {
            set { unitProvider_ = value; }
        }

        #region ReceiveEvent

        /// <summary>
        /// Word and long events both reach ReflectReceiveStatus, where the short value widens to
        /// int, so both sizes take the same display path.
        /// </summary>
        private void WordStatusRecieved(object sender, StatusRecievedEventArgs<short> args)
        {
            ReflectReceiveStatus(args.Address, args.Status, args.Unit);
        }

        private void LongStatusRecieved(object sender, StatusRecievedEventArgs<int> args)
        {
            ReflectReceiveStatus(args.Address, args.Status, args.Unit);
        }

        #endregion

        #region 初期化処理

        /// <summary>
        /// Expects a StatusGroupInitializeParameter. A group with SubGroups delegates everything to
        /// its children. A group with items builds its view items, its snapshot and its confirm
        /// message, and then a monitoring task unless the type is SYSTEM or USER_CUSTOM.
        /// </summary>
        protected override void OnInitialize(Object parameter)
        {
            base.OnInitialize(parameter);

            StatusGroupInitializeParameter initParam = (StatusGroupInitializeParameter)parameter;
            setting_ = initParam.Group;

            caption_ = LanguageXmlSettings.getTranslatedValue(setting_.Caption);
            List<ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Item> itemList = setting_.ItemList;
            // A group with no items and no SubGroups gets no task.
            if (itemList.Count == 0 && setting_.SubGroups == null)
            {
                return;
            }

            ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Groups subGroups = setting_.SubGroups;
            if (subGroups == null)
            {
                ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.GroupTypes type = setting_.Type;

                AddMonitorList(itemList, type);
                // Copies the item references now, so later Clear/Add on ItemList.ItemList does not
                // shrink this snapshot.
                orgItemList_ = new ObservableCollection<StatusInfoViewItem>(ItemList.ItemList);

                clearConfirmMessage_ = CreateClearConfirmMessage(itemList);

                // These types get their view items and confirm message but no task here, which
                // also leaves clearTargetList_ empty; a task appears only if Reflect(supportFlags)
                // later rebuilds one.
                if (type == ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.GroupTypes.SYSTEM || type == ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.GroupTypes.USER_CUSTOM)
                {
                    return;
                }

                monitorStatus_ = CreateMonitorStatusTask(itemList);

                // Only the sub-group chosen by the parent receives StartsMonitor true, so at most
                // one child in a set starts polling at creation.
                if (initParam.StartsMonitor)
                {
                    monitorStatus_.Start();
                }
            }
            else
            {
                AddSubGroupList(subGroups, initParam);
            }
        }

        protected override void OnUninitialize(object parameter)
        {
            // Stops and detaches this group's own task before tearing down children, so no event
            // arrives during uninitialization.
            StopMonitoring();

            foreach (StatusGroupViewModel subGroup in SubGroupList)
            {
                subGroup.Uninitialize(null);
            }

            base.OnUninitialize(parameter);
        }

        /// <summary>
        /// Refreshes the selected child's bindings and then this group's own list; a parent's own
        /// list is empty, so in practice only the child's items update.
        /// </summary>
        public void Reflect()
        {
            if (selectedGroup_ != null)
            {
                selectedGroup_.Reflect();
            }

            ItemList.Reflect();
        }

        /// <summary>
        /// 監視用のテーブルを画面にリフレッシュ
        /// </summary>
        /// <param name="deviceStatusList">ステータステーブル</param>
        public void Reflect(List<DeviceStatus> deviceStatusList)
        {
            if (selectedGroup_ != null)
            {
                selectedGroup_.Reflect(deviceStatusList);
            }

            ItemList.Reflect(deviceStatusList);
            RaisePropertyChanged(() => IsSupported);
        }

        /// <summary>
        /// Children are processed first and always, even when this group has no items of its own
        /// and returns early below.
        /// </summary>
        public void Reflect(Dictionary<string, bool> supportFlags)
        {
            foreach (StatusGroupViewModel subGroup in subGroupList_)
            {
                subGroup.Reflect(supportFlags);
            }

            if (orgItemList_ == null)
            {
                return;
            }

            // Narrows the visible items to labels whose flag is true or missing; RecreateItemList
            // is overridable through ReflectItemList.
            ReflectItemList(supportFlags);

            // Same inclusion rule as the view filter: a label absent from supportFlags is
            // monitored, one mapped to false is dropped from both the task and the clear message.
            List<ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Item> itemList = setting_.ItemList.FindAll(i => IsReciveTarget(supportFlags, i.Label));
            ReflectClearConfirmMessage(itemList);

            // Captures the running state before StopMonitoring, because IsMonitoring reads the
            // task's IsRunning and the stop would turn it false.
            bool isMonitoring = IsMonitoring;
            StopMonitoring();

            // Builds a fresh task over only the supported addresses, which also rebuilds
            // clearTargetList_; the new task is started and OnReflected is called only if the old
            // one was running.
            monitorStatus_ = CreateMonitorStatusTask(itemList);

            if (isMonitoring)
            {
                monitorStatus_.Start();

                OnReflected(supportFlags);
            }
        }

        /// <summary>
        /// 元リストから、指定したサポートフラグのステータスのみを格納したステータス一覧を再作成する
        /// </summary>
        /// <param name="itemList">再作成したステータス一覧</param>
        /// <param name="supportFlags">サポートフラグ</param>
        protected void RecreateItemList(ObservableCollection<StatusInfoViewItem> itemList, Dictionary<string, bool> supportFlags)
        {
            // Example: snapshot items A, B, C with flags {A:false, C:true} leave B and C, since B
            // has no entry and C is true. Items keep their original relative order.
            itemList.Clear();
            foreach (StatusInfoViewItem item in orgItemList_)
            {
                string label = item.Label;
                if (supportFlags.ContainsKey(label) == false || supportFlags[label] == true)
                {
                    itemList.Add(item);
                }
            }
        }

        /// <summary>
        /// リフレッシュする
        /// </summary>
        protected virtual void ReflectItemList(Dictionary<string, bool> supportFlags)
        {
            RecreateItemList(ItemList.ItemList, supportFlags);

            ItemList.Reflect();
        }

        /// <summary>
        /// 監視状態、解除状態反映を行う
        /// </summary>
        /// <param name="supportFlags">サポートフラグ</param>
        /// <returns>状態監視対象か</returns>
        protected virtual bool IsReciveTarget(Dictionary<string, bool> supportFlags, string label)
        {
            // A missing label counts as supported, so flag dictionaries need only name the labels
            // that can be switched off.
            if (supportFlags.ContainsKey(label) == false)
            {
                return true;
            }

            return supportFlags[label];
        }

        /// <summary>
        /// リフレッシュ後の処理
        /// </summary>
        /// <param name="supportFlags">サポートフラグ</param>
        protected virtual void OnReflected(Dictionary<string, bool> supportFlags)
        {
        }

        /// <summary>
        /// 選択されたステータスのクリア
        /// </summary>
        public void ClearStatus()
        {
            // Sends the clear request through the service bound to Connection, for the ranges
            // gathered by the latest CreateMonitorStatusTask.
            if (selectedGroup_ != null)
            {
                selectedGroup_.ClearStatus();
            }
            else
            {
                IMonitorStatusService service = ServiceFactory.Instance.GetService<IMonitorStatusService>(Connection);
                service.ClearStatus(clearTargetList_);
            }
        }

        /// <summary>
        /// 確認メッセージをリフレッシュ
        /// </summary>
        /// <param name="itemList">クリアしたい項目名</param>
        protected void ReflectClearConfirmMessage(List<ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Item> itemList)
        {
            clearConfirmMessage_ = CreateClearConfirmMessage(itemList);

            displayVM_.ReflectCanClearStatus();
        }

        /// <summary>
        /// 選択されたアラームメッセージのクリア
        /// </summary>
        public void ClearAlarm()
        {
            if (selectedGroup_ != null)
            {
                selectedGroup_.ClearAlarm();
            }
            else
            {
                // Builds one range from the group's AlarmClear setting, casting its numeric data
                // size to DeviceValueTypes, and asks the service to write the configured
                // DeviceValue there.
                AlarmClear alarmClear = setting_.AlarmClear;
                MemoryRange address = new MemoryRange(new DeviceAddress(alarmClear.DeviceAddress), (DeviceValueTypes)alarmClear.DeviceDataSizeValue);

                IMonitorStatusService service = ServiceFactory.Instance.GetService<IMonitorStatusService>(Connection);
                service.ClearAlarm(address, alarmClear.DeviceValue);
            }
        }
        #endregion

        /// <summary>
        /// Turns each item with a non-empty device address into a memory range of the item's data
        /// size and creates a task over those ranges. The task uses the group's quiet interval,
        /// rush interval and bulk count plus a unit memory from the unit service. It subscribes
        /// this group to the task before returning, so every task made here must later go through
        /// StopMonitoring to detach.
        /// </summary>
        protected IMonitorStatus CreateMonitorStatusTask(List<ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Item> itemList)
        {
            IProvideUnitService unitSetting = ServiceFactory.Instance.GetService<IProvideUnitService>(Connection);

            var addressList = new List<MemoryRange>();
            // Cleared first so the list always matches the item set of the newest task and never
            // accumulates across Reflect(supportFlags) calls.
            clearTargetList_.Clear();
            foreach (ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Item item in itemList)
            {
                string address = item.DeviceAddress;
                // Items without an address are shown but neither polled nor cleared.
                if (string.IsNullOrEmpty(address))
                {
                    continue;
                }

                MemoryRange range = new MemoryRange(new DeviceAddress(address), item.DeviceDataSize);
                addressList.Add(range);

                if(item.IsClearTarget)
                {
                    clearTargetList_.Add(range);
                }
            }

            IMonitorStatusService service = ServiceFactory.Instance.GetService<IMonitorStatusService>(Connection);
            IMonitorStatus task = service.CreateTask(setting_.QuietInterval, setting_.RushInterval, setting_.BulkDataCount, unitSetting.CreateUnitMemory(), addressList);
            AttachEvent(task);

            return task;
        }

        /// <summary>
        /// Detaches the same three handlers AttachEvent added; monitorStatus_ keeps pointing at the
        /// stopped task until it is replaced.
        /// </summary>
        protected void StopMonitoring()
        {
            if (monitorStatus_ != null)
            {
                monitorStatus_.Stop();

                monitorStatus_.WordStatusRecieved -= new WordStatusRecievedEventHandler(WordStatusRecieved);
                monitorStatus_.LongStatusRecieved -= new LongStatusRecievedEventHandler(LongStatusRecieved);
                monitorStatus_.ConnectionError -= displayVM_.ConnectionError;
            }
        }

        /// <summary>
        /// Picks the child whose No equals subGroups.InitNo. When monitoring starts with restore
        /// info that names an existing group number, that number is used instead. Each child is
        /// created, added, selected if chosen, then initialized with its own Group setting.
        /// </summary>
        private void AddSubGroupList(ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Groups subGroups, StatusGroupInitializeParameter initParam)
        {
            StatusDisplayRestoreInfo restoreInfo = initParam.RestoreInfo;

            // Holds a group number compared with each child's No, not a position in the list.
            int indexOf = subGroups.InitNo;
            if (initParam.StartsMonitor && restoreInfo != null)
            {
                if (subGroups.GroupList.Exists(g => g.No == restoreInfo.GroupNo))
                {
                    indexOf = restoreInfo.GroupNo;
                }
            }

            foreach (ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Group subGroup in subGroups.GroupList)
            {
                bool isSelected = indexOf == subGroup.No;

                StatusGroupViewModel groupVM = CreateSubGroup(subGroup);
                SubGroupList.Add(groupVM);
                if (isSelected)
                {
                    // Selection happens before the child's Initialize, so SelectedGroup can point
                    // at a child whose items and task are not built yet.
                    SelectedGroup = groupVM;
                }

                StatusGroupInitializeParameter param = new StatusGroupInitializeParameter()
                {
                    Group = subGroup,
                    StartsMonitor = initParam.StartsMonitor && isSelected,
                    RestoreInfo = initParam.RestoreInfo
                };
                groupVM.Initialize(param);
            }
        }

        /// <summary>
        /// USER_CUSTOM children get the derived view model. Connection, DisplayVM and both
        /// providers are copied before the caller runs Initialize, which needs them.
        /// </summary>
        private StatusGroupViewModel CreateSubGroup(ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Group subGroup)
        {
            StatusGroupViewModel groupVM = null;
            if (subGroup.IsUserCustom)
            {
                groupVM = new StatusUserCustomViewModel();
            }
            else
            {
                groupVM = new StatusGroupViewModel();
            }

            groupVM.Connection = Connection;
            groupVM.DisplayVM = displayVM_;
            groupVM.StatusProvider = statusProvider_;
            groupVM.UnitProvider = unitProvider_;

            return groupVM;
        }

        /// <summary>
        /// Viewにリストを渡す
        /// </summary>
        private void AddMonitorList(List<ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Item> items, ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.GroupTypes type)
        {
            // ALARMMESG groups get AlarmInfoViewItem objects so received values are shown as alarm
            // number and data; every other type gets plain status items. Each item is also entered
            // into the address index.
            foreach (ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Item item in items)
            {
                StatusInfoViewItem viewItem = null;
                if (type == ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.GroupTypes.ALARMMESG)
                {
                    viewItem = new AlarmInfoViewItem(item);
                }
                else
                {
                    viewItem = new StatusInfoViewItem(item);
                }

                viewItem.Caption = LanguageXmlSettings.getTranslatedValue(item.Caption);
                viewItem.Label = item.Label;
                if (item.Unit != null)
                {
                    viewItem.Unit = LanguageXmlSettings.getTranslatedValue(item.Unit.Caption);
                }
                viewItem.DeviceAddress = new DeviceAddress(item.DeviceAddress);
                ItemList.ItemList.Add(viewItem);

                CreateToViewItemIndex(viewItem);
            }
        }

        private void CreateToViewItemIndex(StatusInfoViewItem viewItem)
        {
            DeviceAddress deviceAddress = viewItem.DeviceAddress;
            // The key omits data size, so two items on the same device with different sizes share
            // one entry and receive the same value.
            Tuple<DeviceTypes, int> key = Tuple.Create(deviceAddress.DeviceType, deviceAddress.DeviceNo);

            List<StatusInfoViewItem> viewItemList = null;

            if (addressToViewItem_.ContainsKey(key))
            {
                viewItemList = addressToViewItem_[key];
            }
            else
            {
                viewItemList = new List<StatusInfoViewItem>();
                addressToViewItem_.Add(key, viewItemList);
            }

            viewItemList.Add(viewItem);
        }

        /// <summary>
        /// モニタリングタスクのイベント関連付け
        /// </summary>
        private void AttachEvent(IMonitorStatus task)
        {
            task.ConnectionError += displayVM_.ConnectionError;
            task.WordStatusRecieved += WordStatusRecieved;
            task.LongStatusRecieved += LongStatusRecieved;
        }
        /// <summary>
        /// Lights the connect indicator on the receiving thread, then hands the formatting to
        /// AsyncExecute. The type and number are copied into locals for the delegate.
        /// </summary>
        private void ReflectReceiveStatus(DeviceAddress address, int status, int unit)
        {
            displayVM_.SwitchToConnect();
            DeviceTypes devType = address.DeviceType;
            int devNo = address.DeviceNo;

            this.AsyncExecute(delegate
            {
                // Unit state is updated before formatting, so converted values and unit captions
                // use the unit that came with this reading.
                unitProvider_.Update(unit);

                // An address with no index entry yields null and the value is dropped.
                IList<StatusInfoViewItem> viewItemList = FindViewItem(devType, devNo);
                if (viewItemList != null)
                {
                    foreach (StatusInfoViewItem viewItem in viewItemList)
                    {
                        AlarmInfoViewItem alarmInfoViewItem = viewItem as AlarmInfoViewItem;
                        if (alarmInfoViewItem != null)
                        {
                            MakeAlarmCaption(status, alarmInfoViewItem);
                        }
                        else
                        {
                            MakeFormatedCaption(status, viewItem);
                        }

                        // Each item's visibility follows its setting's IsVisible rule for the raw
                        // value, independent of how it was formatted.
                        viewItem.ReflectIsSupported(status);
                    }
                }
            });
        }

        /// <summary>
        /// 該当する画面項目
        /// </summary>
        private IList<StatusInfoViewItem> FindViewItem(DeviceTypes deviceType, int deviceNo)
        {
            Tuple<DeviceTypes, int> key = Tuple.Create(deviceType, deviceNo);
            if (addressToViewItem_.ContainsKey(key) == false)
            {
                return null;
            }

            return addressToViewItem_[key];
        }

        /// <summary>
        /// Formats the raw value through the status provider against the current unit provider and
        /// replaces both the data text and the unit caption.
        /// </summary>
        private void MakeFormatedCaption(int data, StatusInfoViewItem item)
        {
            ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Item orgItem = item.Setting;

            item.Data = StatusProvider.ConvertToData(this.unitProvider_, orgItem, data);
            item.Unit = statusProvider_.ConvertToUnit(unitProvider_, orgItem.Unit);
        }

        /// <summary>
        /// Splits the raw value into alarm number (numeric and text) and data text through the
        /// status provider, using the item's setting.
        /// </summary>
        private void MakeAlarmCaption(int data, AlarmInfoViewItem item)
        {
            int alarmNoValue;
            string alarmNo, alarmData;
            statusProvider_.ConvertToAlarmNoAndData(data, item.Setting, out alarmNoValue, out alarmNo, out alarmData);

            item.AlarmNo = alarmNo;
            item.AlarmNoValue = alarmNoValue;
            item.Data = alarmData;
        }

        #region プライベート関数

        /// <summary>
        /// Returns false without effect when there is no task; stopping here uses Suspend, not
        /// Stop, so the task and its event subscriptions stay in place.
        /// </summary>
        private static bool SwitchMonitoring(bool startsMonitoring, IMonitorStatus monitorStatus)
        {
            if (monitorStatus == null)
            {
                return false;
            }

            if (startsMonitoring)
            {
                monitorStatus.Start();
            }
            else
            {
                monitorStatus.Suspend();
            }

            return true;
        }

        /// <summary>
        /// Joins the translated captions of clear-target items, each followed by a line break,
        /// after the localized header. Example: targets "A" and "B" give header + "A", newline,
        /// "B", newline. With no clear target the result is empty, not the bare header.
        /// </summary>
        private string CreateClearConfirmMessage(List<ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Item> itemList)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Item item in itemList)
            {
                if (item.IsClearTarget)
                {
                    sb.AppendLine(LanguageXmlSettings.getTranslatedValue(item.Caption));
                }
            }

            string items = sb.ToString();
            if (string.IsNullOrEmpty(items))
            {
                return string.Empty;
            }
            return LanguageXmlSettings.getValue("statusViewClrearMsg") + items;
        }

        #endregion プライベート関数
    }
}
