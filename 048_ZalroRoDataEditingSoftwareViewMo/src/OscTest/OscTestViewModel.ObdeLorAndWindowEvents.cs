/*
 * Builds the objects written out with a positioning test measurement, validates the test input
 * boxes, and handles the window's lifecycle and measurement events. OnInitialize loads the
 * oscilloscope settings file and sets up the measurement condition, the graph, the draw timer and
 * the status provider. When the shared ObdeLorData instance is in any step other than Wait, it
 * also copies the test inputs from that instance. SwitchMeasuringStatus resets data and starts a
 * measurement, or ends a running one through commonend; a failed start and an error reported by
 * the measuring task both mark ObdeLorData and end in UsbErrorEnd or a deceleration stop. While
 * measuring, OnDataRecieved and OnIODataRecieved convert samples into graph data, and the trigger
 * settings decide when the task is told to stop. Only one parameter setting window exists at a
 * time: settingVM_ stays set from OpenOscilloSetting until OnSettingEnd clears it, and while it is
 * set a non-forced close is refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Mvvm.Interactivity;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Application.DeviceControls;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OscTest;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using Device = ZalroRo.Service.IOData.Device;
using MeasurementCondition = ZalroRo.DataEditingSoftware.WindowSettings.OscTest.MeasurementCondition;
using ZalroRo.Service.IOData.OscTest;
using ZalroRo.Service.Status;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Oscilloscope;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using ZalroRo.Application.Merge;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public partial class OscTestViewModel : ViewModelBase
    {
        /// <summary>
        /// DrawingOrderのリストを作る
        /// </summary>
        /// <returns></returns>
        private List<DrawingOrder> CreateOutputDrawingOrder()
        {
            List<DrawingOrder> order = new List<DrawingOrder>();
            //描画順の情報を取得する
            ObservableCollection<OrderViewItem> drawingOrderList = GraphSetting.DrawingOrderList;
            // One entry per row of the graph setting's drawing order, numbered by position from 0,
            // so the output keeps the order shown on screen; an empty drawing order gives an empty
            // list.
            for (int i = 0; i < drawingOrderList.Count; i++)
            {
                DrawingOrder item = new DrawingOrder();
                item.No = i;
                item.Caption = drawingOrderList[i].Caption;
                order.Add(item);
            }

            return order;
        }

        /// <summary>
        /// Deviceを作る
        /// </summary>
        /// <returns></returns>
        private Device CreateOutputDevice()
        {
            // Every string field is read by key from the GlobalVariableSet singleton, except
            // MotorNo, which comes from GetMotorNo because that value can be replaced by a fixed
            // number.
            GlobalVariableSet globalVariables = GlobalVariableSet.Instance;
            Device output = new Device()
            {
                DriverSeriesKey = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey),
                DriverSubSeriesKey = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSubSeriesKey),
                DriverClassificationKey
                    = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.DriverClassificationKey),
                Version = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.Version),
                Capacity = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.Capacity),
                InputPowerCaption = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.InputPowerCaption),
                MainPowerTypeKey = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.MainPowerTypeKey),
                MotorNo = GetMotorNo(),
                MotorClassificationKey = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey),
                SjNo = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.SjNo),
                MotorType = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.MotorType)
            };

            // Encoder, scale, speed and magnetic pole values come from numbered parameters in the
            // parameter set and are assigned after the initializer, one parameter key per
            // property.
            GlobalVariableSet.ParameterValues parameters = globalVariables.ParameterValuesInstance;
            output.EncoderNo = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P001);
            output.EncoderResolution = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P061);
            output.EncoderInputDirection = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P066);
            output.ScaleResolution = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P062);
            output.ScalePitch = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P063);
            output.PulsePerScalePitch = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P064);
            output.ScaleSetRadius = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P065);
            output.MaxSpeed = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P013);
            output.MagneticPoleSensor = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P002);
            output.MagneticPoleSensorOffset = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P069);

            return output;
        }
        /// <summary>
        /// Returns the stored motor number, except when the RotationType global is exactly the
        /// string "1"; in that case the fixed value "19999" is returned. Any other RotationType
        /// value keeps the stored number.
        /// </summary>
        private string GetMotorNo()
        {
            GlobalVariableSet globalVariables = GlobalVariableSet.Instance;
            String motorNo = globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.MotorNo);
            if ("1" == globalVariables.GetStringValue(GlobalVariableSet.GlobalKeys.RotationType))
            {
                motorNo = "19999";
            }

            return motorNo;
        }

        /// <summary>
        /// DeviceValueToCsvValueのリストを作る
        /// </summary>
        /// <returns></returns>
        private List<DeviceValueToCsvValue> CreateConverterList()
        {
            // One converter per channel, taken in ChannelList order, each wrapping that channel's
            // ActualMeasuringTarget.ToCsvValue, so converter i belongs to channel i.
            List<DeviceValueToCsvValue> converterList = new List<DeviceValueToCsvValue>();
            foreach (ChannelSettingViewModel channel in ChannelList)
            {
                converterList.Add(new DeviceValueToCsvValue(channel.ActualMeasuringTarget.ToCsvValue));
            }

            return converterList;
        }

        /// <summary>
        /// テストでCSV出力するときに、カーソルで選択した区間のみに絞って出力するために使用する
        /// </summary>
        /// <param name="measurementDataList"></param>
        /// <returns></returns>
        private List<MeasurementData> TrimMeasurementDataListByCursors(List<MeasurementData> measurementDataList)
        {
            // These starting values do not bound the result: CalcCursorIndexRange sets both min
            // and max through out parameters.
            int min = 0;
            int max = measurementDataList.Count - 1;
            CursorVM.CalcCursorIndexRange(out min, out max);
            // Both cursor indices are inclusive, so the count covers both ends; for example, min
            // 10 and max 19 give 10 items starting at index 10. GetRange throws if that range runs
            // past the end of the list.
            int range = max - min + 1;
            return measurementDataList.GetRange(min, range);
        }

        /// <summary>
        /// オシロ方式の時、測定開始時間を計算する
        /// </summary>
        /// <param name="outputDataSize"></param>
        /// <returns></returns>
        private double CalculateStartTime(int outputDataSize)
        {
            // The per-sample interval is DataResolution divided by 1000; for example, a resolution
            // of 500 gives 0.5 per sample.
            double interval = (double)Measurement.DataResolution.Value / 1000;

            // After at least one trigger, CalculateStartTimeForTrigger computes the start time.
            // Otherwise the newest sample is placed at time zero and earlier samples at negative
            // times.
            if (0 < triggerCount_)
            {
                return CalculateStartTimeForTrigger(outputDataSize, interval);
            }

            // Without a trigger, the first of n received samples lies n - 1 intervals before zero;
            // for example, 100 samples at 0.5 give a start time of -49.5.
            return -(recievedDataSize_ - 1) * interval;
        }

        /// <summary>
        /// パラメータ設定画面を開くコマンド
        /// </summary>
        /// <returns></returns>
        public ICommand OpenOscilloSettingCommand
        {
            get
            {
                // The command is created on first access, and later reads return the same
                // instance.
                if (onOpenOscilloSettingCommand_ == null)
                {
                    onOpenOscilloSettingCommand_ = new DelegateCommand(OpenOscilloSetting);
                }
                return onOpenOscilloSettingCommand_;
            }
        }
        void OpenOscilloSetting()
        {
            // While a parameter setting window is already open, it is brought forward and no
            // second one is created.
            if (settingVM_ != null)
            {
                settingVM_.Activate();
                return;
            }

            OpenNewWindowNotification notification = new OpenNewWindowNotification();
            settingVM_ = new OscilloscopeSettingViewModel();
            // The new setting view model gets the graph and file state and subscribes
            // OnSettingEnd, which later unsubscribes and clears settingVM_ so the window can be
            // opened again.
            settingVM_.ExistsGraph = existsGraph_;
            settingVM_.IsFileOpen = IsFileOpen;
            settingVM_.SettingEnd += OnSettingEnd;
            // The unit provider is refreshed before Initialize, so the dialog starts from
            // condition_ in the current units.
            condition_.UnitProvider = ProvideCommonUnit();
            settingVM_.Initialize(condition_);
            notification.DataContext = settingVM_;
            openOscSettingRequest_.Raise(notification);
            // IsSetting is raised here after settingVM_ is assigned, and again in OnSettingEnd
            // after it is cleared.
            base.RaisePropertyChanged(() => IsSetting);
        }



        /// <summary>
        /// 表示設定画面を開くコマンド
        /// </summary>
        /// <returns></returns>
        public ICommand OpenGraphSettingCommand
        {
            get
            {
                // Created lazily on first access, like the other commands here.
                if (onOpenGraphSettingCommand_ == null)
                {
                    onOpenGraphSettingCommand_ = new DelegateCommand(OpenGraphSetting);
                }
                return onOpenGraphSettingCommand_;
            }
        }
        void OpenGraphSetting()
        {
            OpenNewWindowNotification notification = new OpenNewWindowNotification();
            // The graph setting window receives the GraphSetting instance itself as its data
            // context, and no end handler is attached to it here.
            notification.DataContext = GraphSetting;
            openGraphSettingRequest_.Raise(notification);
        }

        /// <summary>
        /// 測定を開始・停止するコマンド
        /// </summary>
        /// <returns></returns>
        public ICommand SwitchMeasuringStatusCommand
        {
            get
            {
                if (onSwitchMeasuringStatusCommand_ == null)
                {
                    onSwitchMeasuringStatusCommand_ = new DelegateCommand(SwitchMeasuringStatus);
                }
                return onSwitchMeasuringStatusCommand_;
            }
        }

        public void SwitchMeasuringStatus()
        {
            // When not measuring, the data is reset and a measurement is started; when measuring,
            // the measurement is ended through commonend.
            if (!IsMeasuring)
            {
                DataReset();
                // Any exception from StartMeasuring is handled as a USB failure and is not
                // rethrown. ObdeLorData gets its usbError flag, its step moves to Usberrorreturn
                // unless it is in Wait, and UsbErrorEnd runs.
                try
                {
                    StartMeasuring();
                }
                catch
                {
                    ObdeLorData nieatdata = ObdeLorData.Instance;
                    if (nieatdata != null)
                    {
                        nieatdata.usbError = true;
                    }

                    if (nieatdata != null && nieatdata.NiEATstep != ObdeLorData.step.Wait)
                    {
                        nieatdata.NiEATstep = ObdeLorData.step.Usberrorreturn;
                    }
                    UsbErrorEnd();
                }
                // StartunitProvider is captured after the start attempt whether or not the start
                // succeeded.
                StartunitProvider = ProvideCommonUnit();
            }
            else
            {
                commonend();
            }
        }

        #region ObdeLor

        /// <summary>
        /// テスト方向テキストボックスあらかじめ登録しておくテキスト
        /// </summary>
        public string[] operationDirectionText
        {
            get;
            set;
        }

        /// <summary>
        /// テスト方向テキストボックスのインデックス番号を参照、設定
        /// </summary>
        public int DirectionIndex
        {
            get
            {
                return DirectionIndex_;
            }
            set
            {
                DirectionIndex_ = value;
                base.RaisePropertyChanged(() => DirectionIndex);
            }
        }

        /// <summary>
        /// テスト移動量テキストボックスの値を参照、設定
        /// </summary>
        public string distanceTextBox
        {
            get
            {
                return distanceTextBox_;
            }
            set
            {
                double txt;
                // Text that is not a number restores the last accepted value and raises the
                // change, so the box shows that value again.
                if (double.TryParse(value, out txt) == false)
                {
                    distanceTextBox_ = predistanceText;
                    base.RaisePropertyChanged(() => distanceTextBox);
                    return;
                }

                // ReceiveDeviceCommandSettingUnit runs before CommandUnit is read. The number of
                // decimals is |log10(CommandUnit)|; for example, a unit of 0.001 gives format
                // "f3", so 1.5 becomes "1.500".
                ReceiveDeviceCommandSettingUnit();
                PositioningTestOperationDataSet item = Data as PositioningTestOperationDataSet;
                string form = "f" + (Math.Abs(Math.Log10(item.CommandUnit)));
                value = txt.ToString(form);
                string checkstr = "0";
                // Removing the decimal point turns the formatted value into a count of command
                // units; for example, "1.500" becomes "1500". A negative value also parses and is
                // then rejected by the "less than one" check.
                checkstr = value.Replace(".", "");
                int test = 0;

                // The input is rejected when the digits do not fit in an int, are below one
                // command unit, or are below PermitAdjust units. A rejection shows the previously
                // accepted value, reformatted in the current format.
                if (int.TryParse(checkstr, out test) == false)
                {
                    distanceTextBox_ = double.Parse(predistanceText).ToString(form);
                }
                else if (test < 1)
                {
                    distanceTextBox_ = double.Parse(predistanceText).ToString(form);
                }
                else if (test < PermitAdjust)
                {
                    distanceTextBox_ = double.Parse(predistanceText).ToString(form);
                }
                else
                {
                    // Only an accepted value updates predistanceText, which is the fallback for
                    // later invalid input.
                    predistanceText = value;
                    distanceTextBox_ = value;
                }

                base.RaisePropertyChanged(() => distanceTextBox);
            }
        }

        /// <summary>
        /// テスト速度テキストボックスの値を参照、設定
        /// </summary>
        public string speedTextBox
        {
            get
            {
                return speedTextBox_;
            }
            set
            {
                double txt;
                if (double.TryParse(value, out txt) == false)
                {
                    speedTextBox_ = prespeedText;
                    base.RaisePropertyChanged(() => speedTextBox);
                    return;
                }

                // Uses the same unit-based formatting as the distance box, via
                // ReceiveDeviceCommandSettingUnit and CommandUnit.
                ReceiveDeviceCommandSettingUnit();
                PositioningTestOperationDataSet item = Data as PositioningTestOperationDataSet;
                string form = "f" + (Math.Abs(Math.Log10(item.CommandUnit)));
                value = txt.ToString(form);
                string checkstr = "0";
                checkstr = value.Replace(".", "");
                int test = 0;

                // The same checks as for distance, but without the PermitAdjust minimum. A
                // rejection restores prespeedText exactly as it was stored, without reformatting
                // it.
                if (int.TryParse(checkstr, out test) == false)
                {
                    speedTextBox_ = prespeedText;
                }
                else if (test < 1)
                {
                    speedTextBox_ = prespeedText;
                }
                else
                {
                    prespeedText = value;
                    speedTextBox_ = value;
                }

                base.RaisePropertyChanged(() => speedTextBox);
            }
        }

        /// <summary>
        /// 振幅時間テキストボックスの値を参照、設定
        /// </summary>
        public string movetimeTextBox
        {
            get
            {
                return movetimeTextBox_;
            }
            set
            {
                double txt;
                if (double.TryParse(value, out txt) == false)
                {
                    movetimeTextBox_ = premovetimeText;
                    base.RaisePropertyChanged(() => movetimeTextBox);
                    return;
                }

                // The entry is converted to whole thousandths by truncation; for example, 1.2345
                // becomes 1234, which is stored and shown as "1.234".
                txt *= 1000;
                int test = (int)txt;
                // Zero is rejected; accepted values run from 1 through maxTime thousandths
                // inclusive, and anything else restores premovetimeText.
                if (test < 1 || test > maxTime)
                {
                    movetimeTextBox_ = premovetimeText;
                }
                else
                {
                    txt = test / 1000.0;
                    value = txt.ToString("F3");
                    premovetimeText = value;
                    movetimeTextBox_ = value;
                }

                base.RaisePropertyChanged(() => movetimeTextBox);
            }
        }

        /// <summary>
        /// 整定時間テキストボックスの値を参照、設定
        /// </summary>
        public string settlingtimeTextBox
        {
            get
            {
                return settlingtimeTextBox_;
            }
            set
            {
                double txt;
                if (double.TryParse(value, out txt) == false)
                {
                    settlingtimeTextBox_ = presettlingtimeText;
                    base.RaisePropertyChanged(() => settlingtimeTextBox);
                    return;
                }

                // Truncated to whole thousandths in the same way as the move time.
                txt *= 1000;
                int test = (int)txt;
                // Unlike move time and stop time, zero is accepted here, so the range is 0 through
                // maxTime thousandths.
                if (test < 0 || test > maxTime)
                {
                    settlingtimeTextBox_ = presettlingtimeText;
                }
                else
                {
                    txt = test / 1000.0;
                    value = txt.ToString("F3");
                    presettlingtimeText = value;
                    settlingtimeTextBox_ = value;
                }

                base.RaisePropertyChanged(() => settlingtimeTextBox);
            }
        }

        /// <summary>
        /// ストップ時間テキストボックスの値を参照、設定
        /// </summary>
        public string stoptimeTextBox
        {
            get
            {
                return stoptimeTextBox_;
            }
            set
            {
                double txt;
                if (double.TryParse(value, out txt) == false)
                {
                    stoptimeTextBox_ = prestoptimeText;
                    base.RaisePropertyChanged(() => stoptimeTextBox);
                    return;
                }

                // Same rule as the move time: truncated to thousandths, with 1 through maxTime
                // accepted and shown with three decimals.
                txt *= 1000;
                int test = (int)txt;
                if (test < 1 || test > maxTime)
                {
                    stoptimeTextBox_ = prestoptimeText;
                }
                else
                {
                    txt = test / 1000.0;
                    value = txt.ToString("F3");
                    prestoptimeText = value;
                    stoptimeTextBox_ = value;
                }

                base.RaisePropertyChanged(() => stoptimeTextBox);
            }
        }

        /// <summary>
        /// 移動量ユニットテキストブロックの文字列を参照、設定
        /// </summary>
        public string distanceUnitTextBlock
        {
            get
            {
                return distanceUnitTextBlock_;
            }
            set
            {
                distanceUnitTextBlock_ = value;
                base.RaisePropertyChanged(() => distanceUnitTextBlock);
            }
        }

        /// <summary>
        /// 速度ユニットテキストブロックの文字列を参照、設定
        /// </summary>
        public string speedUnitTextBlock
        {
            get
            {
                return speedUnitTextBlock_;
            }
            set
            {
                speedUnitTextBlock_ = value;
                base.RaisePropertyChanged(() => speedUnitTextBlock);
            }
        }

        /// <summary>
        /// ログ文字列を参照、設定
        /// </summary>
        public string OscTestlog
        {
            get
            {
                return OscTestlog_;
            }
            set
            {
                // Assigning an empty string clears the log. Any other value is appended followed
                // by CRLF, so the getter returns the accumulated text, not the last value
                // assigned; a null value appends an empty line.
                if (value == "")
                {
                    OscTestlog_ = "";
                }
                else
                {
                    OscTestlog_ = OscTestlog_ + value + "\r\n";
                }
                
                base.RaisePropertyChanged(() => OscTestlog);
            }
        }

        /// <summary>
        /// 速度波形測定値、関数回転子慣性モーメント推定、位置補償機能調整のオートセーブチェックボックスのチェック状態を参照、設定
        /// </summary>
        public bool Shortadjust
        {
            get
            {
                return Shortadjust_;
            }
            set
            {
                Shortadjust_ = value;
                base.RaisePropertyChanged(() => Shortadjust);
            }
        }
        /// <summary>
        /// 回転子慣性モーメント推定チェックボックスのチェック状態を参照、設定
        /// </summary>
        public bool InertiaIdentify
        {
            get
            {
                return InertiaIdentify_;
            }
            set
            {
                InertiaIdentify_ = value;
                base.RaisePropertyChanged(() => InertiaIdentify);
            }
        }

        /// <summary>
        /// 調整開始ボタンのEnableを参照、設定
        /// </summary>
        public bool SettinEnable
        {
            get
            {
                return SettinEnable_;
            }
            set
            {
                SettinEnable_ = value;
                base.RaisePropertyChanged(() => SettinEnable);
            }
        }

        /// <summary>
        /// 調整開始ボタンのEnableを参照、設定
        /// </summary>
        public bool beginningEnable
        {
            get
            {
                return beginningEnable_;
            }
            set
            {
                beginningEnable_ = value;
                base.RaisePropertyChanged(() => beginningEnable);
            }
        }

        /// <summary>
        /// スターと・ストップボタンのVisibilityを参照、設定
        /// </summary>
        public bool beginningAndStopVisibile
        {
            get
            {
                return beginningAndStopVisibile_;
            }
            set
            {
                beginningAndStopVisibile_ = value;
                base.RaisePropertyChanged(() => beginningAndStopVisibile);
            }
        }

        /// <summary>
        /// ストッパチェックボックスのチェック状態を参照、設定
        /// </summary>
        public bool StopperCheck
        {
            get
            {
                return StopperCheck_;
            }
            set
            {
                StopperCheck_ = value;
                base.RaisePropertyChanged(() => StopperCheck);
            }
        }
        /// <summary>
        /// オートセーブチェックボックスのチェック状態を参照、設定
        /// </summary>
        public bool OscAutoSave
        {
            get
            {
                return OscAutoSave_;
            }
            set
            {
                OscAutoSave_ = value;
                base.RaisePropertyChanged(() => OscAutoSave);
            }
        }
        #endregion

        private string windowTitle_ = TITLE;
        private string conditionToolTip_ = string.Empty;
        private MeasurementConditionViewItem condition_ = new MeasurementConditionViewItem();
        /// <summary>
        /// The four legend view models are created in OnInitialize.
        /// </summary>
        private GraphLegendViewModel[] graphLegends_ = new GraphLegendViewModel[4];
        private bool isSaved_ = true;
        private double[] scrollValueList_ = new double[5];
        /// <summary>
        /// Each test input box has a current value and a pre... copy holding the last accepted
        /// text, which is restored on rejected input; both start at the same default.
        /// </summary>
        private string distanceTextBox_ = "1.0";
        private string predistanceText = "1.0";
        private string speedTextBox_ = "1.0";
        private string prespeedText = "1.0";
        private string movetimeTextBox_ = "1.0";
        private string premovetimeText = "1.0";
        private string settlingtimeTextBox_ = "0.01";
        private string presettlingtimeText = "0.01";
        private string stoptimeTextBox_ = "1.0";
        private string prestoptimeText = "1.0";
        private string distanceUnitTextBlock_ = "";
        private string speedUnitTextBlock_ = "";
        private string OscTestlog_ = "";
        private bool InertiaIdentify_ = true;
        private bool SettinEnable_ = true;
        private bool beginningEnable_ = true;
        private bool beginningAndStopVisibile_ = true;
        /// <summary>
        /// These language strings are read once when the instance is created.
        /// </summary>
        private readonly string GENERAL_RANGE = LanguageXmlSettings.getValue("testOperationGeneralRangeFormat");
        /// <summary>
        /// Stored as a fraction; OnInitialize replaces it with ObdeLorData's S level divided by
        /// 100, so "5" gives 0.05, the same as the default.
        /// </summary>
        private double SPercentage = 0.05;
        private double atimeadj = 1.0;
        private int pastCount = int.MaxValue;
        private double Lvjudge = double.MaxValue;
        private List<int> NotchEnable = new List<int>();
        public double FrequencyRes = 20.0;
        private readonly string ALARM_TOOLTIP = LanguageXmlSettings.getValue("mainToolBarAlarmTooltip");
        private readonly string WARNING_TOOLTIP = LanguageXmlSettings.getValue("mainToolBarWarningTooltip");

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isFileOpen"></param>
        private OscTestViewModel(bool isFileOpen = false)
        {
            // The constructor is private, so instances are only created inside this class.
            IOChName = new string[8];
            isFileOpen_ = isFileOpen;
            GraphVM = new GraphViewModel();
            usb = Usb.GetUsbObjet();
            // The data set is a PositioningTestOperationDataSet, the type the input box setters
            // cast Data to when they read CommandUnit.
            data_ = CreateDataSetInstance();
            string directionCandidate = LanguageXmlSettings.getValue("testOperationDirectionCandidate");
            // The direction choices come from one language string split on '|', giving one entry
            // per choice.
            operationDirectionText = directionCandidate.Split(new char[] { '|' });
        }

        /// <summary>
        /// データセットのインスタンスを作る
        /// </summary>
        /// <returns></returns>
        private ZalroRo.Common.Data.DataSet CreateDataSetInstance()
        {
            return new PositioningTestOperationDataSet();
        }

        protected override WindowManager.Types WindowType
        {
            get
            {
                return WindowManager.Types.OscPosTest;
            }
        }

        protected override void OnInitialize(object parameter)
        {
            // The settings file is loaded first because the condition, the graph and the draw
            // timer are all initialized from oscData_.
            string settingFilePath = MakeSettingFilePath();
            oscData_ = OscilloscopeReader.LoadSettingsFile(settingFilePath);
            condition_.ConnectingDevice = base.Connection;
            condition_.UnitProvider = ProvideCommonUnit();
            condition_.MaxSpeed = RecieveMaxSpeed();
            condition_.RatedTorque = RecieveRatedTorque();
            condition_.Initialize(oscData_);
            // The motor's maximum current is read from the device over USB and shown as the
            // display maximum of channel 1, formatted with one decimal place.
            MotorMaxCurrent = usb.ReadLongData(Usb.DeviceTypes.Parameter, MotorMaxCurrentDevicenum, Usb.AccessModeCheck.None);
            condition_.ChannelList[1].MeasuringTarget.DisplayMaxValueText = MotorMaxCurrent.ToString("f1");
            GraphVM.OscVm = this;
            GraphVM.ChannelList = ChannelList;
            GraphVM.Initialize(oscData_);

            for (int i = 0; i < graphLegends_.Length; i++)
            {
                graphLegends_[i] = new GraphLegendViewModel();
            }

            // Saved settings are restored, and backup on close enabled, only for a live window,
            // not for one opened on a file.
            if (!IsFileOpen)
            {
                RestoreSetting();
                canBackupSetting_ = true;
            }
            // Set again after RestoreSetting, so channel 1 shows the value read from the device
            // after any restore.
            condition_.ChannelList[1].MeasuringTarget.DisplayMaxValueText = MotorMaxCurrent.ToString("f1");
            UpdateConditionToolTip();

            MeasurementCondition condition = oscData_.Condition;
            InitializeMeasurementCondition(condition, condition_);

            drawTimer_ = new DispatcherTimer();
            // The draw timer interval is the loaded condition's DrawTimerInterval, in
            // milliseconds.
            drawTimer_.Interval = new TimeSpan(0, 0, 0, 0, condition.DrawTimerInterval);
            drawTimer_.Tick += DrawTimer_Tick;

            statusProvider_ = new StatusProvider(base.Connection);
            // If initialization throws ServiceException, the error is logged and statusProvider_
            // is left null.
            try
            {
                statusProvider_.Initialize();
            }
            catch (ServiceException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                statusProvider_ = null;
            }

            // Assigned through the validating setter, so TestRunEnableValue is formatted to the
            // command unit or replaced by the fallback text.
            distanceTextBox = OscData.Condition.TestRunEnableValue.ToString();
            base.AddManagedWindow();

            ObdeLorData nieatdata = ObdeLorData.Instance;
            if (nieatdata != null)
            {
                // In any ObdeLorData step other than Wait, the start and stop buttons are hidden
                // and the test inputs are copied from ObdeLorData through their validating
                // setters.
                if (nieatdata.NiEATstep != ObdeLorData.step.Wait)
                {
                    beginningAndStopVisibile = false;
                    DirectionIndex = nieatdata.DirectionIndex;
                    distanceTextBox = nieatdata.distanceTextBox;
                    speedTextBox = nieatdata.speedTextBox;
                    movetimeTextBox = nieatdata.movetimeTextBox;
                    settlingtimeTextBox = nieatdata.settlingtimeTextBox;
                    stoptimeTextBox = nieatdata.stoptimeTextBox;
                    distanceUnitTextBlock = nieatdata.distanceUnitTextBlock;
                    speedUnitTextBlock = nieatdata.speedUnitTextBlock;
                    Shortadjust = nieatdata.Shortadjust;
                    InertiaIdentify = nieatdata.InertiaIdentify;
                    StopperCheck = nieatdata.StopperCheck;
                    OscAutoSave = nieatdata.OscAutoSave;
                }
                // Load_Max and SPercentage are set whenever ObdeLorData exists, whatever its step;
                // for example, an allowed load of "15" gives 150 and an S level of "5" gives 0.05.
                // double.Parse throws on text that is not a number.
                oscData_.Condition.Load_Max = double.Parse(nieatdata.AllowLoadTextBlock) * 10;
                SPercentage = double.Parse(nieatdata.SLevelTextBlock) * 0.01;
            }
        }

        /// <summary>
        /// 通信エラー発生時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnConnectionError(object sender, ConnectionErrorEventArgs e)
        {
            // Errors from any other task are ignored. For the measuring task, the task is always
            // told to stop, but the error is recorded and ObdeLorData updated only the first time
            // it is reported.
            if (e.Task != measuringTask_)
            {
                return;
            }

            e.Stop = true;
            if (e.IsReported)
            {
                return;
            }

            e.IsReported = true;
            connectionError_ = e.Exception;

            ObdeLorData nieatdata = ObdeLorData.Instance;
            // The step moves to Usberrorreturn only when ObdeLorData is not in Wait and
            // HideAndClose is above 1.
            if (nieatdata != null && nieatdata.NiEATstep != ObdeLorData.step.Wait && nieatdata.HideAndClose > 1)
            {
                nieatdata.NiEATstep = ObdeLorData.step.Usberrorreturn;
            }
        }

        protected override bool CanClose(object parameter)
        {
            // The window cannot be closed while a measurement is running.
            return !IsMeasuring;
        }

        protected override bool OnClosing()
        {
            // A normal close is refused while the parameter setting window is open; a forced quit
            // closes anyway.
            if (!base.IsForcedQuit && settingVM_ != null)
            {
                return false;
            }
            return true;
        }

        protected override void OnUninitialize(object parameter)
        {
            base.RemoveManagedWindow();
            // A window opened on a file only unregisters itself. The live window also clears
            // instance_ and backs up its settings, the counterpart of RestoreSetting in
            // OnInitialize.
            if (IsFileOpen)
            {
                return;
            }

            instance_ = null;
            BackupSetting();
        }

        /// <summary>
        /// パラメータ設定画面が閉じられた時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSettingEnd(object sender, SettingEndEventArgs e)
        {
            try
            {
                // A cancelled dialog changes nothing, but the finally block still unsubscribes the
                // handler and clears settingVM_, so the window can be opened again.
                if (!e.IsConfirmed)
                {
                    return;
                }

                // The confirmed condition replaces condition_, and each channel reflects it before
                // the bound properties are raised.
                condition_ = e.Condition;
                base.RaisePropertyChanged(() => ChannelList);
                foreach (ChannelSettingViewModel channel in ChannelList)
                {
                    channel.ReflectSetting();
                }
                base.RaisePropertyChanged(() => Measurement);
                base.RaisePropertyChanged(() => Trigger);
                base.RaisePropertyChanged(() => TriggerTarget);
                base.RaisePropertyChanged(() => TimeRange);
                UpdateConditionToolTip();

                UpdateGraphNotification notification = new UpdateGraphNotification();
                // IsClearGraph resets the measured data, trigger count, cursors, draw condition
                // and title, and sends a notification without a data queue; otherwise the cursors
                // are updated and the current data is queued for redrawing.
                if (e.IsClearGraph)
                {
                    InitializeMeasuringData();
                    base.RaisePropertyChanged(() => TriggerCount);
                    CursorVM.ClearCursor();
                    InitializeDrawCondition();
                    WindowTitle = TITLE;
                }
                else
                {
                    CursorVM.Update(ChannelList, null);
                    notification.GraphDataQueue = CreateGraphDataQueue();
                }
                updateGraphRequest_.Raise(notification);
            }
            finally
            {
                settingVM_.SettingEnd -= OnSettingEnd;
                settingVM_ = null;
                base.RaisePropertyChanged(() => IsSetting);
            }
        }

        /// <summary>
        /// 表示中の測定データからGraphDataQueueを作る
        /// </summary>
        /// <returns></returns>
        private GraphDataQueue CreateGraphDataQueue()
        {
            List<MeasurementData> measurementDataList = new List<MeasurementData>();
            // In file mode the loaded file data is drawn, in live mode the last measurement; with
            // neither, null is returned, so the notification carries no data.
            if (IsFileOpen)
            {
                measurementDataList = inputOscData_.MeasurementDataList;
            }
            else if (measuredDataList_ != null)
            {
                measurementDataList = measuredDataList_;
            }
            else
            {
                return null;
            }

            return CreateGraphDataQueue(measurementDataList);
        }

        /// <summary>
        /// 測定データのリストからGraphDataQueueを作る
        /// </summary>
        /// <param name="measurementDataList"></param>
        /// <returns></returns>
        private GraphDataQueue CreateGraphDataQueue(List<MeasurementData> measurementDataList)
        {
            // The queue is sized to the data count and filled with one new GraphData per sample,
            // in list order.
            GraphDataQueue queue = new GraphDataQueue(measurementDataList.Count, false);
            foreach (MeasurementData measurementData in measurementDataList)
            {
                GraphData graphData = new GraphData();
                ConvertToGraphData(graphData, measurementData);
                queue.Enqueue(graphData);
            }

            return queue;
        }

        /// <summary>
        /// 測定データ受信時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDataRecieved(object sender, DataRecievedEventArgs e)
        {
            MeasurementData recievedData = e.RecievedData;
            // With a trigger configured, every sample is also queued in triggerDataQueue_, and no
            // graph data is queued for drawing at the end of this handler.
            if (Trigger.IsValid)
            {
                triggerDataQueue_.Enqueue(recievedData);
            }

            ConvertToGraphData(graphData_, recievedData);

            // The trigger is tested only until it fires; after that, each sample counts toward the
            // size after the trigger.
            if (!isTrigger_)
            {
                isTrigger_ = JudgeTrigger(recievedData);
            }

            if (isTrigger_)
            {
                graphData_.IsTrigger = true;
                triggerRecievedDataSize_++;
                // The triggering sample counts too. For example, with triggerDataSize_ 3, the data
                // is confirmed on the third sample counting the one that fired. Continuous mode
                // then re-arms for the next trigger, while single mode stops the task.
                if (triggerDataSize_ <= triggerRecievedDataSize_)
                {
                    ConfirmTriggerData();
                    if (Trigger.IsContinuous)
                    {
                        isTrigger_ = false;
                        graphData_.IsTrigger = false;
                        triggerRecievedDataSize_ = 0;
                    }
                    else
                    {
                        e.Stop = true;
                    }
                }
            }
            else
            {
                // Before a trigger, recievedDataSize_ counts up but stops at outputDataSize_. A
                // measurement that is not infinite is stopped once that count is at least
                // measurementDataSize_.
                if (recievedDataSize_ < outputDataSize_)
                {
                    recievedDataSize_++;
                }
                if (!isInfinityMeasuring_ && measurementDataSize_ <= recievedDataSize_)
                {
                    e.Stop = true;
                }
            }

            // Without a trigger, each sample is queued for drawing right away.
            if (!Trigger.IsValid)
            {
                graphDataQueue_.Enqueue(graphData_);
            }
        }

        /// <summary>
        /// IOデータ受信時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnIODataRecieved(object sender, DataRecievedEventArgs e)
        {
            MeasurementIOData recievedData = e.RecievedIOData;
            // IO samples are always converted, but they are queued for drawing only when no
            // trigger is configured.
            ConvertToGraphData(graphIOData_, recievedData);
            if (!Trigger.IsValid)
            {
                graphIODataQueue_.Enqueue(graphIOData_);
            }
        }

        /// <summary>
        /// 測定エラー発生時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMeasuringError(object sender, OscilloErrorEventArgs e)
        {
            // The error is recorded and every handler is detached from the task first, so none of
            // them run again for this task during the shutdown below.
            measuringError_ = e.Exception;
            ((ITask)measuringTask_).ConnectionError -= OnConnectionError;
            measuringTask_.DataRecieved -= OnDataRecieved;
            measuringTask_.IODataRecieved -= OnIODataRecieved;
            measuringTask_.OscilloError -= OnMeasuringError;
            ((ITask)measuringTask_).TaskStopped -= OnMeasuringStopped;

            ObdeLorData nieatdata = ObdeLorData.Instance;
            if (nieatdata != null && nieatdata.NiEATstep != ObdeLorData.step.Wait && nieatdata.HideAndClose > 1)
            {
                nieatdata.NiEATstep = ObdeLorData.step.Usberrorreturn;
            }

            // Drawing stops, the status text and the log report the error, and the start button
            // stays disabled while the device is being stopped.
            drawTimer_.Stop();
            if (nieatdata != null)
            {
                nieatdata.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus13");
            }
            OscTestlog = DateTime.Now.ToString() + "\t Osc Measurement Error";
            beginningEnable = false;

            try
            {
                // After the deceleration stop, the measured data and IO data are taken from the
                // task before the task reference is dropped.
                DecelerationStop();
                measuredDataList_ = measuringTask_.MeasuredDataList;
                measuredIODataList_ = measuringTask_.MeasuredIODataList;
                measuringTask_ = null;
                MeasurementStatusToOff();
                // Loops until the device no longer reports running, or leaves early if the USB
                // connection is no longer open.
                while (IsRunningFromDevice())
                {
                    if (!usb.IsOpen)
                    {
                        break;
                    }
                }
            }
            catch
            {
                // Any failure during the stop is handled as a USB error: the task is dropped and
                // UsbErrorEnd runs, skipping the re-enable, log save and window-end check below.
                measuringTask_ = null;
                UsbErrorEnd();
                return;
            }

            // Only after a successful stop are the buttons re-enabled, the log saved and
            // CheckWindowEnd called.
            beginningEnable = true;
            SettinEnable = true;
            LogSave();
            CheckWindowEnd();
        }

        /// <summary>
        /// ロギングエラー発生時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoggingError(object sender, LoggingErrorEventArgs e)
        {
            // Only records the logging error.
            loggingError_ = e.Exception;
        }
    }
}
