namespace Mivezo.ProvisInstalNet {
  public interface IOutput {
    /// <summary>
    /// Uses composite formatting with the given arguments.
    /// </summary>
    void Print(string format, params object[] obj);
    /// <summary>
    /// jak je zadáno v odpovědi %p, kdyz je 0 tak se nemeni
    /// </summary>
    int ProgressPercent { set; get; }
    /// <summary>
    /// bytesSent muze byt -1, koncice -2, pokud byl neuplny restart serveru, muze byt 0, pak se zobrazuje Vypocitavam zbyvajici cas   
    /// </summary>
    void ProgressBytes(long bytesSent, long totalBytesToSend);
  }
}
