/*
 * Holds three small classes that each wrap one string initialised to empty and each implement
 * ISoftType plus one narrower interface. SoftType itself has no members.
 */
namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// Has no members, and the SoftType classes below do not inherit from it.
    /// </summary>
    public class SoftType
    {
    }

    /// <summary>
    /// ソフトタイプのドライバファンクション情報セット
    /// </summary>
    public class SoftTypeDriverFunction : ZalroRo.Service.DeviceConnection.ISoftTypeDriverFunction, ZalroRo.Service.DeviceConnection.ISoftType
    {
        /// <summary>
        /// Starts as string.Empty, so DriverFunction returns null only if a caller assigns null.
        /// </summary>
        private string softtypeDriverFunction_ = string.Empty;

        public string DriverFunction
        {
            get { return softtypeDriverFunction_; }
            set { softtypeDriverFunction_ = value; }
        }
    }

    /// <summary>
    /// ソフトタイプの入力電源情報セット
    /// </summary>
    public class SoftTypeInputPower : ZalroRo.Service.DeviceConnection.ISoftTypeInputPower, ZalroRo.Service.DeviceConnection.ISoftType
    {
        private string softtypeInputPower_ = string.Empty;

        public string InputPower
        {
            get { return softtypeInputPower_; }
            set { softtypeInputPower_ = value; }
        }
    }

    /// <summary>
    /// ソフトタイプのモータタイプ情報セット
    /// </summary>
    public class SoftTypeMotorType : ZalroRo.Service.DeviceConnection.ISoftTypeMotorType, ZalroRo.Service.DeviceConnection.ISoftType
    {
        private string softtypeMotorType_ = string.Empty;

        public string MotorType
        {
            get { return softtypeMotorType_; }
            set { softtypeMotorType_ = value; }
        }
    }
}
