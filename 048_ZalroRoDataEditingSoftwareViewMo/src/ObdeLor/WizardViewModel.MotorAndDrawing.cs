/*
 * Converts motor settings into display values, works out inertia values, writes a timestamped name
 * string to the device, switches network mode, animates a running indicator and draws a
 * position-range dial on a WPF Canvas. Values read through usb and strings from bound text-box
 * properties are turned into strings on other bound properties; nothing is returned to the view
 * directly. DrawUpdate rebuilds the whole picture on each call, choosing one of three DrawUpdate*
 * methods from the parsed range and switch texts, and the Make* helpers create shapes already
 * placed with Canvas.SetLeft/SetTop. SaveParameterNameToDevice encodes the name through
 * EncodeDataName and writes it in chunks, and the WroteParameterName flag makes later calls return
 * at once. NiEATlog holds only the latest step name, which LogSave writes to a log file before
 * zipping the log directory.
 */
using ZalroRo.DataEditingSoftware.ViewModels.ObdeLor;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Usb;
using ZalroRo.Resource;
using ZalroRo.Service.UnitSystem;
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;
using System.Windows.Shapes;

using Point = System.Windows.Point;
using System.Windows.Threading;
using System.Linq;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// ObdeLor Wizard画面のViewModelです。
    /// </summary>
    public partial class WizardViewModel :ViewModelBase
    {
        #region 非公開メソッド

        /// <summary>
        /// 参照デバイスのリストを作る。
        /// </summary>
        private void MakeCheckParaDevList()
        {
            // Items are appended in a fixed order with no Clear first, so the list's final
            // contents depend on what it held before the call. Anything that reads
            // CheckParaDevList by position relies on this exact order.
            CheckParaDevList.Add(P179Device);
            CheckParaDevList.Add(P180Device);
            CheckParaDevList.Add(P211Device);
            CheckParaDevList.Add(P214Device);
            CheckParaDevList.Add(P215Device);
            CheckParaDevList.Add(P217Device);
            CheckParaDevList.Add(P219Device);
            CheckParaDevList.Add(P220Device);
            CheckParaDevList.Add(P222Device);
            CheckParaDevList.Add(P225Device);
            CheckParaDevList.Add(P226Device);
            CheckParaDevList.Add(P229Device);
            CheckParaDevList.Add(P229Device);
            CheckParaDevList.Add(P231Device);
            CheckParaDevList.Add(P232Device);
            CheckParaDevList.Add(P233Device);
            CheckParaDevList.Add(P233Device);
            CheckParaDevList.Add(P330Device);
            CheckParaDevList.Add(P330Device);
            CheckParaDevList.Add(P331Device);
            CheckParaDevList.Add(P331Device);
            CheckParaDevList.Add(P331Device);
            CheckParaDevList.Add(P332Device);
            CheckParaDevList.Add(P332Device);
            CheckParaDevList.Add(P332Device);
            CheckParaDevList.Add(P333Device);
            CheckParaDevList.Add(P333Device);
            CheckParaDevList.Add(P333Device);
            CheckParaDevList.Add(P334Device);
            CheckParaDevList.Add(P334Device);
            CheckParaDevList.Add(P334Device);
            CheckParaDevList.Add(P342Device);
            CheckParaDevList.Add(P342Device);
            CheckParaDevList.Add(P609Device);
            CheckParaDevList.Add(P610Device);
            // P823Device is added only when SwitchType is VD, so the list is one entry longer for
            // that switch type.
            if (SwitchType == switchtype.VD)
            {
                CheckParaDevList.Add(P823Device);
            }
        }

        /// <summary>
        /// リニアとロータリーで表示にこだわりたい場合使用
        /// </summary>
        /// <param name="unit">リニアは([mm]),ロータリーは([rad]):上限</param>
        /// <param name="unitsec">リニアは([mm/s]),ロータリーは([rad/s]):上限</param>
        private void MotorTypeUnitSet(string unit, string unitsec)
        {
            // These two strings are the unit labels shown next to the converted distance and speed
            // values that MotorValueUpdate fills in.
            networkdistanceUnitTextBlock = unit;
            networkspeedUnitTextBlock = unitsec;
        }

        /// <summary>
        /// 開始直後の移動量/角度と開始直後の移動速度/角速度、
        /// 移動量/角度と移動速度/角度を読むことで上限を算出
        /// </summary>
        private void MotorValueUpdate()
        {
            try
            {
                // All four converted outputs use the format string held in F2, so changing it
                // changes every displayed value in both branches.
                string HYOJI = F2;
                double cal = 0;
                double REDUCTION_RATIO;
                // WIZARD_CHANGE_DONE以降に P248 を見て切り替え可にしているため
                // ここでは必ず保存済みのパラメータを見ている 
                if (ReadP164 == 0)
                {
                    // A zero ReadP164 is treated as unset and ReadP061 supplies the ratio; any
                    // non-zero ReadP164 takes priority. The ratio is a divisor in both branches
                    // below.
                    REDUCTION_RATIO = ReadP061;
                }
                else
                {
                    REDUCTION_RATIO = ReadP164;
                }

                //リニアとロータリーで分大攣するのか・・・まあ同じモーターが管理てきるが時計回り等についてが別になるため・・・分岐
                if (MotorType == LINER)
                {
                    // The linear factor is K = (P017 raw / 1000) / ratio × ReadP163 / ReadP162.
                    // For example, a raw value of 10000, a ratio of 10 and ReadP163 equal to
                    // ReadP162 give K = 10000 / 1000 / 10 = 1, so an input of 5 shows as 5.
                    // Division by a zero ratio or ReadP162 does not throw for double; it gives
                    // Infinity or NaN text instead of reaching the catch. A failed USB read does
                    // throw and lands in the catch.
                    double deviceP017Value = usb.ReadLongData(Usb.DeviceTypes.System, P017Devicenum);
                    //0.01mm/s*10000= 1mm/s /1000, max32768
                    double K = ((deviceP017Value / 1000) / REDUCTION_RATIO) * ReadP163 / ReadP162;

                    //[mm]
                    if (double.TryParse(StartdistanceTextBox, out cal))
                    {
                        // Each text box is parsed on its own, so an unparsable entry blanks only
                        // its matching output and the other three are still converted with the
                        // same K.
                        networkstartdistanceTextBox = (K * cal).ToString(HYOJI);
                    }
                    else
                    {
                        // An empty string, rather than zero, marks an input that did not parse.
                        networkstartdistanceTextBox = "";
                    }

                    //[mm/s]
                    if (double.TryParse(StartMovementSpeedTextBox, out cal))
                    {
                        networkstartspeedTextBox = (K * cal).ToString(HYOJI);
                    }
                    else
                    {
                        networkstartspeedTextBox = "";
                    }

                    //[mm]
                    if (double.TryParse(distanceTextBox, out cal))
                    {
                        networkdistanceTextBox = (K * cal).ToString(HYOJI);
                    }
                    else
                    {
                        networkdistanceTextBox = "";
                    }

                    //[mm/s]
                    if (double.TryParse(speedTextBox, out cal))
                    {
                        networkspeedTextBox = (K * cal).ToString(HYOJI);
                    }
                    else
                    {
                        networkspeedTextBox = "";
                    }
                }
                else
                {
                    // 360°／(リデューサ比N×センサ分解能N)
                    double K = ((360 / REDUCTION_RATIO) * ReadP163 / ReadP162);

                    //[rad]
                    if (double.TryParse(StartdistanceTextBox, out cal))
                    {
                        // The rotary factor is K = (360 / ratio) × ReadP163 / ReadP162. The device
                        // is not read here. For example, a ratio of 36 with ReadP163 equal to
                        // ReadP162 gives K = 10, so an input of 2 shows as 20.
                        networkstartdistanceTextBox = (K * cal).ToString(HYOJI);
                    }
                    else
                    {
                        networkstartdistanceTextBox = "";
                    }
                    //[rad/s]
                    if (double.TryParse(StartMovementSpeedTextBox, out cal))
                    {
                        networkstartspeedTextBox = (K * cal).ToString(HYOJI);
                    }
                    else
                    {
                        networkstartspeedTextBox = "";
                    }
                    //[rad]
                    if (double.TryParse(distanceTextBox, out cal))
                    {
                        networkdistanceTextBox = (K * cal).ToString(HYOJI);
                    }
                    else
                    {
                        networkdistanceTextBox = "";
                    }
                    //[rad/s]
                    if (double.TryParse(speedTextBox, out cal))
                    {
                        networkspeedTextBox = (K * cal).ToString(HYOJI);
                    }
                    else
                    {
                        networkspeedTextBox = "";
                    }
                }
            }
            catch
            {
                // Only the distance and speed outputs are cleared here. The two start-value
                // outputs keep whatever was last assigned before the exception.
                networkdistanceTextBox = "";
                networkspeedTextBox = "";
            }
        }

        /// <summary>
        /// 慣量比
        /// </summary>
        private void GetrInertia()
        {
            //都合上、慣量比を使う場合はTokuteiSetupControlViewModelのHandleGuiControlUpdateTaskやID_Ore_TOKUTEIで使われるGlobal.GetValue(GlobalVariableSet.GlobalKeys.rInertia)には保存の時にGetInertiaValueで得た値が入る  
            //           それ以上にWizardや従来からNiEAT、ID_O以外の画面ではデバイスから直読みしているのでGlobal.GetValue(GlobalVariableSet.GlobalKeys.rInertia)がNULLか否かで処理が異なる

            //Global.GetValue(GlobalVariableSet.GlobalKeys.rInertia)はNUllで作るのがDBnullを防ぐる方法
            string rInertiaF = global.GetValue(GlobalVariableSet.GlobalKeys.rInertiaF) as string;
            // The `as string` casts give null for a missing key or a non-string value, and
            // GetInertiaValue treats null the same as an empty string.
            string rInertiaL = global.GetValue(GlobalVariableSet.GlobalKeys.rInertiaL) as string;

            // The combined result, which can be null, is stored in nd.rInertiaValue for later use
            // by code outside this method.
            nd.rInertiaValue = GetInertiaValue(rInertiaF, rInertiaL);
        }

        /// <summary>
        /// 慣量比の値を取得する
        /// </summary>
        /// <param name="rInertiaF">rInertiaFのString</param>
        /// <param name="rInertiaL">rInertiaLのString</param>
        /// <returns>慣量比の値</returns>
        private string GetInertiaValue(string rInertiaF, string rInertiaL)
        {

            // 共にNullまたはemptyの場合はデバイス値を確認し、無値なら空白を設定
            if (string.IsNullOrEmpty(rInertiaF) && string.IsNullOrEmpty(rInertiaL))
            {
                // When neither global value is set, the value read from the device is used. That
                // value is null if the USB read failed.
                return GetSpecialInertiaValue();
            }
            //共に値が有る場合は平均を設定
            else if (!string.IsNullOrEmpty(rInertiaF) && !string.IsNullOrEmpty(rInertiaL))
            {
                // When both values are present their mean is returned with seven decimals. For
                // example, "1.2" and "1.4" give "1.3000000". A value that fails to parse under the
                // current culture counts as 0, so "x" and "2" give "1.0000000".
                double lRInertiaF = 0;
                double.TryParse(rInertiaF, out lRInertiaF);

                double lRInertiaL = 0;
                double.TryParse(rInertiaL, out lRInertiaL);

                return ((lRInertiaF + lRInertiaL) / 2).ToString("F7");
            }
            else if (string.IsNullOrEmpty(rInertiaF))
            {
                // When only one value is set, that string is returned as it is, without parsing or
                // reformatting to seven decimals.
                return rInertiaL;
            }
            else if (string.IsNullOrEmpty(rInertiaL))
            {
                return rInertiaF;
            }

            return null;
        }

        public String GetSpecialInertiaValue()
        {
            try
            {
                // The raw long is scaled by 1e-7. For example, 12345678 becomes 1.2345678 and is
                // returned as "1.2345678". Any exception from the read is swallowed and null is
                // returned.
                double rInertia = usb.ReadLongData(Usb.DeviceTypes.System, P029Devicenum) * 0.0000001;   //LongBuffer
                return rInertia.ToString("F7");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the relative difference (atInertia − rInertia) / rInertia. For example, "3" and
        /// "2" give 0.5. Either string failing to parse gives 0, so 0 can mean either a real zero
        /// or bad input. An rInertia of 0 gives Infinity, or NaN when both are 0, because double
        /// division does not throw.
        /// </summary>
        public double GetInertiaRatio(string atInertia, string rInertia)
        {
            double dAtInertia;
            if (!double.TryParse(atInertia, out dAtInertia))
            {
                return 0;
            }

            double dRInertia;
            if (!double.TryParse(rInertia, out dRInertia))
            {
                return 0;
            }

            return (dAtInertia - dRInertia) / dRInertia;
        }

        /// <summary>
        /// ファイルにコメントを書く
        /// </summary>
        private bool SaveParameterNameToDevice()
        {
            // NiEATlog is overwritten at each step, so after a failure it still reads "_Call".
            // LogSave later writes whichever value it holds.
            NiEATlog = "SaveParameterNameToDevice_Call";
            // デバイス保存処理
            if (WroteParameterName)
            {
                // 保存済みならスキップ
                return true;
            }

            // This must equal the marker that EncodeDataName appends, because the copy loop below
            // stops at the first byte with this value.
            const byte endMark = 26;
            string maxDev = "R7100";
            // コネクトしている製品のNiEATコメント名を取得
            string dataName = DateTime.Now.ToString(DATE_TIME) + "_Wizard_adjustment_parameter";
            // 間接指定で設定
            Usb.DeviceTypes type = Usb.DeviceTypes.Analog;
            int deviceCode = 0;
            // The fixed device string is split into a device type and a start address. If the
            // split fails, false is returned before anything is written.
            if (Usb.SplitDeviceCode(maxDev, out type, out deviceCode) == false)
            {
                // 分解失敗
                return false;
            }
            // FIXデバイスのワードアドレス数=200
            const int maxByte = 200;
            byte[] name;
            // EncodeDataName uses an exception fallback, so text it cannot encode throws. That
            // exception is turned into a false result here.
            try
            {
                // 文字列をバイト配列にエンコード
                name = EncodeDataName(dataName, maxByte);
            }
            catch
            {
                // エンコード失敗
                return false;
            }
            // A null or zero-length encoding is rejected before any device write.
            if (name == null || name.Length == 0)
            {
                // エラー
                return false;
            }

            try
            {
                // breakFlg persists across chunks. Once the marker has been copied, later chunks
                // stay as freshly allocated zero bytes, but they are still written so that all 200
                // bytes of the area are overwritten.
                bool breakFlg = false;
                // GUIのデータの第1バイトから順にlengthバイト解析する。
                for (int index = 0; index < maxByte;)
                {
                    // 200 bytes are sent in chunks of at most 56: 56, 56, 56 and finally 32.
                    int count = Math.Min(56, maxByte - index);
                    byte[] data =
                        new byte[count];
                    for (int i = 0; i < data.Length; i++)
                    {
                        // GUI側のバイトを順に解析
                        int curIndex = index + i;
                        // Copying stops at the end of the encoded name or after the marker. The
                        // rest of the chunk keeps its zero bytes.
                        if (breakFlg || name.Length < curIndex)
                        {
                            // 文字保存終わり or 解析終需耙p意
                            break;
                        }
                        // The marker byte itself is copied and written, so the device sees where
                        // the name ends.
                        data[i] = name[curIndex];
                        if (data[i] == endMark)
                        {
                            // 終需Received
                            breakFlg = true;
                            break;
                        }
                    }
                    //使用バイト数はマシンコードが32767まで対応なら32768バイトデバイスは足りない、データ側は100超える（第2パラメータと第6パラメータで１００バイト）
                    usb.WriteByteData(type, deviceCode, count, data);
                    // The byte offset in the name advances by the chunk size, while the device
                    // address advances by the number of word blocks that
                    // Usb.GetWordDeviceBlockCount reports for that many bytes.
                    index += count;
                    deviceCode += Usb.GetWordDeviceBlockCount(count);
                }

                // The flag is set only after every chunk has been written. A failure partway
                // leaves it false, so the next call writes the whole name again from the first
                // address.
                WroteParameterName = true;
            }
            catch
            {
                // エラー
                return false;
            }

            // Reaching this point means the name was written on this call. The early return for an
            // already-written name skips this update.
            NiEATlog = "SaveParameterNameToDevice_Done";
            return true;
        }

        /// <summary>
        /// データ名を指定文字数にエンコードする。
        /// </summary>
        /// <param name="dataName">データ名</param>
        /// <param name="maxByte">最大バイト数</param>
        private byte[] EncodeDataName(string dataName, int maxByte)
        {
            const byte endMark = 26;
            // UTF-8 with EncoderExceptionFallback makes GetByteCount and GetBytes throw on text
            // that cannot be encoded, such as a lone surrogate, rather than silently replacing it.
            Encoding encoding = System.Text.Encoding.GetEncoding(
                "utf-8",
                new EncoderExceptionFallback(),
                new DecoderReplacementFallback());

            // 文字列が規定バイトを超える場合、後ろから1文字ずつ削除。
            int byteCount = encoding.GetByteCount(dataName);
            // The name is shortened one text element at a time, so a surrogate pair or a combining
            // sequence is never split. The loop repeats until the byte count is no more than
            // maxByte. An empty name has zero bytes and skips the loop.
            while (maxByte < byteCount)
            {
                var info = new System.Globalization.StringInfo(dataName);
                dataName = info.SubstringByTextElements(
                    0,
                    (info.LengthInTextElements - 1));
                byteCount = encoding.GetByteCount(dataName);
            }

            // バイト列に変換
            byte[] bytes = encoding.GetBytes(dataName);

            // 1byte 終需Added
            if (bytes.Length < maxByte)
            {
                // The marker is appended only when there is room. For example, a 40-byte name
                // becomes 41 bytes, while a name of exactly maxByte bytes gets no marker, and the
                // caller then copies it in full.
                bytes = new List<byte>(bytes) { endMark }.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// 気筒数を取得します。
        /// </summary>
        public void GetGainNum()
        {
            try
            {
                // A failed read is swallowed, so nd.GainNum keeps its previous value.
                nd.GainNum = usb.ReadLongData(Usb.DeviceTypes.Analog, C107Devicenum);
            }
            catch
            {

            }
        }

        /// <summary>
        /// テストモータ動作中かどうかを切替える
        /// </summary>
        /// <param name="vis">Trueは動作中、Fallsは停止中</param>
        public void UpDateRunningdisplay(bool vis = true)
        {
            // Each call with vis true moves the alpha by 17, in the sequence 0, 17, …, 238, then
            // 255, where the direction flips, and back down to 0. A call with false resets the
            // phase and returns early, so RunningBackColor keeps the last brush it was given.
            RunningVisibility = vis;
            if(!vis)
            {
                colorff = 0;
                colordir = true;
                return;
            }
            else
            {
                if (colordir)
                {
                    colorff += 17;
                    if (colorff > 238)
                    {
                        colorff = 255;
                        colordir = false;
                    }
                }
                else
                {
                    colorff -= 17;
                    if (colorff < 17)
                    {
                        colorff = 0;
                        colordir = true;
                    }
                }
                
            }
            // Only the alpha changes; the colour stays yellow (255, 255, 0) at the current fade
            // level.
            RunningBackColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(colorff,255,255,0));
        }

        /// <summary>
        /// チューニングレベルによる切換え制度変更
        /// </summary>
        public void MaintenanceChangeSeq()
        {
            // The outcome is reported through NetChangeseqText, Netwokchangedone and
            // NextbuttonEnable. A missing device, a read exception and a failed reconnect all
            // produce the same disconnect state, with the Next button disabled.
            if (usb.CheckDevice())
            {
                try
                {
                    // The switch below acts on only two values of this word: 2 and 1. Any other
                    // value falls through to the hard-switch message with Next still enabled.
                    int b = usb.ReadWordData(Usb.DeviceTypes.Analog, 224);

                    switch (b)
                    {
                        case 2:
                            // For value 2, the not-needed text is shown only if no change has been
                            // completed yet, so a finished change keeps its done message. Next is
                            // enabled either way.
                            if (Netwokchangedone == false)
                            {
                                NetChangeseqText = WIZARD_NEED_NOT;
                            }
                            NextbuttonEnable = true;
                            return;
                        case 1:
                            // For value 1, b is reused for a second word. If that word is 1, the
                            // cable message is shown and the mode is left unchanged.
                            b = usb.ReadWordData(Usb.DeviceTypes.Analog, 979);
                            if (b == 1)
                            {
                                NetChangeseqText = WIZARD_NETWORK_CABLE;
                                Netwokchangedone = false;
                                NextbuttonEnable = false;
                                return;
                            }
                            // The mode write comes before the wait and the reopen attempts, so the
                            // reconnection happens after the device has been told to switch.
                            ChangeNetWorkMode(false);
                            //ネットワークが接続されるまで待つ残需ネットワーク待機の動作があるので、
                            //Closeの残需システムを崩壊させるため待つなら再度Openはできない、Open中ならCloseできないため（少なくともWinXPでは）
                            //200msで成功率８０％、１キロで９０％
                            Thread.Sleep(1000);
                            // count tracks successful reopens. The loop breaks on the twelfth
                            // success: successes 1 to 11 raise count to 11, and the next success
                            // finds count > 10. Otherwise it makes 50 attempts, 100 ms apart, with
                            // exceptions ignored.
                            int count = 0;
                            for(int i=0;i<50;i++)
                            {
                                try
                                {
                                    if (usb.ReOpenDevice())
                                    {
                                        if(count > 10)
                                        {
                                            break;
                                        }
                                        count++;
                                    }
                                }catch
                                {
                                }
                                Thread.Sleep(100);
                            }
                            // The final CheckDevice alone decides the result, whatever the
                            // individual reopen attempts returned.
                            if (usb.CheckDevice())
                            {
                                NetChangeseqText = WIZARD_CHANGE_DONE;
                                Netwokchangedone = true;
                                NextbuttonEnable = true;
                            }
                            else
                            {
                                NetChangeseqText = WIZARD_USB_DISCONNECT;
                                Netwokchangedone = false;
                                NextbuttonEnable = false;
                            }
                            
                            return;
                    }
                    NetChangeseqText = WIZARD_HARD_SWITCH;
                    Netwokchangedone = false;
                    NextbuttonEnable = true;
                }
                catch
                {
                    NetChangeseqText = WIZARD_USB_DISCONNECT;
                    Netwokchangedone = false;
                    NextbuttonEnable = false;
                }
            }
            else
            {
                NetChangeseqText = WIZARD_USB_DISCONNECT;
                Netwokchangedone = false;
                NextbuttonEnable = false;
            }
        }

        /// <summary>
        /// ネットワークへの切替え
        /// </summary>
        /// <param name="tonet">Trueで切替え残需Falseで元仕 FixedDevice2000</param>
        private void ChangeNetWorkMode(bool tonet)
        {
            // The tuning-level device gets the long value 4 when tonet is true and 5 when it is
            // false. The only call shown passes false.
            if (tonet)
            {
                usb.WriteLongData(Usb.DeviceTypes.Analog, TuningLvDevicenum, 4);
            }
            else
            {
                usb.WriteLongData(Usb.DeviceTypes.Analog, TuningLvDevicenum, 5);
            }
        }

        /// <summary>
        /// Canvasの描画を更新する
        /// </summary>
        private void DrawUpdate()
        {
            // Clearing first means each call replaces the previous drawing instead of stacking
            // canvases.
            this.Children.Clear();

            //最初の位置に図形を作る
            Canvas canvas = new Canvas();
            // A white 300×200 rectangle at the origin forms the background that everything else is
            // drawn over.
            canvas.Children.Add(MakeRectangle(300, 200, System.Windows.Media.Brushes.White, System.Windows.Media.Brushes.White, 0, 0));
            canvas.Children.Add(MakeText(0, 0, 20, 300, WIZARD_POSITION_RANGE, 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Left, System.Windows.VerticalAlignment.Center));

            double posrange;
            double posswitch;

            // The failure drawing is used when either text does not parse, the range is zero, or
            // |switch| ≥ |range|. For example, range 100 with switch 100 fails, switch 0 gives the
            // plain range drawing, and switch -25 gives the switch drawing. The `&&` short-circuit
            // means posswitch is only read once both parses have succeeded.
            if (!(double.TryParse(positionrangeTextBox, out posrange) && double.TryParse(positionrangeswitchTextBox, out posswitch))||posrange  == 0 || System.Math.Abs(posrange) <= System.Math.Abs(posswitch))
            {
                //マージンが０は奇数でマイナスでSwitchを動かす位置が移動残需値以上なら出来ない
                DrawUpdateFail(canvas);
            }
            else
            {
                if (posswitch == 0)
                {
                    //マージンがゼロならスイッチによる使い分け無残需
                    DrawUpdateRange(canvas, posrange);
                }
                else
                {
                    DrawUpdateSwitch(canvas, posrange, posswitch);
                }
            }
            // Lines are offset to (100, 50), the circle's top-left corner, and MakeLine takes X1,
            // X2, Y1, Y2. So these four dashed lines are the vertical and horizontal diameters and
            // the two diagonals of the 100-pixel circle, drawn last so they sit over any fill.
            canvas.Children.Add(MakeLine(50, 50, 0, 100, System.Windows.Media.Brushes.Black, 4, 100, 50));
            canvas.Children.Add(MakeLine(0, 100, 50, 50, System.Windows.Media.Brushes.Black, 4, 100, 50));
            canvas.Children.Add(MakeLine(15, 85, 15, 85, System.Windows.Media.Brushes.Black, 4, 100, 50));
            canvas.Children.Add(MakeLine(15, 85, 85, 15, System.Windows.Media.Brushes.Black, 4, 100, 50));
            this.Children.Add(canvas);
        }

        /// <summary>
        /// Failの描画
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawUpdateFail(Canvas canvas)
        {
            // The plain circle gets "- - -" at the same four label positions the other drawings
            // use: top, left (right-aligned), bottom and right (left-aligned).
            canvas.Children.Add(MakeCircle(100, 100, System.Windows.Media.Brushes.Black, System.Windows.Media.Brushes.Transparent, 100, 50));
            canvas.Children.Add(MakeText(0, 30, 20, 300, "- - -", 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center));
            canvas.Children.Add(MakeText(0, 90, 20, 100, "- - -", 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Right, System.Windows.VerticalAlignment.Center));
            canvas.Children.Add(MakeText(0, 150, 20, 300, "- - -", 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center));
            canvas.Children.Add(MakeText(200, 90, 20, 100, "- - -", 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Left, System.Windows.VerticalAlignment.Center));
        }

        /// <summary>
        /// Rangeだけの描画
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="posrange"></param>
        private void DrawUpdateRange(Canvas canvas, double posrange)
        {
            // The label at each quarter mark is |range| / 4 times its quarter number, truncated.
            // For range 100 this gives 0 at the top, 50 at the bottom, and 25 and 75 at the sides,
            // swapped by UnitMotorCCWYes. For range -10 the values are 2, 5 and 7, and the footer
            // reads "0 ⇔ 9".
            Ellipse ell = MakeCircle(100, 100, System.Windows.Media.Brushes.Black, System.Windows.Media.Brushes.Transparent, 100, 50);
            canvas.Children.Add(ell);

            double posrangediv = (System.Math.Abs(posrange) / 4); //四等分した値

            canvas.Children.Add(MakeText(0, 30, 20, 300, "0", 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center));
            
            canvas.Children.Add(MakeText(0, 150, 20, 300, System.Math.Truncate(posrangediv * 2).ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center));

            if (UnitMotorCCWYes)
            {
                canvas.Children.Add(MakeText(0, 90, 20, 100, System.Math.Truncate(posrangediv).ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Right, System.Windows.VerticalAlignment.Center));

                canvas.Children.Add(MakeText(200, 90, 20, 100, System.Math.Truncate(posrangediv * 3).ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Left, System.Windows.VerticalAlignment.Center));
            }
            else
            {
                canvas.Children.Add(MakeText(0, 90, 20, 100, System.Math.Truncate(posrangediv * 3).ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Right, System.Windows.VerticalAlignment.Center));

                canvas.Children.Add(MakeText(200, 90, 20, 100, System.Math.Truncate(posrangediv).ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Left, System.Windows.VerticalAlignment.Center));
            }
            canvas.Children.Add(MakeText(0, 180, 20, 300, "0 ⇔ " + (System.Math.Abs(posrange) - 1).ToString(), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Right, System.Windows.VerticalAlignment.Center));
        }

        /// <summary>
        /// スイッチポジションありの描画
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="posrange"></param>
        /// <param name="posswitch"></param>
        private void DrawUpdateSwitch(Canvas canvas, double posrange, double posswitch)
        {

            // A light blue circle is drawn first, and the orange wedge added later marks the
            // switch portion on top of it.
            Ellipse ell = MakeCircle(100, 100, System.Windows.Media.Brushes.Black, System.Windows.Media.Brushes.LightSkyBlue, 100, 50);
            canvas.Children.Add(ell);

            double posswitchcalc;
            // A positive switch is used as it is. A negative one counts back from the range, so
            // range 100 with switch -25 gives posswitchcalc = 75.
            if (posswitch > 0)
            {
                posswitchcalc = posswitch;
            }
            else
            {
                posswitchcalc = System.Math.Abs(posrange) + posswitch; //微用値の絜対値＋スイッチ位置はオーバーフロー分の値が求められる
            }

            double R = 50.0;

            //角度調整
            double posswitchtheta = 360 * posswitchcalc / System.Math.Abs(posrange) + 90;
            // The wedge angle is 360 × calc / |range| + 90, wrapped below 360. For example, calc
            // 75 on range 100 gives 270 + 90 = 360, which wraps to 0, and calc 25 gives 180.
            if (posswitchtheta >= 360)
            {
                posswitchtheta = posswitchtheta - 360;
            }

            //図形
            //弧度を求める
            double radian = Math.PI * posswitchtheta / 180;
            // (x, y) is the point on a 50-pixel radius at that angle, measured from the circle
            // centre.
            double x = R * System.Math.Cos(radian);
            double y = R * System.Math.Sin(radian);


            // radian is reused as the sweep angle without the +90 offset, and only decides
            // IsLargeArc. For example, calc 75 of 100 gives 3π/2, which is more than π, so the
            // large arc is drawn.
            radian = Math.PI * (360 * posswitchcalc / System.Math.Abs(posrange)) / 180;

            //終点（始点は共通）
            Point point1 = new Point(R * 3, R * 2);
            // point1 (150, 100) is the circle centre and point2 (150, 50) is its top, because the
            // circle sits at (100, 50) with diameter 100.
            Point point2 = new Point(R * 3, R);
            Point P;

            System.Windows.Shapes.Path path1 = new System.Windows.Shapes.Path();
            // y is subtracted because canvas Y grows downward. For calc 25 of 100, x = -50 and y ≈
            // 0. The counter-clockwise branch puts P at (100, 100) and fills the top-left quarter;
            // the other branch mirrors x, putting P at (200, 100), and fills the top-right
            // quarter.
            if (UnitMotorCCWYes)
            {
                //反時計回り
                // アーク始点
                P = new Point((R * 3) + x, (R * 2) - y);

                // 描画対象の列挙
                path1.Data = new PathGeometry(new[]
                {
                    // 始点とコレクションの指定
                    // PathSegmentは図形の描画単位を表す。
                    // IsClosed = true; path.Dataが閉じた図形になる（つまり始点と終点が結ばれる）
                    new PathFigure(point1, new PathSegment[]
                            {
                                // 終点
                                new LineSegment(point2, true),
                                // アーク情報  0度の方向ベクトルを基準に回転した方向に IsLargeArc == true なら180度回転
                                new ArcSegment(P, new Size(R, R), 0, radian > Math.PI, SweepDirection.Counterclockwise, true),
                                // 始点に戻る直線の始点はarcSegment終点
                                new LineSegment(point1, true)},
                            true)
                });
            }
            else
            {
                //時計回り
                // アーク終点
                P = new Point((R * 3) - x, (R * 2) - y);
                // The path goes from the centre to P, arcs counter-clockwise to the top, and
                // returns to the centre. The PathFigure is closed, so the wedge shape is filled.
                path1.Data = new PathGeometry(new[]
                {
                    new PathFigure(point1, new PathSegment[]
                            {
                                // ラインセグメント(終点)
                                new LineSegment(P, true),
                                new ArcSegment(point2, new Size(R, R), 0, radian > Math.PI, SweepDirection.Counterclockwise, true),
                                new LineSegment(point1, true)},
                        true)
                });
            }

            //塗りつぶし色
            path1.Fill = Brushes.Orange;

            //線の色
            path1.Stroke = Brushes.Black;
            // The wedge is added after the blue circle so it draws on top of it.
            canvas.Children.Add(path1);

            //標示
            //軸上(位置0の標示)
            canvas.Children.Add(MakeText(0, 30, 20, 300, 0.ToString(), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center));

            double posrangediv = (System.Math.Abs(posrange) / 4); //四等分した値
            // Only negative switches reach this branch here, because DrawUpdate sends a zero
            // switch to DrawUpdateRange. posswitchcalc is lowered by one for the label comparisons
            // (75 becomes 74) and restored after them.
            if (posswitch <= 0)
            {
                posswitchcalc--;//スイッチ位置の番号＝ポジションプラス実際の位置：そんなため１減算
            }

            //振り分けポジションから見える値の書き方（レンジ標示の場合はどちらも出て残需スイッチありの場合は送られてくる値によって標示が上手くはまらないため）
            if (UnitMotorCCWYes)
            {
                // Each quarter label stays positive if its value does not pass the switch point;
                // otherwise it is replaced by the opposite quarter's value, negated. For range 100
                // with switch 30, the left label stays 25, the bottom becomes -50 and the right
                // becomes -25.
                double drawrangediv = System.Math.Truncate(posrangediv); //オーバーフローしないかのチーク
                if (posrangediv > posswitchcalc)
                {
                    drawrangediv = -System.Math.Truncate(posrangediv * 3);
                }
                canvas.Children.Add(MakeText(0, 90, 20, 100, drawrangediv.ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Right, System.Windows.VerticalAlignment.Center));

                drawrangediv = System.Math.Truncate(posrangediv * 2);
                if (posrangediv * 2 > posswitchcalc)
                {
                    drawrangediv *= -1;
                }

                ContentControl text = MakeText(0, 150, 20, 300, drawrangediv.ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center);
                canvas.Children.Add(text);

                drawrangediv = System.Math.Truncate(posrangediv * 3);
                if (posrangediv * 3 > posswitchcalc)
                {
                    drawrangediv = -System.Math.Truncate(posrangediv);
                }
                canvas.Children.Add(MakeText(200, 90, 20, 100, drawrangediv.ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Left, System.Windows.VerticalAlignment.Center));

            }
            else
            {
                // This branch compares the truncated values with the switch point, unlike the CCW
                // branch, which compares raw quarters. For range 100 with switch 30, the left
                // label becomes -25, the bottom becomes -50 and the right stays 25.
                double drawrangediv = System.Math.Truncate(posrangediv * 3);
                if (drawrangediv > posswitchcalc)
                {
                    drawrangediv = -System.Math.Truncate(posrangediv);
                }
                canvas.Children.Add(MakeText(0, 90, 20, 100, drawrangediv.ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Right, System.Windows.VerticalAlignment.Center));
                drawrangediv = System.Math.Truncate(posrangediv * 2);
                if (drawrangediv > posswitchcalc)
                {
                    drawrangediv *= -1;
                }
                ContentControl text = MakeText(0, 150, 20, 300, drawrangediv.ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center);
                canvas.Children.Add(text);
                drawrangediv = System.Math.Truncate(posrangediv);
                if (drawrangediv > posswitchcalc)
                {
                    drawrangediv = -System.Math.Truncate(posrangediv * 3);
                }
                canvas.Children.Add(MakeText(200, 90, 20, 100, drawrangediv.ToString(F0), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Left, System.Windows.VerticalAlignment.Center));
            }
            //スイッチにより可変する値

            if (posswitch <= 0)
            {
                posswitchcalc++;
            }
            // The footer defaults are "0 ⇔ -1" and "calc ⇔ -(|range| − calc − 1)". For range 100
            // with switch 30, the second footer reads "30 ⇔ -69".
            double Sideswitch_dec_sd = -1;

            double Sideswitch_dec_pk = posswitchcalc;

            //V-DIIで数字が重なるとき
            double Sideswitch_inc_11 = -(System.Math.Abs(posrange) - posswitchcalc - 1);

            //スイッチで入残需ほうが１でスイッチの初期位置＝レンジバーの上鳄
            if ((System.Math.Abs(posrange) - 1) == System.Math.Abs(posswitch))
            {
                // When |switch| is |range| − 1, fixed values are used. Switch 99 on range 100
                // gives "0 ⇔ 99" and "0 ⇔ 1". Switch -99 gives "0 ⇔ -1" and "0 ⇔ -99".
                if (posswitch < 0)
                {
                    Sideswitch_dec_sd = -1;
                    Sideswitch_dec_pk = 0;
                    Sideswitch_inc_11 = posswitch;
                }
                else
                {
                    Sideswitch_dec_sd = posswitch;
                    Sideswitch_dec_pk = 0;
                    Sideswitch_inc_11 = 1;
                }

            }
            //マイナスで振り分ける場合かつレンジバーの下鳄
            else if (posswitch < 0)
            {
                // Other negative switches take one off both ends. For range 100 with switch -25,
                // calc is 75 and the second footer reads "74 ⇔ -25".
                Sideswitch_dec_pk--;
                Sideswitch_inc_11--;
            }
            // The two footers are right-aligned at y 160 and y 165. The second has a 50-pixel
            // height, so its vertically centred text lands lower than the first.
            canvas.Children.Add(MakeText(0, 160, 20, 300, "0 ⇔ " + Sideswitch_dec_sd.ToString(), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Right, System.Windows.VerticalAlignment.Center));
            canvas.Children.Add(MakeText(0, 165, 50, 300, Sideswitch_dec_pk.ToString() + " ⇔ " + Sideswitch_inc_11.ToString(), 14, System.Windows.Media.Brushes.Black, System.Windows.HorizontalAlignment.Right, System.Windows.VerticalAlignment.Center));


        }

        /// <summary>
        /// 四角を描く
        /// </summary>
        private System.Windows.Shapes.Rectangle MakeRectangle(double width, double height, System.Windows.Media.Brush brush, System.Windows.Media.Brush fill, double Xlen, double Ylen)
        {
            // Xlen and Ylen become the canvas left and top. The shape is returned unattached, so
            // the caller must add it to a canvas.
            System.Windows.Shapes.Rectangle retan = new System.Windows.Shapes.Rectangle()
            {
                Stroke = brush,
                Fill = fill,
                Width = width,
                Height = height,
            };
            Canvas.SetLeft(retan, Xlen);
            Canvas.SetTop(retan, Ylen);
            return retan;
        }

        /// <summary>
        /// 円を描く
        /// </summary>
        private Ellipse MakeCircle(double width, double height, System.Windows.Media.Brush brush, System.Windows.Media.Brush fill, double Xlen, double Ylen)
        {
            // This works like MakeRectangle. Width and height are the ellipse's bounding box, so
            // equal values give a circle.
            Ellipse ellip = new Ellipse()
            {
                Stroke = brush,
                Fill = fill,
                Width = width,
                Height = height,
            };
            Canvas.SetLeft(ellip, Xlen);
            Canvas.SetTop(ellip, Ylen);
            return ellip;
        }

        /// <summary>
        /// 直線を描く
        /// </summary>
        private System.Windows.Shapes.Line MakeLine(double X1, double X2, double Y1, double Y2, System.Windows.Media.Brush brush, double dash, double Xlen, double Ylen)
        {
            // The parameter order is X1, X2, Y1, Y2, not point by point, so a line from (a, b) to
            // (c, d) is made with (a, c, b, d). The coordinates are relative to the Xlen/Ylen
            // offset.
            System.Windows.Shapes.Line line = new System.Windows.Shapes.Line()
            {
                X1 = X1,
                X2 = X2,
                Y1 = Y1,
                Y2 = Y2,
                Stroke = brush
            };
            // Dash and gap get the same length. In WPF these lengths are multiples of the stroke
            // thickness.
            line.StrokeDashArray = new DoubleCollection() { dash, dash };

            Canvas.SetLeft(line, Xlen);
            Canvas.SetTop(line, Ylen);
            return line;
        }

        /// <summary>
        /// 文字列を描く
        /// </summary>
        private ContentControl MakeText(double Xlen, double Ylen, double height, double width, string text, double fontsize, System.Windows.Media.Brush brush, HorizontalAlignment HAlignment, VerticalAlignment VAlignment)
        {
            // The TextBlock is wrapped in a fixed-size ContentControl so its alignment works
            // inside that box. Note that height comes before width in the parameters.
            ContentControl crv = new ContentControl();
            Canvas.SetLeft(crv, Xlen);
            Canvas.SetTop(crv, Ylen);
            crv.Height = height;
            crv.Width = width;
            TextBlock t = new TextBlock()
            {
                Text = text,
                FontSize = fontsize,
                Foreground = brush,
                HorizontalAlignment = HAlignment,
                VerticalAlignment = VAlignment
            };
            crv.Content = t;
            return crv;
        }

        /// <summary>
        /// Ext(データの拡張子)を生成します。
        /// </summary>
        /// <returns>Ext</returns>
        private static string CreateExtension()
        {
            // The as-cast gives null if the global value is missing or not a string. That value is
            // passed to ResourceUtility.GetExtension as the version argument.
            string version = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.MotorClassificationEng) as string;

            // データファイルを合成する。
            return ResourceUtility.GetExtension(
                ResourceUtility.MODEL_TYPE_AUTO,
                ResourceUtility.FUNCTION_AUTO,
                ResourceUtility.FileType.DAT_Parameter,
                version,
                string.Empty,
                true);
        }
        public bool GetSaveFilePath(out string filepath)
        {
            // This always returns true and only builds a path, "<log
            // dir>/<timestamp>_Parameter.<ext>". It does not create the file or the directory.
            string ext = CreateExtension();

            //保存先のファイル名を作成
            string path = nd.GetLogDirectory;
            string file = DateTime.Now.ToString(DATE_TIME) + "_Parameter." + ext;
            filepath = System.IO.Path.Combine(path, file);
            return true;
        }

        public void LogSave()
        {

            // 保存時にフラッシュを残したい、流れ終了した動作をOSC始め、いろいろ巻き戻して追いたいという場面がありました
            //必要ならZIPファイルに集残して保存するので、デフォルトでは残しみかと思われます。

            string GetLogdirectory = nd.GetLogDirectory;
            string PlcDataDirectory;
            // The ObdeLorLog subfolder is created only when there is a log entry to write.
            PlcDataDirectory = GetLogdirectory + System.IO.Path.DirectorySeparatorChar + "ObdeLorLog";

            //変な処理にならないように調整すの大変なので、ファイル保存のタイミングが変わってますが、NewRivisionファイルの収集周りで念のためスリープが挿入しており
            //その前後に何かに引っかかることがあるため、保存処理を先にしています

            if (NiEATlog != "")
            {
                //ファイルなけれ作成
                if (!(System.IO.Directory.Exists(PlcDataDirectory)))
                {
                    System.IO.Directory.CreateDirectory(PlcDataDirectory);
                }
                // The same variable is reused for the file path, which is named with a timestamp.
                // The second StreamWriter argument, false, means a file with the same name is
                // overwritten rather than appended to.
                PlcDataDirectory = GetLogdirectory + System.IO.Path.DirectorySeparatorChar + "ObdeLorLog" + System.IO.Path.DirectorySeparatorChar + DateTime.Now.ToString(DATE_TIME) + "_ObdeLor.log";
                using (StreamWriter sw = new StreamWriter(PlcDataDirectory, false, System.Text.Encoding.GetEncoding("utf-8")))
                {


                    // NiEATlog holds one string, so the file gets a single line: the latest step
                    // name.
                    string[] logitem = new List<string>(new string[]{
                NiEATlog}).ToArray();
                    string logs = String.Join("", logitem);
                    sw.WriteLine(logs);
                }
            }
            //データコレクションの合流
            if (!nd.LogDirectoryToZip(true, true))
            {
                // A zip failure is recorded only in NiEATlog, after the log file has already been
                // written, so it shows up in the next LogSave.
                NiEATlog = "LogDirectoryToZip_Error";
            }

        }

        private String GetIOStatus()
        {
            // One block read starts at deviceAddress[0]. The other entries are never passed; they
            // only fix the count of five values.
            int[] deviceAddress = { 200, 202, 204, 206, 208 };
            int[] deviceValue = new int[deviceAddress.Length];

            string ASpace = new string(' ', 11);
            string Z8 = new string('0', 8);
            string Z32 = new string('0', 32);
            try
            {
                usb.ReadLongData(Usb.DeviceTypes.Analog, deviceAddress[0], deviceAddress.Length, deviceValue);
            }
            catch
            {
                // A USB failure returns a message string instead of throwing, so callers always
                // get text.
                return "GetIOStatus() USB error";
            }

            // The header is followed by one row per value, and rows are separated by
            // newline-and-tabs with no separator after the last.
            string str = "IO status:value , hex     , bit\n\t\t\t";

            for (int i = 0; i < deviceAddress.Length; i++)
            {
                // Labels come from the loop index (C100 to C104), not from the addresses. Each
                // value is left-padded, then cut to 11 characters for decimal, 8 for
                // hexadecimal and 32 for binary.
                str += String.Format("C10{0}:{1}, {2}, {3}", i,
                    Right(ASpace + deviceValue[i].ToString(), 11),
                    Right(Z8 + Convert.ToString(deviceValue[i], 16), 8),
                    Right(Z32 + Convert.ToString(deviceValue[i], 2), 32));
                // For example, a value of 10 formats as "         10", "0000000a", and 28 zeros
                // followed by "1010". A negative value gives its two's-complement hexadecimal and
                // binary digits.
                if (i < deviceAddress.Length - 1)
                {
                    str += "\n\t\t\t";
                }
            }
            return str;
        }

        /// <summary>
        /// Returns the last len characters. For example, ("abcdef", 3) gives "def". Null or empty
        /// input gives "", while a negative len or a string no longer than len returns the input
        /// unchanged.
        /// </summary>
        private string Right(string str, int len)
        {
            // [str]の右側から[len]文字を切り出して残需
            if (String.IsNullOrEmpty(str))
            {
                return "";
            }

            if (len < 0)
            {
                return str;
            }
            if (str.Length <= len)
            {
                return str;
            }
            return str.Substring(str.Length - len, len);
        }
        #endregion

    }
}
