/*
 * Builds one send task that writes a whole bulk data set (parameters, program commands and
 * indirect data) to a connected device. CreateTask fills two parallel lists, addresses and
 * writeLst, in the same order, so the n-th value goes to the n-th memory range. The other methods
 * turn grid rows into those values: parameter rows go through ConvertGridDataToDeviceData and its
 * split-parameter helpers, and program rows go through DecodeProgramCommand,
 * ConvertProgramCommandToDeviceData and ConvertLongToWord. The field commandUnit is shared state:
 * CreateTask loads it before decoding program rows, and CalcValDTValue scales P161 arguments by
 * it.
 */
using ZalroRo.DeviceValue;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Bulk;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Service;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Service.Parameter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace ZalroRo.DataEditingSoftware.Views.BulkIO
{
    /// <summary>
    /// 一括書込みタスク（処理）
    /// </summary>

    internal class CreateWriteBulkDataTask
    {
        /// <summary>
        /// 共通ダイアログタイトル
        /// </summary>
        private static readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");
        protected readonly string VPH_COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwereNameInfomation");
        /// <summary>
        /// 間接参照変数フラグ
        /// </summary>
        private readonly string VALUE_INDIRECT = "IX";

        /// <summary>
        /// BIN記号
        /// </summary>
        private readonly string UNIT_BIN = "bin";

        /// <summary>
        /// 空白
        /// </summary>
        private const string BLANK = "";

        /// <summary>
        /// 指令単位
        /// </summary>
        private double commandUnit;

        /// <summary>
        /// マスター指令単位
        /// </summary>
        private double masterCommandUnit = 1.0;

        /// <summary>
        /// プログラムアドレス連番開始番号
        /// </summary>
        private const int PROGRAM_ADDRESS_OFFSET = 2000;

        /// <summary>
        /// 一括書込みタスク生成
        /// </summary>
        /// <param name="connection">接続先デバイス</param>
        /// <param name="bulkData">一括書込みデータ</param>
        /// <param name="paramNum">パラメータ行数格納先</param>
        /// <param name="progNum">プログラム行数格納先</param>
        /// <param name="indirectNum">間接データ行数格納先</param>
        /// <returns></returns>
        public ISendParameterTask
            CreateTask(
                 ConnectingDevice connection,
                 BulkData bulkData,
                 out int paramNum,
                 out int progNum,
                 out int indirectNum)
        {
               //単位制サービス取得
            IProvideUnitService provideUnitService
                = ServiceFactory.Instance.GetService<IProvideUnitService>(connection);

            BulkParameter bulkPara = bulkData.Parameter;
            BulkProgram bulkPrg = bulkData.Program;
            BulkIndirectData bulkIndDt = bulkData.IndirectData;

            ParameterSettingDataSet ps = bulkPara.DataSet;
            ProgramSettingDataSet pgs = bulkPrg.DataSet;
            IndirectDataSettingDataSet ids = bulkIndDt.DataSet;


            //送信パラメータの単位
            List<MemoryRange> addresses = new List<MemoryRange>();


            //送信パラメータ数(全部)

            int sendParmAll = 0;
            // The three subtotals come back through the out parameters; sendParmAll grows with
            // every address added, so it ends equal to addresses.Count.
            int sendParm = 0;
            int sendProg = 0;
            int sendInd = 0;
            string temp_param_no = BLANK;

            //送信データ書込みリスト
            List<int> writeLst = new List<int>();

            //送信アドレス(パラメータ)
            for (int paramCount = 0; paramCount < ps.DataGridItemList.Count; paramCount++)
            {
                ParameterSettingDataSet.DataGridItem paramItem = ps.DataGridItemList[paramCount];
                string deviceNo = paramItem.DeviceNo;
                // A range is added only when DeviceNo differs from the previous row's, so adjacent
                // rows of one device share one address; for example, R7408, R7408, R7410 gives two
                // ranges. A repeat that is not adjacent adds a second range.
                if (deviceNo != temp_param_no)
                {
                    MemoryRange paramRange = new MemoryRange(new DeviceAddress(deviceNo), DeviceValueTypes.UInt16);
                    addresses.Add(paramRange);
                    temp_param_no = paramItem.DeviceNo;
                    sendParmAll++;
                    sendParm++;
                }
            }

            //送信データ書込みリスト(パラメータ)
            writeLst.AddRange(ConvertGridDataToDeviceData(ps));

            // This must run before program rows are decoded, because DecodeProgramCommand scales
            // P161 arguments by commandUnit. A missing or non-numeric stored value leaves
            // commandUnit at 0, and CalcValDTValue then only rounds.
            double.TryParse(
                GlobalVariableSet.Instance.GetValue(
                GlobalVariableSet.GlobalKeys.TmpInstractionUnit) as string, out commandUnit);

            //送信データ書込みリスト(プログラム)
            Usb.ProgramCommand tmpCmd1 = new Usb.ProgramCommand();
            Usb.ProgramCommand tmpCmd2 = new Usb.ProgramCommand();

            //プログラム部　単位
            MemoryRange mr = new MemoryRange(new DeviceAddress("R7514"), DeviceValueTypes.UInt16);
            // Each address is added together with its value so the two lists stay aligned; this
            // unit value counts toward the program subtotal.
            addresses.Add(mr);
            writeLst.Add(bulkPrg.UnitValue);
            sendParmAll++;
            sendProg++;


            //プログラム部　＃10～やつ
            List<int> tmpAdrLst = new List<int>();
            List<int> tmpValLst = new List<int>();

            // Both lists are filled here but appended only after the program words, matching where
            // their addresses are added further down.
            ids.GetValuesAndUnits(out tmpAdrLst, out tmpValLst);

            MemoryRange mr2 = new MemoryRange(new DeviceAddress("R7516"), DeviceValueTypes.UInt16);
            addresses.Add(mr2);
            sendParmAll++;
            sendInd++;
            writeLst.Add(bulkIndDt.UnitValue);

            //プログラム部　#001のやつ・000のやつ
            addresses.Add(
                new MemoryRange(
                    new DeviceAddress(Usb.DeviceMark(Usb.DeviceTypes.B) + 7518),
                    DeviceValueTypes.Int32));
            // The same FBFilterSettingSelection value is written to two Int32 addresses; neither
            // counts toward paramNum, progNum or indirectNum.
            writeLst.Add(bulkData.FBFilterSettingSelection);
            sendParmAll++;

            addresses.Add(
                new MemoryRange(
                    new DeviceAddress(Usb.DeviceMark(Usb.DeviceTypes.A)
                    + 978), DeviceValueTypes.Int32));
            writeLst.Add(bulkData.FBFilterSettingSelection);
            sendParmAll++;

            //プログラム部　#1～#6000のやつ
            //プログラムを10行づつなので元々のグリッドのデータは2行づつでいいです！

            for (int progCount = 0; progCount < pgs.DataGridItemList.Count; progCount = progCount + 2)
            {
                // Rows are taken in pairs: each command becomes five 32-bit ints, a pair fills
                // writeDatasTenLine, and ConvertLongToWord splits those ten into twenty 16-bit
                // words.
                tmpCmd1 = DecodeProgramCommand(pgs.DataGridItemList[progCount]);
                int[] writeDatas1 = new int[5];
                int[] writeDatasTenLine = new int[10];
                int[] writeDatasSendData = new int[20];

                writeDatas1 = ConvertProgramCommandToDeviceData(tmpCmd1);

                for (int cnt = 0; cnt < writeDatas1.Length; cnt++)
                {
                    writeDatasTenLine[cnt] = writeDatas1[cnt];
                }
                int progSendCnt = 10;

                // With an odd row count the last command has no partner; its second five ints stay
                // 0, and only the first ten words, which hold that command, are sent.
                if (pgs.DataGridItemList.Count > progCount + 1)
                {

                    tmpCmd2 = DecodeProgramCommand(pgs.DataGridItemList[progCount + 1]);
                    int[] writeDatas2 = new int[5];
                    writeDatas2 = ConvertProgramCommandToDeviceData(tmpCmd2);

                    for (int cnt = 0; cnt < writeDatas2.Length; cnt++)
                    {
                        writeDatasTenLine[cnt + 5] = writeDatas2[cnt];
                    }

                    writeDatasSendData = ConvertLongToWord(writeDatasTenLine);

                    progSendCnt = 20;
                    sendParmAll += 20;
                    sendProg += 20;

                }
                else
                {
                    writeDatasSendData = ConvertLongToWord(writeDatasTenLine);
                    sendParmAll += 10;
                    sendProg += 10;
                }

                for (int progSend = 0; progSend < progSendCnt; progSend++)
                {
                    // Pair k (progCount = 2k) starts at R(2000 + 20k); for example, progCount 2
                    // and progSend 3 give R2023, so consecutive pairs fill consecutive 20-address
                    // blocks.
                    mr = new MemoryRange(
                        new DeviceAddress("R" + (PROGRAM_ADDRESS_OFFSET + ((progCount * 10) + progSend))),
                        DeviceValueTypes.Int32);

                    addresses.Add(mr);
                    writeLst.Add(writeDatasSendData[progSend]);
                }
            }
            //プログラム部　&04～&100のやつ
            for (int progid = 0; progid < ids.DataGridItemList.Count; progid++)
            {
                // One UInt16 range is added per indirect-data row; tmpAdrLst, appended right
                // after, supplies their values in row order.
                mr = new MemoryRange(
                    new DeviceAddress(ids.DataGridItemList[progid].DeviceNo),
                    DeviceValueTypes.UInt16);
                addresses.Add(mr);
                sendParmAll++;
                sendInd++;
            }
            writeLst.AddRange(tmpAdrLst);

            // The first indirect row's UnitAddress sets the base for every value range, so at
            // least one row is expected. Each value goes to the next consecutive number of the
            // same device type; base number 100 with three values gives 100, 101 and 102.
            string address = ids.DataGridItemList[0].UnitAddress;
            int setval = 0;
            Usb.DeviceTypes tmpDtype;

            Usb.SplitDeviceCode(address, out tmpDtype, out setval);

            for (int progid = 0; progid < tmpValLst.Count; progid++)
            {
                mr = new MemoryRange(
                    new DeviceAddress(Usb.DeviceMark(tmpDtype) + (setval + progid)),
                    DeviceValueTypes.Int32);

                addresses.Add(mr);
                sendParmAll++;
                sendInd++;
            }
            writeLst.AddRange(tmpValLst);


            //送信パラメータ
            ISendParameterService service =
                ServiceFactory.Instance.GetService<ISendParameterService>(
                    connection);

            // Both intervals are unwrapped with .Value below, so the settings are expected to hold
            // int values.
            int? quietInterval = Settings.GetValue("quietInterval") as int?;
            int? rashInterval = Settings.GetValue("rushInterval") as int?;

            ISendParameterTask sendTask
                =
                service.CreateTask(
                    quietInterval.Value,
                    rashInterval.Value,
                    sendParmAll,
                    provideUnitService.CreateUnitMemory(),
                    addresses);
            // writeLst is handed over separately, in the same order as the addresses passed above.
            sendTask.SetSendParameter(writeLst);


            //アドレス情報返す
            paramNum = sendParm;
            progNum = sendProg;
            indirectNum = sendInd;

            return sendTask;
        }


        /// <summary>
        /// 二重変数の一の位二の位
        /// </summary>
        /// <param name="longDatas"></param>
        /// <returns></returns>
        public int[] ConvertLongToWord(int[] longDatas)
        {
            // Each 32-bit int becomes two words, high half first: 0x12345678 gives 0x1234 then
            // 0x5678. Masking after the arithmetic shift keeps a negative input within 0..0xFFFF,
            // so -1 gives 0xFFFF and 0xFFFF.
            int[] wordDatas = new int[longDatas.Length * 2];
            for (int cnt = 0; cnt < longDatas.Length; cnt++)
            {
                wordDatas[cnt * 2] = (longDatas[cnt] >> 16) & 0xFFFF;
                wordDatas[cnt * 2 + 1] = longDatas[cnt] & 0xFFFF;
            }
            return wordDatas;
        }

        /// <summary>
        /// コード部と引数を送信バイト配列に変換
        /// </summary>
        /// <param name="Cmd">プログラム指令</param>
        /// <returns></returns>
        public int[] ConvertProgramCommandToDeviceData(Usb.ProgramCommand Cmd)
        {

            int tmpCode1 = 0;
            int tmpCode2 = 0;
            int[] ValDatas = new int[5];

            // The first int packs the command header: the code sits in bits 8-15 and FlagDT[0..4]
            // in bits 0-4 of the upper half, with nibbles ValDT[5..8] in the lower half. For
            // example, Code 0x21 with only FlagDT[0] = 1 and ValDT[8] = 1 gives 0x21010001.
            tmpCode1  = ((Cmd.Code & 0xFF) << 8) |
                          ((Cmd.FlagDT[4] & 0xFF) << 4) |
                          ((Cmd.FlagDT[3] & 0xFF) << 3) |
                          ((Cmd.FlagDT[2] & 0xFF) << 2) |
                          ((Cmd.FlagDT[1] & 0xFF) << 1) |
                          (Cmd.FlagDT[0] & 0xFF);

            tmpCode2  = tmpCode1 << 16;

            tmpCode1  = ((Cmd.ValDT[5] & 0xFF) << 12 |
                          (Cmd.ValDT[6] & 0xFF) << 8 |
                          (Cmd.ValDT[7] & 0xFF) << 4 |
                          (Cmd.ValDT[8] & 0xFF));
            tmpCode2  += tmpCode1;

            ValDatas[0] = tmpCode2;

            // ValDT[0..2] are stored with their 16-bit halves swapped so that, after
            // ConvertLongToWord, the low word goes out first: 0x00010002 becomes 0x00020001 and
            // then the words 0x0002, 0x0001.
            for (int cnt = 1; cnt <= 3; cnt++)
            {
                ValDatas[cnt] = ConvertEndian(Cmd.ValDT[cnt - 1]);
            }

            // ValDT[3] and ValDT[4] are each cut to 16 bits and share the last int, ValDT[3] in
            // the upper half, so they go out as two words in that order.
            ValDatas[4] = ((ushort)Cmd.ValDT[3] << 16) |
                                   ((ushort)Cmd.ValDT[4]);

            return ValDatas;
        }

        /// <summary>
        /// リトルエンディアン <-> ビッグエンディアン 変換処理
        /// </summary>
        public int ConvertEndian(int val)
        {
            // Swaps the two 16-bit halves, so applying it twice returns the input; a low word of
            // 0x8000 or more gives a negative result with the bits kept.
            int lowWord = val & 0xFFFF;
            int highWord = (val >> 16) & 0xFFFF;

            return (lowWord << 16) + highWord;
        }




        /// <summary>
        /// コード部と引数をバイト配列に変換
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public Usb.ProgramCommand DecodeProgramCommand(
            ProgramSettingDataSet.CommandDataGridItem item)
        {
            Usb.ProgramCommand Cmd = new Usb.ProgramCommand();
            ProgramSettingDataSet programSettingDataSet = new ProgramSettingDataSet();
            bool isIndirect = false;
            int valDecimal = 0;
            double doubleVal = 0;

            //指令番号
            Cmd.Code = Convert.ToInt32(item.CommandNo, 16);

            //コントロールコードと引数
            for (int cnt = 0; cnt < 8; cnt++)
            {
                // Eight argument slots are read, so Arguments must hold at least eight. An
                // EmptyArgument has its Value cleared on the grid item itself, and later checks
                // see it as blank.
                if (item.Arguments[cnt] is ProgramSettingDataSet.EmptyArgument)
                {
                    item.Arguments[cnt].Value = "";
                }
                else if (cnt <= 4)
                {
                    // Only the first five slots carry a flag bit. A value longer than three
                    // characters that starts with IX is indirect: the digits after IX are read as
                    // decimal ("IX12" gives flag 1 and value 12), and the unit conversion below is
                    // skipped. A value of three characters or fewer clears the flag.
                    if (item.Arguments[cnt].Value.Length > 3)
                    {
                        if (item.Arguments[cnt].Value.Substring(0, 2) == VALUE_INDIRECT)
                        {
                            Cmd.FlagDT[cnt] = 1;
                            if (Int32.TryParse(item.Arguments[cnt].Value.Substring(2), out valDecimal))
                            {
                                Cmd.ValDT[cnt] = valDecimal;
                                isIndirect = true;
                            }
                        }
                    }
                    else
                    {
                        Cmd.FlagDT[cnt] = 0;
                    }

                    // ValDT[8] becomes 1 when Arg3 is named OUT or M and has a value, otherwise 0;
                    // it lands in the lowest nibble of the header int.
                    if (item.Arg3.Name == "OUT" || item.Arg3.Name == "M")
                    {
                        if (item.Arg3.Value != "")
                        {
                            Cmd.ValDT[8] = 1;
                        }
                        else
                        {
                            Cmd.ValDT[8] = 0;
                        }
                    }
                }

                if (!isIndirect)
                {
                    // Binary-unit arguments are parsed in base 2, so "101" gives 5; a blank value
                    // gives 0.
                    if (item.Arguments[cnt].Unit == UNIT_BIN)
                    {
                        if (item.Arguments[cnt].Value != "")
                        {
                            Cmd.ValDT[cnt] = Convert.ToInt32(item.Arguments[cnt].Value, 2);

                        }
                        else
                        {
                            Cmd.ValDT[cnt] = 0;
                        }
                    }
                    else if (item.Arguments[cnt] is ProgramSettingDataSet.InputableArgument)
                    {
                        // Arguments with a unit reference are scaled by the matching unit: P161
                        // uses the commandUnit loaded by CreateTask, and P800 uses
                        // masterCommandUnit, which stays 1.0. Any other reference leaves the slot
                        // unchanged.
                        if (!item.Arguments[cnt].UnitRef.Equals(""))
                        {
                            if (Double.TryParse(item.Arguments[cnt].Value, out doubleVal))
                            {
                                if (item.Arguments[cnt].UnitRef.Equals("P161"))
                                {//アドレスが指令単位の場合
                                    Cmd.ValDT[cnt] = CalcValDTValue(doubleVal, commandUnit);
                                }
                                else if (item.Arguments[cnt].UnitRef.Equals("P800"))
                                {//アドレスがマスター指令単位の場合
                                    Cmd.ValDT[cnt] = CalcValDTValue(doubleVal, masterCommandUnit);
                                }
                            }
                        }
                        else if (Double.TryParse(item.Arguments[cnt].Value, out doubleVal))
                        {
                            // Without a unit reference, a nonzero Precision divides and rounds
                            // (halves to even), so "1.5" with precision 0.1 gives 15; a zero
                            // Precision truncates the number instead.
                            if (item.Arguments[cnt].Precision != default(double))
                            {
                                Cmd.ValDT[cnt] = (int)Math.Round(doubleVal / item.Arguments[cnt].Precision);
                            }
                            else
                            {
                                Cmd.ValDT[cnt] = (int)doubleVal;
                            }
                        }
                    }
                    else if (item.Arguments[cnt] is ProgramSettingDataSet.SelectableArgument)
                    {
                        // A null DeviceValue leaves the slot as it was.
                        int? val = (item.Arguments[cnt] as ProgramSettingDataSet.SelectableArgument).DeviceValue;
                        if (val != null)
                        {
                            Cmd.ValDT[cnt] = val.Value;
                        }
                    }
                }
                // Resetting here keeps an indirect slot from skipping conversion of the next slot.
                isIndirect = false;
            }
            return Cmd;
        }

        /// <summary>
        /// Converts a real value to an integer count of the given unit; the parameter hides the
        /// field of the same name. For a unit between 0 and 1 it counts how many multiplications by
        /// 10 reach exactly 1 (0.1 gives one digit), scales the value by 10 that many times, and
        /// rounds half away from zero. Any other unit rounds the value itself, so 2.5 gives 3.
        /// </summary>
        private int CalcValDTValue(double tmpDoubleVal, double commandUnit)
        {
            int tmpValDecimal = 0;
            int tmpRealValDecimal = 0;
            double tmpPoweredDoubleVal = tmpDoubleVal;
            int effectiveDigit = 0;
            double digit = 0.1;

            if (commandUnit > 0 && commandUnit < 1)
            {
                int convertedDigit = 0;
                while (commandUnit != 1)
                {
                    commandUnit *= 10;
                    convertedDigit++;
                }
                effectiveDigit = convertedDigit;
            }
            else
            {
                effectiveDigit = 0;
            }

            // digit starts at 0.1 and shrinks tenfold per digit, so one digit gives 0.01; it is
            // the tolerance for the last check.
            for (int cnt = 0; cnt < effectiveDigit; cnt++)
            {
                tmpPoweredDoubleVal = tmpPoweredDoubleVal * 10;
                digit = digit * 0.1;
            }
            tmpRealValDecimal = (int)tmpPoweredDoubleVal;

            if (tmpPoweredDoubleVal > 0)
            {
                tmpPoweredDoubleVal += 0.5;
            }
            else
            {
                tmpPoweredDoubleVal -= 0.5;
            }

            tmpValDecimal = (int)tmpPoweredDoubleVal;

            if (effectiveDigit == 0)
            {
                return tmpValDecimal;
            }
            // Trace with unit 0.1: 12.36 becomes 123.6, truncates to 123 and rounds to 124, so 124
            // is returned. For 12.34, 123.4 rounds to 123 and the next check adds nothing.
            if ((tmpValDecimal - tmpRealValDecimal) > 0)
            {
                return tmpValDecimal;
            }
            else if ((int)(tmpPoweredDoubleVal - tmpValDecimal + digit) > 0)
            {
                return tmpValDecimal + 1;
            }
            else
            {
                return tmpValDecimal;
            }
        }

        /// <summary>
        /// グリッドデータの変換
        /// </summary>
        /// <param name="paramDs"></param>
        /// <returns></returns>
        public List<int> ConvertGridDataToDeviceData(ParameterSettingDataSet paramDs)
        {
            double tmpDoubleVal = 0;
            double tmpPrecision = 0;
            int writeCnt = 0;
            List<int> writeLst = new List<int>();
            Usb.DeviceTypes dType = new Usb.DeviceTypes();
            int tmpVal = 0;

            try
            {
                // One value is added per parameter, not per row: SplitParam merges split rows, and
                // writeCnt skips past them.
                while (paramDs.DataGridItemList.Count > writeCnt)
                {
                    // Remove(1, 4) keeps the first character and anything past the fifth, so a
                    // five-character DeviceNo such as R7408 gives R; a shorter one throws and is
                    // handled by the catch below.
                    string tmpTypeStrVal = paramDs.DataGridItemList[writeCnt].DeviceNo.Remove(1, 4); //R7408 → R 変数のタイプだけ取る
                    string tmpStrVal = paramDs.DataGridItemList[writeCnt].DeviceNo.Remove(0, 1); //R7408 → 7408 //変数番号
                    int tmpIntVal7;
                    if (!Int32.TryParse(tmpStrVal, out tmpIntVal7))
                    {//7408が数値に変換できなかった
                        // Any failure stops the conversion, shows a message and is passed on to
                        // the caller, so no partial list is returned.
                        throw new Exception();
                    }
                    // dType and tmpVal only feed the error message, where they name the most
                    // recently converted row.
                    Usb.ConvertDeviceCode(tmpTypeStrVal, tmpIntVal7, out dType, out tmpVal);

                    int start_pos = paramDs.DataGridItemList[writeCnt].StartPos;
                    int end_pos = paramDs.DataGridItemList[writeCnt].EndPos;
                    // This may fill in and store positions for an unmarked row whose next row has
                    // the same ParameterNo, so that row is then handled as split.
                    CompensateStartPosEndPos(paramDs, ref start_pos, ref end_pos, writeCnt);

                    if ((start_pos != 0) && (end_pos != 0))
                    {//パラメータが複数箇所に渡って表示されている場合
                        int repitPar = 0;
                        tmpDoubleVal = SplitParam(paramDs, writeCnt, ref repitPar, start_pos, end_pos);
                        // repitPar is the number of extra rows SplitParam consumed; with the
                        // increment below, writeCnt lands on the first row of the next parameter.
                        writeCnt += repitPar;
                    }
                    else
                    {
                        // tmpPrecision is never changed in this method; OneParam reads the
                        // precision from the row itself.
                        tmpDoubleVal = OneParam(paramDs, 0, tmpPrecision, writeCnt);
                    }
                    // The double is truncated toward zero, so 15.7 gives 15; values already
                    // rounded by the precision paths are unaffected.
                    writeLst.Add((int)tmpDoubleVal);
                    writeCnt++;
                }
            }
            catch
            {
                System.Windows.MessageBox.Show(
                    string.Format(
                        LanguageXmlSettings.getValue("parameterSettingWarnning_FailDataSet"),
                        dType,
                        tmpVal),
                    DIALOG_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                throw;
            }

            return writeLst;
        }

        /// <summary>
        /// 複数箇所表示パラメータの基準StartPosとEndPosを補完。
        /// </summary>
        /// <param name="paramDs"></param>
        /// <param name="start_pos"></param>
        /// <param name="end_pos"></param>
        /// <param name="writeCnt"></param>
        private void CompensateStartPosEndPos(ParameterSettingDataSet paramDs, ref int start_pos, ref int end_pos, int writeCnt)
        {
            // Positions come from the digit counts of MinValue and MaxValue with dots removed:
            // "0.0" and "9.9" give 0 and 99, so StartPos 1 and EndPos 2. An unparsable bound
            // counts as 0, that is, one digit. Both positions are written back into the row.
            if ((start_pos == 0) && (end_pos == 0) &&
                paramDs.DataGridItemList.Count > (writeCnt + 1) &&
                paramDs.DataGridItemList[writeCnt].ParameterNo == paramDs.DataGridItemList[writeCnt+1].ParameterNo)
            {
                int maxVal = 0;
                int minVal = 0;
                Int32.TryParse(paramDs.DataGridItemList[writeCnt].MinValue.Replace(".", ""), out minVal);
                Int32.TryParse(paramDs.DataGridItemList[writeCnt].MaxValue.Replace(".", ""), out maxVal);
                int minLen = minVal.ToString().Length;
                int maxLen = maxVal.ToString().Length;
                start_pos = minLen;
                paramDs.DataGridItemList[writeCnt].StartPos = start_pos;
                end_pos = maxLen;
                paramDs.DataGridItemList[writeCnt].EndPos = end_pos;
            }
        }

        /// <summary>
        /// 複数箇所表示パラメータ分割処理
        /// </summary>
        /// <param name="paramDs">書き込みグリッド情報</param>
        /// <param name="writeCnt">書込み個数</param>
        /// <param name="repitPar">繰り返しパラメータ</param>
        /// <param name="start_pos">開始ポジション</param>
        /// <param name="end_pos">終了ポジション</param>
        /// <returns></returns>
        private double SplitParam(
            ParameterSettingDataSet paramDs, int writeCnt, ref int repitPar, int start_pos, int end_pos)
        {
            int countNOTNull = 0;
            double writeValue = 0;

            // Walks forward while rows carry nonzero positions and adds each row's digit group to
            // writeValue. It stops at the last row or when the next ParameterNo differs; the end
            // check comes before curCnt + 1 is read.
            for (int curCnt = writeCnt; ((paramDs.DataGridItemList[curCnt].StartPos != 0) && (paramDs.DataGridItemList[curCnt].EndPos != 0)); curCnt++)
            {
                if (paramDs.DataGridItemList[curCnt].Candidate.Equals(""))
                {
                    SplitParamInputType(paramDs, curCnt, ref writeValue);
                }
                else
                {
                    SplitParamSelectType(paramDs, curCnt, ref writeValue);
                }
                if (curCnt + 1 != paramDs.DataGridItemList.Count)
                {
                    if (paramDs.DataGridItemList[curCnt].ParameterNo == paramDs.DataGridItemList[curCnt + 1].ParameterNo)
                    {
                        // Counts rows after the first that belong to the same parameter, so three
                        // rows of one parameter give 2.
                        countNOTNull++;
                        continue;
                    }
                }
                break;
            }
            repitPar = repitPar + countNOTNull;
            return writeValue;
        }

        /// <summary>
        /// 複数箇所表示パラメータの数値タイプの分割書き込み処理
        /// </summary>
        /// <param name="paramDs">書き込みグリッド情報</param>
        /// <param name="currentcounts">書込みレコード開始カウント</param>
        /// <param name="writeValue">書込み値</param>
        /// <returns></returns>
        private double SplitParamInputType
            (ParameterSettingDataSet paramDs, int currentcounts, ref double writeValue)
        {
            double currentPrecition = 0;
            double realVal = 0;
            string strVal = paramDs.DataGridItemList[currentcounts].Value;
            string strPos = paramDs.DataGridItemList[currentcounts].Precision;

            if (double.TryParse(strVal, out realVal))
            {
                if (double.TryParse(strPos, out currentPrecition))
                {
                    // Each row fills its own decimal position: the rounded value is multiplied by
                    // 10^(StartPos - 1), so value 3 at StartPos 1 and value 5 at StartPos 2 sum to
                    // 53.
                    writeValue = writeValue
                        + (Math.Round(realVal / currentPrecition)
                        * Math.Pow(10, (paramDs.DataGridItemList[currentcounts].StartPos - 1)));
                }
                else
                {
                    writeValue = writeValue + (realVal * Math.Pow(10, (paramDs.DataGridItemList[currentcounts].StartPos - 1)));
                }
            }
            else
            {
                // A non-numeric Value sets the total to 0, since TryParse leaves realVal at 0;
                // this drops what earlier rows added.
                writeValue = realVal;
            }
            return writeValue;
        }


        /// <summary>
        /// 複数箇所表示パラメータの選択タイプの処理
        /// </summary>
        /// <param name="paramDs">書き込みグリッド情報</param>
        /// <param name="currentcounts">書込みレコード開始カウント</param>
        /// <param name="writeValue">書込み値</param>
        /// <returns></returns>
        private double SplitParamSelectType(
            ParameterSettingDataSet paramDs, int currentcounts, ref double writeValue)
        {
            int deviceValInt = 0;
            int deviceVal = 0;
            bool find = false;
            string strVal = paramDs.DataGridItemList[currentcounts].Value;
            int startPos = paramDs.DataGridItemList[currentcounts].StartPos;
            // Candidate and CandidateValue are parallel '|' lists: the index of the displayed text
            // picks the device value.
            string[] dgItemCandate = paramDs.DataGridItemList[currentcounts].Candidate.Split('|');

            for (int i = 0; i < dgItemCandate.Length; i++)
            {
                if (dgItemCandate[i].Equals(strVal))
                {
                    if(!int.TryParse(paramDs.DataGridItemList[currentcounts].CandidateValue.Split('|')[i], out deviceValInt))
                    {
                        break;
                    }
                    deviceVal = deviceValInt;
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                // Without an exact match, trailing '*' characters are stripped and the match is
                // tried again; unless SignalLogic is set, SignalLogicBoundary is added. For
                // example, candidates "A|B", values "0|1", Value "B*" and boundary 8 give 9.
                string removeAsta = strVal.TrimEnd('*');
                for (int i = 0; i < dgItemCandate.Length; i++)
                {
                    if (dgItemCandate[i].Equals(removeAsta))
                    {
                        if (!int.TryParse(paramDs.DataGridItemList[currentcounts].CandidateValue.Split('|')[i], out deviceValInt))
                        {
                            break;
                        }
                        if (paramDs.DataGridItemList[currentcounts].SignalLogic)
                        {
                            deviceVal = deviceValInt;
                            break;
                        }
                        deviceVal = deviceValInt + paramDs.DataGridItemList[currentcounts].SignalLogicBoundary;
                        break;
                    }
                }
            }
            // No match or an unparsable value adds 0; otherwise the value is placed at StartPos,
            // so 9 at StartPos 2 adds 90.
            writeValue = writeValue + Math.Pow(10, (startPos - 1)) * deviceVal;
            return writeValue;
        }


        /// <summary>
        /// 複数箇所表示ではないパラメータの処理
        /// </summary>
        /// <param name="paramDs"></param>
        /// <param name="deviceValue"></param>
        /// <param name="tmpPrecision"></param>
        /// <param name="writeCnt"></param>
        /// <returns></returns>
        private double OneParam
            (ParameterSettingDataSet paramDs, double deviceValue, double tmpPrecision, int writeCnt)
        {
            // Input-type rows must hold a number, or the exception reaches the caller's catch. A
            // parsable Precision divides and rounds, so "250" with "0.1" gives 2500.
            if (paramDs.DataGridItemList[writeCnt].Candidate.Equals(""))
            {   //Candidate("選択肢")が空白の場合（入力型）

                //数値が数値以外だったらエラーなのでcatchに飛ばす
                if (!Double.TryParse(paramDs.DataGridItemList[writeCnt].Value, out deviceValue))
                {

                    throw new Exception();

                }

                //Precision("桁補正")がdoubleであるかのチェック
                if (Double.TryParse(paramDs.DataGridItemList[writeCnt].Precision, out tmpPrecision))
                {
                    deviceValue = Math.Round(deviceValue / tmpPrecision);
                }



            }
            else
            {//Candidate("選択肢")が空白ではない場合（選択型）
                // Select-type rows map the displayed text to the CandidateValue at the same index;
                // an unparsable value ends the search.
                string[] split = paramDs.DataGridItemList[writeCnt].Candidate.Split('|');//選択肢の項目を配列に保存しておく
                string writeCandidate = paramDs.DataGridItemList[writeCnt].Value;//現在の選択表示を取っておく
                // If no candidate matches, the incoming deviceValue is returned, and the caller
                // passes 0.
                for (int j = 0; j < split.Length; j++)
                {
                    if (split[j].Equals(writeCandidate))
                    {//一致したらArgが現在の指す要素にする
                        int deviceValue2 = 0;
                        if(!Int32.TryParse(paramDs.DataGridItemList[writeCnt].CandidateValue.Split('|')[j], out deviceValue2))
                        {

                            break;
                        }
                        deviceValue = deviceValue2;//MemoryRangeに数値を保存しておく
                        break;
                    }
                }
            }
            return deviceValue;
        }

    }
}
