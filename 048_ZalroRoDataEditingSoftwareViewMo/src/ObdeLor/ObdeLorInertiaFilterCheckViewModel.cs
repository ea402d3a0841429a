using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// NiEATフィルタ選択画面のViewModel。
    /// 調整開始前に、共通ノッチフィルタ（ObdeLorData.NotchSelect）のうち調整でクリアするものを選ばせる。
    /// 結果はObdeLorData.NotchClearflag、キャンセルはObdeLorData.SelectCancelで呼出し元（ウィザード）に返す。
    /// </summary>
    public class ObdeLorInertiaFilterCheckViewModel : ViewModelBase
    {
        public static ObdeLorInertiaFilterCheckViewModel CreateInstance()
        {
            return new ObdeLorInertiaFilterCheckViewModel();
        }

        /// <summary>
        /// 共通ノッチフィルタ1行分（番号、設定値、クリアするか）
        /// </summary>
        public class NotchFilterItem
        {
            public int No { get; set; }
            public int SetParameter { get; set; }
            public bool Clear { get; set; }
        }

        /// <summary>
        /// 共通ノッチフィルタの一覧
        /// </summary>
        public ObservableCollection<NotchFilterItem> NotchFilterList { get; } = new ObservableCollection<NotchFilterItem>();

        /// <summary>
        /// One row per common notch filter the wizard handed over in NotchSelect. A filter in use
        /// (set value not 0) is offered for clearing.
        /// </summary>
        protected override void OnInitialize(object parameter)
        {
            ObdeLorData nd = ObdeLorData.Instance;
            NotchFilterList.Clear();
            for (int i = 0; i < nd.NotchSelect.Length; i++)
            {
                NotchFilterList.Add(new NotchFilterItem { No = i + 1, SetParameter = nd.NotchSelect[i], Clear = nd.NotchSelect[i] != 0 });
            }
        }

        private DelegateCommand okCommand_;
        public ICommand OKCommand
        {
            get { return okCommand_ = okCommand_ ?? new DelegateCommand(OK); }
        }

        private DelegateCommand cancelCommand_;
        public ICommand CancelCommand
        {
            get { return cancelCommand_ = cancelCommand_ ?? new DelegateCommand(Cancel); }
        }

        /// <summary>
        /// The choices go to NotchClearflag, which the wizard's notch clear reads.
        /// </summary>
        private void OK()
        {
            ObdeLorData nd = ObdeLorData.Instance;
            for (int i = 0; i < NotchFilterList.Count && i < nd.NotchClearflag.Length; i++)
            {
                nd.NotchClearflag[i] = NotchFilterList[i].Clear;
            }
            nd.SelectCancel = false;
            CloseView();
        }

        private void Cancel()
        {
            ObdeLorData.Instance.SelectCancel = true;
            CloseView();
        }
    }
}
