namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// パラメータの反映区分（パラメータ定義の reflection 値）。D＝0：再起動で反映、A＝1：リセットで反映。
    /// </summary>
    internal enum ParameterReflectValues
    {
        ReflectionD = 0,
        ReflectionA = 1,
    }
}
