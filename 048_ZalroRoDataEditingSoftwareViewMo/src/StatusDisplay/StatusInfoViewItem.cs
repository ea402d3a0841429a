/*
 * Holds the display rows of the status screen and the list that groups them. A row keeps a label,
 * caption, value text, unit, device address and its configuration item; its visibility is derived
 * from a raw device value through the configuration item's rule. Property setters raise no
 * notifications; Reflect raises them all at once. The list can fill its rows from a DeviceStatus
 * list matched by label, and marks itself unsupported when it gets a null list.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ZalroRo.Common.Mvvm;
using ZalroRo.Service.IOData;
using ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay;
using ZalroRo.DeviceValue;

namespace ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay
{
    /// <summary>
    /// ステータス情報の最小単位
    /// </summary>
    public class StatusInfoViewItem : NotificationBase
    {
        /// <summary>
        /// ラベルを取得します。
        /// </summary>
        public string Label
        {
            get;
            set;
        }

        /// <summary>
        /// 項目名を取得します。
        /// </summary>
        public string Caption
        {
            get;
            set;
        }

        /// <summary>
        /// 値を取得します。
        /// </summary>
        public string Data
        {
            get;
            set;
        }

        /// <summary>
        /// 単位を取得します。
        /// </summary>
        public string Unit
        {
            get;
            set;
        }

        /// <summary>
        /// 対応するデバイスアドレスを取得します。
        /// </summary>
        public DeviceAddress DeviceAddress
        {
            get;
            set;
        }

        /// <summary>
        /// 設定情報を取得します。
        /// </summary>
        public Item Setting { get; private set; }

        /// <summary>
        /// サポートしているか取得します。
        /// </summary>
        public bool IsSupported { get; private set; }

        /// <summary>
        /// ステータス情報を生成します。
        /// </summary>
        /// <param name="setting">設定情報</param>
        public StatusInfoViewItem(Item setting)
        {
            // Rows start supported until a reading says otherwise.
            Setting = setting;
            IsSupported = true;
        }

        /// <summary>
        /// 表示を更新します。
        /// </summary>
        public virtual void Reflect()
        {
            // The auto-properties raise nothing when set, so callers assign the values first and
            // call this once to push all five to the view.
            RaisePropertyChanged(() => Label);
            RaisePropertyChanged(() => Caption);
            RaisePropertyChanged(() => Data);
            RaisePropertyChanged(() => Unit);
            RaisePropertyChanged(() => IsSupported);
        }

        /// <summary>
        /// 読み取ったスステータスによってサポートしているかを更新する
        /// </summary>
        /// <param name="deviceValue">読み取ったステータス</param>
        public void ReflectIsSupported(int deviceValue)
        {
            // Only updates the value; the view sees it at the next Reflect.
            IsSupported = Setting.IsVisible(deviceValue);
        }
    }

    /// <summary>
    /// ステータス情報一覧を表します。
    /// </summary>
    public class StatusInfoViewItemList : NotificationBase
    {
        /// <summary>
        /// Starts true, so a group reads as supported before any status list has arrived.
        /// </summary>
        private bool isSupported_ = true;

        /// <summary>
        /// サポートしているか取得します。
        /// </summary>
        public bool IsSupported
        {
            get { return isSupported_; }
            set
            {
                isSupported_ = value;
                RaisePropertyChanged(() => this.IsSupported);
            }
        }

        public ObservableCollection<StatusInfoViewItem> ItemList { get; private set; }

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public StatusInfoViewItemList()
        {
            ItemList = new ObservableCollection<StatusInfoViewItem>();
        }

        /// <summary>
        /// 表示を更新します。
        /// </summary>
        public void Reflect()
        {
            // Notifies every row without changing any values.
            foreach (StatusInfoViewItem item in ItemList)
            {
                item.Reflect();
            }
        }

        /// <summary>
        /// 表示を更新します。
        /// </summary>
        /// <param name="statusList">表示するステータス情報のリスト</param>
        public void Reflect(List<DeviceStatus> statusList)
        {
            // A null list marks the whole list unsupported and leaves every row's values as they
            // were.
            if (IsSupportedStatusList(statusList) == false)
            {
                IsSupported = false;
                return;
            }

            foreach (StatusInfoViewItem item in ItemList)
            {
                // Rows are matched to statuses by Label; the first status with that label wins.
                DeviceStatus status = statusList.Find(e => (e.Label == item.Label));

                item.Caption = status.Caption;
                item.Data = status.Data;
                item.Unit = status.Unit;

                item.ReflectIsSupported(status.DeviceValue);
                item.Reflect();
            }
            // Set only after all rows are filled, so the view sees supported again once the values
            // are in place.
            IsSupported = true;
        }

        /// <summary>
        /// 回収予定のステータス値を保持できる状態であるか
        /// </summary>
        /// <param name="statusList">ステータスリスト</param>
        /// <returns>true:する/false:しない</returns>
        public static bool IsSupportedStatusList(List<DeviceStatus> statusList)
        {
            // Any non-null list counts as supported, including an empty one.
            return (statusList != null);
        }
    }
}
