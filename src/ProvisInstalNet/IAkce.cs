/*
 * Declares one action that runs and reports through an IOutput.
 */
namespace Mivezo.ProvisInstalNet {
  public interface IAkce {
    void DoIt(IOutput output);
  }
}
