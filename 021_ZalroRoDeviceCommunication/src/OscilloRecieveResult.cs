/*
 * Holds the outcome of an oscilloscope receive: a status word whose bits, named by OscilloSatus,
 * are read back as boolean properties, plus preallocated int buffers with per-row short views over
 * them. The result object is passed into IDeviceCommunication's receive methods, which return
 * nothing, and the views share storage with the buffers.
 */
namespace ZalroRo.DeviceCommunication
{
    public enum OscilloSatus
    {
        Logging = 0x0001,
        RegisterdMeasurementCondition = 0x0002,
        BufferOver = 0x0010,
        BufferEmpty = 0x0020,
        CanRedraw = 0x0040
    }

    public class OscilloRecieveResult
    {
        /// <summary>
        /// Outside code can only set Status. It is read through the flag properties below, each a
        /// bitwise test: 0x0041 makes IsLogging and CanRedraw true and the rest false.
        /// </summary>
        public short Status { private get; set; }
        public bool IsLogging
        {
            get
            {
                return (Status & (int)OscilloSatus.Logging) != 0;
            }
        }
        public bool IsRegisterdMeasurementCondition
        {
            get
            {
                return (Status & (int)OscilloSatus.RegisterdMeasurementCondition) != 0;
            }
        }
        public bool IsBufferOver
        {
            get
            {
                return (Status & (int)OscilloSatus.BufferOver) != 0;
            }
        }
        public bool IsBufferEmpty
        {
            get
            {
                return (Status & (int)OscilloSatus.BufferEmpty) != 0;
            }
        }
        public bool CanRedraw
        {
            get
            {
                return (Status & (int)OscilloSatus.CanRedraw) != 0;
            }
        }
        public OscilloData[] OscilloDataList { get; private set; }
        public OscilloIOData[] OscilloIODataList { get; private set; }
        public int[,] OscilloDataBuffer { get; private set; }
        public int[,] OscilloIODataBuffer { get; private set; }

        public OscilloRecieveResult()
        {
            // Eight rows of four ints. OscilloDataList[i] views row i, so writing
            // OscilloDataBuffer[i, j] changes what OscilloDataList[i][j] returns.
            OscilloDataBuffer = new int[8, 4];
            OscilloDataList = new OscilloData[8];
            for (int i = 0; i < 8; i++)
            {
                OscilloDataList[i] = new OscilloData(OscilloDataBuffer, i);
            }
        }

        /// <summary>
        /// This overload also builds the IO buffer of eight rows of eight with its views. The
        /// parameterless constructor leaves OscilloIODataBuffer and OscilloIODataList null.
        /// </summary>
        public OscilloRecieveResult(int i)
        {
            OscilloDataBuffer = new int[8, 4];
            OscilloIODataBuffer = new int[8, 8];
            OscilloDataList = new OscilloData[8];
            OscilloIODataList = new OscilloIOData[8];
            for (int i2 = 0; i2 < 8; i2++)
            {
                OscilloDataList[i2] = new OscilloData(OscilloDataBuffer, i2);
                OscilloIODataList[i2] = new OscilloIOData(OscilloIODataBuffer, i2);
            }
        }
    }
}
