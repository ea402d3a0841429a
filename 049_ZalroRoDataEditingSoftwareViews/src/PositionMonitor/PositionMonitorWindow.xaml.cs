/*
 * Shows a live top view of a motor and the load mounted on it. A 31 ms timer polls the USB device
 * for the rotation direction, the inertia, the one-rotation range and the current position. It
 * turns a red position arc, the load outline and, for round loads, four probe dots about (200,200)
 * on myCanvas. Motor sizes come from the model string via changemotor, and the load size is worked
 * back from the inertia and the shape, material and thickness chosen in three combo boxes.
 * RedrawInertia rebuilds the whole canvas, while UpDateMotorDraw only replaces the rotation
 * transform, so a full redraw must come first. One window is kept in a static field through
 * CreateInstance and DestroyInstance.
 */
namespace ZalroRo.DataEditingSoftware.Views.PositionMonitor {
    using ZalroRo.Application.Controls;
    using ZalroRo.Application.Data;
    using ZalroRo.Application.Usb;
    using ZalroRo.Application.Windows.View;
    using ZalroRo.Application.Xml;
    using ZalroRo.DataEditingSoftware.ViewModels.PositionMonitor;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    
    
    /// <summary>
    /// PositionMonitorWindow
    /// </summary>
    public partial class PositionMonitorWindow : WindowBase, IPositionMonitor {
        
        #region 変数宣言
        /// <summary>
        /// Shared settings store; changemotor reads the motor model from it and GetrInertia the two
        /// preset inertia strings.
        /// </summary>
        private ZalroRo.Application.Data.GlobalVariableSet @global = GlobalVariableSet.Instance;
        
        /// <summary>
        /// Usbオブジェクト
        /// </summary>
        private Usb usb;
        
        /// <summary>
        /// 正負さかさま方式かどうか
        /// </summary>
        private bool isMotorReverse;

        /// <summary>
        /// モータチェックタイマ
        /// </summary>
        private DispatcherTimer motorCheckTimer_;

        /// <summary>
        /// 現在のイナーシャデータ
        /// </summary>
        private double Inertia;

        /// <summary>
        /// 現在の一回転分の値
        /// </summary>
        private int OneRotationRange;

        /// <summary>
        /// 現在の位置
        /// </summary>
        private int CurrentPosition;

        /// <summary>
        /// イナーシャ読み込みカウント
        /// </summary>
        private int checkinertiacount;

        /// <summary>
        /// 位置マーカーの描画情報
        /// </summary>
        private ArcInfo currentarc;

        /// <summary>
        /// 負荷形状の描画情報
        /// </summary>
        private ArcInfo currentrec;
        
        /// <summary>
        /// プローブの描画情報
        /// </summary>
        private ArcInfo[] currentprobe;

        /// <summary>
        /// 描画補正係数
        /// </summary>
        private double hosei;

        /// <summary>
        /// 負荷の描画半径
        /// </summary>
        private double leng;

        /// <summary>
        /// モータ外径
        /// </summary>
        private double outer;

        /// <summary>
        /// 可動体の径
        /// </summary>
        private double dia;

        /// <summary>
        /// インロー径
        /// </summary>
        private double inro;

        /// <summary>
        /// 中空径
        /// </summary>
        private double hollow;
        
        /// <summary>
        /// Starts true so the first connected tick reads the direction parameter; the tick sets it
        /// back to true whenever the USB link is found closed, so the direction is read again after
        /// a reconnect.
        /// </summary>
        private bool readflag = true;

        /// <summary>
        /// int.MaxValue marks that no position arc is on the canvas yet, and deletearc does nothing
        /// while it holds this value. AddPosition stores the arc's child index here, and deletearc
        /// removes that child and the one right after it.
        /// </summary>
        private int Positionindex = int.MaxValue;
        /// <summary>
        /// Child index of the load outline, set by AddRectangle, AddCycle or AddDoubleCycle. Until
        /// then int.MaxValue makes the combo handlers' Count &lt; Rectangleindex test true, so the
        /// selections made while the window is built (makeCombo sets SelectedIndex) do not start a
        /// RedrawInertia.
        /// </summary>
        private int Rectangleindex = int.MaxValue;
        
        
        /// <summary>
        /// Every shape is placed and rotated about the point (drawCenter, drawCenter).
        /// </summary>
        private readonly int drawCenter = 200;

        /// <summary>
        /// The base values describe the layout for a motor outline drawn 396 px wide; RedrawInertia
        /// divides them by the scale factor hosei to get the working sizes further down. Angles are
        /// kept in radians, e.g. 80° becomes 80·2π/360 ≈ 1.396.
        /// </summary>
        private readonly double basediameterMotor = 396;
        private readonly double basediameterMove = 200;
        private readonly double basediameterInlay = 170;
        private readonly double basediameterHollow = 68;
        private readonly double basediameterScrew = 16;
        private readonly double baseoffsetScrew = 132;
        private readonly double basediameterScrewCross = 0.2;
        private readonly double basemarkerBackWidth = 20;
        private readonly double basemarkerBackHeight = 40;
        private readonly double basemarkerBackOffset = 102;
        private readonly double basemarkerWidth = 16;
        private readonly double basemarkerTop = 302;
        private readonly double basemarkerHeight = 18;
        /// <summary>
        /// The rotation arrows span basearrowAngle starting at basearrowoffset1 (140° to 220°)
        /// between radii 140 and 160, and the tip lies at basearrowAngle + basearrowoffset2, i.e.
        /// 230°, 10° past the end of the arc.
        /// </summary>
        private readonly double basearrowAngle = (80 * 2 * Math.PI / 360);
        private readonly double basearrowWidth = 0.8;
        private readonly double basearrowoffset1 = (140 * 2 * Math.PI / 360);
        private readonly double basearrowoffset2 = (150 * 2 * Math.PI / 360);
        private readonly double basearrowOuterRadius = 160;
        private readonly double basearrowInnerRadius = 140;
        /// <summary>
        /// The position arc covers 10° starting at 85°, so it is centred on 90°, which with y
        /// growing downward points straight below the centre, where the magnet block is drawn.
        /// </summary>
        private readonly double baseposAngle = (10 * 2 * Math.PI / 360);
        private readonly double baseposoffset = (85 * 2 * Math.PI / 360);
        private readonly double baseposOuterRadius = 100;
        private readonly double baseposInnerRadius = 85;

        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Working sizes used by MotorShow and the Create methods. They start equal to the base
        /// values, so the drawing made in the constructor, before any inertia is known, uses the
        /// 396 px layout; RedrawInertia overwrites them on every redraw.
        /// </summary>
        private double diameterMotor = 396;
        private double diameterMove = 200;
        private double diameterInlay = 170;
        private double diameterHollow = 68;
        private double diameterScrew = 16;
        private double offsetScrew = 132;
        private double diameterScrewCross = 0.2;
        private double markerBackWidth = 20;
        private double markerBackHeight = 40;
        private double markerBackOffset = 102;
        private double markerWidth = 16;
        private double markerTop = 302;
        private double markerHeight = 18;
        /// <summary>
        /// RedrawInertia divides these arrow angles by hosei as well, so the arrows' angular span
        /// changes with the scale, not only their radii.
        /// </summary>
        private double arrowAngle = (80 * 2 * Math.PI / 360);
        private double arrowWidth = 0.8;
        private double arrowoffset1 = (140 * 2 * Math.PI / 360);
        private double arrowoffset2 = (150 * 2 * Math.PI / 360);
        private double arrowOuterRadius = 160;
        private double arrowInnerRadius = 140;
        /// <summary>
        /// RedrawInertia never changes posAngle and posoffset; only posOuterRadius and
        /// posInnerRadius are recalculated.
        /// </summary>
        private double posAngle = (10 * 2 * Math.PI / 360);
        private double posoffset = (85 * 2 * Math.PI / 360);
        private double posOuterRadius = 100;
        private double posInnerRadius = 85;
        #endregion

        /// <summary>
        /// The single window handed out by CreateInstance and cleared by DestroyInstance.
        /// </summary>
        private static PositionMonitorWindow instance_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PositionMonitorWindow() {
            // The combo boxes are filled before the first drawing, while no load outline exists,
            // so their initial selection events are ignored. The first canvas holds only the
            // motor, magnet and arrows; the position arc and load appear on the first connected
            // tick through UpDateMotorDraw.
            InitializeComponent();
            Title = LanguageXmlSettings.getValue("positionMonitorTitle");
            // Usbオブジェクト 設定
            usb = Usb.GetUsbObjet();
            makeCombo();
            changemotor();
            MotorShow();
            //イナーシャ読み込みタイマセット
            motorCheckTimer_ = new DispatcherTimer(DispatcherPriority.Render);
            // Ticks at render priority every 31 ms; each tick reads the current position, and
            // every 21st tick also rereads the inertia and redraws.
            motorCheckTimer_.Tick += new EventHandler(MotorCheckTimerTick);
            motorCheckTimer_.Interval = new TimeSpan(0, 0, 0, 0, 31);
            motorCheckTimer_.Start();
        }

        /// <summary>
        /// Stopping the timer ends the USB polling of this window; it also destroys the view
        /// model's single instance. The static instance_ of this window is only cleared through
        /// DestroyInstance.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            PositionMonitorViewModel.DestroyInstance();

            //イナーシャ読み込みタイマを停止する
            if (motorCheckTimer_ != null) {
                motorCheckTimer_.Stop();
            }
        }

        /// <summary>
        /// Bringing the window forward while it is minimised restores it to normal size.
        /// </summary>
        private void PositionWindow_Activated(object sender, EventArgs e) {
            if (WindowState == System.Windows.WindowState.Minimized) {
                WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// インスタンスを生成する.
        /// </summary>
        /// <param name="existsInstance">インスタンスが既に存在するかどうか</param>
        /// <returns>クラスのインスタンス</returns>
        public static PositionMonitorWindow CreateInstance(out bool existsInstance) {
            // existsInstance reports whether a window was already created; in that case the same
            // window is returned and no new one is built.
            existsInstance = instance_ != null;
            if (!existsInstance) {
                instance_ = new PositionMonitorWindow();
            }

            return instance_;
        }

        /// <summary>
        /// インスタンスを破棄する
        /// </summary>
        public static void DestroyInstance() {
            // The next CreateInstance then builds a new window; this does not close the current
            // one.
            instance_ = null;
        }

        #region モータ位置確認
        /// <summary>
        /// イナーシャ読み込みタイマ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void MotorCheckTimerTick(object sender, EventArgs e) {
            // 未接続チェック
            if (!usb.IsOpen) {
                // With the link closed the direction flag is armed again, the position arc and the
                // child after it are removed, and the position text is blanked; the inertia
                // counter is left as it is.
                readflag = true;
                deletearc();
                C021Text.Text = "";
                return;
            }
            try{
                if (readflag) {
                    // The last decimal digit of parameter 5322 selects the sign convention: 11 or
                    // 21 give true, 10 or 12 give false. UpDateMotorDraw negates the position when
                    // it is true.
                    if ((usb.ReadLongData(Usb.DeviceTypes.Parameter, 5322, Usb.AccessModeCheck.Normal) % 10) == 1) {
                        isMotorReverse = true;
                    } else {
                        isMotorReverse = false;
                    }
                    readflag = false;
                }
                // The counter runs 1 to 21 and wraps: a tick that sees 21 resets it to 0 and
                // increments it to 1, so this block runs on every 21st connected tick, about 21 ×
                // 31 ms apart, and first on the second connected tick.
                if(checkinertiacount == 1) {
                    //現在の制御軸
                    int Axis = usb.ReadLongData(Usb.DeviceTypes.DeviceD, 214, Usb.AccessModeCheck.Normal);

                    // Each axis has a 60-parameter block starting at 5462, e.g. axis 0 reads 5462
                    // and axis 2 reads 5582.
                    int offset = 5462 + 60 * Axis;

                    //生産指示イナーシャ比取得
                    Inertia = usb.ReadLongData(Usb.DeviceTypes.Parameter, offset, Usb.AccessModeCheck.Normal);

                    //イナーシャ比スケール取得
                    double InertiaScale = usb.ReadLongData(Usb.DeviceTypes.Parameter, 5320, Usb.AccessModeCheck.Normal);
                    // The scale parameter is a power of ten, e.g. a raw inertia of 12345 with
                    // scale 2 becomes 123.45.
                    InertiaScale = Math.Pow(10.0f, InertiaScale);

                    //イナーシャ計算
                    Inertia = Inertia / InertiaScale;
                    // GetrInertia gives the preset value from the settings or, when neither preset
                    // is stored, a device value; what remains is the inertia RedrawInertia sizes
                    // the load from.
                    Inertia = Inertia - GetrInertia();

                    //現ｓ一回転範囲
                    OneRotationRange = usb.ReadLongData(Usb.DeviceTypes.Parameter, 5328, Usb.AccessModeCheck.Normal);

                    // A stored range of 0 falls back to parameter 5122. The range converts
                    // position counts to degrees in ArcInfo.Pos.
                    if (OneRotationRange == 0) {
                        OneRotationRange = usb.ReadLongData(Usb.DeviceTypes.Parameter, 5122, Usb.AccessModeCheck.Normal);
                    }
                    // Rebuilds the whole canvas, so the load outline, probes and position arc are
                    // replaced on each inertia read.
                    RedrawInertia();
                }
                if(checkinertiacount > 20) {
                    checkinertiacount = 0;
                }
                checkinertiacount++;

                // 現在位置取得
                CurrentPosition = usb.ReadLongData(Usb.DeviceTypes.DeviceD, 42, Usb.AccessModeCheck.Normal);
                // The raw value is shown before any direction reversal; UpDateMotorDraw negates
                // the field only afterwards.
                C021Text.Text = CurrentPosition.ToString();
                UpDateMotorDraw();
            } catch(UsbException) {
                // A failed USB read is shown like a disconnect, with the arc removed and the text
                // cleared, but readflag keeps its value.
                deletearc();
                C021Text.Text = "";
            }
        }
        #endregion

        #region 変更イベント
        /// <summary>
        /// ドラムタイプ変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void itype_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Ignored until a load outline has been added; after that the canvas count is above
            // the stored index and a new shape redraws everything.
            if (myCanvas.Children.Count < Rectangleindex) {
                return;
            }
            RedrawInertia();
        }

        /// <summary>
        /// マテリアルタイプ変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void mtype_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (myCanvas.Children.Count < Rectangleindex) {
                return;
            }
            // A new material changes the density RedrawInertia uses and so the drawn load size.
            RedrawInertia();
        }

        /// <summary>
        /// 厚さ変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void Thickness_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (myCanvas.Children.Count < Rectangleindex) {
                return;
            }
            // RedrawInertia reads the thickness from Thickness.SelectedValue; for the same inertia
            // a thicker plate gives a smaller drawing, since the size goes with the fourth root of
            // 1/thickness.
            RedrawInertia();
        }
        #endregion

        /// <summary>
        /// The order of the items added here must match the switches in RedrawInertia: itype index
        /// 0, 1, 2 for disc, hollow disc and square, and mtype index 0 to 3 for the densities 2720,
        /// 7930, 7850 and 8920.
        /// </summary>
        private void makeCombo() {
            // ドラム種類コンボボックスの作成
            itype.Items.Add(LanguageXmlSettings.getValue("positionMonitorDisc"));
            itype.Items.Add(LanguageXmlSettings.getValue("positionMonitorHollow"));
            itype.Items.Add(LanguageXmlSettings.getValue("positionMonitorSquare"));
            // マテリアルタイプコンボボックスの作成
            mtype.Items.Add(LanguageXmlSettings.getValue("positionMonitorAluminum"));
            mtype.Items.Add(LanguageXmlSettings.getValue("positionMonitorStainless"));
            mtype.Items.Add(LanguageXmlSettings.getValue("positionMonitorIron"));
            mtype.Items.Add(LanguageXmlSettings.getValue("positionMonitorCopper"));
            //厚さ
            for (int i = 1; i <= 30; i++) {
                // Thickness values are the integers 1 to 30; RedrawInertia turns the selected
                // value back into text and parses it.
                Thickness.Items.Add(i);
            }
            // 初期選択
            itype.SelectedIndex = 0;
            mtype.SelectedIndex = 0;
            // Index 4 selects thickness 5.
            Thickness.SelectedIndex = 4;
        }

        /// <summary>
        /// Copies the position and inertia, works out the load's half size from the inertia, picks
        /// one scale so motor and load both fit the 396 px layout, and rescales every working size.
        /// It then clears and redraws the canvas and adds the position arc, probes and load outline
        /// in that order, which fixes the child indexes deletearc and the combo handlers rely on.
        /// </summary>
        private void RedrawInertia() {
            int icheck = CurrentPosition;
            double inert = Inertia;
            int matesoyu;

            //ドラム素材設定
            switch (mtype.SelectedIndex) {
                case 1:
                    matesoyu = 7930;
                    break;
                case 2:
                    matesoyu = 7850;
                    break;
                case 3:
                    matesoyu = 8920;
                    break;
                default:
                    matesoyu = 2720;
                    break;
            }

            // 描画しなおすために一度 外径を変更
            changemotor();

            //位置ベクトルレングスの計算
            double sizeFactor = 1;
            // Solves each shape's inertia formula for its size, with thickness turned from mm into
            // metres by 0.001. Disc: D = (32J/(ρ·t·π))^¼. Hollow disc: D = (32J/(ρ·t·π) + d⁴)^¼,
            // with d the motor's hollow diameter in metres. Example: J = 0.001, aluminium 2720, t
            // = 5 gives 0.032/42.73 ≈ 0.000749, whose fourth root is D ≈ 0.165.
            switch (itype.SelectedIndex) {
                case 1:
                    leng = Math.Pow(((32 * inert) / (matesoyu * double.Parse(Thickness.SelectedValue.ToString()) * 0.001 * Math.PI)) + Math.Pow(hollow * 0.001, 4) , 0.25);
                    break;
                case 2:
                    // Square plate: the side comes from J = ρ·t·a⁴/6. sizeFactor = √2 lets the diagonal
                    // rather than the side be compared against the motor outline.
                    leng = Math.Pow((6 * inert) / ((matesoyu * double.Parse(Thickness.SelectedValue.ToString())) * 0.001), 0.25);
                    sizeFactor = Math.Sqrt(2);
                    break;
                default:
                    leng = Math.Pow((32 * inert) / (matesoyu * double.Parse(Thickness.SelectedValue.ToString()) * 0.001 * Math.PI), 0.25);
                    break;
            }
            // Metres to millimetres, halved: leng is now the radius (or half side) in mm, 82.7 in
            // the example above.
            leng = leng * 1000 / 2;
            // 外寸が描画サイズより小さければ描画サイズ基準で計算
            if ((leng * 2 * sizeFactor) > outer) {
                hosei = (leng * 2 * sizeFactor) / basediameterMotor;
            } else {
                hosei = (outer) / basediameterMotor;
            }

            // A housing less than 1.2 times the rotor diameter leaves the magnet block outside the
            // rotor. If the block's outer end, (markerBackOffset + markerBackHeight)·2, would
            // exceed 396 px, hosei grows by that overshoot ratio so the block still fits.
            if(outer < (dia * 1.2)) {
                diameterMove = dia / hosei;
                // These three values are worked out here only to test whether the block fits; all
                // three are recalculated below with the final hosei.
                markerBackOffset = diameterMove / 2;
                markerBackHeight = basemarkerBackHeight / hosei;
                // 位置のマグネットが当たらない場合
                if(((markerBackOffset + markerBackHeight) * 2) > basediameterMotor) {
                    hosei = hosei * ((markerBackOffset + markerBackHeight) * 2) / basediameterMotor;
                }
            }
            // Turns every mm size into pixels: in the ND110 example leng becomes 82.7/0.418 ≈ 198
            // and the motor outline 112/0.418 ≈ 268.
            leng = leng / hosei;
            diameterMotor = (outer) / hosei;
            diameterMove = dia / hosei;
            diameterInlay = (inro) / hosei;
            diameterHollow = hollow / hosei;
            markerBackOffset = diameterMove / 2;
            // hosei becomes the ratio of the base 396 px outline to the drawn outline,
            // (396/112)·0.418 ≈ 1.48 in the example, so dividing the base sizes of screws, marker
            // and arrows by it scales them with the motor: 396/1.48 ≈ 268.
            hosei = (basediameterMotor/ (outer)) * hosei;
            diameterScrew = basediameterScrew / hosei;
            offsetScrew = baseoffsetScrew / hosei;
            diameterScrewCross = basediameterScrewCross / hosei;
            markerBackWidth = basemarkerBackWidth / hosei;
            markerBackHeight = basemarkerBackHeight / hosei;
            markerWidth = basemarkerWidth / hosei;
            markerTop = basemarkerTop * 2 / hosei / 2;
            markerHeight = basemarkerHeight / hosei;
            // The outer edge of the position arc lies 2 base px inside the drawn rotor edge, and
            // the inner edge is moved in by half the difference between rotor and inlay diameters.
            posOuterRadius = markerBackOffset - (2 / hosei);
            posInnerRadius = markerBackOffset - (diameterMove - diameterInlay) / 2;
            // The inner radius is held to at most 90 % of the outer one, so the arc keeps a band
            // of at least 10 % even when inlay and rotor are nearly the same size.
            if(posInnerRadius > (posOuterRadius * 0.9)) {
                posInnerRadius = posOuterRadius * 0.9;
            }
            arrowAngle = (basearrowAngle ) / hosei;
            arrowWidth = (basearrowWidth) / hosei;
            arrowoffset1 = (basearrowoffset1) / hosei;
            arrowoffset2 = (basearrowoffset2) / hosei;
            arrowOuterRadius = (basearrowOuterRadius) / hosei;
            arrowInnerRadius = (basearrowInnerRadius) / hosei;

            // Removes every child, including the previous position arc, probes and load outline,
            // before MotorShow draws the motor again; currentarc and currentrec are replaced by
            // the calls below.
            myCanvas.Children.Clear();
            MotorShow();

            //描画しない条件処理
            if((leng * hosei * 2) < diameterMove) {
                hosei = 0;
            } else {
                hosei = 1;
            }
            //位置描画用計算
            AddPosition(icheck, OneRotationRange);
            CreateProbe(icheck);

            //回転描画用計算
            switch (itype.SelectedIndex) {
                case 1:
                    AddDoubleCycle(icheck, OneRotationRange);
                    break;
                case 2:
                    AddRectangle(icheck, OneRotationRange);
                    break;
                default:
                    AddCycle(icheck, OneRotationRange);
                    break;
            }
        }

        /// <summary>
        /// Turns the motor model string into four sizes in mm: outer (drawn as the housing), dia,
        /// inro and hollow. The string is read as two family letters, a number up to the first '-',
        /// and a second number up to the next '-'; "ND110-65-FS" gives family ND with 110 and 65.
        /// </summary>
        private void changemotor() {
            // 対象モータ型式
            string md = @global.GetValue(GlobalVariableSet.GlobalKeys.MotorModel) as string;
            // A model without '-' is replaced by "ND110-65-FS".
            if (!md.Contains("-")) {
                md = "ND110-65-FS";
            }

            string family = md.Substring(0, 2);
            md = md.Substring(2);

            try{
                double firstNumber = 0;
                double secondNumber = 0;
                // A number that fails to parse stays 0 and so falls into the lowest bracket of its
                // family. A model with only one '-', such as "ND110-65", makes IndexOf return -1
                // at the second split, Substring throws, and the catch applies 112/58.3/50/19.
                double.TryParse(md.Substring(0, md.IndexOf("-")), out firstNumber);
                md = md.Substring(md.IndexOf("-") + 1);
                double.TryParse(md.Substring(0, md.IndexOf("-")), out secondNumber);
                // The first number picks the bracket and the second refines some brackets: ND
                // 200-65 gives 180/100/96/30, and ND 200-75 the same sizes with hollow 35.
                if (family == "ND") {
                    if(firstNumber < 110) {
                        outer = 80;
                        dia = 32;
                        inro = 30;
                        hollow = 15;
                    } else if(firstNumber < 140) {
                        outer = 112;
                        dia = 58.3;
                        inro = 50;
                        hollow = 19;
                    } else if(firstNumber < 160) {
                        outer = 145;
                        dia = 70;
                        inro = 60;
                        hollow = 19;
                    } else if(firstNumber < 250) {
                        outer = 180;
                        if(secondNumber < 50) {
                            dia = 103;
                            inro = 90;
                            hollow = 45;
                        } else {
                            dia = 100;
                            inro = 96;
                            if(secondNumber < 70) {
                                hollow = 30;
                            } else {
                                hollow = 35;
                            }
                        }
                    } else if(firstNumber < 400) {
                        if(secondNumber < 50) {
                            outer = 258;
                            dia = 175;
                            inro = 170;
                            hollow = 65;
                        } else {
                            outer = 260;
                            dia = 170;
                            inro = 162;
                            hollow = 65;
                        }
                    } else {
                        outer = 408;
                        dia = 285;
                        inro = 260;
                        hollow = 65;
                    }
                } else if (family == "DD") {
                    if(firstNumber < 180) {
                        outer = 160;
                        dia = 127.6;
                        inro = 108;
                        if(secondNumber == 105) {
                            hollow = 60;
                        } else {
                            hollow = 25;
                        }
                    } else if(firstNumber < 400) {
                        outer = 265;
                        dia = 165;
                        inro = 162;
                        hollow = 65;
                    } else if(firstNumber < 630) {
                        outer = 420;
                        dia = 265;
                        inro = 260;
                        hollow = 65;
                    } else {
                        outer = 663;
                        dia = 454;
                        inro = 450;
                        hollow = 150;
                    }
                } else if (family == "HD") {
                    if(firstNumber < 160) {
                        outer = 140;
                        dia = 70;
                        inro = 68;
                        hollow = 30;
                    } else {
                        outer = 180;
                        dia = 100;
                        inro = 98;
                        hollow = 35;
                    }
                } else if (family == "FD") {
                    if(firstNumber < 250) {
                        outer = 188;
                        dia = 100;
                        inro = 98;
                        hollow = 52;
                    } else if(firstNumber < 400) {
                        outer = 260;
                        dia = 163;
                        inro = 162;
                        hollow = 80;
                    } else {
                        // FD from 400 up always gets hollow 150; a second number of 103 or 178
                        // picks the large-rotor variants, and any other value the 262 mm rotor.
                        hollow = 150;
                        if(secondNumber == 103) {
                            outer = 408;
                            dia = 404;
                            inro = 400;
                        } else if(secondNumber == 178) {
                            outer = 420;
                            dia = 416;
                            inro = 400;
                        } else {
                            outer = 408;
                            dia = 262;
                            inro = 260;
                        }
                    }
                } else {
                    // An unknown family gets the same sizes as the catch block, which are also
                    // those of the ND 110 to 139 bracket.
                    outer = 112;
                    dia = 58.3;
                    inro = 50;
                    hollow = 19;
                }
            } catch{
                outer = 112;
                dia = 58.3;
                inro = 50;
                hollow = 19;
            }
        }

        /// <summary>
        /// Removes the child after the position arc and then the arc, the higher index first so
        /// Positionindex still points at the arc. Clearing currentarc and currentrec makes the next
        /// UpDateMotorDraw rebuild the drawing through RedrawInertia.
        /// </summary>
        private void deletearc() {
            if(Positionindex == int.MaxValue) {
                return;
            }
            if(myCanvas.Children.Count != (myCanvas.Children.Capacity)) {
                return;
            }
            myCanvas.Children[Positionindex + 1].SetValue(Canvas.VisibilityProperty, Visibility.Hidden);
            myCanvas.Children.RemoveAt(Positionindex + 1);
            myCanvas.Children[Positionindex].SetValue(Canvas.VisibilityProperty, Visibility.Hidden);
            myCanvas.Children.RemoveAt(Positionindex);
            currentarc = null;
            currentrec = null;
        }

        /// <summary>
        /// Adds the fixed motor drawing in this order: outline, rotor, inlay ring, hollow bore,
        /// then (only for wide housings) four screw heads with crosses, the red magnet block, the
        /// silver triangle and two gold arrows. That makes 8 or 20 children, which sets the index
        /// the position arc gets next.
        /// </summary>
        private void MotorShow() {
            Ellipse circle;
            Rectangle block;
            Polygon triangle;
            Path path;
            Point p1, p2, p0;

            double diameter = diameterMotor;
            // モータ外径
            circle = new Ellipse();
            circle.Stroke = Brushes.Black;
            circle.Fill = Brushes.WhiteSmoke;
            circle.Width = diameter;
            circle.Height = diameter;
            // Each circle is centred by moving its top-left corner half its diameter left and up
            // from drawCenter.
            Canvas.SetLeft(circle, drawCenter - (diameter / 2));
            Canvas.SetTop(circle, drawCenter - (diameter / 2));
            myCanvas.Children.Add(circle);

            diameter = diameterMove;
            // 可動体の大きさ
            circle = new Ellipse();
            circle.Stroke = Brushes.Black;
            circle.Fill = Brushes.Gainsboro;
            circle.Width = diameter;
            circle.Height = diameter;
            Canvas.SetLeft(circle, drawCenter - (diameter / 2));
            Canvas.SetTop(circle, drawCenter - (diameter / 2));
            myCanvas.Children.Add(circle);
            diameter = diameterInlay;
            // 可動体の内寸 灰色丸
            circle = new Ellipse();
            circle.Stroke = Brushes.Gray;
            circle.Width = diameter;
            circle.Height = diameter;
            Canvas.SetLeft(circle, drawCenter - (diameter / 2));
            Canvas.SetTop(circle, drawCenter - (diameter / 2));
            myCanvas.Children.Add(circle);
            diameter = diameterHollow;
            // 中径 黒丸抜き
            circle = new Ellipse();
            circle.Stroke = Brushes.Black;
            circle.Fill = Brushes.White;
            circle.Width = diameter;
            circle.Height = diameter;
            Canvas.SetLeft(circle, drawCenter - (diameter / 2));
            Canvas.SetTop(circle, drawCenter - (diameter / 2));
            myCanvas.Children.Add(circle);

            // Screw heads are drawn only when the housing is clearly wider than the rotor, which
            // is the opposite of the compact case handled in RedrawInertia. crossStroke keeps the cross
            // lines' stroke scaled with the drawing.
            if(outer > (dia * 1.2)) {
                double crossStroke = 1 / hosei;

                // The screws sit at (±offsetScrew, ±offsetScrew) from the centre, the corners of a
                // square.
                diameter = diameterScrew;
                // 左上ねじ 灰丸背景
                circle = new Ellipse();
                circle.Stroke = Brushes.Black;
                circle.Fill = Brushes.WhiteSmoke;
                circle.Width = diameter;
                circle.Height = diameter;
                Canvas.SetLeft(circle, drawCenter - offsetScrew - diameter / 2);
                Canvas.SetTop(circle, drawCenter - offsetScrew - diameter / 2);
                myCanvas.Children.Add(circle);
                // 左上ねじ ライン
                double crossSize = diameterScrewCross;
                path = new Path();
                p1 = new Point(drawCenter - offsetScrew - crossSize / 2, drawCenter - offsetScrew - crossSize / 2);
                p2 = new Point(drawCenter - offsetScrew + crossSize / 2, drawCenter - offsetScrew + crossSize / 2);
                path.Data = new PathGeometry(new List<PathFigure> {
                    new PathFigure(p1, new List<PathSegment> {
                        new LineSegment(p2, true),
                    }, true),
                });
                path.Stroke = Brushes.Gray;
                path.StrokeThickness = crossStroke;
                myCanvas.Children.Add(path);
                path = new Path();
                p1 = new Point(drawCenter - offsetScrew - crossSize / 2, drawCenter - offsetScrew + crossSize / 2);
                p2 = new Point(drawCenter - offsetScrew + crossSize / 2, drawCenter - offsetScrew - crossSize / 2);
                path.Data = new PathGeometry(new List<PathFigure> {
                    new PathFigure(p1, new List<PathSegment> {
                        new LineSegment(p2, true),
                    }, true),
                });
                path.Stroke = Brushes.Gray;
                path.StrokeThickness = crossStroke;
                myCanvas.Children.Add(path);

                // 右上ねじ 灰丸背景
                circle = new Ellipse();
                circle.Stroke = Brushes.Black;
                circle.Fill = Brushes.WhiteSmoke;
                circle.Width = diameter;
                circle.Height = diameter;
                Canvas.SetLeft(circle, drawCenter + offsetScrew - diameter / 2);
                Canvas.SetTop(circle, drawCenter - offsetScrew - diameter / 2);
                myCanvas.Children.Add(circle);
                // 右上ねじ ライン
                path = new Path();
                p1 = new Point(drawCenter + offsetScrew - crossSize / 2, drawCenter - offsetScrew - crossSize / 2);
                p2 = new Point(drawCenter + offsetScrew + crossSize / 2, drawCenter - offsetScrew + crossSize / 2);
                path.Data = new PathGeometry(new List<PathFigure> {
                    new PathFigure(p1, new List<PathSegment> {
                        new LineSegment(p2, true),
                    }, true),
                });
                path.Stroke = Brushes.Gray;
                path.StrokeThickness = crossStroke;
                myCanvas.Children.Add(path);
                path = new Path();
                p1 = new Point(drawCenter + offsetScrew - crossSize / 2, drawCenter - offsetScrew + crossSize / 2);
                p2 = new Point(drawCenter + offsetScrew + crossSize / 2, drawCenter - offsetScrew - crossSize / 2);
                path.Data = new PathGeometry(new List<PathFigure> {
                    new PathFigure(p1, new List<PathSegment> {
                        new LineSegment(p2, true),
                    }, true),
                });
                path.Stroke = Brushes.Gray;
                path.StrokeThickness = crossStroke;
                myCanvas.Children.Add(path);

                // 左下ねじ 灰丸背景
                circle = new Ellipse();
                circle.Stroke = Brushes.Black;
                circle.Fill = Brushes.WhiteSmoke;
                circle.Width = diameter;
                circle.Height = diameter;
                Canvas.SetLeft(circle, drawCenter - offsetScrew - diameter / 2);
                Canvas.SetTop(circle, drawCenter + offsetScrew - diameter / 2);
                myCanvas.Children.Add(circle);
                // 左下ねじ ライン
                path = new Path();
                p1 = new Point(drawCenter - offsetScrew - crossSize / 2, drawCenter + offsetScrew - crossSize / 2);
                p2 = new Point(drawCenter - offsetScrew + crossSize / 2, drawCenter + offsetScrew + crossSize / 2);
                path.Data = new PathGeometry(new List<PathFigure> {
                    new PathFigure(p1, new List<PathSegment> {
                        new LineSegment(p2, true),
                    }, true),
                });
                path.Stroke = Brushes.Gray;
                path.StrokeThickness = crossStroke;
                myCanvas.Children.Add(path);
                path = new Path();
                p1 = new Point(drawCenter - offsetScrew - crossSize / 2, drawCenter + offsetScrew + crossSize / 2);
                p2 = new Point(drawCenter - offsetScrew + crossSize / 2, drawCenter + offsetScrew - crossSize / 2);
                path.Data = new PathGeometry(new List<PathFigure> {
                    new PathFigure(p1, new List<PathSegment> {
                        new LineSegment(p2, true),
                    }, true),
                });
                path.Stroke = Brushes.Gray;
                path.StrokeThickness = crossStroke;
                myCanvas.Children.Add(path);

                // 右下ねじ 灰丸背景
                circle = new Ellipse();
                circle.Stroke = Brushes.Black;
                circle.Fill = Brushes.WhiteSmoke;
                circle.Width = diameter;
                circle.Height = diameter;
                Canvas.SetLeft(circle, drawCenter + offsetScrew - diameter / 2);
                Canvas.SetTop(circle, drawCenter + offsetScrew - diameter / 2);
                myCanvas.Children.Add(circle);
                // 右下ねじ ライン
                path = new Path();
                p1 = new Point(drawCenter + offsetScrew - crossSize / 2, drawCenter + offsetScrew - crossSize / 2);
                p2 = new Point(drawCenter + offsetScrew + crossSize / 2, drawCenter + offsetScrew + crossSize / 2);
                path.Data = new PathGeometry(new List<PathFigure> {
                    new PathFigure(p1, new List<PathSegment> {
                        new LineSegment(p2, true),
                    }, true),
                });
                path.Stroke = Brushes.Gray;
                path.StrokeThickness = crossStroke;
                myCanvas.Children.Add(path);
                path = new Path();
                p1 = new Point(drawCenter + offsetScrew - crossSize / 2, drawCenter + offsetScrew + crossSize / 2);
                p2 = new Point(drawCenter + offsetScrew + crossSize / 2, drawCenter + offsetScrew - crossSize / 2);
                path.Data = new PathGeometry(new List<PathFigure> {
                    new PathFigure(p1, new List<PathSegment> {
                        new LineSegment(p2, true),
                    }, true),
                });
                path.Stroke = Brushes.Gray;
                path.StrokeThickness = crossStroke;
                myCanvas.Children.Add(path);
            }

            // 位置マグネット ブロック用
            block = new Rectangle();
            block.Stroke = Brushes.Red;
            block.Fill = Brushes.Red;
            block.Width = markerBackWidth;
            block.Height = markerBackHeight;
            Canvas.SetLeft(block, drawCenter - (block.Width / 2));
            // The block hangs below the centre with its top edge markerBackOffset away, the drawn
            // rotor radius after a redraw, in the same 90° direction as the unrotated position
            // arc.
            Canvas.SetTop(block, drawCenter + markerBackOffset);
            myCanvas.Children.Add(block);

            // 位置マグネット 三角形用
            triangle = new Polygon();
            triangle.Stroke = Brushes.Silver;
            triangle.Fill = Brushes.Silver;
            // The triangle's apex touches the top edge of the block and its base lies markerHeight
            // further down.
            p1 = new Point(drawCenter, (drawCenter + markerBackOffset));
            p2 = new Point(drawCenter + markerWidth / 2, (drawCenter + markerBackOffset) + markerHeight);
            p0 = new Point(drawCenter - markerWidth / 2, (drawCenter + markerBackOffset) + markerHeight);
            triangle.Points = new PointCollection { p1, p2, p0 };
            myCanvas.Children.Add(triangle);

            // 右回転方向を表す三角形
            path = new Path();
            // p1 to p2 is the outer arc from arrowoffset1 through arrowAngle, and p0 to p3 the
            // inner arc over the same angles; since y grows downward, larger angles run clockwise
            // on screen. p4 and p6 extend the radial end line p3–p2 outward and inward by
            // arrowWidth of its length, and p5 at the mid radius is the tip. The figure runs outer
            // arc, head, inner arc backward and closes.
            p1 = new Point(drawCenter + (arrowOuterRadius * Math.Cos(arrowoffset1)), drawCenter + (arrowOuterRadius * Math.Sin(arrowoffset1)));
            p2 = new Point(
                (drawCenter + (arrowOuterRadius * Math.Cos(arrowAngle + arrowoffset1))),
                (drawCenter + (arrowOuterRadius * Math.Sin(arrowAngle + arrowoffset1))));
            p0 = new Point(drawCenter + ((arrowInnerRadius) * Math.Cos(arrowoffset1)), drawCenter + (arrowInnerRadius) * Math.Sin(arrowoffset1));
            Point p3 = new Point(drawCenter + ((arrowInnerRadius) * Math.Cos(arrowAngle + arrowoffset1)), drawCenter + (arrowInnerRadius) * Math.Sin(arrowAngle + arrowoffset1));
            Point p4 = new Point(p2.X + (p2.X - p3.X) * arrowWidth, p2.Y + (p2.Y - p3.Y) * arrowWidth);
            Point p5 = new Point(
                drawCenter + ((arrowOuterRadius + arrowInnerRadius) / 2 * Math.Cos(arrowAngle + arrowoffset2)), drawCenter + ((arrowOuterRadius + arrowInnerRadius) / 2 * Math.Sin(arrowAngle + arrowoffset2)));
            Point p6 = new Point(p3.X + (p3.X - p2.X) * arrowWidth, p3.Y + (p3.Y - p2.Y) * arrowWidth);
            path.Data = new PathGeometry(new List<PathFigure> {
                new PathFigure(p1, new List<PathSegment> {
                    new ArcSegment(p2, new Size(arrowOuterRadius, arrowOuterRadius), arrowAngle, arrowAngle > Math.PI, SweepDirection.Clockwise, true),
                    new LineSegment(p4, true),
                    new LineSegment(p5, true),
                    new LineSegment(p6, true),
                    new LineSegment(p3, true),
                    new ArcSegment(p0, new Size(arrowInnerRadius, arrowInnerRadius), arrowAngle, arrowAngle > Math.PI, SweepDirection.Counterclockwise, true),
                    new LineSegment(p1, true),
                }, true),
            });
            path.Fill = Brushes.Gold;
            // Both arrows are added to the canvas hidden.
            path.Visibility = Visibility.Hidden;
            myCanvas.Children.Add(path);

            // 左回転方向を表す三角形
            path = new Path();
            // The second arrow mirrors every point across the vertical line x = drawCenter;
            // mirroring reverses orientation, so both arc sweep directions are swapped.
            p1 = new Point((drawCenter * 2) - p1.X, p1.Y);
            p2 = new Point((drawCenter * 2) - p2.X, p2.Y);
            p0 = new Point((drawCenter * 2) - p0.X, p0.Y);
            p3 = new Point((drawCenter * 2) - p3.X, p3.Y);
            p4 = new Point((drawCenter * 2) - p4.X, p4.Y);
            p5 = new Point((drawCenter * 2) - p5.X, p5.Y);
            p6 = new Point((drawCenter * 2) - p6.X, p6.Y);
            path.Data = new PathGeometry(new List<PathFigure> {
                new PathFigure(p1, new List<PathSegment> {
                    new ArcSegment(p2, new Size(arrowOuterRadius, arrowOuterRadius), arrowAngle, arrowAngle > Math.PI, SweepDirection.Counterclockwise, true),
                    new LineSegment(p4, true),
                    new LineSegment(p5, true),
                    new LineSegment(p6, true),
                    new LineSegment(p3, true),
                    new ArcSegment(p0, new Size(arrowInnerRadius, arrowInnerRadius), arrowAngle, arrowAngle > Math.PI, SweepDirection.Clockwise, true),
                    new LineSegment(p1, true),
                }, true),
            });
            path.Fill = Brushes.Gold;
            path.Visibility = Visibility.Hidden;
            myCanvas.Children.Add(path);
        }

        /// <summary>
        /// Creates the position arc, adds it after the motor drawing and records its index for
        /// deletearc.
        /// </summary>
        private void AddPosition(int Current, int OneRotationRange) {
            CreatePosition(Current, OneRotationRange);
            myCanvas.Children.Add(currentarc.Arc);
            Positionindex = myCanvas.Children.IndexOf(currentarc.Arc);
        }

        /// <summary>
        /// Each Add method builds its load outline into currentrec, adds it to the canvas and
        /// stores its index as Rectangleindex, which lets the combo handlers redraw from then on.
        /// </summary>
        private void AddRectangle(int Current, int OneRotationRange) {
            CreateRectangle(Current, OneRotationRange);
            myCanvas.Children.Add(currentrec.Arc);
            Rectangleindex = myCanvas.Children.IndexOf(currentrec.Arc);
        }

        private void AddCycle(int Current, int OneRotationRange) {
            CreateCycle(Current, OneRotationRange);
            myCanvas.Children.Add(currentrec.Arc);
            Rectangleindex = myCanvas.Children.IndexOf(currentrec.Arc);
        }

        private void AddDoubleCycle(int Current, int OneRotationRange) {
            CreateDoubleCycle(Current, OneRotationRange);
            myCanvas.Children.Add(currentrec.Arc);
            Rectangleindex = myCanvas.Children.IndexOf(currentrec.Arc);
        }

        /// <summary>
        /// Builds the red annular sector between posInnerRadius and posOuterRadius, from posoffset
        /// to posoffset + posAngle, and turns it about the centre by the angle in Pos.
        /// OneRotationRange is assigned before Pos because the Pos setter divides by it.
        /// </summary>
        private void CreatePosition(int Current, int OneRotationRange) {
            Path path = new Path();
            Point pt0 = new Point(drawCenter + (posOuterRadius * Math.Cos(posoffset)), drawCenter + (posOuterRadius * Math.Sin(posoffset)));
            Point pt1 = new Point(drawCenter + (posOuterRadius * Math.Cos(posAngle + posoffset)), drawCenter + (posOuterRadius * Math.Sin(posAngle + posoffset)));
            Point pt4 = new Point(drawCenter + (posInnerRadius * Math.Cos(posoffset)), drawCenter + (posInnerRadius * Math.Sin(posoffset)));
            Point pt3 = new Point(drawCenter + (posInnerRadius * Math.Cos(posAngle + posoffset)), drawCenter + (posInnerRadius * Math.Sin(posAngle + posoffset)));
            path.Data = new PathGeometry(new List<PathFigure> {
                new PathFigure(pt0, new List<PathSegment> {
                    new ArcSegment(pt1, new Size(posOuterRadius, posOuterRadius), posAngle, posAngle > Math.PI, SweepDirection.Clockwise, true),
                    new LineSegment(pt3, true),
                    new ArcSegment(pt4, new Size(posInnerRadius, posInnerRadius), posAngle, posAngle > Math.PI, SweepDirection.Counterclockwise, true),
                    new LineSegment(pt0, true),
                }, true),
            });
            path.Fill = Brushes.Red;
            path.StrokeThickness = 1;
            path.Stroke = Brushes.Red;
            currentarc = new ArcInfo(path);
            currentarc.OneRotationRange = OneRotationRange;
            currentarc.Pos = Current;
            RotateTransform rotate = new RotateTransform(currentarc.Pos, drawCenter, drawCenter);
            currentarc.Arc.RenderTransform = rotate;
        }

        /// <summary>
        /// Adds four dots of radius 5, each lying 15 to 25 px inside the load edge: black below,
        /// orange-red left, green above and blue right of the centre. Square loads (itype 2) get
        /// none, and none are made when hosei is 0; in both cases currentprobe keeps the array it
        /// held.
        /// </summary>
        private void CreateProbe(int Current) {
            if(itype.SelectedIndex == 2) {
                return;
            }
            if(hosei == 0) {
                return;
            }
            currentprobe = new ArcInfo[4];
            if(hosei == 0) {
                leng = 0;
            }
            for(int i = 0; i < 4; i++) {
                Path path = new Path();
                Point pt0, pt1;
                SolidColorBrush probecolor;
                switch (i) {
                    case 0:
                        pt0 = new Point(drawCenter, (drawCenter + leng) - 15);
                        pt1 = new Point(drawCenter, (drawCenter + leng) - 25);
                        probecolor = new SolidColorBrush(Colors.Black);
                        break;
                    case 1:
                        pt0 = new Point((drawCenter - leng) + 15, drawCenter);
                        pt1 = new Point((drawCenter - leng) + 25, drawCenter);
                        probecolor = new SolidColorBrush(Colors.OrangeRed);
                        break;
                    case 2:
                        pt0 = new Point(drawCenter, (drawCenter - leng) + 15);
                        pt1 = new Point(drawCenter, (drawCenter - leng) + 25);
                        probecolor = new SolidColorBrush(Colors.Green);
                        break;
                    default:
                        pt0 = new Point((drawCenter + leng) - 15, drawCenter);
                        pt1 = new Point((drawCenter + leng) - 25, drawCenter);
                        probecolor = new SolidColorBrush(Colors.Blue);
                        break;
                }
                // Two half arcs between pt0 and pt1 draw a whole circle, because a single
                // ArcSegment that ends on its own start point draws nothing.
                path.Data = new PathGeometry(new List<PathFigure> {
                    new PathFigure(pt0, new List<PathSegment> {
                        new ArcSegment(pt1, new Size(5, 5), 360, true, SweepDirection.Counterclockwise, true),
                        new ArcSegment(pt0, new Size(5, 5), 360, true, SweepDirection.Counterclockwise, true),
                    }, true),
                });
                path.Fill = probecolor;
                path.Stroke = Brushes.White;
                // The range assigned here is the window's OneRotationRange field, the value the
                // tick last read.
                currentprobe[i] = new ArcInfo(path);
                currentprobe[i].OneRotationRange = OneRotationRange;
                currentprobe[i].Pos = Current;
                RotateTransform rotate = new RotateTransform(currentprobe[i].Pos, drawCenter, drawCenter);
                currentprobe[i].Arc.RenderTransform = rotate;
                myCanvas.Children.Add(currentprobe[i].Arc);
            }
        }

        /// <summary>
        /// Square load with half side leng, so its diagonal is 2·leng·√2, which RedrawInertia
        /// fitted into the layout through sizeFactor. With the draw flag at 0 all four corners fall
        /// on the centre.
        /// </summary>
        private void CreateRectangle(int Current, int OneRotationRange) {
            if (hosei == 0) {
                leng = 0;
            }
            Path path = new Path();
            Point pt0 = new Point(drawCenter + leng, drawCenter + leng);
            Point pt1 = new Point(drawCenter + leng, drawCenter - leng);
            Point pt2 = new Point(drawCenter - leng, drawCenter - leng);
            Point pt3 = new Point(drawCenter - leng, drawCenter + leng);
            path.Data = new PathGeometry(new List<PathFigure> {
                new PathFigure(pt0, new List<PathSegment> {
                    new LineSegment(pt1, true),
                    new LineSegment(pt2, true),
                    new LineSegment(pt3, true),
                    new LineSegment(pt0, true),
                }, true),
            });
            // A 25 % opaque aqua fill lets the motor drawing show through the load.
            SolidColorBrush sc = new SolidColorBrush(Colors.Aqua);
            sc.Opacity = 0.25;
            path.Fill = sc;
            currentrec = new ArcInfo(path);
            currentrec.OneRotationRange = OneRotationRange;
            currentrec.Pos = Current;
            RotateTransform rotate = new RotateTransform(currentrec.Pos, drawCenter, drawCenter);
            currentrec.Arc.RenderTransform = rotate;
        }

        /// <summary>
        /// Full disc of radius leng, drawn as two half arcs from bottom to top and back; the radius
        /// is 0 when the draw flag is 0.
        /// </summary>
        private void CreateCycle(int Current, int OneRotationRange) {
            if (hosei == 0) {
                leng = 0;
            }
            Path path = new Path();
            Point pt1 = new Point(drawCenter, drawCenter + leng);
            Point pt2 = new Point(drawCenter, drawCenter - leng);
            path.Data = new PathGeometry(new List<PathFigure> {
                new PathFigure(pt1, new List<PathSegment> {
                    new ArcSegment(pt2, new Size(leng, leng), 360, true, SweepDirection.Counterclockwise, true),
                    new ArcSegment(pt1, new Size(leng, leng), 360, true, SweepDirection.Counterclockwise, true),
                }, true),
            });
            SolidColorBrush sc = new SolidColorBrush(Colors.Aqua);
            sc.Opacity = 0.25;
            path.Fill = sc;
            currentrec = new ArcInfo(path);
            currentrec.OneRotationRange = OneRotationRange;
            currentrec.Pos = Current;
            RotateTransform rotate = new RotateTransform(currentrec.Pos, drawCenter, drawCenter);
            currentrec.Arc.RenderTransform = rotate;
        }

        /// <summary>
        /// Disc with the motor's hollow bore cut out: the outer circle and the bore circle form one
        /// figure, and PathGeometry's default even-odd fill leaves the inner circle unfilled. An
        /// empty geometry is used when the draw flag is 0.
        /// </summary>
        private void CreateDoubleCycle(int Current, int OneRotationRange) {
            Path path = new Path();
            if(hosei == 0) {
                path.Data = new PathGeometry();
            } else {
                Point pt1 = new Point(drawCenter, drawCenter + leng);
                Point pt2 = new Point(drawCenter, drawCenter - leng);
                Point pt3 = new Point(drawCenter, drawCenter + (diameterHollow / 2));
                Point pt4 = new Point(drawCenter, drawCenter - (diameterHollow / 2));
                path.Data = new PathGeometry(new List<PathFigure> {
                new PathFigure(pt1, new List<PathSegment> {
                    new ArcSegment(pt2, new Size(leng, leng), 360, true, SweepDirection.Counterclockwise, true),
                    new ArcSegment(pt1, new Size(leng, leng), 360, true, SweepDirection.Counterclockwise, true),
                    new LineSegment(pt3, true),
                    new ArcSegment(pt4, new Size(diameterHollow / 2, diameterHollow / 2), 360, true, SweepDirection.Counterclockwise, true),
                    new ArcSegment(pt3, new Size(diameterHollow / 2, diameterHollow / 2), 360, true, SweepDirection.Counterclockwise, true),
                }, true),
            });
            }
            SolidColorBrush sc = new SolidColorBrush(Colors.Aqua);
            sc.Opacity = 0.25;
            path.Fill = sc;
            currentrec = new ArcInfo(path);
            currentrec.OneRotationRange = OneRotationRange;
            currentrec.Pos = Current;
            RotateTransform rotate = new RotateTransform(currentrec.Pos, drawCenter, drawCenter);
            currentrec.Arc.RenderTransform = rotate;
        }

        #region 機能メソッド
        /// <summary>
        /// Getrイナーシャメソッド<br />
        /// 事前設定されたr軸イナーシャ比(F/L)の値を元にr軸イナーシャ比を算出する
        /// </summary>
        /// <returns>r軸イナーシャ比</returns>
        /// <remarks>INXC-3501 February 1, 2011</remarks>
        private double GetrInertia() {
            // Both presets are read as strings; a value that is not a string becomes null, which
            // GetInertiaValue treats as not set.
            string preRInertiaF = @global.GetValue(GlobalVariableSet.GlobalKeys.PreSettingRInertiaF) as string;
            string preRInertiaL = @global.GetValue(GlobalVariableSet.GlobalKeys.PreSettingRInertiaL) as string;

            return GetInertiaValue(preRInertiaF, preRInertiaL);
        }

        /// <summary>
        /// 指定したイナーシャ比からイナーシャ比を取得する (ND/DD用)
        /// </summary>
        /// <param name="rInertiaF">r平均イナーシャ比</param>
        /// <param name="rInertiaL">r制御イナーシャ比</param>
        /// <returns>イナーシャ比 [0.1kg・cm2]</returns>
        /// <remarks>INXC-3501 February 1, 2011</remarks>
        private double GetInertiaValue(string rInertiaF, string rInertiaL) {
            // 両方のイナーシャ比が読み込まれていない場合
            if (string.IsNullOrEmpty(rInertiaF) && string.IsNullOrEmpty(rInertiaL)) {
                // With neither preset set, the value comes from the device instead.
                return this.GetSpecialInertiaValue();
            }

            // 両方のイナーシャ比が読み込まれている場合
            if (!string.IsNullOrEmpty(rInertiaF) && !string.IsNullOrEmpty(rInertiaL)) {
                // With both set, the mean is used, e.g. "0.4" and "0.6" give 0.5. A string that
                // does not parse counts as 0, so "0.4" and "x" give 0.2.
                double dblInertiaF;
                double.TryParse(rInertiaF, out dblInertiaF);
                double dblInertiaL;
                double.TryParse(rInertiaL, out dblInertiaL);

                return (dblInertiaF + dblInertiaL) / 2;
            }

            // 片方のイナーシャ比が読み込まれていない場合
            if (string.IsNullOrEmpty(rInertiaF)) {
                // With only one preset set, that one is used alone, parsed the same way.
                double dblInertiaL;
                double.TryParse(rInertiaL, out dblInertiaL);
                return dblInertiaL;
            }

            if (string.IsNullOrEmpty(rInertiaL)) {
                double dblInertiaF;
                double.TryParse(rInertiaF, out dblInertiaF);
                return dblInertiaF;
            }

            return 0;
        }

        /// <summary>
        /// デバイスデータからイナーシャ比を取得する (HD/FD用)
        /// </summary>
        /// <returns>イナーシャ比</returns>
        public double GetSpecialInertiaValue() {
            // Usb.SplitDeviceCode splits this code into a device type and number; any exception
            // from the split or the read makes the method return 0.
            string arg = "R058";
            try {
                Usb.DeviceTypes type;
                int number;
                Usb.SplitDeviceCode(arg, out type, out number);

                // Raw counts times 1e-7, e.g. 5000000 becomes 0.5.
                return this.usb.ReadLongData(type, number, Usb.AccessModeCheck.Normal) * 1.0e-7;
            } catch {
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// モータ位置描画部分<br />
        /// 回転角度変更
        /// </summary>
        private void UpDateMotorDraw() {
            // A null currentarc (first connected tick, or after deletearc) starts a full rebuild
            // instead of a rotation. That rebuild draws at the stored position without the
            // reversal below, and the next tick rotates normally.
            if(currentarc == null) {
                //初回チェック
                RedrawInertia();
                return;
            }
            if(isMotorReverse) {
                // The field itself is negated, so an inertia redraw on the next tick, which runs
                // before the position is read again, draws at the reversed value.
                CurrentPosition *= -1;
            }
            // Example: position 2500 with a range of 10000 gives Pos = −90, turning the shapes 90°
            // counter-clockwise on screen.
            currentarc.Pos = CurrentPosition;
            RotateTransform rotate = new RotateTransform(currentarc.Pos, drawCenter, drawCenter);
            currentarc.Arc.RenderTransform = rotate;
            // The one transform built from currentarc is shared by the load outline and the
            // probes, so all turn together; their own Pos values are not updated.
            currentrec.Arc.RenderTransform = rotate;
            if(currentprobe != null) {
                for(int i = 0; i < 4; i++) {
                    currentprobe[i].Arc.RenderTransform = rotate;
                }
            }
        }

        /// <summary>
        /// Pairs a drawn Path with its rotation. Pos holds degrees, not counts: the setter computes
        /// −value / OneRotationRange · 360 in floating point, so OneRotationRange must be set
        /// first. A range of 0 gives an infinite or NaN angle rather than an exception.
        /// </summary>
        private class ArcInfo {
            public ArcInfo(Path pp) {
                Arc = pp;
            }
            public Path Arc { get; set; }
            private double _Pos;
            public double Pos {
                get {
                    return _Pos;
                }
                set {
                    _Pos = (-value / OneRotationRange) * 360;
                }
            }
            public int OneRotationRange { get; set; }
        }
    }
}
