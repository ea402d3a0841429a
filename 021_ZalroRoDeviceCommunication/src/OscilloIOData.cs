/*
 * Read-only view of one row of a shared int buffer for IO data, returning the element at the given
 * column as a short.
 */
namespace ZalroRo.DeviceCommunication
{
    public class OscilloIOData
    {
        private int[,] oscilloDataBuffer_;
        private int bufferIndex_;

        public short this[int index]
        {
            get
            {
                return (short)oscilloDataBuffer_[bufferIndex_, index];
            }
        }

        public OscilloIOData(int[,] oscilloDataBuffer, int bufferIndex)
        {
            // Holds a reference rather than a copy, so later writes to the buffer show up on the
            // next read.
            oscilloDataBuffer_ = oscilloDataBuffer;
            bufferIndex_ = bufferIndex;
        }
    }
}
