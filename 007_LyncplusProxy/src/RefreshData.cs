namespace LyncplusProxy
{
    /// <summary>
    /// Parameterless callback used to ask the UI to refresh.
    /// </summary>
    public delegate void InvokeRefreshData();

    /// <summary>
    /// Takes a SQL string and returns a string result.
    /// </summary>
    public delegate string RefreshData(string strSQL);
}
