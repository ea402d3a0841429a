/*
 * Identifies a detail window by its window type together with a serial number, so that keys
 * holding the same pair match in hashing collections.
 */
using System;


namespace ZalroRo.Application.Windows.Model
{
    /// <summary>
    /// キーを表現する
    /// </summary>
    public class ManagedKey : IEquatable<ManagedKey>
    {
        private int serialNumber_;

        private WindowManager.Types winType_ = WindowManager.Types.None;

        /// <summary>
        /// 詳細画面を一意に表現するキーを初期化する
        /// </summary>
        /// <param name="type">画面種別</param>
        /// <param name="serial">シリアル番号</param>
        public ManagedKey(WindowManager.Types type, int serial) {
            this.winType_ = type;
            this.serialNumber_ = serial;
        }

        /// <summary>
        /// 画面種別
        /// </summary>
        public WindowManager.Types WinType {
            get {
                return this.winType_;
            }
        }

        /// <summary>
        /// シリアル番号
        /// </summary>
        public int SerialNumber {
            get {
                return this.serialNumber_;
            }
        }

        /// <summary>
        /// ハッシュ値を取得する
        /// </summary>
        /// <returns>ハッシュ値</returns>
        public override int GetHashCode() {
            // XORs the two field hashes; keys that compare equal below always share a hash because
            // both use the same two fields.
            return this.winType_.GetHashCode() ^ this.serialNumber_.GetHashCode();
        }

        /// <summary>
        /// 内容が等しいかを判定する
        /// </summary>
        /// <param name="target">比較対象</param>
        /// <returns>等しければTrue</returns>
        bool IEquatable<ManagedKey>.Equals(ManagedKey target) {
            if (target == null) {
                return false;
            }
            return this.winType_ == target.winType_ && this.serialNumber_ == target.serialNumber_;
        }
    }
}
