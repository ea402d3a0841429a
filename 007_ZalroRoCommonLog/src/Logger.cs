/*
 * Wraps a single shared System.Diagnostics TraceSource behind static methods, so any code can log
 * without holding a logger instance. Initialize creates the source by name and Uninitialize
 * flushes, closes and drops it; until Initialize runs, and after Uninitialize, every log call does
 * nothing and every IsOutput check returns false. The level-specific methods pass their format and
 * arguments straight to TraceEvent with a fixed event type. The exception helpers first turn an
 * exception into multi-line text and then log it at their level.
 */
using System;
using System.Diagnostics;

namespace ZalroRo.Common.Log
{
    /// <summary>
    /// ログ出力のクラス
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// デバッグメッセージ
        /// </summary>
        public static bool IsOutputDebugLog
        {
            // Returns false while no source exists; otherwise the source's switch decides, so a
            // caller can test this before building a costly debug message.
            get
            {
                if (traceSource_ == null)
                {
                    return false;
                }
                // ShouldTrace tests the level's flag, so SourceLevels.All enables every check.
                return traceSource_.Switch.ShouldTrace(TraceEventType.Verbose);
            }
        }

        /// <summary>
        /// 情報メッセージ関係
        /// </summary>
        public static bool IsOutputInformationLog
        {
            get
            {
                if (traceSource_ == null)
                {
                    return false;
                }
                // A switch set to Warning excludes this level, because its Warning flags cover
                // only Critical, Error and Warning.
                return traceSource_.Switch.ShouldTrace(TraceEventType.Information);
            }
        }
        /// <summary>
        /// 警告メッセージ関係
        /// </summary>
        public static bool IsOutputWarningLog
        {
            get
            {
                if (traceSource_ == null)
                {
                    return false;
                }
                return traceSource_.Switch.ShouldTrace(TraceEventType.Warning);
            }
        }
        /// <summary>
        /// エラーメッセージ関係
        /// </summary>
        public static bool IsOutputErrorLog
        {
            get
            {
                if (traceSource_ == null)
                {
                    return false;
                }
                return traceSource_.Switch.ShouldTrace(TraceEventType.Error);
            }
        }
        /// <summary>
        /// クリティカルメッセージ
        /// </summary>
        public static bool IsOutputCriticalLog
        {
            get
            {
                if (traceSource_ == null)
                {
                    return false;
                }
                return traceSource_.Switch.ShouldTrace(TraceEventType.Critical);
            }
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        private Logger() { }

        /// <summary>
        /// ログ出力の初期化を行う
        /// </summary>
        /// <param name="sourceName">ソース名</param>
        public static void Initialize(string sourceName)
        {
            // Null and empty names are both rejected, each with an ArgumentNullException that has
            // no parameter name.
            if (string.IsNullOrEmpty(sourceName))
            {
                throw new ArgumentNullException();
            }
            // Closing any earlier source first means a second Initialize flushes and closes the
            // old source before the new one replaces it.
            Uninitialize();
            traceSource_ = new TraceSource(sourceName);
        }

        /// <summary>
        /// ログ出力の終了を行う
        /// </summary>
        public static void Uninitialize()
        {
            if (traceSource_ != null)
            {
                // Flush runs before Close so output still buffered in the listeners is written
                // before they are shut.
                traceSource_.Flush();
                traceSource_.Close();
                // Clearing the field returns the class to its uninitialized state, where logging
                // is silently skipped until Initialize is called again.
                traceSource_ = null;
            }
        }

        /// <summary>
        /// イベントログにメッセージを記述する共通インタフェース。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="format">メッセージの形式</param>
        /// <param name="objects">変換される文字列への形式設定情報</param>
        public static void Information(int eventId, string format, params object[] objects)
        {
            // The null check makes logging before Initialize a no-op; filtering by level is left
            // to the TraceSource switch, not done here.
            if (traceSource_ != null)
            {
                traceSource_.TraceEvent(TraceEventType.Information, eventId, format, objects);
            }
        }

        /// <summary>
        /// イベントログにメッセージを記述する共通インタフェース。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="format">メッセージの形式</param>
        /// <param name="objects">変換される文字列への形式設定情報</param>
        public static void Error(int eventId, string format, params object[] objects)
        {
            if (traceSource_ != null)
            {
                traceSource_.TraceEvent(TraceEventType.Error, eventId, format, objects);
            }
        }

        /// <summary>
        /// イベントログにメッセージを記述する共通インタフェース。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="format">メッセージの形式</param>
        /// <param name="objects">変換される文字列への形式設定情報</param>
        public static void Warning(int eventId, string format, params object[] objects)
        {
            if (traceSource_ != null)
            {
                traceSource_.TraceEvent(TraceEventType.Warning, eventId, format, objects);
            }
        }

        /// <summary>
        /// イベントログにメッセージを記述する共通インタフェース。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="format">メッセージの形式</param>
        /// <param name="objects">変換される文字列への形式設定情報</param>
        public static void Fatal(int eventId, string format, params object[] objects)
        {
            if (traceSource_ != null)
            {
                // Fatal writes at Critical, which is the level IsOutputCriticalLog tests.
                traceSource_.TraceEvent(TraceEventType.Critical, eventId, format, objects);
            }
        }

        /// <summary>
        /// イベントログにメッセージを記述する共通インタフェース。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="format">メッセージの形式</param>
        /// <param name="objects">変換される文字列への形式設定情報</param>
        public static void Debug(int eventId, string format, params object[] objects)
        {
            if (traceSource_ != null)
            {
                // Debug writes at Verbose, which is the level IsOutputDebugLog tests.
                traceSource_.TraceEvent(TraceEventType.Verbose, eventId, format, objects);
            }
        }

        /// <summary>
        /// イベントログに例外を記述する共通インタフェース。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="e">出力する例外</param>
        public static void InformationException(int eventId, Exception e)
        {
            // The null literal binds to the params array itself, so the exception text reaches
            // TraceEvent as the format with a null argument array.
            Information(eventId, GetExceptionLog(e), null);
        }

        /// <summary>
        /// イベントログに例外を記述する共通インタフェース。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="e">出力する例外</param>
        public static void WarningException(int eventId, Exception e)
        {
            Warning(eventId, GetExceptionLog(e), null);
        }

        /// <summary>
        /// イベントログに例外を記述する共通インタフェース。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="e">出力する例外</param>
        public static void ErrorException(int eventId, Exception e)
        {
            Error(eventId, GetExceptionLog(e), null);
        }

        /// <summary>
        /// ログに例外を記述する共通インタフェース。
        /// </summary>
        /// <param name="eventId">イベントID</param>
        /// <param name="e">出力する例外</param>
        public static void FatalException(int eventId, Exception e)
        {
            Fatal(eventId, GetExceptionLog(e), null);
        }

        /// <summary>
        /// 例外情報を取得する
        /// </summary>
        /// <param name="e">例外情報</param>
        /// <returns>例外情報文字列</returns>
        internal static string GetExceptionLog(Exception e)
        {
            // e must not be null, because its members are read without a check.
            string exceptionLog = GetExceptionLogText(e);

            // 内部例外をチェック
            string innerExceptionLog = string.Empty;
            Exception innerEx = e.InnerException;
            // Only the first inner exception is expanded; any InnerException nested inside it is
            // not written.
            if (innerEx != null)
            {
                innerExceptionLog = GetExceptionLogText(innerEx);
            }

            // The InnerException header is always written. With no inner exception the result is
            // the outer text, a newline, "InnerException:", a newline, an empty string and a final
            // newline.
            return string.Format(
                "{0}{1}InnerException:{2}{3}{4}",
                exceptionLog,
                Environment.NewLine,
                Environment.NewLine,
                innerExceptionLog,
                Environment.NewLine
                );
        }

        /// <summary>
        /// 例外情報のログ出力文字列を取得する
        /// </summary>
        /// <param name="e">例外情報</param>
        /// <returns>ログ出力文字列</returns>
        private static string GetExceptionLogText(Exception e)
        {
            // Produces four lines, each ended by a newline: source, full type name, message and
            // stack trace. A null Source or StackTrace, as on an exception that was never thrown,
            // is written as an empty line.
            return string.Format(
                "{0}{1}{2}{3}{4}{5}{6}{7}",
                e.Source,
                Environment.NewLine,
                e.GetType().ToString(),
                Environment.NewLine,
                e.Message,
                Environment.NewLine,
                e.StackTrace,
                Environment.NewLine
                );
        }

        /// <summary>
        /// トレースソース
        /// </summary>
        private static TraceSource traceSource_;
    }
}
