/*
 * Builds a read task for a connected device's parameter values from the rows of a bulk data set.
 * Each grid row's device number becomes an address, taken as-is when romflag is set and otherwise
 * remapped into the R range. One Long range is collected for each address that differs from the
 * previous row's, then a Word range at the DeviceR mark plus 7518 is appended. The ranges, the
 * running receivedInfoNum count and two interval settings go to the read-parameter service, which
 * creates the task.
 */
using System;
using System.Collections.Generic;
using ZalroRo.Service;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Application.Usb;
using ZalroRo.DeviceValue;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Application.Data.Bulk;
using ZalroRo.Common.Config;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// データ編集ソフトの一括データの読出しに関する処理をを扱うクラスです。
    /// </summary>
    internal class CreateReadParameterDataTask
    {
        /// <summary>
        /// Never reset, so a second call on the same instance adds to the count from the first.
        /// </summary>
        protected int receivedInfoNum;

        /// <summary>
        /// データ編集ソフトのレンジデータを読出すタスクを作成します。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="paraDataSet"></param>
        /// <param name="romflag"></param>
        /// <param name="parameterNum"></param>
        /// <returns></returns>
        public IReadParameterTask CreateTask(ConnectingDevice connection, BulkData paraDataSet, bool romflag
            , out int parameterNum)
        {
            // With an empty grid this stays zero and the task reads only the trailing Word range.
            parameterNum = 0;

            IProvideUnitService provideUnitService = ServiceFactory.Instance.GetService<IProvideUnitService>(connection);
            List<MemoryRange> memoryRanges = new List<MemoryRange>();

            ZalroRo.Application.Data.ParameterSettingDataSet dataSet = paraDataSet.Parameter.DataSet;

            // Rows are compared only with the address just before, so only adjacent duplicates are
            // dropped: D0100, D0100, D0101 gives two ranges, while D0100, D0101, D0100 gives
            // three.
            int before = -1;
            for (int i = 0; i < dataSet.DataGridItemList.Count; i++)
            {
                ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem row = dataSet.DataGridItemList[i];
                string device;
                if (romflag)
                {
                    device = row.DeviceNo;
                }
                else
                {
                    // Drops the first character and adds 5000, e.g. "D0100" becomes "R5100"; a
                    // number that won't parse throws FormatException.
                    int devicenum = int.Parse(row.DeviceNo.Substring(1)) + 5000;
                    device = "R" + devicenum.ToString();
                }
                DeviceAddress address = new DeviceAddress(device);

                //同じデバイスをリクエストしない。
                if (address.DeviceNo != before)
                {
                    MemoryRange memoryRange = new MemoryRange(address, DeviceValueTypes.Long);
                    memoryRanges.Add(memoryRange);
                    before = address.DeviceNo;
                    parameterNum++;
                    receivedInfoNum++;
                }
            }

            // Added after the loop, so it is always the last range in the list.
            MemoryRange memoryRange_deviceType =
                new MemoryRange(new DeviceAddress(Usb.Usb.DeviceMark(Usb.Usb.DeviceTypes.DeviceR) + (7518).ToString()), DeviceValueTypes.Word);
            memoryRanges.Add(memoryRange_deviceType);
            // Counted in receivedInfoNum but not in parameterNum.
            receivedInfoNum++;

            IReadParameterService memoryService = ServiceFactory.Instance.GetService<IReadParameterService>(connection);
            // The "as int?" cast gives null if the setting is missing or not an int, and the
            // .Value calls below then throw InvalidOperationException.
            int? quietInterval = Settings.GetValue("quietInterval") as int?;
            int? rushInterval = Settings.GetValue("rushInterval") as int?;
            // The count passed here includes the trailing Word range, so it is one more than
            // parameterNum.
            var createdTask = memoryService.CreateTask(quietInterval.Value, rushInterval.Value, receivedInfoNum
                , provideUnitService.CreateUnitMemory(), memoryRanges);
            Logger.Debug(1000, "parameterNum:{0}", parameterNum);
            return createdTask;
        }
    }
}
