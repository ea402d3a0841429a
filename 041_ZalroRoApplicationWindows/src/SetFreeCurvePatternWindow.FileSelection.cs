/*
 * Part of a WPF editing window for absolute position correction data that plots correction points
 * and spline graphs against position scales. The data set made in CreateDataSetInstance raises
 * change notifications, and OnDataChanged maps each notification id to text box refreshes, scale
 * ranges, colours, control visibility and redraws. SelectAbsoluteFile lets the user pick a
 * correction data file, filtered by device series and motor type, and validates its extension.
 * Files of the wizard-handled type then go through FileOpenWizardWindow with the current data set.
 * MakeProtPointFromRenishawFile pushes target positions and deviations into a template workbook,
 * reads the computed correction values back, and rebuilds the point list, position range and x
 * axis from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ZalroRo.Common.Data;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Windows.View;
using ZalroRo.Application.Windows.ViewModel;

namespace ZalroRo.Application.Windows
{
	/// <summary>
	/// SetFreeCurvePattern.xaml の相互作用ロジック
	/// </summary>
	public partial class SetFreeCurvePatternWindow : WindowBase
	{

		/// <summary>
		/// 絶対位置補正データ特性値
		/// </summary>
		private void InitAbsDataCaractor()
		{
			// Slot 0 gets no unit and zero precision; slots 1 to 6 take their units, and some
			// their precisions, from ABS_INFO0 and ABS_INFO1. Each Explanation is a "_@_"-prefixed
			// resource key string, not display text.
			ABS_DATA_CAHRCTOR[0].unit = "";
			ABS_DATA_CAHRCTOR[0].precision = 0;
			ABS_DATA_CAHRCTOR[0].Explanation = "_@_settings.common_setting_resolution";

			ABS_DATA_CAHRCTOR[1].unit = ABS_INFO0.linerSencerResolution_unit;
			ABS_DATA_CAHRCTOR[1].precision = ABS_INFO0.linerSencerResolution_precision;
			ABS_DATA_CAHRCTOR[1].Explanation = "_@_settings.common_scale_resolution";
			ABS_DATA_CAHRCTOR[2].unit = ABS_INFO0.standardStroke_unit;
			ABS_DATA_CAHRCTOR[2].precision = 0;
			ABS_DATA_CAHRCTOR[2].Explanation = "_@_settings.common_marker_base_stroke";
			ABS_DATA_CAHRCTOR[3].unit = ABS_INFO0.correctionRange_unit;
			ABS_DATA_CAHRCTOR[3].precision = ABS_INFO0.correctionRange_precision;
			ABS_DATA_CAHRCTOR[3].Explanation = "_@_settings.common_correct_range";
			ABS_DATA_CAHRCTOR[4].unit = ABS_INFO0.startingOffset_unit;
			ABS_DATA_CAHRCTOR[4].precision = 0;
			ABS_DATA_CAHRCTOR[4].Explanation = "_@_settings.common_scale_pitch_pulse";
			ABS_DATA_CAHRCTOR[5].unit = ABS_INFO1.displacement_unit1;
			ABS_DATA_CAHRCTOR[5].precision = ABS_INFO1.displacement_precision;
			ABS_DATA_CAHRCTOR[5].Explanation = "_@_settings.common_upper_displacement";
			ABS_DATA_CAHRCTOR[6].unit = ABS_INFO1.displacement_unit1;
			ABS_DATA_CAHRCTOR[6].precision = ABS_INFO1.displacement_precision;
			ABS_DATA_CAHRCTOR[6].Explanation = "_@_settings.common_lower_displacement";

			// Slots 7 to 18 get only an Explanation key; their unit and precision keep whatever
			// values the array entries already held.
			ABS_DATA_CAHRCTOR[7].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[8].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[9].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[10].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[11].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[12].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[13].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[14].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[15].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[16].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[17].Explanation = "_@_settings.common_unused";
			ABS_DATA_CAHRCTOR[18].Explanation = "_@_settings.common_unused";
		}

		#region Implement of WindowBase

		/// <summary>
		/// ウィンドウ毎のリソースファイル
		/// </summary>
		protected Uri LanguageFile
		{
			get
			{
				// A new relative Uri is built on every read from the ResourceUtility.LANGUAGE_FILE
				// constant, so no instance is cached.
				return new Uri(ResourceUtility.LANGUAGE_FILE, UriKind.Relative);
			}
		}

		/// <summary>
		/// コントロール可視性定義ファイル
		/// </summary>
		protected override Uri CtrlVisibilityFile
		{
			get
			{
				// The path is relative, so it resolves against whatever base the caller uses when
				// loading the visibility definition file.
				return new Uri("./Visibilities/SampleVisibilities.xml", System.UriKind.Relative);
			}
		}

		/// <summary>
		/// Returns a fixed key string that the base class uses for this window; it does not vary
		/// with device or motor type.
		/// </summary>
		protected override string getExtWindowKey()
		{
			return "extCharForFreeCurve";
		}

		/// <summary>
		/// Modelデータ生成
		/// </summary>
		/// <returns></returns>
		protected override DataSet CreateDataSetInstance()
		{
			// The new instance is also stored in the ds field, which OnDataChanged and
			// MakeProtPointFromRenishawFile read directly, and the handler is attached before the
			// base class receives it.
			ds = new SetFreeCurvePatternDataSet();
			ds.PropertyChanged += new PropertyChangedEventHandler(SetFreeCurve_PropertyChangedEventHandler);
			return ds;
		}

		/// <summary>
		/// Modelデータの初期化
		/// </summary>
		/// <param name="data"></param>
		protected override void InitializeDataSet(DataSet data)
		{
			(data as SetFreeCurvePatternDataSet).StartingOffset = 1;
			(data as SetFreeCurvePatternDataSet).StartingOffsetView = 1;
			(data as SetFreeCurvePatternDataSet).EncoderResolution = 1;
			(data as SetFreeCurvePatternDataSet).EncoderResolutionView = 1;

		}

		/// <summary>
		/// Modelデータの変更通知ハンドリング
		/// </summary>
		/// <param name="data"></param>
		/// <param name="chgVar"></param>
		protected override void OnDataChanged(DataSet data, object chgVar)
		{
			// Only DataIndex notifications are handled; any other change object returns before the
			// text boxes are touched.
			DataIndex dataIndex = chgVar as DataIndex;
			if (dataIndex == null)
			{
				return ;
			}

			// All eight range text boxes are rewritten on every DataIndex notification, whatever
			// its Id, using fixed-point format with P302DecimalPointNum digits; for example, with
			// 3 digits a MinPosition of 1.5 shows as "1.500".
			maxtTansitionFromTextBox.Text = ds.MinPosition.ToString("F" + P302DecimalPointNum); ;
			maxtTansitionToTextBox.Text = ds.MaxPosition.ToString("F" + P302DecimalPointNum); ;
			maximalRateFromTextBox.Text = ds.MinVelocity.ToString("F" + P302DecimalPointNum); ;
			maximalRateToTextBox.Text = ds.MaxVelocity.ToString("F" + P302DecimalPointNum); ;
			maxAccelerationFromTextBox.Text = ds.MinAcceleration.ToString("F" + P302DecimalPointNum);
			maxAccelerationToTextBox.Text = ds.MaxAcceleration.ToString("F" + P302DecimalPointNum);
			maxThrobFromTextBox.Text = ds.MinJerk.ToString("F" + P302DecimalPointNum);
			maxThrobToTextBox.Text = ds.MaxJerk.ToString("F" + P302DecimalPointNum);

			//コントロールの可視性変更
			Visibility v = System.Windows.Visibility.Visible;
			
			// The Id names the property that changed; ids with no matching case only get the text
			// box refresh above.
			switch(dataIndex.Id)
			{
				case "PatternDataChange":
					SetPointGraph();
					Draw();
					break;
				case "FontSize":
					setScaleTickFontSize(ds.FontSize);
					Draw();
					break;
				case "MaxPosition":
				case "MinPosition":
					// Before the graph scales exist, a position change updates only the text boxes
					// and is not drawn.
					if (yScales == null)
						break;
					yScales[0].SetRange(new Vector(ds.MinPosition, ds.MaxPosition), posScrollBar);
					// yScales[0] follows the raw position range with the scroll bar, while
					// yScales[2] shows the same range multiplied by EncoderResolutionView; for
					// example, -10..10 with a view resolution of 0.5 becomes -5..5.
					if (ds.GetAbsCharControlVisibility(currentEncoder, ds.StartingOffsetVisibility) == Visibility.Visible)
					{
						// ラジオボタンを動かしたときに表示値を変換
						switch (ds.StartingOffsetView)
						{
							case 0:
								// Both StartingOffsetView branches, and the hidden-control branch
								// below, compute the same product, so the radio button value does
								// not change the secondary scale range.
								double max = ds.MaxPosition * ds.EncoderResolutionView;
								double min = ds.MinPosition * ds.EncoderResolutionView;
								yScales[2].SetRange(new Vector(min, max));
								break;
							default:
								double startingOffsetMax = ds.MaxPosition * ds.EncoderResolutionView;
								double startingOffsetMin = ds.MinPosition * ds.EncoderResolutionView;
								yScales[2].SetRange(new Vector(startingOffsetMin, startingOffsetMax));
								break;
						}
					}
					else
					{
						double max = ds.MaxPosition * ds.EncoderResolutionView;
						double min = ds.MinPosition * ds.EncoderResolutionView;
						yScales[2].SetRange(new Vector(min, max));
					}
					Draw();
					break;
				case "Position_ColorBind":
				case "Interpolation_ColorBind":
				case "Velocity_ColorBind":
				case "Acceleration_ColorBind":
				case "Jerk_ColorBind":
					// Ix1 0 addresses the point graph; Ix1 n of 1 or more addresses spline graph
					// n-1 and y scale n-1, so colour index 1 maps to element 0 of those arrays.
					if (dataIndex.Ix1 == 0 )
					{
						//point色設定
						if (pointsGraph != null)
						{
							//point色
							pointsGraph.Attribute.Color = ds.LineColor( 0 );
						}
					}
					else
					{
						if (splineGraphs != null )
						{
							//spline色
							int ix1 = dataIndex.Ix1;
							// ix1 - 1 is used unchecked as an index into splineGraphs and yScales,
							// so an Ix1 beyond their length throws.
							splineGraphs[ ix1 - 1 ].Attribute.Color = ds.LineColor( ix1 );
							graphPanel.SetGraphLineInfo( ix1 - 1, splineGraphs[ ix1 - 1 ].Attribute );
							//target色
							yScales[ ix1 - 1 ].StringColor = ds.LineColor( ix1 );
						}
					}
					// Colour index 1 also recolours the third member of the first scroll group,
					// provided that group has more than two members.
					if( dataIndex.Ix1 == 1 && scrollGroups != null && scrollGroups[0].Count > 2 )
					{
						scrollGroups[0][2].Attribute.Color = ds.LineColor( dataIndex.Ix1 );
					}
					Draw();
					break;
				case "CorrectRange":
					// MasterCycleMovingValue mirrors CorrectRange, so the x axis spans 0 to the
					// correction range.
					ds.MasterCycleMovingValue = ds.CorrectRange;
					if (xScale == null)
						break;
					xScale.SetRange(new Vector(0, ds.MasterCycleMovingValue));
					// The scale is the slider reciprocal; a slider value of 2 gives 0.5 on the x
					// axis.
					xScale.SetScaleAndScroll(1.0 / masterAxisRate_Slider.Value, xScrollBar);
					Draw();
					break;
				case "CorrectRangeViewString":
					// double.Parse uses the current culture and throws FormatException for text
					// that is not a number, such as an empty string.
					ds.CorrectRange = double.Parse( ds.CorrectRangeViewString );
					break;
				case "StartingOffset":
					UpdateCorrectionAmountGraphScale();
					break;
				case "SettingResolutionVisibility":
					// Each visibility case resolves the flag through GetAbsCharControlVisibility
					// with the current encoder and applies the result to a label, input box and
					// unit label trio.
					v = ds.GetAbsCharControlVisibility( currentEncoder, ds.SettingResolutionVisibility );
					settingResolutionTextBlock.Visibility = v;
					resolution_TextBox.Visibility = v;
					settingResolutionUnitTextBlock.Visibility = v;
					break;
				case "EncoderResolutionVisibility":
					v = ds.GetAbsCharControlVisibility( currentEncoder, ds.EncoderResolutionVisibility );
					encoderResolutionTextBlock.Visibility = v;
					encoderResolutionTextBox.Visibility = v;
					encoderResolutionUnitTextBlock.Visibility = v;
					break;
				case "MarkerStandardStrokeVisibility":
					v = ds.GetAbsCharControlVisibility( currentEncoder, ds.MarkerStandardStrokeVisibility );
					standardStrokeTextBlock.Visibility = v;
					standardStrokeTextBox.Visibility = v;
					standardStrokeUnitTextBlock.Visibility = v;
					break;
				case "CorrectRangeVisibility":
					v = ds.GetAbsCharControlVisibility( currentEncoder, ds.CorrectRangeVisibility );
					correctingRangeTextBlock.Visibility = v;
					correctingRangeTextBox.Visibility = v;
					correctingRangeUnitTextBlock.Visibility = v;
					break;
				case "StartingOffsetVisibility":
					v = ds.GetAbsCharControlVisibility( currentEncoder, ds.StartingOffsetVisibility );
					ipuMagnificationTextBlock.Visibility = v;
					ipuMagnificationTextBox.Visibility = v;
					ipuMagnificationUnitTextBlock.Visibility = v;
					break;
			}
		}
		
		/// <summary>
		/// Called on FontSize changes; both guards skip the update until the x and y scales have
		/// been created.
		/// </summary>
		private void setScaleTickFontSize( double fontSize )
		{
			if( xScale == null )
			{
				return;
			}

			if( yScales == null )
			{
				return;
			}

			xScale.TickFontSize = fontSize;
			foreach( Scale yTargetScale in yScales )
			{
				yTargetScale.TickFontSize = fontSize;
			}
		}


		/// <summary>
		/// コントロールの変更ハンドリング
		/// </summary>
		/// <param name="data"></param>
		/// <param name="chgCtrl"></param>
		protected override void OnControlChanged(DataSet data, System.Windows.Controls.Control chgCtrl)
		{
		}

		/// <summary>
		/// 機能種別を取得
		/// </summary>
		/// <returns></returns>
		protected override ResourceUtility.Function getFunction()
		{
			// Returns the funcType field as set elsewhere in the window, not a constant.
			return funcType;
		}

		/// <summary>
		/// INIファイル用データ種生成
		/// </summary>
		/// <returns></returns>
		protected override ResourceUtility.FileType getFileTypeGUI()
		{
			// This and the three overrides below fix the GUI, DAT, VIS and STD file kinds to the
			// absolute position correction variants.
			return ResourceUtility.FileType.GUI_EditAbsolutePositionCorrectData;
		}

		/// <summary>
		/// データファイル用データ種生成
		/// </summary>
		/// <returns></returns>
		protected override ResourceUtility.FileType getFileTypeDAT()
		{
			return ResourceUtility.FileType.DAT_AbsolutePositionCorrectData;
		}

		protected override ResourceUtility.FileType getFileTypeVIS()
		{
			return ResourceUtility.FileType.VIS_EditAbsolutePositionCorrectData;
		}

		protected override ResourceUtility.FileType getFileTypeSTD()
		{
			return ResourceUtility.FileType.STD_AbsolutePositionCorrectData;
		}

		/// <summary>
		/// ファイル選択
		/// </summary>
		/// <returns></returns>
		public string SelectFile()
		{
			// Stays null on cancel or a failed extension check, which is what callers test for.
			string selectedPath = null;
			string filePath = "";
			string currentDirectoryPath = "";

			OpenFileDialog openFileDialog = new OpenFileDialog();

			// The dialog opens in the user's documents folder; the directory saved after a
			// successful pick is not read back here.
			openFileDialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			// set filter
			string motorTypeStr = MotorClassificationEng;
			string ext = "";

			// 指定可能な絶対位置補正データ拡張子を取得(補正データファイルのみ取得)
			ext = ResourceUtility.GetExtension(
				currentDeviceSeries,
				ResourceUtility.FUNCTION_ALL,
				ResourceUtility.FileType.DAT_AbsolutePositionCorrectData,
				ResourceUtility.MOTORCLS_ALL,
				"",
				true);

			// For each known series, a three-part filter is set first and then replaced when the
			// motor type is ROTARY, DISC or LINEAR. Any other series leaves the filter unset.
			if (currentDeviceSeries == "VC2")
			{
				// Filter texts come from language resources, and the "|" separators join whole
				// description|pattern pairs from separate keys.
				openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVC2")
										+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterRENISHAW")
										+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterTauDISC");

				if (motorTypeStr == "ROTARY")
				{
					openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVC2_ROTARY");
				}
				else if (motorTypeStr == "DISC")
				{
					openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVC2_DISC")
											+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterTauDISC");
				}
				else if (motorTypeStr == "LINEAR")
				{
					openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVC2_LINEAR")
											+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterRENISHAW");
				}
			}
			else if (currentDeviceSeries == "VPS")
			{
				openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVPS")
										+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterRENISHAW")
										+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterTauDISC");

				if (motorTypeStr == "ROTARY")
				{
					openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVPS_ROTARY");
				}
				else if (motorTypeStr == "DISC")
				{
					openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVPS_DISC")
											+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterTauDISC");
				}
				else if (motorTypeStr == "LINEAR")
				{
					openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVPS_LINEAR")
											+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterRENISHAW");
				}
			}
			else if (currentDeviceSeries == "VPH")
			{
				openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVPH")
										+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterRENISHAW")
										+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterTauDISC");

				if (motorTypeStr == "ROTARY")
				{
					openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVPH_ROTARY");
				}
				else if (motorTypeStr == "DISC")
				{
					openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVPH_DISC")
											+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterTauDISC");
				}
				else if (motorTypeStr == "LINEAR")
				{
					openFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileFilterVPH_LINEAR")
											+ "|" + LanguageXmlSettings.getValue("AbsoluteDataFileFilterRENISHAW");
				}
			}
			// ext holds the extension from ResourceUtility.GetExtension for DAT correction files,
			// and the "*." prefix is kept as part of DefaultExt.
			openFileDialog.DefaultExt = "*." + ext;

			openFileDialog.RestoreDirectory = true;

			// RestoreDirectory set just above restores the process working directory after the
			// dialog closes, so browsing does not change later relative-path resolution.
			if (showFileDialog(openFileDialog) == System.Windows.Forms.DialogResult.OK)
			{
				//拡張子チェック
				ResourceUtility.ExtCheckReason extCheckResult;
				// The extension is lowercased before checking, so ".DAT" and ".dat" are treated
				// alike; the model type, function and file type lists come from fields of the
				// window.
				if (!ResourceUtility.CheckExtension(System.IO.Path.GetExtension(openFileDialog.FileName).ToLower(),
													ResourceUtility.TYPE_DAT,
													extCheckModelType,
													extCheckFunction,
													extCheckFileTypes,
													out extCheckResult))
				{
					// Model, function and other failures share the "non-series file" message, a
					// file type failure gets its own message, and any remaining reason returns
					// silently.
					if ((extCheckResult == ResourceUtility.ExtCheckReason.ERR_ModelType) ||
						(extCheckResult == ResourceUtility.ExtCheckReason.ERR_Function) ||
						(extCheckResult == ResourceUtility.ExtCheckReason.ERR_Other))
					{
						System.Windows.MessageBox.Show(LanguageXmlSettings.getValue("commonNonSeriesFileError") + openFileDialog.FileName,
							DIALOG_TITLE,
							MessageBoxButton.OK,
							MessageBoxImage.Exclamation);
					}
					else if (extCheckResult == ResourceUtility.ExtCheckReason.ERR_FileType)
					{
						System.Windows.MessageBox.Show(LanguageXmlSettings.getValue("commonNonAbsoluteCorrectDataFileError") + openFileDialog.FileName,
							DIALOG_TITLE,
							MessageBoxButton.OK,
							MessageBoxImage.Exclamation);
					}
					// Returns null here because selectedPath has not been assigned yet.
					return selectedPath;
				}

				// Removing the file name from the full path leaves the folder with its trailing
				// separator; for example, C:\data\a.dat gives "C:\data\". That folder is stored
				// under the "currentdirectory" setting.
				selectedPath = openFileDialog.FileName;
				filePath = System.IO.Path.GetFileName(selectedPath);
				currentDirectoryPath = selectedPath.Replace(filePath, "");
				Common.Config.Settings.SetValue("currentdirectory", currentDirectoryPath, true);
			}
			return selectedPath;
		}

		/// <summary>
		/// 補正データファイル取得
		/// </summary>
		/// <returns></returns>
		public string SelectAbsoluteFile()
		{
			// ファイル選択
			string renishawFilePath = SelectFile();

			// 選択されていない
			if (string.IsNullOrEmpty( renishawFilePath ))
			{
				// Passes the null from a cancelled or rejected selection straight back to the
				// caller.
				return renishawFilePath;
			}

			// ファイルの形式読み込み
			ZalroRo.Application.Data.Files.AbsPosCompensationDataFileType fileType =
				ZalroRo.Application.Data.Files.ABSPosCompensationDataFile.GetFileType(renishawFilePath);

			// Renishawファイル
			if (fileType == ZalroRo.Application.Data.Files.AbsPosCompensationDataFileType.RenishawFile)
			{
				// Excelインストールチェック
				if (!ExcelUtility.IsInstalledExcel())
				{
					string message1 = LanguageXmlSettings.getValue("AbsoluteDataEditWindowNotInstalledExcel");
					ShowErrorMessage( message1 );
					// A missing Excel installation returns string.Empty rather than null; both
					// count as no file for string.IsNullOrEmpty checks.
					return string.Empty;
				}

				SetFreeCurvePatternDataSet currentDataSet = Data as SetFreeCurvePatternDataSet;

				// Excelより補正データ取得
				FileOpenWizardWindow window = new FileOpenWizardWindow();
				// The wizard reads its inputs from its view model, so the encoder, path and live
				// data set must be assigned before ShowDialog. Passing currentDataSet lets the
				// wizard work on the window's own data.
				FileOpenWizardViewModel viewModel = window.DataContext as FileOpenWizardViewModel;
				viewModel.MotorEncoder = this.MotorEncoder;		// モータエンコーダ区分
				viewModel.RenishawFilePath = renishawFilePath;	// Renishawファイルパス
				viewModel.DataSet = currentDataSet;				// 現在のデータセット

				// ウィザードダイアログ呼び出し
				bool? result = window.ShowDialog();

				// ダイアログ終了状態NG
				if (result == false)
				{
					// ShowDialog returns a nullable bool, so only an explicit false clears the
					// path; a null result keeps it.
					renishawFilePath = null;
				}
			}
			// タウ測定サンプル
			else if (fileType == ZalroRo.Application.Data.Files.AbsPosCompensationDataFileType.TauDiscFile)
			{
				// Excelインストールチェック
				if (!ExcelUtility.IsInstalledExcel())
				{
					string message1 = LanguageXmlSettings.getValue("AbsoluteDataEditWindowNotInstalledExcel");
					ShowErrorMessage( message1 );
					return string.Empty;
				}
			}
			// TauDiscFile paths are only checked for Excel and returned without a wizard, and
			// other file types are returned unchanged.
			return renishawFilePath;
		}

		#endregion

		/// <summary>
		/// 補正データファイル取得
		/// </summary>
		/// <returns></returns>
		private bool MakeProtPointFromRenishawFile()
		{
			// Creates one ExcelUtility with the constructor flag set to true and hands it to the
			// overload that does the work.
			bool ret = true;
			ExcelUtility excelUt = new ExcelUtility(true);
			try
			{
				ret = MakeProtPointFromRenishawFile(excelUt);
			}
			finally
			{
				// Quit runs in finally, so the spreadsheet instance is closed even if reading or
				// writing cells throws.
				excelUt.Quit();
			}
			return ret;
		}

		/// <summary>
		/// 補正データファイル取得
		/// </summary>
		/// <returns></returns>
		private bool MakeProtPointFromRenishawFile(ExcelUtility excelUt)
		{
			// isClosed records whether the Middle marker case found an exact zero target; it later
			// selects which CreateAbsPosComDataList overload is used.
			bool isClosed = false;
			bool ret = true;

			// ウィザード設定内容取得
			ZalroRo.Application.Data.Files.ApcDataCreateFile.XlsRenishaw xlsRenishaw = apcDataCreate_.XlsRenishawSetting;

			string munerical_iputiCellAddressHead = "";
			int munerical_inputiCellAddressTail = 0;
			// The measure-position cell gives the target column (munerical_iputiCellAddressHead)
			// and the first data row (munerical_inputiCellAddressTail), which also anchors the row
			// insertion below.
			ExcelUtility.SplitExcelPos(xlsRenishaw.InputMeasurePosCell.CellPosition, out munerical_iputiCellAddressHead, out munerical_inputiCellAddressTail);

			string munerical_inputiCellAddressHead = "";
			int munerical_inputdCellAddressTail = 0;
			// The similarly named pair here is the correction-input cell; its column
			// (munerical_inputiCellAddressHead) and row (munerical_inputdCellAddressTail) place
			// the deviation values.
			ExcelUtility.SplitExcelPos(xlsRenishaw.InputCorrectDataCell.CellPosition, out munerical_inputiCellAddressHead, out munerical_inputdCellAddressTail);

			string munerical_outputCellAddressHead = "";
			int munerical_outputCellAddressTail = 0;
			// The output cell gives the column and first row where the workbook's computed
			// correction values are read back.
			ExcelUtility.SplitExcelPos(xlsRenishaw.OutputCorrectDataCell.CellPosition, out munerical_outputCellAddressHead, out munerical_outputCellAddressTail);

			// ファイル取得
			string filepath = System.IO.Path.Combine(Environment.CurrentDirectory, GlobalVariableSet.getCommonDataRelativePath(), xlsRenishaw.FileName);

			// The workbook is a template resolved under the common data folder and is opened
			// hidden with alerts suppressed.
			excelUt.XlsStartVisibility = false;
			excelUt.DisplayAlerts = false;

			// Excel開く
			object bookObj = excelUt.OpenFile(filepath);
			object worksheetsObj = excelUt.GetWorksheets(bookObj);
			object sheetObj = null;

			// modelデータ
			SetFreeCurvePatternDataSet data = Data as SetFreeCurvePatternDataSet;

			// 測定シート読み込み
			sheetObj = excelUt.GetSheet(worksheetsObj, xlsRenishaw.SerialEncoderSheet.SheetName);
			object cell = excelUt.GetRange(
								sheetObj,
								xlsRenishaw.EncoderResolutionCell.CellPosition);

			// レゾリューションの単位合わせて格納
			double convNum = ConvertMicrometerToInputUnit(data.EncoderResolutionUnit);
			// The resolution is converted into the template's input unit before writing, using the
			// factor from ConvertMicrometerToInputUnit for data.EncoderResolutionUnit.
			excelUt.SetCellText(cell, data.EncoderResolution * convNum);
			excelUt.ReleaseComObject(cell, true);

			// 理想位置リストを昇順にする
			data.TargetsValues.Sort();

			// マークの位置情報が終点からだったら
			if (data.MarkerPosition == SetFreeCurvePatternDataSet.MarkerPositions.End)
			{
				// 傾きのリストも反転
				data.DeviationsValues.Reverse();
			}

			// 理想位置数分下に以下の行を挿入
			object rows = excelUt.GetRange(sheetObj, munerical_inputiCellAddressTail + ":" + munerical_inputiCellAddressTail);
			// The first data row is copied and rows tail+1 through tail+Count are inserted. For
			// example, with a first row of 10 and 5 targets, rows 11:15 are inserted.
			excelUt.Copy(rows);
			object range = excelUt.GetRange(sheetObj, (munerical_inputiCellAddressTail + 1) + ":" + (data.TargetsValues.Count + munerical_inputiCellAddressTail).ToString());
			excelUt.Insert(range, null);

			object cellControl = null;

			// 理想位置
			for (int i = 0; i < data.TargetsValues.Count; i++)
			{
				// Targets are written in ascending order because the list was sorted above; row i
				// holds target i.
				cellControl = excelUt.GetRange(sheetObj, munerical_iputiCellAddressHead + (munerical_inputiCellAddressTail + i));
				excelUt.SetCellText(cellControl, data.TargetsValues[i]);
			}
			excelUt.ReleaseComObject(rows, true);
			excelUt.ReleaseComObject(range, true);

			// 傾き
			for (int i = 0; i < data.DeviationsValues.Count; i++)
			{
				// For the End marker case, the deviations written here are in the reversed order
				// produced above.
				cellControl = excelUt.GetRange(sheetObj, munerical_inputiCellAddressHead + (munerical_inputdCellAddressTail + i));
				excelUt.SetCellText(cellControl, data.DeviationsValues[i]);
			}
			excelUt.ReleaseComObject(cellControl, true);

			// markerList gathers values for targets below the reference point, and correction2List
			// those at or above it. correctionList is the combined sequence used for the min/max
			// range.
			List<int> markerList = new List<int>();
			List<int> correctionList = new List<int>();
			List<int> correction2List = new List<int>();

			// I0を基準位置にする場合
			if (data.MarkerPosition == SetFreeCurvePatternDataSet.MarkerPositions.Middle)
			{
				// The search walks the sorted targets to the first zero (isClosed true) or the
				// first positive value. If every target is negative, kizyunti stays 0 and isClosed
				// stays false.
				isClosed = false;

				// 理想位置が0の行番号
				int kizyunti = 0;

				// 理想位置0検索ループ
				for (int i = 0; i < data.TargetsValues.Count; i++)
				{
					// 0あり
					if (data.TargetsValues[i] == 0)
					{
						isClosed = true;
						kizyunti = i;
						break;
					}
					// 正の値を検索したら
					else if (data.TargetsValues[i] > 0)
					{
						isClosed = false;
						kizyunti = i;
						break;
					}
				}

				// 0がある場合
				if (isClosed)
				{
					// CorrectRange is set from the first and last sorted targets; with targets -5
					// to 5 it becomes 10000.
					data.CorrectRange = CalcCorrectRange(
											data.TargetsValues[0],
											data.TargetsValues[data.TargetsValues.Count() - 1]);
					// 負分の傾きの値
					cellControl = null;
					// With targets [-2,-1,0,1,2], kizyunti is 2: output rows 0 and 1 go to
					// markerList and rows 3 and 4 to correction2List. The zero row is replaced by
					// a literal 0, giving five values.
					for (int i = 0; i < kizyunti; i++)
					{
						cellControl = excelUt.GetRange(sheetObj, munerical_outputCellAddressHead + (munerical_outputCellAddressTail + i));
						markerList.Add((int)(double)excelUt.GetCellValue(cellControl));
					}

					// 正分の傾きの値
					for (int i = kizyunti + 1; i < data.TargetsValues.Count; i++)
					{
						// Each output cell value is cast to double and then truncated to int, so
						// 12.9 becomes 12 and -12.9 becomes -12.
						cellControl = excelUt.GetRange(sheetObj, munerical_outputCellAddressHead + (munerical_outputCellAddressTail + i));
						correction2List.Add((int)(double)excelUt.GetCellValue(cellControl));
					}

					// 各リスト結合
					correctionList.AddRange(markerList);                                       //開始値
					correctionList.Add(0);                                                    //0
					correctionList.AddRange(correction2List);                                  //終了値

					excelUt.ReleaseComObject(cellControl, true);

				}
				else
				{
					// When no target is exactly zero, kizyunti points at the first positive
					// target, and that row is read into correction2List instead of being skipped.
					data.CorrectRange = CalcCorrectRange(
											data.TargetsValues[0],
											data.TargetsValues[data.TargetsValues.Count() - 1]);
					// 負分の傾きの値
					cellControl = null;
					// With targets [-2,-1,1,2], kizyunti is 2: rows 0 and 1 go to markerList and
					// rows 2 and 3 to correction2List.
					for (int i = 0; i < kizyunti; i++)
					{
						cellControl = excelUt.GetRange(sheetObj, munerical_outputCellAddressHead + (munerical_outputCellAddressTail + i));
						markerList.Add((int)(double)excelUt.GetCellValue(cellControl));
					}

					// 正分の傾きの値
					for (int i = kizyunti; i < data.TargetsValues.Count; i++)
					{
						cellControl = excelUt.GetRange(sheetObj, munerical_outputCellAddressHead + (munerical_outputCellAddressTail + i));
						correction2List.Add((int)(double)excelUt.GetCellValue(cellControl));
					}

					// 各リスト結合
					correctionList.AddRange(markerList);                                       //開始値
					// The inserted 0 makes correctionList one longer than the target count here.
					// It only feeds the min/max range, because this case builds the pattern list
					// from the two partial lists.
					correctionList.Add(0);                                                    //0
					correctionList.AddRange(correction2List);                                  //終了値

					excelUt.ReleaseComObject(cellControl, true);
				}
			}

			// I0を始点にする場合
			else if (data.MarkerPosition == SetFreeCurvePatternDataSet.MarkerPositions.Start)
			{
				// With the marker at the start, row 0's output is replaced by 0 and rows 1 to
				// Count-1 are read, keeping one value per target.
				data.CorrectRange = CalcCorrectRange(
										data.TargetsValues[0],
										data.TargetsValues[data.TargetsValues.Count() - 1]);
				// 傾きの値
				cellControl = null;
				// cellControl stays null if there is only one target, and that null is what
				// ReleaseComObject then receives.
				correctionList.Add(0);                                                    //0
				for (int i = 1; i < data.TargetsValues.Count; i++)
				{
					cellControl = excelUt.GetRange(sheetObj, munerical_outputCellAddressHead + (munerical_outputCellAddressTail + i));
					correctionList.Add((int)(double)excelUt.GetCellValue(cellControl));
				}
				excelUt.ReleaseComObject(cellControl, true);
			}

			// I0を終点にする場合
			else if (data.MarkerPosition == SetFreeCurvePatternDataSet.MarkerPositions.End)
			{
				data.CorrectRange = CalcCorrectRange(
										data.TargetsValues[0],
										data.TargetsValues[data.TargetsValues.Count() - 1]);
				// 傾きの値
				object cellControl2 = null;

				// With the marker at the end, rows 0 to Count-2 are read and the final slot is a
				// literal 0, mirroring the Start case.
				for (int i = 0; i < data.TargetsValues.Count - 1; i++)
				{
					cellControl2 = excelUt.GetRange(sheetObj, munerical_outputCellAddressHead + (munerical_outputCellAddressTail + i));
					correctionList.Add((int)(double)excelUt.GetCellValue(cellControl2));
				}

				// An empty TargetsValues list would already have failed at the TargetsValues[0]
				// index in CalcCorrectRange, so each branch assumes at least one target.
				correctionList.Add(0);                                                    //0

				excelUt.ReleaseComObject(cellControl2, true);

			}

			// ストローク
			data.MarkerStandardStroke = (int)(data.CorrectRange / data.EncoderResolution);

			// モデルデータのmin/max
			double max = correctionList.Max();
			// MarkerStandardStroke, set just above, is truncated to int from CorrectRange divided
			// by EncoderResolution; a range of 10000 with resolution 3 gives 3333.
			double min = correctionList.Min();
			// Max rounds down to a multiple of THICKNESS_MAX and adds one step, so with a step of
			// 10 a max of 37 gives 40 and an exact 40 gives 50. C# % keeps the sign, so a min of
			// -23 gives -23+3-10 = -30.
			data.MaxPosition = max - (max % THICKNESS_MAX) + THICKNESS_MAX;
			data.MinPosition = min - (min % THICKNESS_MAX) - THICKNESS_MAX;

			// リストをクリア
			data.PatternDataList.Clear();

			// リストにAPC格納
			if ((data.MarkerPosition == SetFreeCurvePatternDataSet.MarkerPositions.Middle) && !isClosed)
			{
				// The Middle case without a zero target builds the pattern from the separate lower
				// and upper lists. Every other case uses the combined correctionList.
				CreateAbsPosComDataList(ds.PatternDataList, markerList, correction2List);
			}
			else
			{
				// The point list is rebuilt from scratch each time, since the list was cleared
				// just above.
				CreateAbsPosComDataList(ds.PatternDataList, correctionList);
			}


			// 読み込みデータ数の合計がCycleResolutionを超過した場合メッセージを表示
			if (data.PatternDataList.Count > data.CycleResolution)
			{
				// The check runs after the pattern list, position range and stroke have been
				// updated, so those changes remain on the data set when false is returned.
				ShowApcDataFileReadErrorMessage();
				return false;
			}

			// Dataセットに補正範囲と計測座標の範囲を格納
			data.CorrectRange = data.PatternDataList[data.PatternDataList.Count - 1].X;

			// スクロールバー設定
			xScale.SetRange(new System.Windows.Vector(0, data.MasterCycleMovingValue));

			// 横軸ラベル設定
			data.MasterSettingUnit = "[" + data.CorrectRangeUnit + "]";
			// Before this, CorrectRange is reset to the X of the last pattern point, so it may
			// differ from the target-span value used for the stroke. The axis label is the
			// correct-range text followed by the bracketed unit.
			xScale.Label = LABEL_CORRECT_RANGE + data.MasterSettingUnit;

			// ポイントグラフ作成
			SetPointGraph();
			// 描画
			graphPanel.Draw();

			// Reaching here always returns the initial true; the only false return is the
			// CycleResolution overflow above.
			return ret;
		}

		/// <summary>
		/// 補正範囲を求める
		/// </summary>
		/// <returns></returns>
		private double CalcCorrectRange(double start, double end)
		{
			// Takes the span between the first and last sorted target positions and scales by
			// 1000. Example: targets from -5 to 5 give 10000, and targets from 2 to 5 give 3000.
			return (end - start) * 1000;
		}
	}
}
