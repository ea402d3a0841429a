using ZalroRo.Common.Mvvm;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.Oscilloscope;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Common.Graph;
using System.Windows;
using ZalroRo.Application.Windows;
using ZalroRo.Common.Xml;
using ZalroRo.Resource;
using ZalroRo.Application.Merge;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Service.IOData;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// グラフ表示状態の各フェイズ
    /// </summary>
    public enum MeasurementTypes
    {
        /// <summary>
        /// ジェネラルHV
        /// </summary>
        General = 0,

        /// <summary>
        /// 速度調整信号
        /// </summary>
        Speed = 1,

        /// <summary>
        /// 信号信号
        /// </summary>
        Signal = 2,
        /// <summary>
        /// トルク信号
        /// </summary>
        Torque = 3,

        /// <summary>
        /// 電流信号
        /// </summary>
        Current = 4,
        /// <summary>
        /// 未計測
        /// </summary>
        Invalid = 9,

        /// <summary>
        /// 計測対象選択
        /// </summary>
        TargetSelect = 10
    }

    /// <summary>
    /// グラフ単位の種類
    /// </summary>
    public enum UnitTypes
    {
        /// <summary>
        /// 速度
        /// </summary>
        Speed = 0,

        /// <summary>
        ///％
        /// </summary>
        Percent = 1,

        /// <summary>
        /// rpm
        /// </summary>
        Rpm = 2,

        /// <summary>
        /// N
        /// </summary>
        N = 3,

        /// <summary>
        /// No unit. The values match the OscTest UnitTypes one for one, so keep both enums aligned.
        /// This file's MeasurementTypes also has Current = 4, which the OscTest version lacks.
        /// </summary>
        None = 99
    }

    /// <summary>
    /// 設定終了イベントハンドラー
    /// </summary>
    public delegate void SettingEndEventHandler(object sender, SettingEndEventArgs e);
}
