namespace Zalnodor.Utility
{
    /// <summary>
    /// 引数も戻り値もないメソッドを表します。
    /// </summary>
    public delegate void SubDelegate();

    /// <summary>
    /// 戻り値のないメソッドを表します。
    /// </summary>
    public delegate void SubDelegate<T>(T arg);

    /// <summary>
    /// 戻り値のないメソッドを表します。
    /// </summary>
    public delegate void SubDelegate<T1, T2>(T1 arg1, T2 arg2);

    /// <summary>
    /// 引数のない関数を表します。
    /// </summary>
    public delegate TResult FunctionDelegate<TResult>();

    /// <summary>
    /// 引数を一つ取る関数を表します。
    /// </summary>
    public delegate TResult FunctionDelegate<TResult, T>(T arg);

    /// <summary>
    /// 引数を二つ取る関数を表します。
    /// </summary>
    public delegate TResult FunctionDelegate<TResult, T1, T2>(T1 arg1, T2 arg2);
}
