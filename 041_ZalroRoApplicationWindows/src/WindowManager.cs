/*
 * Keeps a process-wide registry of tool windows, keyed by window type and a serial number per
 * type, with each entry holding a WindowStatus: its window, view model and communication flag.
 * Callers register a status with AddManagedWindow, which assigns the type's next serial and
 * returns it, and they keep that serial to fetch or remove the entry later. Queries work by type,
 * by type and serial, or by the class of the window or view model. The next serial is the highest
 * existing serial for the type plus one, or 0 when none exist, so removing the highest entry lets
 * its number be used again. Titles come from the window itself, or else from a language-file map
 * built once at type initialization.
 */
using System.Collections.Generic;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Windows.Model;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 本体ソフト用ウィンドウ情報管理
    /// </summary>
    public class WindowManager
    {
        /// <summary>
        /// ウィンドウタイプ
        /// </summary>
        public enum Types
        {
            /// <summary>
            /// パラメータ設定
            /// </summary>
            ParameterSetting,

            /// <summary>
            /// パラメータ比較
            /// </summary>
            ParameterCompare,

            /// <summary>
            /// プログラム設定
            /// </summary>
            ProgramSetting,

            /// <summary>
            /// プログラム比較
            /// </summary>
            ProgramCompare,

            /// <summary>
            /// 間接データ設定
            /// </summary>
            IndirectDataSetting,

            /// <summary>
            /// 間接データ比較
            /// </summary>
            IndirectDataCompare,

            /// <summary>
            /// オシロスコープ
            /// </summary>
            Oscilloscope,

            /// <summary>
            /// 応答性テスト
            /// </summary>
            OscPosTest,

            /// <summary>
            /// ニューラルアダプティブチューニング
            /// </summary>
            ObdeLor,

            /// <summary>
            /// FFTスペクトラム
            /// </summary>
            FrequencySpectrum,

            /// <summary>
            /// 周波数特性測定
            /// </summary>
            FrequencyResponse,

            /// <summary>
            /// セルフチューニング診断
            /// </summary>
            SelfDiag,

            /// <summary>
            /// 自動チューニングのレベル設定
            /// </summary>
            AutoTuningLevel,

            /// <summary>
            /// 自動チューニング
            /// </summary>
            AutoTuning,

            /// <summary>
            /// オートアジャストメント
            /// </summary>
            AutoAdjustment,

            /// <summary>
            /// リアルタイムサーボアジャストメント
            /// </summary>
            RealTimeServoAdjustment,

            /// <summary>
            /// 自動リアルタイムサーボアジャストメント
            /// </summary>
            AutoRealTimeServoAdjustment,

            /// <summary>
            /// テストオペレーション
            /// </summary>
            TestOperation,

            /// <summary>
            /// スイッチボックスモニタ
            /// </summary>
            SwitchBox,

            /// <summary>
            /// ファンクショナルモードスイッチング
            /// </summary>
            FunctionalModeSwitching,

            SelectMenu,

            /// <summary>
            /// シミュレーションモード切替
            /// </summary>
            SimModeSwitching,

            /// <summary>
            /// フリーカーブパターン設定
            /// </summary>
            FreeCurvePattern,

            /// <summary>
            /// 駆動系の設定・通信画面（管理データ、システム/ユーザパラメータ、位置決めテーブル、ポイントデータ設定・ティーチング、一括データ通信、位置モニタ）
            /// </summary>
            MANAGEMENT_DATA_SETTING,
            /// <summary>
            /// These seven types, like MANAGEMENT_DATA_SETTING above, have no entry in
            /// WINDOW_TITLE_MAP, so GetWindowTitle returns string.Empty for them.
            /// </summary>
            SYSTEM_PARAMETER_SETTING,
            USER_PARAMETER_SETTING,
            POSITIONING_TABLE_SETTING,
            POINT_DATA_SETTING,
            POINT_DATA_TEACHING,
            BULK_DATA_COMMUNICATION,
            POSITION_MONITOR,

            /// <summary>
            /// なし
            /// </summary>
            None
        }

        /// <summary>
        /// ウィンドウタイトル情報マップ
        /// </summary>
        private static readonly Dictionary<Types, string> WINDOW_TITLE_MAP = GetWindowTitleMap();

        /// <summary>
        /// インスタンス
        /// </summary>
        private static WindowManager instance_ = new WindowManager();

        /// <summary>
        /// 状態情報管理対象ウィンドウの管理用辞書
        /// </summary>
        private Dictionary<ManagedKey, WindowStatus> managedDic_;

        /// <summary>
        /// Private constructor; instance_ is the only object ever created.
        /// </summary>
        private WindowManager()
        {
            managedDic_ = new Dictionary<ManagedKey, WindowStatus>();
        }

        /// <summary>
        /// インスタンス
        /// </summary>
        public static WindowManager Instance
        {
            get { return instance_; }
        }

        /// <summary>
        ///  指定ウィンドウタイプ、シリアル番号で管理済みウィンドウか判定する
        /// </summary>
        /// <param name="type">ウィンドウタイプ</param>
        /// <param name="serial">シリアル番号</param>
        /// <returns>true:管理対象、false:管理対象ではない</returns>
        public bool HasManagedWindow(Types type, int serial)
        {
            // A fresh key is built for each lookup, so matching depends on ManagedKey equality
            // comparing type and serial.
            var key = new ManagedKey(type, serial);
            if (managedDic_.ContainsKey(key))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///  指定ウィンドウタイプが管理対象なのか判定する
        /// </summary>
        /// <param name="type">ウィンドウタイプ</param>
        /// <returns>true:管理対象、false:管理対象ではない</returns>
        public bool HasManagedWindows(Types type)
        {
            var max = 0;
            // The serial found is discarded; the result is true if any entry of the type exists,
            // including one with serial 0.
            return GetLatestSerialNumber(type, out max);
        }

        /// <summary>
        /// 指定ウィンドウタイプが通信中の管理対象なのか判定する
        /// </summary>
        /// <param name="type">ウィンドウタイプ</param>
        /// <returns>true:管理対象、false:管理対象ではない</returns>
        public bool HasDuringCommunicationWindow(Types type)
        {
            // The first entry of the requested type whose status has IsDuringCommunication set
            // ends the scan.
            foreach (var key in managedDic_.Keys)
            {
                if (key.WinType == type &&
                    GetManagedWindow(key.WinType, key.SerialNumber).IsDuringCommunication)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///  指定ウィンドウタイプのウィンドウが管理されているか判定する
        /// </summary>
        public bool HasManagedWindow(Types type)
        {
            // Same result as HasManagedWindows(type).
            return HasManagedWindows(type);
        }

        /// <summary>
        /// 指定ウィンドウタイプで最後に管理対象にしたウィンドウを取得する（無い場合はnull）
        /// </summary>
        public WindowStatus GetManagedWindow(Types type)
        {
            int serial;
            // With serials 0 and 3 registered for a type, this returns the status with serial 3;
            // with none registered, it returns null.
            return GetLatestSerialNumber(type, out serial) ? GetManagedWindow(type, serial) : null;
        }

        /// <summary>
        /// 指定クラス（ウィンドウまたはViewModel）の管理対象があるか判定する
        /// </summary>
        public bool HasManagedWindows<T>()
        {
            // A non-null title counts, even string.Empty, so an entry with no window and an
            // unmapped type still makes this return true.
            return GetManagedWindowTitle<T>(false) != null;
        }

        /// <summary>
        /// 指定クラス（ウィンドウまたはViewModel）の通信中の管理対象があるか判定する
        /// </summary>
        public bool HasDuringCommunicationWindow<T>()
        {
            return GetManagedWindowTitle<T>(true) != null;
        }

        /// <summary>
        /// 指定クラス（ウィンドウまたはViewModel）の管理対象のウィンドウ名を取得する（無い場合はnull）
        /// </summary>
        /// <param name="duringCommunication">true:通信中のものに限る</param>
        public string GetManagedWindowTitle<T>(bool duringCommunication)
        {
            foreach (var pair in managedDic_)
            {
                var status = pair.Value;
                // T may match either the window or the view model; with duringCommunication false,
                // the communication flag is ignored.
                if ((status.ManagedWindow is T || status.ManagedViewModel is T) && (!duringCommunication || status.IsDuringCommunication))
                {
                    // The first match in dictionary enumeration order is returned, and Dictionary
                    // does not promise an order, so with several matches it is unspecified whose
                    // title comes back.
                    return status.ManagedWindow != null ? status.ManagedWindow.Title : GetWindowTitle(pair.Key.WinType);
                }
            }
            return null;
        }

        /// <summary>
        /// 管理対象ウィンドウを追加する
        /// </summary>
        /// <param name="type">ウィンドウタイプ</param>
        /// <param name="win">管理情報</param>
        /// <param name="latestSerial">割り当てたシリアル番号</param>
        public void AddManagedWindow(Types type, WindowStatus win, out int latestSerial)
        {
            var max = 0;
            // With serials 0, 1 and 4 registered, max becomes 5; with none registered, it becomes
            // 0. The new serial is above every serial for the type, so the Add below does not
            // collide with a key this method created.
            if (GetLatestSerialNumber(type, out max))
            {
                max++;
            }
            else
            {
                max = 0;
            }
            var key = new ManagedKey(type, max);
            latestSerial = max;

           // 管理対象ウィンドウを追加
           managedDic_.Add(key, win);
        }

        /// <summary>
        /// 管理対象ウィンドウを取得する
        /// </summary>
        /// <param name="type">ウィンドウタイプ</param>
        /// <param name="serial">シリアル番号</param>
        /// <returns>管理対象ウィンドウが存在しない場合はnullを返す</returns>
        public WindowStatus GetManagedWindow(Types type, int serial)
        {
            // Checked first so that a missing key returns null rather than throwing
            // KeyNotFoundException.
            if (HasManagedWindow(type, serial))
            {
                // ウィンドウを取得
                var key = new ManagedKey(type, serial);
                return managedDic_[key];
            }

            return null;
        }

        /// <summary>
        /// 管理対象ウィンドウを削除する
        /// </summary>
        /// <param name="type">ウィンドウタイプ</param>
        /// <param name="serial">シリアル番号</param>
        public void RemoveManagedWindow(Types type, int serial)
        {
            // ウィンドウが管理対象か
            if (HasManagedWindow(type, serial))
            {
                // ウィンドウ管理辞書から削除する
                var key = new ManagedKey(type, serial);
                // Other entries keep their serials; nothing is renumbered.
                managedDic_.Remove(key);
            }
        }

        /// <summary>
        /// すべてのウィンドウの通信フラグを解除する
        /// </summary>
        public void ReleaseCommunicationFlag()
        {
            foreach (var winStatus in managedDic_.Values)
            {
                // Only a property of each value changes and the dictionary itself is not modified,
                // so enumerating Values here does not throw.
                winStatus.IsDuringCommunication = false;
            }
        }

        /// <summary>
        /// 指定ウィンドウタイプに該当するウィンドウタイトル情報
        /// </summary>
        /// <param name="type">指定ウィンドウタイプ</param>
        /// <returns>他に認識できない場合はstring.Empty</returns>
        public string GetWindowTitle(Types type)
        {
            // Types missing from the map yield string.Empty, not null, which GetManagedWindowTitle
            // depends on to return non-null.
            var ret = string.Empty;
            if (WINDOW_TITLE_MAP.ContainsKey(type))
            {
                ret = WINDOW_TITLE_MAP[type];
            }

            return ret;
        }

        /// <summary>
        /// 指定ウィンドウタイプの最新のシリアル番号を取得する
        /// </summary>
        /// <param name="type">ウィンドウタイプ</param>
        /// <returns>true:シリアル番号取得、false:シリアルない開いてない</returns>
        private bool GetLatestSerialNumber(Types type, out int serial)
        {
            // 該当ウィンドウの最新のシリアル番号を取得する
            var find = false;
            serial = 0;
            foreach (var key in managedDic_.Keys)
            {
                // The comparison uses >= so that an entry with serial 0 still sets find; the loop
                // ends holding the largest serial for the type.
                if (key.WinType == type && key.SerialNumber >= serial)
                {
                    serial = key.SerialNumber;
                    find = true;
                }
            }

            return find;
        }

        /// <summary>
        /// ウィンドウタイトル情報マップの取得
        /// 多言語対応をするにあたり、言語ファイルから取得するにあたり起動時に呼出
        /// 取得する。使う文字列が変わる場合はこの処理を再度実行するよう考慮すること。
        /// </summary>
        /// <returns>ウィンドウタイプとウィンドウタイトルのMap</returns>
        private static Dictionary<Types, string> GetWindowTitleMap()
        {
            // Runs once during static initialization, before instance_ is created, because static
            // field initializers run in textual order; types not listed here have no title.
            return new Dictionary<Types, string> {
                { Types.FrequencyResponse               , Xml.LanguageXmlSettings.getValue("commonFrequencyResponseWindow")      },
                { Types.SelfDiag                        , Xml.LanguageXmlSettings.getValue("commonSelfDiagWindow")               },
                { Types.AutoTuningLevel                 , Xml.LanguageXmlSettings.getValue("commonAutoTuningLevelWindow")        },
                { Types.AutoTuning                      , Xml.LanguageXmlSettings.getValue("commonAutoTuningWindow")             },
                { Types.AutoAdjustment                  , Xml.LanguageXmlSettings.getValue("commonAutoAdjustmentWindow")         },
                { Types.RealTimeServoAdjustment         , Xml.LanguageXmlSettings.getValue("commonRealTimeServoWindow")          },
                { Types.AutoRealTimeServoAdjustment     , Xml.LanguageXmlSettings.getValue("commonAutoRealTimeServoWindow")      },
                { Types.TestOperation                   , Xml.LanguageXmlSettings.getValue("commonTestOperationWindow")          },
                { Types.SwitchBox                       , Xml.LanguageXmlSettings.getValue("commonSwitchBoxWindow")              },
                { Types.FunctionalModeSwitching         , Xml.LanguageXmlSettings.getValue("commonFunctionalModeSwitchingWindow")},
             };
        }
    }
}
