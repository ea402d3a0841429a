/*
 * Builds read-parameter tasks that fetch a device's bulk data in one pass. Each CreateTask
 * overload walks the parameter, program and indirect-data grids of the given BulkData and adds
 * some fixed addresses, producing a list of MemoryRange entries that it hands to the connection's
 * IReadParameterService. The out counts tell the caller how many requested values belong to each
 * section. receivedInfoNum is incremented once for every range appended and passed to the service
 * as the number of values to receive. The overloads differ only in which sections they include and
 * in where the fixed addresses fall, and the append order is the order in which values are
 * requested.
 */
using System;
using System.Collections.Generic;
using ZalroRo.Service;
using ZalroRo.Service.Status;
using ZalroRo.DeviceValue;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Application.Data.Bulk;
using ZalroRo.Common.Config;
using ZalroRo.Application.Usb;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// データ編集ソフトの一括データの読出しに関する処理をを扱うクラスです。
    /// </summary>
    internal class CreateReadBulkDataTask
    {
        /// <summary>
        /// Number of program rows covered by the program-address loop; rows are taken two at a
        /// time, so that loop runs 128 times.
        /// </summary>
        private const int PROGRAM_MAX_ROW = 256;
        /// <summary>
        /// Raised once per MemoryRange appended by any overload and given to
        /// IReadParameterService.CreateTask as the number of values to receive.
        /// </summary>
        protected int receivedInfoNum;

        /// <summary>
        /// Base number of the program block; row i and column j map to PROGRAM_ADDRESS_OFFSET +
        /// i*10 + j.
        /// </summary>
        private const int PROGRAM_ADDRESS_OFFSET = 2000;

        //制御オプションパラメータは、一括データの中には含まれておらず、
        //間接変数として読み込まなないといけないので、固定値で読込情報数をプラスする。
        //UnitDatasテーブルより取得
        private const int UNIT_DATAS_COUNT = 13;
        
        /// <summary>
        /// データ編集ソフトの一括データを読出すタスクを作成します。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="bulkData"></param>
        /// <param name="parameterNum"></param>
        /// <param name="programNum"></param>
        /// <param name="indirectNum"></param>
        /// <returns></returns>
        public IReadParameterTask CreateTask(ConnectingDevice connection, BulkData bulkData
            , out int parameterNum, out int programNum, out int indirectNum)
        {
            // The out counts rise in step with the ranges added to their section, so together with
            // the single device-type read they add up to the ranges appended by this call.
            parameterNum = 0;
            programNum = 0;
            indirectNum = 0;

            IProvideUnitService provideUnitService = ServiceFactory.Instance.GetService<IProvideUnitService>(connection);
            List<MemoryRange> memoryRanges = new List<MemoryRange>();

            ZalroRo.Application.Data.ParameterSettingDataSet dataSet = bulkData.Parameter.DataSet;

            ZalroRo.Application.Data.ProgramDataSet programdataSet = bulkData.Program.DataSet;

            ZalroRo.Application.Data.IndirectDataSettingDataSet idataSet = bulkData.IndirectData.DataSet;

            // Device mark used for the program block; it stays MANUAL until SplitDeviceCode
            // overwrites it for the unit-data reads below.
            var deviceCode = Usb.DeviceTypes.MANUAL;

            // The check compares only with the previous row's number, so duplicates are dropped
            // only when adjacent: rows 100, 100, 102, 100 give ranges 100, 102, 100.
            int before = -1;
            for (int i = 0; i < dataSet.DataGridItemList.Count; i++)
            {
                DeviceAddress address = new DeviceAddress(dataSet.DataGridItemList[i].DeviceNo);
                //同じデバイスをリクエストしない。
                if (address.DeviceNo != before)
                {
                    // Parameters are read as 32-bit values.
                    MemoryRange memoryRange = new MemoryRange(address, DeviceValueTypes.Int32);
                    memoryRanges.Add(memoryRange);
                    before = address.DeviceNo;
                    parameterNum++;
                    receivedInfoNum++;
                }
            }

            //プログラムNO.のR7514を特別扱いする
            MemoryRange memoryRange_programNo = 
            	new MemoryRange(new DeviceAddress("R7514"), DeviceValueTypes.Int32);
            // Counted as program data.
            memoryRanges.Add(memoryRange_programNo);
            programNum++;
            receivedInfoNum++;
            
            //ユニットアドレスのR7516を特別扱いする
            MemoryRange memoryRange_unitAdress = 
            	new MemoryRange(new DeviceAddress("R7516"), DeviceValueTypes.Int32);
            // Counted as indirect data.
            memoryRanges.Add(memoryRange_unitAdress);
            indirectNum++;
            receivedInfoNum++;
            
            // The device-type word is read as 16 bits and added only to receivedInfoNum, not to
            // any of the three out counts.
            MemoryRange memoryRange_deviceType =
                new MemoryRange(new DeviceAddress(Usb.DeviceMark(Usb.DeviceTypes.MANUAL) + (7518).ToString()), DeviceValueTypes.Int16);
            memoryRanges.Add(memoryRange_deviceType);
            receivedInfoNum++;

            //制御オプションではなく、プログラムを指定しているデバイス
            for (int i = 0; i < PROGRAM_MAX_ROW; )
            {
                for (int j = 0; j < 20; j++)
                {
                    MemoryRange memoryRange = new MemoryRange(new DeviceAddress(Usb.DeviceMark(deviceCode) + (PROGRAM_ADDRESS_OFFSET+(i*10 + j)).ToString()), DeviceValueTypes.Int16);
                    memoryRanges.Add(memoryRange);
                    programNum++;
                    receivedInfoNum++;
                }

                // Stepping i by 2 while the inner loop covers 20 columns makes the blocks
                // contiguous: i=0 yields 2000 to 2019, i=2 yields 2020 to 2039, up to i=254
                // yielding 4540 to 4559, so 2560 Int16 ranges are added.
                i = i + 2;
            }

            // Each indirect-data row is requested as a 32-bit value, without the
            // adjacent-duplicate filtering used for parameters.
            for (int i = 0; i < idataSet.DataGridItemList.Count; i++)
            {
                MemoryRange memoryRange =
                    new MemoryRange(new DeviceAddress(idataSet.DataGridItemList[i].DeviceNo), DeviceValueTypes.Int32);
                memoryRanges.Add(memoryRange);
                indirectNum++;
                receivedInfoNum++;

            }

            //まず、0系の送信機から情報を集める
            int device0UnitAddress;
            // Reads the unit address of the first indirect row, so that grid needs at least one
            // row; the split replaces deviceCode with that row's device code and yields the
            // numeric start address.
            Usb.SplitDeviceCode(idataSet.DataGridItemList[0].UnitAddress, out deviceCode, out device0UnitAddress);
            int i0;
            // Requests UNIT_DATAS_COUNT consecutive 16-bit words from the unit address,
            // zero-padded to four digits, so a start of 12 gives 0012 through 0024 after the
            // device mark.
            for (i0 = 0; i0 < UNIT_DATAS_COUNT; i0++)
            {
                MemoryRange memoryRange =
                   new MemoryRange(new DeviceAddress(Usb.DeviceMark(deviceCode) + (device0UnitAddress + i0).ToString("D4")),
                   DeviceValueTypes.Int16);
                memoryRanges.Add(memoryRange);
                indirectNum++;
                receivedInfoNum++;
            }

            IReadParameterService memoryService = ServiceFactory.Instance.GetService<IReadParameterService>(connection);
            // Both settings must hold int values, because as int? yields null otherwise and .Value
            // then throws InvalidOperationException.
            int? quietInterval = Settings.GetValue("quietInterval") as int?;
            int? rushInterval = Settings.GetValue("rushInterval") as int?;
            // The ranges go to the service in the order built above, together with the unit memory
            // created by provideUnitService.
            var createdTask = memoryService.CreateTask(quietInterval.Value, rushInterval.Value, receivedInfoNum
                , provideUnitService.CreateUnitMemory(), memoryRanges);
            Common.Utility.Logger.Debug(1000, "parameterNum:{0}", parameterNum);
            Common.Utility.Logger.Debug(1000, "programNum:{0}", programNum);
            Common.Utility.Logger.Debug(1000, "indirectNum:{0}", indirectNum);
            return createdTask;
        }

        /// <summary>
        /// Parameter-only variant: builds just the adjacent-deduplicated 32-bit parameter ranges
        /// and reports their count through parameterNum.
        /// </summary>
        public IReadParameterTask CreateTask(ConnectingDevice connection, BulkData bulkData, out int parameterNum)
        {
            parameterNum = 0;

            IProvideUnitService provideUnitService = ServiceFactory.Instance.GetService<IProvideUnitService>(connection);
            List<MemoryRange> memoryRanges = new List<MemoryRange>();

            ZalroRo.Application.Data.ParameterSettingDataSet dataSet = bulkData.Parameter.DataSet;

            int before = -1;
            for (int i = 0; i < dataSet.DataGridItemList.Count; i++)
            {
                DeviceAddress address = new DeviceAddress(dataSet.DataGridItemList[i].DeviceNo);
                //同じデバイスをリクエストしない。
                if (address.DeviceNo != before)
                {
                    MemoryRange memoryRange = new MemoryRange(address, DeviceValueTypes.Int32);
                    memoryRanges.Add(memoryRange);
                    before = address.DeviceNo;
                    parameterNum++;
                    receivedInfoNum++;
                }
            }

            IReadParameterService memoryService = ServiceFactory.Instance.GetService<IReadParameterService>(connection);
            int? quietInterval = Settings.GetValue("quietInterval") as int?;
            int? rushInterval = Settings.GetValue("rushInterval") as int?;
            var createdTask = memoryService.CreateTask(quietInterval.Value, rushInterval.Value, receivedInfoNum
                , provideUnitService.CreateUnitMemory(), memoryRanges);
            Common.Utility.Logger.Debug(1000, "parameterNum:{0}", parameterNum);
            return createdTask;
        }

        /// <summary>
        /// データ編集ソフトの一括データを読出すタスクを作成します。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="bulkData"></param>
        /// <param name="programNum"></param>
        /// <param name="indirectNum"></param>
        /// <returns></returns>
        public IReadParameterTask CreateTask(ConnectingDevice connection, BulkData bulkData
            , out int programNum, out int indirectNum)
        {
            // Program and indirect variant: it requests the same ranges as the full overload minus
            // the parameter section. The device-type word is appended after the unit data instead
            // of after R7516, which moves every program and indirect value one place earlier in
            // the request.
            programNum = 0;
            indirectNum = 0;

            IProvideUnitService provideUnitService = ServiceFactory.Instance.GetService<IProvideUnitService>(connection);
            List<MemoryRange> memoryRanges = new List<MemoryRange>();

            ZalroRo.Application.Data.ProgramDataSet programdataSet = bulkData.Program.DataSet;

            ZalroRo.Application.Data.IndirectDataSettingDataSet idataSet = bulkData.IndirectData.DataSet;

            var deviceCode = Usb.DeviceTypes.MANUAL;
            //プログラムNO.のR7514を特別扱いする
            MemoryRange memoryRange_programNo = 
            	new MemoryRange(new DeviceAddress("R7514"), DeviceValueTypes.Int32);
            memoryRanges.Add(memoryRange_programNo);
            programNum++;
            receivedInfoNum++;
            
            //ユニットアドレスのR7516を特別扱いする
            MemoryRange memoryRange_unitAdress = 
            	new MemoryRange(new DeviceAddress("R7516"), DeviceValueTypes.Int32);
            memoryRanges.Add(memoryRange_unitAdress);
            indirectNum++;
            receivedInfoNum++;

            //制御オプションではなく、プログラムを指定しているデバイス
            for (int i = 0; i < PROGRAM_MAX_ROW; )
            {
                for (int j = 0; j < 20; j++)
                {
                    MemoryRange memoryRange = new MemoryRange(new DeviceAddress(Usb.DeviceMark(deviceCode) + (PROGRAM_ADDRESS_OFFSET+(i*10 + j)).ToString()), DeviceValueTypes.Int16);
                    memoryRanges.Add(memoryRange);
                    programNum++;
                    receivedInfoNum++;
                }

                i = i + 2;
            }

            for (int i = 0; i < idataSet.DataGridItemList.Count; i++)
            {
                MemoryRange memoryRange =
                    new MemoryRange(new DeviceAddress(idataSet.DataGridItemList[i].DeviceNo), DeviceValueTypes.Int32);
                memoryRanges.Add(memoryRange);
                indirectNum++;
                receivedInfoNum++;

            }

            //まず、0系の送信機から情報を集める
            int device0UnitAddress;
            // Same precondition as the full overload: the indirect grid must have a first row.
            Usb.SplitDeviceCode(idataSet.DataGridItemList[0].UnitAddress, out deviceCode, out device0UnitAddress);
            int i0;
            for (i0 = 0; i0 < UNIT_DATAS_COUNT; i0++)
            {
                MemoryRange memoryRange =
                   new MemoryRange(new DeviceAddress(Usb.DeviceMark(deviceCode) + (device0UnitAddress + i0).ToString("D4")),
                   DeviceValueTypes.Int16);
                memoryRanges.Add(memoryRange);
                indirectNum++;
                receivedInfoNum++;
            }
            //装置種別の送信機から情報を集める
            MemoryRange memoryRange_deviceType =
                new MemoryRange(new DeviceAddress(Usb.DeviceMark(Usb.DeviceTypes.MANUAL) + (7518).ToString()), DeviceValueTypes.Int16);
            // As in the full overload, this read is counted only in receivedInfoNum.
            memoryRanges.Add(memoryRange_deviceType);
            receivedInfoNum++;

            IReadParameterService memoryService = ServiceFactory.Instance.GetService<IReadParameterService>(connection);
            int? quietInterval = Settings.GetValue("quietInterval") as int?;
            int? rushInterval = Settings.GetValue("rushInterval") as int?;
            var createdTask = memoryService.CreateTask(quietInterval.Value, rushInterval.Value, receivedInfoNum
                , provideUnitService.CreateUnitMemory(), memoryRanges);

            Common.Utility.Logger.Debug(1000, "programNum:{0}", programNum);
            Common.Utility.Logger.Debug(1000, "indirectNum:{0}", indirectNum);
            return createdTask;
        }

    }
}
