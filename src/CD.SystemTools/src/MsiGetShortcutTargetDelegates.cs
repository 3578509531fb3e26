/// <summary>
/// Delegate taking three plain arguments and one by-reference argument, returning TResult.
/// </summary>
internal delegate TResult RefArgTransform<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, ref T4 arg4);
