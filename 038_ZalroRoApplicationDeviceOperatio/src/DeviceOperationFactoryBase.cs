namespace ZalroRo.Application.DeviceOperation
{
    /// <summary>
    /// 装置操作ファクトリベースクラス
    /// </summary>
    public abstract class DeviceOperationFactoryBase
    {
        #region プロパティ

        /// <summary>
        /// インスタンス
        /// </summary>
        public static DeviceOperationFactoryBase Instance { get; protected set; }

        #endregion

        #region 操作メソッド

        /// <summary>
        /// 装置操作インスタンス取得
        /// </summary>
        /// <typeparam name="T">インスタンスType</typeparam>
        /// <returns>装置操作クラスインスタンス</returns>
        public virtual T GetInstance<T>() where T : DeviceOperationBase
        {
            // 処理なし
            return null;
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected DeviceOperationFactoryBase()
        {
            // 処理なし
        }

        #endregion
    }
}
