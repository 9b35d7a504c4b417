/*
 * Declares one method that returns an int from a char and three ints.
 */
namespace Mivezo.ProvisInstalNet {
  public interface IRegistrace {
    int KodOmezeni(char aplikace, int pozice, int bit, int pocet);
  }
}
