/*
 * Exception that carries only a message, adding no data or behaviour.
 */
using System;

namespace Mivezo.ProvisInstalNet.Knihovny {
  public class BreakException : Exception {
    public BreakException(string s) : base(s) {
    }
  }
}
