/*
 * Keeps one shared wizard view model and exposes the commands and interaction requests its view
 * binds to. CreateInstance builds the object once. Later calls run Restart on the same object,
 * which fetches the USB object again, counts up self diagnosis, rebinds the list view and re-runs
 * switch selection. DestroyInstance releases resources through OnUninitialize but leaves the
 * instance in place, so the next CreateInstance reuses it. Each request and command is built on
 * its first read and cached in a backing field, so repeated reads return the same object.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Windows.Interactivity.InteractionRequest;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest;
using ZalroRo.DeviceCommunication;
using ZalroRo.DeviceValue;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Net.NetworkInformation;
using OpenNewWindowNotification = ZalroRo.Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    public partial class WizardViewModel : ViewModelBase
    {
        // インスタンスを作成
        public static WizardViewModel CreateInstance()
        {
            // Only the first call constructs the object; every later call returns the same
            // instance. State left from an earlier session therefore carries over, except what
            // Restart resets.
            if (instance_ == null)
            {
                instance_ = new WizardViewModel();
            }
            else
            {
                // On reuse the constructor does not run again, so only the steps inside Restart
                // bring the object back to a starting state.
                instance_.Restart();
            }
            return instance_;
        }

        /// <summary>
        /// Order matters here: usb must be reassigned before SelfDiagnosisCountUp, because that
        /// call goes through the freshly fetched reference rather than the one kept from the
        /// previous session.
        /// </summary>
        private void Restart()
        {
            // The object returned by Usb.GetUsbObjet now replaces whatever reference the instance
            // held before, so the counter update and later device calls in this session use the
            // current one.
            usb = Usb.GetUsbObjet();

            // SelfCounter_UpTotalのUp
            usb.SelfDiagnosisCountUp();

            // Pointing the data context back at ListViewDatas makes the list view show that
            // collection again, whatever the context was set to when the wizard was last used.
            ListViewDataContext = ListViewDatas;

            //SelectSwitch
            CheckSwitchSelect();
        }


        // インスタンスを削除
        public static void DestroyInstance()
        {
            // Does nothing if no instance was ever created. instance_ is not set to null after
            // OnUninitialize(null), so a later CreateInstance takes the Restart path on this same
            // object instead of constructing a new one.
            if (instance_ != null)
            {
                // 扱っているリソースを解放
                instance_.OnUninitialize(null);
            }
        }

        /// <summary>
        /// 既にウインドウが開かれているかどうか取得
        /// </summary>
        public IInteractionRequest GetAlreadyOpenedWindowOnAutoAdjustmentRequest
        {
            get
            {
                // The getter writes the field on every read but allocates only while it is null.
                // Every read therefore returns one request object, and handlers attached to its
                // Raised event keep receiving every later raise. This request carries
                // GetAlreadyOpenedWindowNotification, unlike the window-opening requests below.
                return getAlreadyOpenedWindowOnAutoAdjustmentRequest_ = getAlreadyOpenedWindowOnAutoAdjustmentRequest_ ?? new InteractionRequest<GetAlreadyOpenedWindowNotification>();
            }
        }

        /// <summary>
        /// NiEATチャート画面を開くための要求
        /// </summary>
        public IInteractionRequest OpenObdeLorChartWindowRequest
        {
            get
            {
                // Same cached pattern with the aliased Common.Mvvm OpenNewWindowNotification. Code
                // raising this request must pass that notification type to match the generic
                // argument.
                return openObdeLorChartWindowRequest_ = openObdeLorChartWindowRequest_ ?? new InteractionRequest<OpenNewWindowNotification>();
            }
        }

        /// <summary>
        /// NiEATパラメータ差分画面を開くための要求
        /// </summary>
        public IInteractionRequest OpenObdeLorParaDiffWindowRequest
        {
            get
            {
                // Kept as its own cached request, separate from the chart one. Raising one window
                // request never reaches handlers subscribed to another.
                return openObdeLorParaDiffWindowRequest_ = openObdeLorParaDiffWindowRequest_ ?? new InteractionRequest<OpenNewWindowNotification>();
            }
        }

        /// <summary>
        /// オシロ帯域、ディジタルフィルタテスト画面を開くための要求
        /// </summary>
        public IInteractionRequest OpenOscTestWindowRequest
        {
            get
            {
                // Built lazily like the others, so no request object exists until the first read
                // of the property.
                return openOscTestWindowRequest_ = openOscTestWindowRequest_ ?? new InteractionRequest<OpenNewWindowNotification>();
            }
        }

        /// <summary>
        /// 自動チューニング画面を開くための要求
        /// </summary>
        public IInteractionRequest OpenAutoAdjustmentWindowRequest
        {
            get
            {
                // Written with the fully qualified ViewModels interactivity notification type,
                // because the short name is aliased to the Common.Mvvm type. Callers raising this
                // request must use the ViewModels variant.
                return openAutoAdjustmentWindowRequest_ = openAutoAdjustmentWindowRequest_ ?? new InteractionRequest<ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OpenNewWindowNotification>();
            }
        }

        public IInteractionRequest OpenAutoFrequencyResponseWindowRequest
        {
            get
            {
                // Assigns only when the field is null, instead of writing the field back on every
                // read. The result is still one cached instance, and it uses the same ViewModels
                // notification type as the auto-adjustment request.
                return openAutoFrequencyResponseWindowRequest_ ?? (openAutoFrequencyResponseWindowRequest_ = new InteractionRequest<ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OpenNewWindowNotification>());
            }
        }

        /// <summary>
        /// 一般選択画面を開くための要求
        /// </summary>
        public IInteractionRequest OpenSelectWindowRequest
        {
            get
            {
                // Uses the aliased Common.Mvvm notification, like most window requests in this
                // file.
                return openSelectWindowRequest_ = openSelectWindowRequest_ ?? new InteractionRequest<OpenNewWindowNotification>();
            }
        }

        /// <summary>
        /// Open Predictive Window
        /// </summary>
        public IInteractionRequest OpenPredictiveWindowRequest
        {
            get
            {
                // Cached on first read; the same object is handed to every binding that reads this
                // property.
                return openPredictiveWindowRequest_ = openPredictiveWindowRequest_ ?? new InteractionRequest<OpenNewWindowNotification>();
            }
        }


        /// <summary>
        /// predictive history画面を開くための要求を投げる
        /// </summary>
        public IInteractionRequest OpenPredictiveHistoryWindowRequest
        {
            get
            {
                // Separate from OpenPredictiveWindowRequest, so the history window and the
                // predictive window each have their own request and subscribers.
                return openPredictiveHistoryWindowRequest_ = openPredictiveHistoryWindowRequest_ ?? new InteractionRequest<OpenNewWindowNotification>();
            }
        }

        /// <summary>
        /// CheckPositionWindowを開くための要求
        /// </summary>
        public IInteractionRequest OpenCheckPositionWindowRequest
        {
            get
            {
                // Same lazy cached pattern; the request is created only when the property is first
                // read.
                return openCheckPositionWindowRequest_ = openCheckPositionWindowRequest_ ?? new InteractionRequest<OpenNewWindowNotification>();
            }
        }

        /// <summary>
        /// CollisionStopWindowを開く要求を出す
        /// </summary>
        public IInteractionRequest OpenCollisionStopWindowRequest
        {
            get
            {
                // Last window request; built on first read like the others, with the aliased
                // notification type.
                return openCollisionStopWindowRequest_ = openCollisionStopWindowRequest_ ?? new InteractionRequest<OpenNewWindowNotification>();
            }
        }

        /// <summary>
        /// Each button command wraps a parameterless method in a Prism DelegateCommand with no
        /// can-execute predicate. The command therefore always reports it can run, and any guarding
        /// must happen inside the wrapped method.
        /// </summary>
        public ICommand ButtonBackCommand
        {
            get
            {
                // Caching keeps one command object for the life of the shared instance. Because
                // DestroyInstance does not clear the instance, the same command also serves later
                // sessions after Restart.
                return ButtonBackCommand_ = ButtonBackCommand_ ?? new DelegateCommand(Back);
            }

        }

        public ICommand ButtonNextCommand
        {
            get
            {
                // Next runs through the same always-enabled command. Whether the wizard may
                // actually advance is decided inside Next, not by the command.
                return ButtonNextCommand_ = ButtonNextCommand_ ?? new DelegateCommand(Next);
            }
        }

        public ICommand ButtonStartCommand
        {
            get
            {
                // Wraps Start; built on first read and reused afterward.
                return ButtonStartCommand_ = ButtonStartCommand_ ?? new DelegateCommand(Start);
            }
        }

        public ICommand ButtonParadiffiniCommand
        {
            get
            {
                // Wraps Paradiffini, which is a separate method from Paradiff below, each with its
                // own cached command.
                return ButtonParadiffiniCommand_ = ButtonParadiffiniCommand_ ?? new DelegateCommand(Paradiffini);
            }
        }

        public ICommand ButtonParadiffCommand
        {
            get
            {
                // Wraps Paradiff, cached independently of the Paradiffini command.
                return ButtonParadiffCommand_ = ButtonParadiffCommand_ ?? new DelegateCommand(Paradiff);
            }
        }

        public ICommand ButtonPredictiveLogCommand
        {
            get
            {
                // Wraps PredictiveLog, built on first read of the property.
                return ButtonPredictiveLogCommand_ = ButtonPredictiveLogCommand_ ?? new DelegateCommand(PredictiveLog);
            }
        }

        public ICommand ButtonAdjustGraphCommand
        {
            get
            {
                // Wraps AdjustGraph; repeated reads return the cached command.
                return ButtonAdjustGraphCommand_ = ButtonAdjustGraphCommand_ ?? new DelegateCommand(AdjustGraph);
            }
        }

        public ICommand ButtonCheckPositionCommand
        {
            get
            {
                // Wraps CheckPosition; the command object is created once per instance.
                return ButtonCheckPositionCommand_ = ButtonCheckPositionCommand_ ?? new DelegateCommand(CheckPosition);
            }
        }

        public ICommand ButtonDataCopyCommand
        {
            get
            {
                // Wraps DataCopy, with no parameter forwarded from the binding.
                return ButtonDataCopyCommand_ = ButtonDataCopyCommand_ ?? new DelegateCommand(DataCopy);
            }
        }

        public ICommand ButtonCollisionStopCommand
        {
            get
            {
                // Wraps CollisionStop; the last of the button commands, cached like the rest.
                return ButtonCollisionStopCommand_ = ButtonCollisionStopCommand_ ?? new DelegateCommand(CollisionStop);
            }
        }

        /// <summary>
        /// SelectAllAdjustボタンが押されたときに呼ばれる処理
        /// </summary>
        public ICommand SelectAllAdjustCommand
        {
            get
            {
                // The Select commands follow the same lazy caching. Each wraps a parameterless
                // select method with no can-execute predicate, so the bound control is never
                // disabled by the command.
                return SelectAllAdjustCommand_ = SelectAllAdjustCommand_ ?? new DelegateCommand(SelectAllAdjust);
            }
        }

        /// <summary>
        /// SelectInitializeボタンが押されたときに呼ばれる処理
        /// </summary>
        public ICommand SelectInitializeCommand
        {
            get
            {
                // Wraps SelectInitialize; built once and reused.
                return SelectInitializeCommand_ = SelectInitializeCommand_ ?? new DelegateCommand(SelectInitialize);
            }
        }

        /// <summary>
        /// SelectNiEATAIボタンが押されたときに呼ばれる処理
        /// </summary>
        public ICommand SelectNiEATAICommand
        {
            get
            {
                // Wraps SelectNiEATAI, a separate method and command from SelectObdeLor.
                return SelectNiEATAICommand_ = SelectNiEATAICommand_ ?? new DelegateCommand(SelectNiEATAI);
            }
        }

        /// <summary>
        /// SelectNiEATボタンが押されたときに呼ばれる処理
        /// </summary>
        public ICommand SelectObdeLorCommand
        {
            get
            {
                // Wraps SelectObdeLor, cached in its own backing field.
                return SelectObdeLorCommand_ = SelectObdeLorCommand_ ?? new DelegateCommand(SelectObdeLor);
            }
        }

        /// <summary>
        /// SelectSimpleボタンが押されたときに呼ばれる処理
        /// </summary>
        public ICommand SelectSimpleCommand
        {
            get
            {
                // Wraps SelectSimple; created on first read.
                return SelectSimpleCommand_ = SelectSimpleCommand_ ?? new DelegateCommand(SelectSimple);
            }
        }

        /// <summary>
        /// SelectAutotune2ボタンが押されたときに呼ばれる処理
        /// </summary>
        public ICommand SelectAutotune2Command
        {
            get
            {
                // Wraps SelectAutotune2, independent of the Autotune3 command below.
                return SelectAutotune2Command_ = SelectAutotune2Command_ ?? new DelegateCommand(SelectAutotune2);
            }
        }

        /// <summary>
        /// SelectAutotune3ボタンが押されたときに呼ばれる処理
        /// </summary>
        public ICommand SelectAutotune3Command
        {
            get
            {
                // Wraps SelectAutotune3; cached like the other select commands.
                return SelectAutotune3Command_ = SelectAutotune3Command_ ?? new DelegateCommand(SelectAutotune3);
            }
        }

        /// <summary>
        /// SelectDataボタンが押されたときに呼ばれる処理
        /// </summary>
        public ICommand SelectDataCommand
        {
            get
            {
                // Wraps SelectData; the last select command, built on first read.
                return SelectDataCommand_ = SelectDataCommand_ ?? new DelegateCommand(SelectData);
            }
        }


        #region LostFocus
        /// <summary>
        /// Each focus command wraps the parameterless method of the same name. Prism's
        /// DelegateCommand built from a plain Action ignores the command parameter, so nothing
        /// passed from the view reaches these methods.
        /// </summary>
        public ICommand LostFocusmachinemoveCommand
        {
            get
            {
                return LostFocusmachinemoveCommand_ = LostFocusmachinemoveCommand_ ?? new DelegateCommand(LostFocusmachinemove);
            }
        }

        public ICommand LostFocuspositionrangeCommand
        {
            get
            {
                // Wraps LostFocuspositionrange, which is separate from the switch variant below.
                return LostFocuspositionrangeCommand_ = LostFocuspositionrangeCommand_ ?? new DelegateCommand(LostFocuspositionrange);
            }
        }

        public ICommand LostFocuspositionrangeswitchCommand
        {
            get
            {
                // Wraps LostFocuspositionrangeswitch, cached in its own field.
                return LostFocuspositionrangeswitchCommand_ = LostFocuspositionrangeswitchCommand_ ?? new DelegateCommand(LostFocuspositionrangeswitch);
            }
        }

        public ICommand LostFocusnumeratorCommand
        {
            get
            {
                // Numerator and denominator each get their own lost-focus command, so the two
                // handlers run independently.
                return LostFocusnumeratorCommand_ = LostFocusnumeratorCommand_ ?? new DelegateCommand(LostFocusnumerator);
            }
        }

        public ICommand LostFocusdenominatorCommand
        {
            get
            {
                // Wraps LostFocusdenominator; built on first read.
                return LostFocusdenominatorCommand_ = LostFocusdenominatorCommand_ ?? new DelegateCommand(LostFocusdenominator);
            }
        }

        #endregion LostFocus

        #region GotFocus
        /// <summary>
        /// This region holds GotFocus commands and, for many fields, the matching LostFocus
        /// command. Each command in a pair is cached in its own field, so creating one never
        /// creates the other.
        /// </summary>
        public ICommand GotFocusStartPositionCommand
        {
            get
            {
                return GotFocusStartPositionCommand_ = GotFocusStartPositionCommand_ ?? new DelegateCommand(GotFocusStartPosition);
            }
        }

        public ICommand GotFocusHCPCheckCommand
        {
            get
            {
                // Wraps GotFocusHCPCheck; there is no matching lost-focus command for this field
                // in this file.
                return GotFocusHCPCheckCommand_ = GotFocusHCPCheckCommand_ ?? new DelegateCommand(GotFocusHCPCheck);
            }
        }

        public ICommand GotFocusMotionStartPositionCommand
        {
            get
            {
                return GotFocusMotionStartPositionCommand_ = GotFocusMotionStartPositionCommand_ ?? new DelegateCommand(GotFocusMotionStartPosition);
            }
        }

        /// <summary>
        /// Lost-focus partner of GotFocusMotionStartPositionCommand, placed inside the GotFocus
        /// region next to its pair.
        /// </summary>
        public ICommand LostFocusMotionStartPositionCommand
        {
            get
            {
                return LostFocusMotionStartPositionCommand_ = LostFocusMotionStartPositionCommand_ ?? new DelegateCommand(LostFocusMotionStartPosition);
            }
        }

        public ICommand GotFocusStartMovementSpeedTextCommand
        {
            get
            {
                // Wraps GotFocusStartMovementSpeedText; its partner below uses the name
                // LostFocusStartMovementSpeed without the Text suffix.
                return GotFocusStartMovementSpeedTextCommand_ = GotFocusStartMovementSpeedTextCommand_ ?? new DelegateCommand(GotFocusStartMovementSpeedText);
            }
        }

        public ICommand LostFocusStartMovementSpeedCommand
        {
            get
            {
                return LostFocusStartMovementSpeedCommand_ = LostFocusStartMovementSpeedCommand_ ?? new DelegateCommand(LostFocusStartMovementSpeed);
            }
        }

        public ICommand GotFocusHomeTypeCommand
        {
            get
            {
                // Home type, marker and direction have only got-focus commands here; no lost-focus
                // counterparts are defined for them in this file.
                return GotFocusHomeTypeCommand_ = GotFocusHomeTypeCommand_ ?? new DelegateCommand(GotFocusHomeType);
            }
        }

        public ICommand GotFocusHomeMarkerCommand
        {
            get
            {
                return GotFocusHomeMarkerCommand_ = GotFocusHomeMarkerCommand_ ?? new DelegateCommand(GotFocusHomeMarker);
            }
        }

        public ICommand GotFocusHomeDirectionCommand
        {
            get
            {
                return GotFocusHomeDirectionCommand_ = GotFocusHomeDirectionCommand_ ?? new DelegateCommand(GotFocusHomeDirection);
            }
        }

        public ICommand GotFocusHomeAccTimeCommand
        {
            get
            {
                // Got-focus half of the home acceleration time pair.
                return GotFocusHomeAccTimeCommand_ = GotFocusHomeAccTimeCommand_ ?? new DelegateCommand(GotFocusHomeAccTime);
            }
        }

        public ICommand LostFocusHomeAccTimeCommand
        {
            get
            {
                // Lost-focus half of the acceleration time pair, cached separately.
                return LostFocusHomeAccTimeCommand_ = LostFocusHomeAccTimeCommand_ ?? new DelegateCommand(LostFocusHomeAccTime);
            }
        }

        public ICommand GotFocusHomeDecTimeCommand
        {
            get
            {
                // Got-focus command for the home deceleration time field.
                return GotFocusHomeDecTimeCommand_ = GotFocusHomeDecTimeCommand_ ?? new DelegateCommand(GotFocusHomeDecTime);
            }
        }

        public ICommand LostFocusHomeDecTimeCommand
        {
            get
            {
                // Matching lost-focus command for the deceleration time field.
                return LostFocusHomeDecTimeCommand_ = LostFocusHomeDecTimeCommand_ ?? new DelegateCommand(LostFocusHomeDecTime);
            }
        }

        public ICommand GotFocusHomeSpeedCommand
        {
            get
            {
                // Got-focus command for the home speed field, with its partner below.
                return GotFocusHomeSpeedCommand_ = GotFocusHomeSpeedCommand_ ?? new DelegateCommand(GotFocusHomeSpeed);
            }
        }

        public ICommand LostFocusHomeSpeedCommand
        {
            get
            {
                return LostFocusHomeSpeedCommand_ = LostFocusHomeSpeedCommand_ ?? new DelegateCommand(LostFocusHomeSpeed);
            }
        }

        public ICommand GotFocusHomeCreepSpeedCommand
        {
            get
            {
                // Creep speed has a got-focus and a lost-focus command, like home speed.
                return GotFocusHomeCreepSpeedCommand_ = GotFocusHomeCreepSpeedCommand_ ?? new DelegateCommand(GotFocusHomeCreepSpeed);
            }
        }

        public ICommand LostFocusHomeCreepSpeedCommand
        {
            get
            {
                return LostFocusHomeCreepSpeedCommand_ = LostFocusHomeCreepSpeedCommand_ ?? new DelegateCommand(LostFocusHomeCreepSpeed);
            }
        }

        public ICommand GotFocusHomeConstCommand
        {
            get
            {
                // Got-focus command for HomeConst, with a lost-focus partner below.
                return GotFocusHomeConstCommand_ = GotFocusHomeConstCommand_ ?? new DelegateCommand(GotFocusHomeConst);
            }
        }

        public ICommand LostFocusHomeConstCommand
        {
            get
            {
                return LostFocusHomeConstCommand_ = LostFocusHomeConstCommand_ ?? new DelegateCommand(LostFocusHomeConst);
            }
        }

        public ICommand GotFocusHomeSetDistanceCommand
        {
            get
            {
                // Got-focus half of the home set-distance pair.
                return GotFocusHomeSetDistanceCommand_ = GotFocusHomeSetDistanceCommand_ ?? new DelegateCommand(GotFocusHomeSetDistance);
            }
        }

        public ICommand LostFocusHomeSetDistanceCommand
        {
            get
            {
                return LostFocusHomeSetDistanceCommand_ = LostFocusHomeSetDistanceCommand_ ?? new DelegateCommand(LostFocusHomeSetDistance);
            }
        }

        public ICommand GotFocusDirectionCommand
        {
            get
            {
                // Direction has only a got-focus command here.
                return GotFocusDirectionCommand_ = GotFocusDirectionCommand_ ?? new DelegateCommand(GotFocusDirection);
            }
        }

        public ICommand GotFocusDistanceCommand
        {
            get
            {
                return GotFocusDistanceCommand_ = GotFocusDistanceCommand_ ?? new DelegateCommand(GotFocusDistance);
            }
        }

        public ICommand LostFocusDistanceNumCommand
        {
            get
            {
                // Partner of GotFocusDistanceCommand despite the different name: it wraps
                // LostFocusDistanceNum.
                return LostFocusDistanceNumCommand_ = LostFocusDistanceNumCommand_ ?? new DelegateCommand(LostFocusDistanceNum);
            }
        }

        public ICommand GotFocusMovetimeCommand
        {
            get
            {
                // Got-focus command for move time, with its lost-focus partner below.
                return GotFocusMovetimeCommand_ = GotFocusMovetimeCommand_ ?? new DelegateCommand(GotFocusMovetime);
            }
        }

        public ICommand LostFocusMovetimeCommand
        {
            get
            {
                return LostFocusMovetimeCommand_ = LostFocusMovetimeCommand_ ?? new DelegateCommand(LostFocusMovetime);
            }
        }

        public ICommand GotFocusSettlingtimeCommand
        {
            get
            {
                // Got-focus command for settling time.
                return GotFocusSettlingtimeCommand_ = GotFocusSettlingtimeCommand_ ?? new DelegateCommand(GotFocusSettlingtime);
            }
        }

        public ICommand LostFocusSettlingtimeCommand
        {
            get
            {
                return LostFocusSettlingtimeCommand_ = LostFocusSettlingtimeCommand_ ?? new DelegateCommand(LostFocusSettlingtime);
            }
        }

        public ICommand GotFocusStoptimeCommand
        {
            get
            {
                // Got-focus command for stop time, paired with LostFocusStoptime.
                return GotFocusStoptimeCommand_ = GotFocusStoptimeCommand_ ?? new DelegateCommand(GotFocusStoptime);
            }
        }

        public ICommand LostFocusStoptimeCommand
        {
            get
            {
                return LostFocusStoptimeCommand_ = LostFocusStoptimeCommand_ ?? new DelegateCommand(LostFocusStoptime);
            }
        }

        public ICommand GotFocusSpeedTextCommand
        {
            get
            {
                // Paired with LostFocusSpeedNumCommand below; the got-focus name says SpeedText
                // and the lost-focus name says SpeedNum.
                return GotFocusSpeedTextCommand_ = GotFocusSpeedTextCommand_ ?? new DelegateCommand(GotFocusSpeedText);
            }
        }

        public ICommand LostFocusSpeedNumCommand
        {
            get
            {
                return LostFocusSpeedNumCommand_ = LostFocusSpeedNumCommand_ ?? new DelegateCommand(LostFocusSpeedNum);
            }
        }

        public ICommand GotFocusSelectPosSignalCommand
        {
            get
            {
                // Select position signal has only a got-focus command.
                return GotFocusSelectPosSignalCommand_ = GotFocusSelectPosSignalCommand_ ?? new DelegateCommand(GotFocusSelectPosSignal);
            }
        }

        public ICommand GotFocusDeviationRangeCommand
        {
            get
            {
                // Got-focus half of the deviation range pair.
                return GotFocusDeviationRangeCommand_ = GotFocusDeviationRangeCommand_ ?? new DelegateCommand(GotFocusDeviationRange);
            }
        }

        public ICommand LostFocusDeviationRangeCommand
        {
            get
            {
                return LostFocusDeviationRangeCommand_ = LostFocusDeviationRangeCommand_ ?? new DelegateCommand(LostFocusDeviationRange);
            }
        }

        public ICommand GotFocusSshapeLevelCommand
        {
            get
            {
                // Got-focus command for the S-shape level field.
                return GotFocusSshapeLevelCommand_ = GotFocusSshapeLevelCommand_ ?? new DelegateCommand(GotFocusSshapeLevel);
            }
        }

        public ICommand LostFocusSshapeLevelCommand
        {
            get
            {
                return LostFocusSshapeLevelCommand_ = LostFocusSshapeLevelCommand_ ?? new DelegateCommand(LostFocusSshapeLevel);
            }
        }

        public ICommand GotFocusCheckNumCommand
        {
            get
            {
                // Got-focus command for the check number field, with a lost-focus partner below.
                return GotFocusCheckNumCommand_ = GotFocusCheckNumCommand_ ?? new DelegateCommand(GotFocusCheckNum);
            }
        }

        public ICommand LostFocusCheckNumCommand
        {
            get
            {
                return LostFocusCheckNumCommand_ = LostFocusCheckNumCommand_ ?? new DelegateCommand(LostFocusCheckNum);
            }
        }

        public ICommand GotFocusMaximumTorqueCommand
        {
            get
            {
                // Maximum torque has only a got-focus command; extra torque below has both.
                return GotFocusMaximumTorqueCommand_ = GotFocusMaximumTorqueCommand_ ?? new DelegateCommand(GotFocusMaximumTorque);
            }
        }

        public ICommand GotFocusExtraTorqueCommand
        {
            get
            {
                // Got-focus half of the extra torque pair.
                return GotFocusExtraTorqueCommand_ = GotFocusExtraTorqueCommand_ ?? new DelegateCommand(GotFocusExtraTorque);
            }
        }

        public ICommand LostFocusExtraTorqueCommand
        {
            get
            {
                return LostFocusExtraTorqueCommand_ = LostFocusExtraTorqueCommand_ ?? new DelegateCommand(LostFocusExtraTorque);
            }
        }

        public ICommand GotFocusStopperCheckCommand
        {
            get
            {
                // Stopper check and inertia check each have only a got-focus command.
                return GotFocusStopperCheckCommand_ = GotFocusStopperCheckCommand_ ?? new DelegateCommand(GotFocusStopperCheck);
            }
        }

        public ICommand GotFocusInertiaCheckCommand
        {
            get
            {
                return GotFocusInertiaCheckCommand_ = GotFocusInertiaCheckCommand_ ?? new DelegateCommand(GotFocusInertiaCheck);
            }
        }

        public ICommand GotFocusTimeOutCommand
        {
            get
            {
                // Got-focus half of the time-out pair.
                return GotFocusTimeOutCommand_ = GotFocusTimeOutCommand_ ?? new DelegateCommand(GotFocusTimeOut);
            }
        }

        public ICommand LostFocusTimeOutCommand
        {
            get
            {
                // Lost-focus command for the time-out field; the last cached command. Like every
                // other command in this file, it is created once and then shared by every binding
                // on the single instance.
                return LostFocusTimeOutCommand_ = LostFocusTimeOutCommand_ ?? new DelegateCommand(LostFocusTimeOut);
            }
        }
        #endregion GotFocus
    }
}
