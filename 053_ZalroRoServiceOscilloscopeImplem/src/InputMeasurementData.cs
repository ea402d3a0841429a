/*
 * Holds one sample line parsed from a waveform file: its time, plus a channel record and an IO
 * record. Each instance creates both records, so the parser fills their arrays in place.
 */
using ZalroRo.Service.IOData.Oscilloscope;

namespace ZalroRo.Service.Oscilloscope.Implementation
{
    public class InputMeasurementData
    {
        public double Time { get; set; }

        private MeasurementData measurementData_ = new MeasurementData();
        public MeasurementData MeasurementData
        {
            get { return measurementData_; }
        }

        private MeasurementIOData measurementIOData_ = new MeasurementIOData();
        public MeasurementIOData MeasurementIOData
        {
            get { return measurementIOData_; }
        }
    }
}
