using System.Collections.Generic;
using ZalroRo.Service.IOData;

namespace ZalroRo.Service
{
    /// <summary>
    /// デバイスステータス 
    /// </summary>
    public interface IStatusProvider
    {
        /// <summary>
        /// ステータスの取得
        /// </summary>
        /// <param name="label">ラベル名</param>
        /// <returns>デバイスステータス</returns>
        DeviceStatus RecieveStatus(string label);

        /// <summary>
        /// DEVICE STATUSリストの取得
        /// </summary>
        /// <returns>DEVICE STATUSリスト</returns>
        List<DeviceStatus> RecieveDeviceStatus();

        /// <summary>
        /// アラーム／ワーニングステータスの取得
        /// </summary>
        /// <returns>アラーム／ワーニングステータスのリスト</returns>
        List<AlarmWarningStatus> RecieveAlarmWarningStatus();

        /// <summary>
        /// エンコーダステータスの取得
        /// </summary>
        /// <returns>エンコーダステータスリスト</returns>
        List<DeviceStatus> RecieveEncoderStatus();

        /// <summary>
        /// モーターステータスの取得
        /// </summary>
        /// <returns>モーターステータスのリスト</returns>
        List<DeviceStatus> RecieveMotorStatus();

        /// <summary>
        /// DEVICE STATUSリストの生成
        /// </summary>
        /// <param name="unitValue">単位ビットのビット値</param>
        /// <param name="supportFlagValue">サポート有無の値</param>
        /// <param name="dataList">データリスト</param>
        /// <returns>DEVICE STATUSリスト</returns>
        List<DeviceStatus> CreateDeviceStatus(int unitValue, int supportFlagValue, List<int> dataList);

        /// <summary>
        /// アラーム／ワーニングステータスリストの生成
        /// </summary>
        /// <param name="supportFlagValue">サポート有無の値</param>
        /// <param name="dataList">データリスト</param>
        /// <returns>アラーム／ワーニングステータスのリスト</returns>
        List<AlarmWarningStatus> CreateAlarmWarningStatus(int supportFlagValue, List<int> dataList);

        /// <summary>
        /// エンコーダステータスリストの生成
        /// </summary>
        /// <param name="unitValue">単位ビットのビット値</param>
        /// <param name="supportFlagValue">サポート有無の値</param>
        /// <param name="dataList">データリスト</param>
        /// <returns>エンコーダステータスリスト</returns>
        List<DeviceStatus> CreateEncoderStatus(int unitValue, int supportFlagValue, List<int> dataList);

        /// <summary>
        /// モータステータスリストの生成
        /// </summary>
        /// <param name="unitValue">単位ビットのビット値</param>
        /// <param name="supportFlagValue">サポート有無の値</param>
        /// <param name="dataList">データリスト</param>
        /// <returns>モータステータスリスト</returns>
        List<DeviceStatus> CreateMotorStatus(int unitValue, int supportFlagValue, List<int> dataList);
    }
}
