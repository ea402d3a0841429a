/*
 * Handles the device transfer and graph interaction for a free-curve pattern editing window,
 * sharing the dataset ds, the graph scales and the USB connection with the rest of the partial
 * class. Reading is gated by an exclusion check over other transfer windows. Writing validates the
 * settings, resamples the user's curve into a fixed-length device array, sends absolute data and
 * then correction data on a background task, and finally offers a device restart on the UI thread.
 * Bind fills ds with units, limits, setting ranges, color lists and font sizes from the loaded
 * settings, which the graph and the write depend on. Slider, scrollbar and double-click handlers
 * adjust the x and y scales or the pattern point list and redraw the graph.
 */
using System;
using System.Linq;
using System.Windows;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Windows;
using Microsoft.Practices.Prism;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Log;
using static ZalroRo.Common.Utility.UnitUtility;
using ZalroRo.Application.Windows.ViewModel;
using Microsoft.Win32;
using System.Threading;
using ZalroRo.Application.DeviceOperation;
using System.Windows.Media.Effects;
using System.Runtime.InteropServices;
using ZalroRo.Common.Data;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace ZalroRo.Application.Windows
{
    public partial class SetFreeCurvePatternWindow
    {
        #region Methods
        /// <summary>
        /// USB入力情報をデバイスから読み込む
        /// </summary>
        /// <param name="win">処理中に表示するモーダルウィンドウ</param>
        /// <returns>正常終了:True(成功)/False(失敗)</returns>
        public bool ReadFromDeviceValue(System.Windows.Window win, bool showMessage = true)
        {
            // isReadable stays false on every early exit, so a caller gets false both when another
            // window blocks the transfer and when the USB link is closed.
            var isReadable = false;
            //排他チェック
            var message = ExclusiveCheck(1);
            // Passing 1 selects the receive-direction checks; a non-empty message means some
            // window that conflicts with receiving reported an unsafe status, and the read is
            // refused with that message.
            if (!string.IsNullOrEmpty(message))
            {
                MessageBox.Show(message, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return isReadable;
            }
            // The read only starts on an open connection, and true is returned as soon as
            // readDevice has been called with the showMessage flag, whatever that method itself
            // reports.
            if (usb.IsOpen)
            {
                //Read form the device
                this.readDevice(win, showMessage);
                isReadable = true;
            }
            else
            {
                ShowUsbErrorMessage();
            }
            return isReadable;
        }

        /// <summary>
        /// USB通信中に起動すると問題が発生するウィンドウ、及び、この
        /// ウィンドウが同時に起動した際に問題のあるウィンドウがあるか
        /// を確認（排他処理）し、起動できるか否かを判定する
        /// </summary>
        /// <param name="send_receive">送受信判定フラグ(0-Send,1-Receive)</param>
        /// <returns>排他対象ウィンドウが起動中...エラーメッセージ/起動していない...空文字</returns>
        private string ExclusiveCheck(byte send_receive)
        {
            // An empty result means no conflict; send_receive values other than 0 and 1 skip both
            // branches and so report no conflict.
            string checkMsg = "";
            // The checks run in a fixed order and each failing one overwrites checkMsg, so the
            // message returned belongs to the last unsafe window type: if both the parameter
            // setting and bulk data windows are unsafe when sending, BULKDATA_CANTSEND is
            // returned.
            if (0 == send_receive)
            {
                /********************パラメータ設定(送信時)********************/
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow))
                {
                    checkMsg = PARAMETER_CANTSEND;
                }
                /********************プログラム(送信時)********************/
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ProgramSettingWindow))
                {
                    checkMsg = PROGRAM_CANTSEND;
                }
                /********************インダイレクトデータ設定(送信時)********************/
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.IndirectDataSettingWindow))
                {
                    checkMsg = INDIRECT_CANTSEND;
                }
                /********************任意基板設定(送信時)********************/
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.SetFreeCurvePatternWindow))
                {
                    // This window's own type is part of the list, so its own safety status in
                    // GlobalVariableSet can block its transfers.
                    checkMsg = FREECURVE_CANTSEND;
                }
                /********************フォームデータ(送信時)********************/
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
                {
                    checkMsg = BULKDATA_CANTSEND;
                }
            }
            else if (1 == send_receive)
            {
                /********************パラメータ設定(受信時)********************/
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow))
                {
                    // The receive branch checks the same five window types in the same order as
                    // the send branch, with the receive-side messages, so the same last-one-wins
                    // rule applies.
                    checkMsg = PARAMETER_CANTRECEIVE;
                }
                /********************プログラム(受信時)********************/
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ProgramSettingWindow))
                {
                    checkMsg = PROGRAM_CANTRECEIVE;
                }
                /********************インダイレクトデータ設定(受信時)********************/
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.IndirectDataSettingWindow))
                {
                    checkMsg = INDIRECT_CANTRECEIVE;
                }
                /********************任意基板設定(受信時)********************/
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.SetFreeCurvePatternWindow))
                {
                    checkMsg = FREECURVE_CANTRECEIVE;
                }
                /********************フォームデータ(受信時)********************/
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
                {
                    checkMsg = BULKDATA_CANTRECEIVE;
                }
            }
            return checkMsg;
        }

        /// <summary>
        /// 主軸グラフ拡大率_ValueChanged
        /// </summary>
        /// <param name="sender">分類</param>
        /// <param name="e">イベント</param>
        private void masterAxisRate_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates the slider value, so any ratio from 1 up to but not including 2
            // is treated as unzoomed; a ratio of 2.5 takes the first branch and shows 1/2.5 = 0.4
            // of the x range.
            double ratio = masterAxisRate_Slider.Value;

            // 拡大率1以下はグラフおよびスクロールバーを使用しない
            if ((int)ratio != 1)
            {
                // SetScaleAndScroll receives the visible fraction of the axis together with the
                // scrollbar it should size, and the scrollbar is enabled only while part of the
                // range is hidden.
                xScale.SetScaleAndScroll(1d / ratio, xScrollBar);
                // スクロールバーのサムの大きさをグラフスケールに合わせる
                xScrollBar.IsEnabled = true;
            }
            else
            {
                // A scale of 1 shows the full range, so the horizontal scrollbar has nothing to
                // scroll and is disabled.
                xScale.SetScaleAndScroll(1, xScrollBar);
                // スクロールバーのサムを最大にする
                xScrollBar.IsEnabled = false;
            }

            // グラフを描く
            Draw();
        }

        /// <summary>
        /// 従軸グラフ拡大率_ValueChanged
        /// </summary>
        /// <param name="sender">分類</param>
        /// <param name="e">イベント</param>
        private void slaveAxisRate_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The same truncation as the master slider applies; the zoom goes to yScales[0], which
            // is tied to the vertical scrollbar, and to yScales[2] with no scrollbar, so both axes
            // share the zoom while only the first is sized against the scrollbar.
            double ratio = slaveAxisRate_Slider.Value;

            // グラフおよびスクロールバーを使用する
            if ((int)ratio != 1)
            {
                yScales[0].SetScaleAndScroll(1d / ratio, posScrollBar);
                yScales[2].SetScaleAndScroll(1d / ratio, null);
                // スクロールバーのサムの大きさをグラフスケールに合わせる
                posScrollBar.IsEnabled = true;
            }
            else
            {
                yScales[0].SetScaleAndScroll(1, posScrollBar);
                yScales[2].SetScaleAndScroll(1, null);
                // スクロールバーのサムを最大にする
                posScrollBar.IsEnabled = false;
            }

            // グラフを描く
            Draw();
        }

        /// <summary>
        ///  WindowBase_Deactivated 
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">EventArgs</param>
        private void WindowBase_Deactivated(object sender, EventArgs e)
        {
            // 確定ウィンドウが開いた場合は何もしない
            if (onDecidingFlg_)
            {
                // While onDecidingFlg_ is set, losing focus to the confirmation window must not
                // commit the common data, so deactivation is ignored.
                return;
            }
            // Any other loss of focus commits the edited common data through DecideCommonData.
            DecideCommonData();
        }

        /// <summary>
        /// 垂直スクロールバーScrollEvent 
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">このイベントに関連するデータを含む ScrollEventArgs オブジェクト</param>
        private void posScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // While noDraw is set, scroll events are ignored entirely, so the scale starts are not
            // updated either.
            if (noDraw)
            {
                return;
            }
            // The null check skips scroll events while graphPanel is not yet assigned;
            // graphPanel.Draw redraws with the new scale start, unlike the slider handlers, which
            // call the window-level Draw.
            if (graphPanel != null)
            {
                var bar = sender as ScrollBar;

                // The vertical axis scrolls in the negative direction: with ViewportSize 0.5 and
                // Value 0.2 the visible range of yScales[0] starts at -0.7, and yScales[2] starts
                // at the same point multiplied by ds.EncoderResolutionView so the two axes stay
                // aligned.
                double yScale = -bar.ViewportSize - bar.Value;
                yScales[0].Start = yScale;
                yScales[2].Start = yScale * ds.EncoderResolutionView;

                // 描画は再利用する
                graphPanel.Draw();
            }
        }

        /// <summary>
        ///  水平スクロールバーScrollEvent 
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">このイベントに関連するデータを含む ScrollEventArgs オブジェクト</param>
        private void xScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            if (noDraw)
            {
                return;
            }
            if (graphPanel != null)
            {
                // The horizontal scrollbar value is used directly as the x-axis start, without the
                // sign inversion the vertical bar needs.
                xScale.Start = xScrollBar.Value;

                // 描画は再利用する
                graphPanel.Draw();
            }
        }

        /// <summary>
        /// グラフ座標を取得処理
        /// </summary>
        /// <param name="sender">グラフ</param>
        /// <param name="e">オブジェクト</param>
        private void GraphMouseLeftButtonDown(object sender, GraphEventArgs e)
        {
        }

        /// <summary>
        /// グラフ描画、データー入力制御処理
        /// </summary>
        /// <param name="sender">グラフ</param>
        /// <param name="e">オブジェクト</param>
        private void GraphMouseLeftButtonDoubleClick(object sender, GraphEventArgs e)
        {

            // The mouse position is first mapped to graph coordinates through the first scroll
            // group's view map, then passed through ds.MasterLocation and ds.SlaveLocation to get
            // the master and slave values of the clicked point.
            Point p1 = myGraphPoint(e.DeviceLocation);
            Point targetPoint = new Point(ds.MasterLocation(p1.X), ds.SlaveLocation(p1.Y));
            // A negative index from GetIndexFromX means no pattern point is associated with the
            // clicked x, and the click is ignored.
            var pointsIndex = pointsGraph.GetIndexFromX(targetPoint.X);
            // 指定でデータがない場合
            if (pointsIndex < 0)
            {
                return;
            }
            // データがのあるところをダブルクリックする場合
            if (ds.PatternDataList.Count < ds.PointDataSize)
            {
                // Editing only proceeds while the list holds fewer than ds.PointDataSize entries,
                // and the index is clamped to the last entry when it lies past the end of
                // PatternDataList.
                if (pointsIndex >= ds.PatternDataList.Count)
                    pointsIndex = ds.PatternDataList.Count - 1;
            }
            else
            {
                // Once the list has reached ds.PointDataSize entries, a double-click neither
                // inserts nor changes any point.
                return;
            }

            // データ欄更新
            Double pXaxis = pointsGraph[pointsIndex].X;
            // A click more than half a master command unit from the found point's x inserts a new
            // point; with MasterCommandUnit 0.1 and a point at 10.0, a click at 10.3 (distance 0.3
            // > 0.05) inserts, while a click at 10.02 only moves the existing point to the clicked
            // y.
            if (Math.Abs(targetPoint.X - pXaxis) > 0.5 * ds.MasterCommandUnit)
            {
                // New points take the interpolation type at INTERPOLATION_SETTING.InitIndex,
                // storing both the index and the candidate it selects so the two agree.
                SetFreeCurvePatternDataSet.PatternData pd = new SetFreeCurvePatternDataSet.PatternData(ds, targetPoint, INTERPOLATION_SETTING.InterpolationCandidate);
                pd.InterpolationValue = INTERPOLATION_SETTING.InitIndex;
                pd.InterpolationType = INTERPOLATION_SETTING.InterpolationCandidate[INTERPOLATION_SETTING.InitIndex];

                // Clicks to the right of the found point insert after it and move pointsIndex onto
                // the new entry; clicks to the left insert at its position, so pointsIndex already
                // refers to the new entry.
                if (targetPoint.X - pXaxis > 0)
                {
                    ds.PatternDataList.Insert(pointsIndex + 1, pd);
                    pointsIndex++;
                }
                else
                {
                    ds.PatternDataList.Insert(pointsIndex, pd);
                }


            }

            // Whether or not a point was inserted, pointsIndex now names the entry to update, and
            // its y takes the clicked slave value.
            ds.PatternDataList[pointsIndex].Y = targetPoint.Y;

            // The dataset is marked dirty and any edit in progress in the data grid is cancelled
            // before syncing, so the grid shows the value set from the graph instead of a pending
            // cell edit.
            ds.IsDirty = true;
            dataWindow.parameterSetting_DataGrid.CancelEdit();
            dataWindow.SyncDataGrid(pointsIndex);
        }

        /// <summary>
        /// グラフpoint座標とおラフ点座標を変更する処理
        /// </summary>
        /// <param name="devicePoint">グラフpoint座標</param>
        /// <returns>おラフ点座標</returns>
        private Point myGraphPoint(Point devicePoint)
        {
            // The double-click handler depends on scrollGroups[0] having a view map that turns
            // device (pixel) coordinates into graph coordinates.
            return scrollGroups[0].MyViewMap.GraphPoint(devicePoint);
        }

        /// <summary>
        /// フィードバック中のコントロールを抑止する
        /// </summary>
        /// <param name="status">実行状態</param>
        private void SuppressControlInRunning(bool status) {

        }

        /// <summary>
        /// 表示項目のバインド定義
        /// </summary>
        /// <param name="viewModeFlag">表示モードがViewModeの場合にTrue</param>
        /// <returns>成功失敗 true:ok false ng</returns>
        private bool Bind(bool viewModeFlag)
        {
            //Errorコールを格納
            bool err = false;


            // グラフ単位
            int velocity_unitValue = 0;//グラフ描画の速度単位
            // velocity_unitValue is fixed at 0, so the loop picks the first speed unit caption
            // whose candidate value is 0; the index is also checked against the caption array so a
            // shorter caption array is never read past its end.
            string velocity_unit = string.Empty; //グラフ描画の速度単位
            ds.PositionUnit = "[" + ABS_INFO1.displacement_unit1 + "]";
            ds.VelocityUnit = "";
            for (int i = 0; i < SLAVES.speed_unitCandidateValue.Length; i++)
            {
                if (SLAVES.speed_unitCandidateValue[i] == velocity_unitValue &&
                    i < SLAVES.speed_unitCandidate.Length)
                {
                    ds.VelocityUnit = "[" + SLAVES.speed_unitCandidate[i] + "]";
                    break;
                }
            }
            // If no candidate matched, a unit is built from velocity_unit with a per-second suffix
            // instead.
            if (ds.VelocityUnit == "")
            {
                ds.VelocityUnit = "[" + velocity_unit + "/sec]";
            }

            ds.AccelerationUnit = "";
            ds.AccelerationUnit = "[" + ABS_INFO1.displacement_unit2 + "]";

            string jerk_unit = string.Empty;//グラフ描画のジャーク単位
            int jerk_unitValue = 0; //グラフ描画のジャーク単位
            ds.JerkUnit = "";
            // The jerk unit is chosen the same way from the throb unit tables, with a
            // per-second-cubed suffix as the fallback.
            for (int i = 0; i < SLAVES.throb_unitCandidateValue.Length; i++)
            {
                if (SLAVES.throb_unitCandidateValue[i] == jerk_unitValue &&
                    i < SLAVES.throb_unitCandidate.Length)
                {
                    ds.JerkUnit = "[" + SLAVES.throb_unitCandidate[i] + "]";
                    break;
                }
            }
            if (ds.JerkUnit == "")
            {
                ds.JerkUnit = "[" + jerk_unit + "/sec^3]";
            }

            //グラフ描画の従軸位置単位について
            ds.CommandUnit = ABS_INFO1.displacement_precision;//コマンド分解能
            // The number of fractional digits of the slave command unit sets the display
            // precision, and the slave input limits are divided by THICKNESS_MAX raised to that
            // digit count so they are in the same scale.
            P302DecimalPointNum = CalcFractionLength(ds.CommandUnit);//精度
                                                                     // {1/10 * 小数点以下の桁数}のスケールに変換対応桁数によって、入力の範囲は変化する
            SLAVE_VALUE_MIN /= Math.Pow(THICKNESS_MAX, P302DecimalPointNum);
            SLAVE_VALUE_MAX /= Math.Pow(THICKNESS_MAX, P302DecimalPointNum);
            //主軸設定のため、グラフ単位を変更する
            ds.MasterSettingUnit = "[" + ABS_INFO0.correctionRange_unit + "]";

            //グラフ描画は主軸位置単位について
            P801DecimalPointNum = CalcFractionLength(ds.MasterCommandUnit);//精度
            // P801DecimalPointNum and the x-axis scale both take their digit count from
            // ds.MasterCommandUnit, so master values in the text boxes below and on the axis show
            // the same number of decimals, while the cycle time is shown with two.
            if (xScale != null) { xScale.DecimalPointNum = CalcFractionLength(ds.MasterCommandUnit); }

            cycleTime_TextBox.Text = ds.CycleTime.ToString("F2");
            msterMovingValueRate_TextBox.Text = ds.MasterMovingValueRate.ToString("F" + P801DecimalPointNum);
            msterCycleMovingValue_TextBox.Text = ds.MasterCycleMovingValue.ToString("F" + P801DecimalPointNum);
            msterBasePosition_1_TextBox.Text = ds.MasterBasePosition_1.ToString("F" + P801DecimalPointNum);
            msterBasePosition_2_TextBox.Text = ds.MasterBasePosition_2.ToString("F" + P801DecimalPointNum);
            msterBasePosition_3_TextBox.Text = ds.MasterBasePosition_3.ToString("F" + P801DecimalPointNum);

            // サイクル時間
            ds.CycleTime = COMMONS.timePerCycle;
            //グラフ描画時の各物理量について
            ds.MaxPosition = ABS_INFO1.displacement_upper_value * ds.CommandUnit;
            // MaxPosition above and each limit below are raw settings values multiplied by the
            // command unit: an upper displacement of 100000 with CommandUnit 0.001 gives a
            // MaxPosition of 100.0.
            ds.MinPosition = ABS_INFO1.displacement_lower_value * ds.CommandUnit;
            ds.MaxVelocity = SLAVES.speed_upperValue * ds.CommandUnit;
            ds.MinVelocity = SLAVES.speed_lowerValue * ds.CommandUnit;
            ds.MaxAcceleration = SLAVES.acceleration_upperValue * ds.CommandUnit;
            ds.MinAcceleration = SLAVES.acceleration_lowerValue * ds.CommandUnit;
            ds.MaxJerk = SLAVES.throb_upperValue * ds.CommandUnit;
            ds.MinJerk = SLAVES.throb_lowerValue * ds.CommandUnit;

            //グラフ描画のコンテンツ表示関連について

            //  コントローラパターン数
            ds.CycleResolution = ABS_INFO0.settingResolution_initialValue;
            // The controller pattern count starts from the settings' initial value with its
            // allowed range; entries 0 to 4 of ABS_DATA_CAHRCTOR supply the texts for resolution,
            // encoder resolution, marker stroke, correction range and starting offset in that
            // order.
            ds.SettingResolutionMin = ABS_INFO0.settingResolution_min_value;
            ds.SettingResolutionMax = ABS_INFO0.settingResolution_max_value;
            ds.SettingResolutionText = LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[0].Explanation);
            // リニアスケールの補正値
            ds.EncoderResolution = ABS_INFO0.linerSencerResolution_initialValue * ABS_INFO0.linerSencerResolution_precision;
            // Encoder resolution is stored as initial value times precision, so an initial value
            // of 1000 with precision 0.001 becomes 1.0; the precision is kept separately and
            // handed to GetRawValue together with the value in writeDevice.
            ds.EncoderResolutionPrecision = ABS_INFO0.linerSencerResolution_precision;
            ds.EncoderResolutionUnit = LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[1].unit);//1.000[mm];
            ds.EncoderResolutionMin = (double)(ABS_INFO0.linerSencerResolution_min_value);
            ds.EncoderResolutionMax = (double)(ABS_INFO0.linerSencerResolution_max_value);
            ds.EncoderResolutionText = LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[1].Explanation);
            // マーカの標準ストローク
            ds.MarkerStandardStroke = ABS_INFO0.standardStroke_initialValue;
            ds.MarkerStandardStrokeUnit = LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[2].unit);
            ds.MarkerStandardStrokeMin = ABS_INFO0.standardStroke_min_value;
            ds.MarkerStandardStrokeMax = ABS_INFO0.standardStroke_max_value;
            ds.MarkerStandardStrokeText = LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[2].Explanation);
            // ロータリの補正値
            ds.CorrectRange = ABS_INFO0.correctionRange_initialValue * ABS_INFO0.correctionRange_precision;
            // The correction range follows the same pattern; its precision also becomes
            // ds.MasterCommandUnit, and its raw initial value seeds ds.IntMasterCycleMovingValue.
            ds.CorrectRangePrecision = ABS_INFO0.correctionRange_precision;//小数点以下の桁数
            ds.CorrectRangeUnit = LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[3].unit);// 1[rpm]
            ds.CorrectRangeMin = (double)(ABS_INFO0.correctionRange_min_value);
            ds.CorrectRangeMax = (double)(ABS_INFO0.correctionRange_max_value);
            // マスター軸設定用変数の初期代入
            ds.MasterCommandUnit = ABS_INFO0.correctionRange_precision;  // 分解能：コマンド
            ds.IntMasterCycleMovingValue  = ABS_INFO0.correctionRange_initialValue;
            ds.CorrectRangeText = LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[3].Explanation);
            // 起動オフセット値
            ds.StartingOffset = ABS_INFO0.startingOffset_initialValue;
            ds.StartingOffsetUnit = LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[4].unit);
            ds.StartingOffsetMin = ABS_INFO0.startingOffset_min_value;
            ds.StartingOffsetMax = ABS_INFO0.startingOffset_max_value;
            ds.StartingOffsetText = LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[4].Explanation);

            // If err is set, the settings are treated as unusable and binding stops before any
            // control or color list is touched.
            if (err)
            {
                MessageBox.Show(SETTING_FILE_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // The resolution box and the master axis tab are left disabled after binding.
            resolution_TextBox.IsEnabled = false;
            master_TabGrid.IsEnabled = false;

            // カラーリストボックスバインド
            // カラーリストボックスを入れる
            colorCh_Combobox = new ComboBox[5];
            colorCh_Combobox[0] = position_ColorComboBox;
            colorCh_Combobox[1] = interpolation_ColorComboBox;
            colorCh_Combobox[2] = velocity_ColorComboBox;
            colorCh_Combobox[3] = acceleration_ColorComboBox;
            colorCh_Combobox[4] = jerk_ColorComboBox;
            // 数え上げるのは配列最小に基づき
            int colorListCount;
            // Each color list uses the shorter of its value and caption arrays, so a caption
            // without a value, or a value without a caption, is dropped rather than read out of
            // range.
            if (GRAPH_COLORS.slavePos_value.Length <= GRAPH_COLORS.slavePos_caption.Length)
            {
                colorListCount = GRAPH_COLORS.slavePos_value.Length;
            }
            else
            {
                colorListCount = GRAPH_COLORS.slavePos_caption.Length;
            }

            // 位置グラフ線の色選択リストボックスに色を入れる
            var position_LineColorList = ds.Position_LineColorList;
            // Each list is cleared before filling, so calling Bind again does not duplicate
            // entries.
            position_LineColorList.Clear();
            for (int i = 0; i < colorListCount; i++)
            {
                position_LineColorList.Add(new ColorComboItem(GRAPH_COLORS.slavePos_caption[i], GRAPH_COLORS.slavePos_value[i]));
            }
            // 数え上げるのは配列最小に基づき
            if (GRAPH_COLORS.slavePosComplement_value.Length <= GRAPH_COLORS.slavePosComplement_caption.Length)
            {
                colorListCount = GRAPH_COLORS.slavePosComplement_value.Length;
            }
            else
            {
                colorListCount = GRAPH_COLORS.slavePosComplement_caption.Length;
            }
            // 補間グラフ線の色選択リストボックスに色を入れる
            var interpolation_LineColorList = ds.Interpolation_LineColorList;
            interpolation_LineColorList.Clear();
            for (int i = 0; i < colorListCount; i++)
            {
                interpolation_LineColorList.Add(new ColorComboItem(GRAPH_COLORS.slavePosComplement_caption[i], GRAPH_COLORS.slavePosComplement_value[i]));
            }
            // 数え上げるのは配列最小に基づき
            if (GRAPH_COLORS.slaveSpeed_value.Length <= GRAPH_COLORS.slaveSpeed_caption.Length)
            {
                colorListCount = GRAPH_COLORS.slaveSpeed_value.Length;
            }
            else
            {
                colorListCount = GRAPH_COLORS.slaveSpeed_caption.Length;
            }
            // 速度グラフ線の色選択リストボックスに色を入れる
            var velocity_LineColorList = ds.Velocity_LineColorList;
            velocity_LineColorList.Clear();
            for (int i = 0; i < colorListCount; i++)
            {
                velocity_LineColorList.Add(new ColorComboItem(GRAPH_COLORS.slaveSpeed_caption[i], GRAPH_COLORS.slaveSpeed_value[i]));
            }
            // 数え上げるのは配列最小に基づき
            if (GRAPH_COLORS.slaveAcceleration_value.Length <= GRAPH_COLORS.slaveAcceleration_caption.Length)
            {
                colorListCount = GRAPH_COLORS.slaveAcceleration_value.Length;
            }
            else
            {
                colorListCount = GRAPH_COLORS.slaveAcceleration_caption.Length;
            }
            // 加速度グラフ線の色選択リストボックスに色を入れる
            var acceleration_LineColorList = ds.Acceleration_LineColorList;
            acceleration_LineColorList.Clear();
            for (int i = 0; i < colorListCount; i++)
            {
                acceleration_LineColorList.Add(new ColorComboItem(GRAPH_COLORS.slaveAcceleration_caption[i], GRAPH_COLORS.slaveAcceleration_value[i]));
            }
            // 数え上げるのは配列最小に基づき
            if (GRAPH_COLORS.slaveThrob_value.Length <= GRAPH_COLORS.slaveThrob_caption.Length)
            {
                colorListCount = GRAPH_COLORS.slaveThrob_value.Length;
            }
            else
            {
                colorListCount = GRAPH_COLORS.slaveThrob_caption.Length;
            }
            // ジャークグラフ線の色選択リストボックスに色を入れる
            var jerk_LineColorList = ds.Jerk_LineColorList;
            jerk_LineColorList.Clear();
            for (int i = 0; i < colorListCount; i++)
            {
                jerk_LineColorList.Add(new ColorComboItem(GRAPH_COLORS.slaveThrob_caption[i], GRAPH_COLORS.slaveThrob_value[i]));
            }
            for (var j = 0; j < 5; j++)
            {
                ComboBox colorComboBox = colorCh_Combobox[j];

                // オブジェクトの生成
                try
                {
                    // WPF throws InvalidOperationException from Items.Clear once ItemsSource is
                    // set, which is the case on a second Bind; the empty catch lets the loop go on
                    // and reassign ItemsSource.
                    colorComboBox.Items.Clear();
                }
                catch
                {
                }
                // The switch pairs each combo box index 0 to 4 with its list, matching the order
                // in which colorCh_Combobox was filled.
                switch (j)
                {
                    case 0:
                        colorComboBox.ItemsSource = ds.Position_LineColorList;
                        break;

                    case 1:
                        colorComboBox.ItemsSource = ds.Interpolation_LineColorList;
                        break;

                    case 2:
                        colorComboBox.ItemsSource = ds.Velocity_LineColorList;
                        break;

                    case 3:
                        colorComboBox.ItemsSource = ds.Acceleration_LineColorList;
                        break;

                    case 4:
                        colorComboBox.ItemsSource = ds.Jerk_LineColorList;
                        break;
                }
                // Items display their Caption while SelectedValue yields the Value, matching the
                // two arguments given to each ColorComboItem.
                colorComboBox.DisplayMemberPath = "Caption";
                colorComboBox.SelectedValuePath = "Value";
            }
            // ComboBoxに表示させる文字列を、Titleにする

            ds.Position_ColorBind = ds.Position_LineColorList[GRAPH_COLORS.slavePos_initialValue];
            // Each initial color, including the position color set just above, is picked by the
            // settings' initial index, which must be below the list length or the indexer throws.
            ds.Interpolation_ColorBind = ds.Interpolation_LineColorList[GRAPH_COLORS.slavePosComplement_initialValue];
            ds.Velocity_ColorBind = ds.Velocity_LineColorList[GRAPH_COLORS.slaveSpeed_initialValue];
            ds.Acceleration_ColorBind = ds.Acceleration_LineColorList[GRAPH_COLORS.slaveAcceleration_initialValue];
            ds.Jerk_ColorBind = ds.Jerk_LineColorList[GRAPH_COLORS.slaveThrob_initialValue];

            // フォントサイズリストボックスに値を入れる
            var fontSizeList = ds.FontSizeList;
            // Font sizes are copied from the settings and the initial size is taken by index as
            // with the colors; the fontSize_ComboBox clear below is wrapped for the same
            // ItemsSource reason.
            fontSizeList.Clear();
            foreach (int i in DISPLAY_SETTING.fontSizes_value)
            {
                fontSizeList.Add(i);
            }


            // フォントサイズリストボックスのItemsSourceにfontSizes_valueを設定（数値データのみ）
            try
            {
                fontSize_ComboBox.Items.Clear();
            }
            catch
            {
            }

            fontSize_ComboBox.ItemsSource = ds.FontSizeList;
            // フォントサイズリストボックスのSelectedItemをfontSizes_valueの初期値にする
            ds.FontSize = ds.FontSizeList[DISPLAY_SETTING.fontSizes_initialValue];
            // The chosen font size is also applied to the axis tick labels right away.
            setScaleTickFontSize(ds.FontSize);

            // Setting both sliders to 1 fires their ValueChanged handlers when they held another
            // value, which resets both axes to unzoomed, disables the scrollbars and redraws.
            masterAxisRate_Slider.Value = 1;
            slaveAxisRate_Slider.Value = 1;
            return true;
        }

        /// <summary>
        /// 既存ファイルなし場合、グローバル変数でデフォルト値を取る処理
        /// </summary>
        private double getDoubleGlobal(GlobalVariableSet.GlobalKeys key, double defaultValue)
        {
            // Stored values may be int, double or string; null, an unparsable string or any other
            // type yields defaultValue.
            double readValue = defaultValue;
            //（既存ファイルがある場合、続き使用）
            object gvsSS_bumper_beatTime = gvs.GetValue(key);
            if (gvsSS_bumper_beatTime == null)
            {
                readValue = defaultValue;
            }
            else if (gvsSS_bumper_beatTime.GetType() == typeof(int))
            {
                readValue = (int)gvsSS_bumper_beatTime;
            }
            else if (gvsSS_bumper_beatTime.GetType() == typeof(double))
            {
                readValue = (double)gvsSS_bumper_beatTime;
            }
            else if (gvsSS_bumper_beatTime.GetType() == typeof(string))
            {
                // TryParse writes 0 to readValue when parsing fails, so the default has to be
                // restored; parsing uses the current culture.
                if (!double.TryParse(gvsSS_bumper_beatTime as string, out readValue))
                {
                    readValue = defaultValue;
                }
            }

            return readValue;
        }
        /// <summary>
        /// 既存ファイルなし場合、グローバル変数で初期値を取る処理
        /// </summary>
        private string getStringGlobal(GlobalVariableSet.GlobalKeys key, string defaultValue)
        {
            // A missing key or a value that is not a string yields defaultValue, so the result is
            // null only when the caller passes null as the default.
            object gvsSS_bumper_beatParamName = gvs.GetValue(key);
            if (gvsSS_bumper_beatParamName == null)
            {
                return defaultValue;
            }

            var result = gvsSS_bumper_beatParamName as string;
            if (result == null)
            {
                return defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Training:デバイス書き込み処理
        /// </summary>
        void writeDevice()
        {
            // MB_TASKMODAL | MB_ICONERROR | MB_OK
            const uint errorBoxStyle = 0x2010u;
            // MB_TASKMODAL | MB_ICONWARNING | MB_OK
            const uint warningBoxStyle = 0x2030u;

            // A marker standard stroke of 0 blocks the write; the error text depends on the motor
            // classification, and any classification other than ROTARY, DISC or LINEAR returns
            // without a message.
            if (ds.MarkerStandardStroke == 0)
            {
                switch (this.MotorClassificationEng)
                {
                    case "ROTARY":
                        MessageBoxW(IntPtr.Zero, LanguageXmlSettings.getValue("AbsoluteDataEditWindowErrorMarkerStroke2"), DIALOG_TITLE, errorBoxStyle);
                        return;
                    case "DISC":
                        MessageBoxW(IntPtr.Zero, LanguageXmlSettings.getValue("AbsoluteDataEditWindowErrorMarkerStroke2"), DIALOG_TITLE, errorBoxStyle);
                        return;
                    case "LINEAR":
                        MessageBoxW(IntPtr.Zero, LanguageXmlSettings.getValue("AbsoluteDataEditWindowErrorMarkerStroke1"), DIALOG_TITLE, errorBoxStyle);
                        return;
                }
                return;
            }
            // The write is refused while isReadDataValid is true.
            if (this.isReadDataValid==true)
            {
                MessageBoxW(IntPtr.Zero, LanguageXmlSettings.getValue("AbsoluteDataEditWindowWriteDeviceError"), DIALOG_TITLE, errorBoxStyle);
                return;
            }

            // When isSwitch is set the write stops here; when the encoder settings differ, the
            // user must pass CheckWriteSuppurtFlag, which may set sendsAPCRData, and then confirm
            // the write.
            var (isSwitch, isSameEncoderSetting) = this.CheckEncoderSetting();
            if (isSwitch)
            {
                return;
            }

            bool sendsAPCRData = false;

            if (!isSameEncoderSetting)
            {
                if (!CheckWriteSuppurtFlag(ref sendsAPCRData))
                {
                    return;
                }
                if (this.ShowTaskModalMessage("AbsoluteDataEditWindowWriteDeviceMessage", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // IsWritable and the switch into self-diagnosis mode are the last checks before the
            // device is written; a failed mode switch is logged and reported.
            if (!IsWritable())
            {
                return;
            }

            if (!SwitchToSelfDiagnosisMode())
            {
                Logger.Debug(LOG_EVENT_ID, "SwitchToSelfDiagnosisMode Error");
                ShowTaskModalErrorMessage("AbsoluteDataEditWindowCantChangeWriteModeMessage");
                return;
            }

            // This word write to the D area happens only after the mode switch succeeded and
            // before the communication state is set.
            usb.WriteWordData(Usb.Usb.DeviceTypes.D, 972, 2);

            // SetCommunicationState is paired with ReleaseCommunicationState in the continuation,
            // which runs however the task ends, so the state is released even when the write
            // fails.
            SetCommunicationState();

            // The progress window and the disabled window stay in place until the continuation
            // closes and re-enables them.
            var progress = new ProgressReportWindow(this, Visibility.Collapsed);
            progress.Show();
            //-----------コンポーネント数調整---------
            interpolationForWrite();

            //abs
            var absFlg = true;

            //up
            var upFlg = true;
            // interpolationForWrite has already filled ds.DeviceDataArray on the UI thread before
            // the task starts; absFlg, upFlg and message are captured by both lambdas, set by the
            // task and read by the continuation.
            var message = "";

            // vm_ is copied into a local so the background lambda uses this one view model
            // instance throughout the write.
            var vm = this.vm_;
            this.IsEnabled = false;
            var cts = new CancellationTokenSource();
            // フリースレッドで通信を行う
            System.Threading.Tasks.Task
                .Factory
                .StartNew(() =>
                {
                    try
                    {
                        //絶対値データ書き込み
                        absFlg = doWriteDeviceForAbsolute();

                        // Correction data is only written after the absolute data succeeded; for a
                        // device that is neither disc nor linear, upFlg keeps its initial true.
                        if (absFlg == true)
                        {
                            //Up
                            //デバイス共通書き込み
                            if (IsDisc())
                            {
                                upFlg = vm.CorrectionDataWriteDeviceForDisc(sendsAPCRData, out message);
                            }
                            else if(IsLinear())
                            {
                                // For linear devices the correction range and scale resolution are
                                // converted back with their stored precisions before being sent,
                                // while the starting offset is sent as stored.
                                var writeCondition = new UserParameterWriteConditionForLinear();
                                writeCondition.CorrectionRange = GetRawValue(ds.CorrectRange, ds.CorrectRangePrecision);
                                writeCondition.ScaleResolution = GetRawValue(ds.EncoderResolution, ds.EncoderResolutionPrecision);
                                writeCondition.StartPointOffset = ds.StartingOffset;
                                writeCondition.ComparesParameter = this.ipuParamDataCmpFlg;
                                writeCondition.ComparesUserData = this.ipuUserDataCmpFlg;
                                writeCondition.SendsAPCRData = sendsAPCRData;
                                upFlg = vm.CorrectionDataWriteDeviceForLinear(writeCondition, out message);
                            }
                            // For linear devices both requests are sent whatever upFlg the
                            // correction write returned.
                            if (IsLinear())
                            {
                                //書込み完了を正常終了応答
                                // 比較が成功しないと、完了応答を返さない
                                WriteCorrectionDataRequest();
                                ComparisonCorrectionDataRequest();
                            }
                        }
                    }
                    catch (ZalroRoException ne)
                    {
                        // The message becomes the language key shown later; a ZalroRoException
                        // supplies its own key, and any other exception maps to
                        // commonUsbAccessError, with both flags cleared so the continuation shows
                        // an error box.
                        message = ne.Message;
                        absFlg = false;
                        upFlg = false;
                    }
                    catch (Exception)
                    {
                        message = "commonUsbAccessError";
                        absFlg = false;
                        upFlg = false;
                    }
                }, cts.Token)
                .ContinueWith((task) =>
                {
                    // FromCurrentSynchronizationContext makes this continuation run on the context
                    // that called writeDevice, so writeDevice must be called from the UI thread
                    // for the dialogs and IsEnabled changes here to work.
                    progress.Close();
                    // 絶対値データ書き込み成功していることを前提
                    //   Up書き込み成功した場合
                    if (absFlg == true && upFlg!=false)
                    {
                        // A restart is offered only when both writes succeeded; a USB failure
                        // during the restart is logged and reported rather than propagated.
                        try
                        {
                            //再起動
                            RestartDevice();
                        }
                        catch (UsbException err)
                        {
                            Logger.ErrorException(LOG_EVENT_ID, err);
                            ShowUsbErrorMessage();
                        }
                    }
                    //   Up書き込み失敗した場合
                    else if (absFlg == true && upFlg==false)
                    {
                        // A failed correction write after a successful absolute write is shown as
                        // a warning, while an absolute write failure is shown as an error; both
                        // use message as a language key.
                        MessageBoxW(IntPtr.Zero, LanguageXmlSettings.getValue(message), DIALOG_TITLE, warningBoxStyle);
                    }
                    //   絶対値データ書き込み失敗した場合
                    else
                    {
                        MessageBoxW(IntPtr.Zero, LanguageXmlSettings.getValue(message), DIALOG_TITLE, errorBoxStyle);
                    }
                    this.IsEnabled = true;

                    ReleaseCommunicationState();

                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// 送信のために、データを補間する
        /// </summary>
        private void interpolationForWrite()
        {
            //回数
            int loopcnt = 0;
            // A disc takes CycleResolution + 1 samples spaced cycle/resolution apart, so a cycle
            // of 360 with resolution 360 samples 0, 1, ... 360 including both ends; a linear
            // device takes exactly CycleResolution samples, so 100 with 5 gives spacing 25 and
            // samples at 0, 25, 50, 75 and 100.
            double interval = 0;
            if (IsDisc())
            {
                loopcnt = ds.CycleResolution + 1;
                interval = ds.MasterCycleMovingValue / (double)ds.CycleResolution;
            }
            else
            {
                loopcnt = ds.CycleResolution;
                interval = ds.MasterCycleMovingValue / (double)(ds.CycleResolution - 1);
            }
            ds.DeviceDataArray = new SetFreeCurvePatternDataSet.DeviceData[loopcnt];
            // The spline is built from the graph's point list and IsLineList, and each sample's
            // slave position is rounded to whole command units: 1.2344 with CommandUnit 0.001
            // becomes 1234.
            var splineFit = new SplineFit(pointsGraph.PointList, pointsGraph.IsLineList);

            for (int i = 0; i < loopcnt; i++)
            {
                var tempX = i * interval;
                var tempY = splineFit.SplineValue(tempX);
                ds.DeviceDataArray[i] = new SetFreeCurvePatternDataSet.DeviceData();
                ds.DeviceDataArray[i].Pos = (int)Math.Round(tempY / ds.CommandUnit);
            }

            for (int i = 0; i < ds.PatternDataList.Count; i++)
            {
                // Points with contact output text mark their nearest sample as an output: with
                // interval 25, a point at x 37 lands on sample round(1.48) = 1, and Math.Round's
                // default banker's rounding sends an exact half such as 12.5/25 = 0.5 to sample 0.
                var targetData = ds.PatternDataList[i];
                // out
                if (targetData.ContactPoints != "")
                {
                    // ユーザーが入力したマスタ軸値をプログラム送信データに合わせるため、四捨五入まるめ処理を追加
                    var index = (int)Math.Round(targetData.X / interval);
                    // The index is clamped to the sample range so points outside the cycle set the
                    // first or last sample; when two points fall on the same sample, the later one
                    // in the list wins.
                    if (index < 0)
                    {
                        index = 0;
                    }
                    if (index >= loopcnt)
                    {
                        index = loopcnt - 1;
                    }

                    ds.DeviceDataArray[index].OutValid = true;
                    ds.DeviceDataArray[index].Out = targetData.IntContactPoints;
                }
            }
        }

        /// <summary>
        /// 再起動するデバイス
        /// </summary>
        private void RestartDevice()
        {
            //デバイスの操作の生成
            DeviceOperationFactory fact = DeviceOperationFactory.Instance;
            //デバイスの監視の取得
            DeviceMonitoring monitoring = fact.GetInstance<DeviceMonitoring>();

            // A restart is refused while the MT-ON signal is on; the signal is read again after
            // the confirmation dialog because it can change while the dialog waits for the user.
            if (monitoring.IsMTONSignalOn())
            {
                ShowTaskModalErrorMessage("AbsoluteDataEditWindowCantRestartBecauseMTONSignalOnMessage");
                return;
            }
            //再起動してよいか確認する
            if (ShowTaskModalMessage("AbsoluteDataEditWindowConfirmRestartMessage") != MessageBoxResult.OK)
            {
                return;
            }
            //MT-ONﾌﾗｸﾞ取得
            if (monitoring.IsMTONSignalOn())
            {
                ShowTaskModalErrorMessage("AbsoluteDataEditWindowCantRestartBecauseMTONSignalOnMessage");
                return;
            }

            // Only after both checks and the user's OK does the device switch back to normal mode.
            DeviceRestarter restarter = fact.GetInstance<DeviceRestarter>();
            restarter.SwitchToNormalMode();

        }
        #endregion
    }
}
