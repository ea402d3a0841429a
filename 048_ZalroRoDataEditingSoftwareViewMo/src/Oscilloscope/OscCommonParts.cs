/*
 * Two small view models give the SPD and FFT windows read access to the measured samples held by a
 * shared OscilloscopeViewModel. Each one keeps the parent passed to its constructor and reads
 * samples through it by row and channel. Destroy clears that view's own open flag on the parent
 * (SPDOpened or FFTOpened) and drops the reference. Destroy has to be the last call, because datas
 * dereferences the parent without a null check.
 */
using System.Windows;
using ZalroRo.Common.Mvvm;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Windows;
using ZalroRo.DataEditingSoftware.WindowSettings;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// SPDWindowViewModelのビュー情報を管理するクラス
    /// </summary>
    public class OscilloscopeSPDViewModel : ViewModelBase
    {
        private OscilloscopeViewModel ovm;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="vmfft">OscilloscopeViewModelのインスタンス</param>
        public OscilloscopeSPDViewModel(OscilloscopeViewModel vmfft)
        {
            ovm = vmfft;
        }

        /// <summary>
        /// 指定位置・チャネルの計測データを取得する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="ch"></param>
        /// <returns></returns>
        public short datas(int index, int ch)
        {
            // Indexes the parent's public measured-data list by sample row first, then takes the
            // channel value from that row's ChannelDataList. An index or channel outside either
            // list throws.
            return ovm.measuredDataListPublic_[index].ChannelDataList[ch];
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Destroy()
        {
            if (ovm != null)
            {
                // Clearing the flag tells the parent this window is closed. The null check makes a
                // second Destroy do nothing.
                ovm.SPDOpened = false;
                ovm = null;
            }
        }

    }
    /// <summary>
    /// FFTWindowViewModelのビュー情報を管理するクラス
    /// </summary>
    public class OscilloscopeFFTViewModel : ViewModelBase
    {
        private OscilloscopeViewModel ovm;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="vmfft">OscilloscopeViewModelのインスタンス</param>
        public OscilloscopeFFTViewModel(OscilloscopeViewModel vmfft)
        {
            ovm = vmfft;
        }

        /// <summary>
        /// 指定位置・チャネルの計測データを取得する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="ch"></param>
        /// <returns></returns>
        public short datas(int index, int ch)
        {
            return ovm.measuredDataListPublic_[index].ChannelDataList[ch];
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Destroy()
        {
            if (ovm != null)
            {
                ovm.FFTOpened = false;
                ovm = null;
            }
        }
    }
}
