/*
 * Reads up to 20 stored predictive history records from the remote device area and lays them out
 * as a table: each of the 20 rows is one measured quantity and each column is one record. Each
 * record spans 50 addresses from 11000 upward, with a fixed offset for every field. A first pass
 * counts records by their nonzero date word, and a second pass decodes the other fields, scaling
 * or splitting packed words. Resistance and inductance are shown as percentages of the first
 * nonzero record. The model is a single shared instance that is cleared on closing, so reopening
 * reads the device again.
 */
using System;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ZalroRo.Application.Usb;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using static ZalroRo.Application.Usb.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    public class ObdeLorPredictiveHistoryViewModel : ViewModelBase
    {
        private const DeviceTypes Rtype = DeviceTypes.Remote;
        //アドレス
        private const int setdate = 0;
        /// <summary>
        /// Word offsets inside one record, counted from its start: the date word sits at offset 0
        /// and the total motor time at 2.
        /// </summary>
        private const int settime = setdate + 2;
        private const int setinrt = 4;
        private const int setvisc = 6;
        private const int setnch1 = 8;
        private const int setnch2 = 10;
        private const int setnch3 = 12;
        private const int setnch4 = 14;
        private const int setUred = 16;
        private const int setVred = 18;
        private const int setWred = 20;
        private const int setUind = 22;
        private const int setVind = 24;
        private const int setWind = 26;
        private const int setdirS = 28;
        private const int setmove = 30;
        private const int setTStm = 32;
        private const int setstop = 34;
        private const int setmspd = 36;
        private const int setinps = 38;
        private const int setrslt = 40;
        private const int settmp1 = 42;
        /// <summary>
        /// Distance between consecutive records, so record n starts at 11000 + 50·n; the third
        /// record (n = 2) starts at 11100.
        /// </summary>
        private const int setofst = 50;
        //機番
        private const int PredictDevicenum = 11000;
        private const int Maxsave = 20;  //１００以下にしてね
        private Usb usb;

        /// <summary>
        /// Singleton process
        /// 
        /// </summary>
        public static ObdeLorPredictiveHistoryViewModel Instance { get; private set; }

        #region Constructor
        public ObdeLorPredictiveHistoryViewModel()
        {
            usb = Usb.GetUsbObjet();
            predictiveHistoryList = MakeDataList();
        }
        #endregion

        #region Properties
        private ObservableCollection<PredicitiveDataset> predictiveHistoryList_;
        public ObservableCollection<PredicitiveDataset> predictiveHistoryList
        {
            get
            {
                return predictiveHistoryList_;
            }

            set
            {
                predictiveHistoryList_ = value;
                RaisePropertyChanged(() => predictiveHistoryList);
            }
        }



        /// <summary>
        /// Set by the four commands below to a fixed index: RL 0, IV 1, Notch 2, PosTime 3.
        /// </summary>
        public int buttonselect { get; set; }

        /// <summary>
        /// Row labels in table order; MakeDataList writes rows in exactly this order. As an
        /// instance field initializer it is filled before the constructor body calls MakeDataList.
        /// </summary>
        public readonly string[] Names = new string[] {
            LanguageXmlSettings.getValue("PredictiveDate" ),                //log取得日付                0
            LanguageXmlSettings.getValue("PredictiveMotorTime"),           //総モータ通電日数            1
            LanguageXmlSettings.getValue("PredictiveResistance"),           //各固有値推定結果の抵抗            2
            LanguageXmlSettings.getValue("PredictiveInductance"),            //各固有値推定結果のインダクタンス    3
            LanguageXmlSettings.getValue("PredictiveInertia"),              //各固有値推定結果のイナーシャ        4
            LanguageXmlSettings.getValue("PredictiveViscous"),          //各固有値推定結果の粘性            5
            LanguageXmlSettings.getValue("PredictiveNotch1"),          //各固有値推定結果のノッチ１            6
            LanguageXmlSettings.getValue("PredictiveNotch2"),          //各固有値推定結果のノッチ２        7  
            LanguageXmlSettings.getValue("PredictiveNotch3"),          //各固有値推定結果のノッチ３        8
            LanguageXmlSettings.getValue("PredictiveNotch4"),          //各固有値推定結果のノッチ４        9

            LanguageXmlSettings.getValue("PredictivePositioningAmount"),    //位置決め量                    10
            LanguageXmlSettings.getValue("PredictiveTargetTime"),        //目標時間                        11
            LanguageXmlSettings.getValue("PredictiveSettlingTime"),    //整定時間                        12
            LanguageXmlSettings.getValue("PredictiveStoppingTime"),      //停止時間                        13
            LanguageXmlSettings.getValue("PredictivePositioningSpeed"),          //位置決め速度                    14
            LanguageXmlSettings.getValue("PredictivePositioningTime"),          //実際の位置決め時間            15
            LanguageXmlSettings.getValue("PredictivePositioningRange"),  //音響幅                        16
            LanguageXmlSettings.getValue("PredictiveChatteringCount"),      //チャタリング回数            17
            LanguageXmlSettings.getValue("PredictiveMotorTemp1"),     //１秒後のモータ過熱センサ値        18
            LanguageXmlSettings.getValue("PredictiveMotorTemp2")      //軽電圧晋のモータ過熱センサ値    19
        };
        #endregion

        #region Event
        /// <summary>
        /// Clears the shared instance on closing, so the next CreateInstance constructs a new model
        /// and rereads the device.
        /// </summary>
        protected override bool OnClosing()
        {
            DestroyInstance();
            return true;
        }
        #endregion

        #region ButtonCommand
        private DelegateCommand ButtonRLCommand_;
        public ICommand ButtonRLCommand
        {
            get
            {
                if (ButtonRLCommand_ == null)
                {
                    ButtonRLCommand_ = new DelegateCommand(RLselect);
                }
                return ButtonRLCommand_;
            }
        }

        private DelegateCommand ButtonIVCommand_;
        public ICommand ButtonIVCommand
        {
            get
            {
                if (ButtonIVCommand_ == null)
                {
                    ButtonIVCommand_ = new DelegateCommand(IVselect);
                }
                return ButtonIVCommand_;
            }
        }

        private DelegateCommand ButtonNotchCommand_;
        public ICommand ButtonNotchCommand
        {
            get
            {
                if (ButtonNotchCommand_ == null)
                {
                    ButtonNotchCommand_ = new DelegateCommand(Notchselect);
                }
                return ButtonNotchCommand_;
            }
        }

        private DelegateCommand ButtonPosTimeCommand_;
        public ICommand ButtonPosTimeCommand
        {
            get
            {
                if (ButtonPosTimeCommand_ == null)
                {
                    ButtonPosTimeCommand_ = new DelegateCommand(PosTimeselect);
                }
                return ButtonPosTimeCommand_;
            }
        }

        private void RLselect()
        {
            buttonselect = 0;
        }

        private void IVselect()
        {
            buttonselect = 1;
        }

        private void Notchselect()
        {
            buttonselect = 2;
        }

        private void PosTimeselect()
        {
            buttonselect = 3;
        }
        #endregion

        #region Function
        /// <summary>
        /// An existing instance is returned without rereading. Any exception while constructing,
        /// such as a failing device read or a date word that makes an invalid DateTime, leaves
        /// Instance null, so the caller can receive null.
        /// </summary>
        public static ObdeLorPredictiveHistoryViewModel CreateInstance()
        {
            if (Instance == null)
            {
                try
                {
                    Instance = new ObdeLorPredictiveHistoryViewModel();
                }
                catch
                {
                    Instance = null;
                }
            }
            return Instance;
        }

        /// <summary>
        /// Calls OnUninitialize on the old instance before dropping the reference.
        /// </summary>
        public static void DestroyInstance()
        {
            if (Instance != null)
            {
                Instance.OnUninitialize(null);
                Instance = null;
            }
        }

        /// <summary>
        /// Builds one row per label, then fills column i of every row from record i. Reading stops
        /// at the first zero date word or after Maxsave records.
        /// </summary>
        private ObservableCollection<PredicitiveDataset> MakeDataList()
        {
            ObservableCollection<PredicitiveDataset> predictiveHistoryList = new ObservableCollection<PredicitiveDataset>();

            int databuff;
            int addr = PredictDevicenum;
            double conv;
            int datasize = 0;
            double unvibR = 0;
            double unvibI = 0;

            for (int i = 0; i < Names.Length; i++)
            {
                predictiveHistoryList.Add(new PredicitiveDataset());
                predictiveHistoryList[i].name = Names[i];
            }

            //log取得日付
            for (; datasize < Maxsave; datasize++)
            {
                // The scan stops at the first record whose date word is 0, so datasize counts the
                // consecutive records before it, and records after a zero are not read.
                databuff = usb.ReadLongData(Usb.DeviceTypes.Remote, addr, Usb.AccessModeCheck.Normal );

                if (databuff == 0) break;

                // Date word layout: bits 31–20 hold the year, bits 19–16 the month and bits 15–11
                // the day.
                DateTime date = new DateTime((int)(databuff & 0xFFF00000U) >> 20, (databuff & 0xF0000) >> 16, (databuff & 0xF800) >> 11);
                predictiveHistoryList[0].values[datasize] = date.ToString(System.Globalization.CultureInfo.CurrentCulture);
                // Keeps the text before the first space, which drops the time part of the
                // culture's general date-time format.
                predictiveHistoryList[0].values[datasize] = predictiveHistoryList[0].values[datasize].Substring(0, predictiveHistoryList[0].values[datasize].IndexOf(' '));

                addr += setofst;
            }
            //残り
            addr = PredictDevicenum;
            // The second pass restarts at the first record and reads only the datasize records
            // found by the date scan.
            for (int i = 0; i < datasize; i++)
            {
                // rownum advances by exactly one per written value, in Names order, so every
                // branch below writes exactly one value.
                int rownum = 1;
                predictiveHistoryList[rownum++].values[i] = usb.ReadLongData(Usb.DeviceTypes.Remote, addr + settime, Usb.AccessModeCheck.Normal).ToString();   //総モータ使用量

                //各固有値
                databuff = usb.ReadLongData(DeviceTypes.Remote, addr + setUred, AccessModeCheck.Normal);   //Urms
                databuff += usb.ReadLongData(DeviceTypes.Remote, addr + setVred, AccessModeCheck.Normal);   //Vrms
                databuff += usb.ReadLongData(DeviceTypes.Remote, addr + setWred, AccessModeCheck.Normal);   //Wrms
                // A zero sum shows 0.0. The first record with a nonzero sum fixes unvibR as its
                // U/V/W average and shows 100.0. Later records show their own average as a
                // percentage of it: a baseline of 200 and a sum of 660 (average 220) give 110.0.
                if (databuff == 0)
                {
                    predictiveHistoryList[rownum++].values[i] = 0.ToString("f1");
                }
                else
                {
                    if (unvibR == 0)
                    {
                        unvibR = databuff / 3.0;
                        predictiveHistoryList[rownum++].values[i] = 100.0.ToString("f1");
                    }
                    else
                    {
                        predictiveHistoryList[rownum++].values[i] = ((((double)databuff / 3.0) / unvibR) * 100.0).ToString("f1");
                    }
                }
                databuff = usb.ReadLongData(DeviceTypes.Remote, addr + setUind, AccessModeCheck.Normal);   //Urms
                databuff += usb.ReadLongData(DeviceTypes.Remote, addr + setVind, AccessModeCheck.Normal);   //Vrms
                databuff += usb.ReadLongData(DeviceTypes.Remote, addr + setWind, AccessModeCheck.Normal);   //Wrms
                // Same rule for inductance, with its own baseline unvibI.
                if (databuff == 0)
                {
                    predictiveHistoryList[rownum++].values[i] = 0.ToString("f1");
                }
                else
                {
                    if (unvibI == 0)
                    {
                        unvibI = databuff / 3.0;
                        predictiveHistoryList[rownum++].values[i] = 100.0.ToString("f1");
                    }
                    else
                    {
                        predictiveHistoryList[rownum++].values[i] = ((((double)databuff / 3.0) / unvibI) * 100.0).ToString("f1");
                    }
                }
                databuff = usb.ReadLongData(DeviceTypes.Remote, addr + setdirS, AccessModeCheck.Normal);
                // Integer division by 100000 picks the exponent. A setdirS word of 250000 gives 2,
                // so conv is 0.01, and an inertia word of 12345 shows as about 123.45.
                conv = databuff / 100000;
                conv = System.Math.Pow(0.1, conv);
                predictiveHistoryList[rownum++].values[i] = (usb.ReadLongData(DeviceTypes.Remote, addr + setinrt, AccessModeCheck.Normal) * conv).ToString();                //イナーシャ
                predictiveHistoryList[rownum++].values[i] = (usb.ReadLongData(DeviceTypes.Remote, addr + setvisc, AccessModeCheck.Normal) * conv).ToString();                //粘性
                // % 10000 keeps only the lowest four decimal digits of each notch word, so 21500
                // shows as 1500.
                predictiveHistoryList[rownum++].values[i] = (usb.ReadLongData(DeviceTypes.Remote, addr + setnch1, AccessModeCheck.Normal) % 10000).ToString();    //ノッチ１

                predictiveHistoryList[rownum++].values[i] = (usb.ReadLongData(DeviceTypes.Remote, addr + setnch2, AccessModeCheck.Normal) % 10000).ToString();    //ノッチ２
                predictiveHistoryList[rownum++].values[i] = (usb.ReadLongData(DeviceTypes.Remote, addr + setnch3, AccessModeCheck.Normal) % 10000).ToString();      //ノッチ３
                predictiveHistoryList[rownum++].values[i] = (usb.ReadLongData(DeviceTypes.Remote, addr + setnch4, AccessModeCheck.Normal) % 10000).ToString();      //ノッチ４


                predictiveHistoryList[rownum++].values[i] = usb.ReadLongData(DeviceTypes.Remote, addr + setmove, AccessModeCheck.Normal).ToString();     //位置決め量
                databuff = usb.ReadLongData(DeviceTypes.Remote, addr + setTStm, AccessModeCheck.Normal);
                // setTStm packs the target time in bits 14 and up and the settling time in the low
                // 14 bits, both in thousandths. For example, (500 << 14) | 120 shows 0.500 and
                // 0.120.
                predictiveHistoryList[rownum++].values[i] = ((databuff >> 14) * 0.001).ToString("f3");    //目標時間

                predictiveHistoryList[rownum++].values[i] = ((databuff & 0x3FFF) * 0.001).ToString("f3");              //整定時間
                // The stop time is a plain word in thousandths.
                predictiveHistoryList[rownum++].values[i] = ((double)usb.ReadLongData(DeviceTypes.Remote, addr + setstop, AccessModeCheck.Normal) * 0.001).ToString("f3");    //停止時間

                predictiveHistoryList[rownum++].values[i] = usb.ReadLongData(DeviceTypes.Remote, addr + setmspd, AccessModeCheck.Normal).ToString(); //位置決め速度
                // setrslt is split across two rows to keep row order. Its upper bits, in
                // ten-thousandths, become the positioning time now. Its low 14 bits become the
                // chattering count, written after the setinps row.
                databuff = usb.ReadLongData(DeviceTypes.Remote, addr + setrslt, AccessModeCheck.Normal);

                predictiveHistoryList[rownum++].values[i] = ((databuff >> 14) * 0.0001).ToString("f4");    //位置決め時間
                predictiveHistoryList[rownum++].values[i] = usb.ReadLongData(DeviceTypes.Remote, addr + setinps, AccessModeCheck.Normal).ToString();    //音響幅

                predictiveHistoryList[rownum++].values[i] = (databuff & 0x3FFF).ToString();        //チャタリング回数
                databuff = usb.ReadLongData(DeviceTypes.Remote, addr + settmp1, AccessModeCheck.Normal);
                // settmp1 holds two values in decimal digits: the last three go to row 18 and the
                // rest to row 19, so 45067 gives 67 and 45.
                predictiveHistoryList[rownum++].values[i] = (databuff % 1000).ToString();    //１秒後モータ過熱センサ値
                predictiveHistoryList[rownum++].values[i] = (databuff / 1000).ToString();    //定電時の過熱センサ値

                addr += setofst;
            }
            return predictiveHistoryList;
        }
        #endregion

    }
}
