/*
 * Text box that, when PovoleneZnaky is non-empty, rejects typed printable characters missing from
 * it; a null or empty value allows every character.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivezo.ProvisInstalNet.Knihovny {
  public class ZTextBox : TextBox {
    string _povoleneZnaky;

    [Category("Mivezo")]
    [Description("Znaky, které je možné zadat")]
    public string PovoleneZnaky {
      get { return _povoleneZnaky; }
      set { _povoleneZnaky = value; }
    }

    /// <summary>
    /// Constructor of the class ZTextBox
    /// </summary>
    public ZTextBox() {
      InitializeComponent();
    }

    private void InitializeComponent() {
      this.SuspendLayout();
      // 
      // ZTextBox
      // 
      this.KeyPress += new KeyPressEventHandler(ZTextBox_KeyPress);
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Checks if the pressed Key is in the list of allowed keys
    /// </summary>
    void ZTextBox_KeyPress(object sender, KeyPressEventArgs e) {
      if (!string.IsNullOrEmpty(PovoleneZnaky)) {
        char znak;
        // Applies the box's own casing first, so the check matches the character that will appear.
        switch (this.CharacterCasing) {
          case CharacterCasing.Lower:
            znak = Char.ToLower(e.KeyChar); break;
          case CharacterCasing.Upper:
            znak = Char.ToUpper(e.KeyChar); break;
          default:
            znak = e.KeyChar; break;
        }
        // Codes below 32, like backspace, always pass; with Upper casing and "AB", typing 'a'
        // becomes 'A' and is accepted.
        if (znak >= 32 && PovoleneZnaky.IndexOf(znak) < 0)
          e.Handled = true;
      }
    }
  }
}
