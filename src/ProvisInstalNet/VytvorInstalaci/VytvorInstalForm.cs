/*
 * Runs one IAkce in a window as soon as the window is first shown, passing itself as the action's
 * IOutput. Printed lines go to the read-only text box and the log, percent progress goes to the
 * bar and the taskbar, and byte progress becomes a status line with the time left. When the
 * constructor got zavrit true, the window closes itself after "Hotovo.", so Application.Run(form)
 * returns without user input.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Mivezo.Provis.Knihovny;
using Ralvato.Net.Formulare;

namespace Mivezo.ProvisInstalNet.VytvorInstalaci {
  /// <summary>
  /// Window in which a release tool (.pvi, .sup, Instal.xml) runs and prints its output.
  /// </summary>
  public class VytvorInstalForm : Form, IOutput {
    private IAkce Akce;
    private bool Zavrit;
    private int _progressPercent;
    /// <summary>
    /// Started by the first ProgressBytes call and never reset, so every estimate measures from
    /// that first call.
    /// </summary>
    private Stopwatch Cas;
    private TextBox Vystup;
    private ProgressBar progressBar1;
    private Label Stav;
    private Button BZavrit;
    private System.ComponentModel.IContainer components = null;

    public VytvorInstalForm(IAkce akce, bool zavrit) {
      InitializeComponent();
      Akce = akce;
      Zavrit = zavrit;
    }

    protected override void OnShown(EventArgs e) {
      base.OnShown(e);
      // Runs on the UI thread; Print pumps messages so the window keeps repainting. Exceptions
      // go to Program's handlers.
      BZavrit.Enabled = false;
      Akce.DoIt(this);
      BZavrit.Enabled = true;
      Print("");
      Print("Hotovo.");
      if (Zavrit) Close();
    }

    public void Print(string format, params object[] obj) {
      // Without arguments the text is taken as it is, it may hold braces (compiler output).
      string line = (obj == null || obj.Length == 0) ? format : string.Format(format, obj);
      Vystup.AppendText(line + "\r\n");
      // The line goes in as the argument of "{0}", not as the format, so braces in it are not read
      // as format items.
      Log.Print("{0}", line);
      Application.DoEvents();
    }

    public int ProgressPercent {
      get { return _progressPercent; }
      set {
        _progressPercent = value;
        // Zero is stored but leaves the bar and taskbar at their last value; other values are
        // clamped, so 150 shows as 100 and -5 as 0.
        if (value == 0) return;
        int v = Math.Max(0, Math.Min(100, value));
        progressBar1.Value = v;
        TaskbarProgress.SetValue(v, 100);
      }
    }

    public void ProgressBytes(long bytesSent, long totalBytesToSend) {
      if (bytesSent < 0 || totalBytesToSend < 0) return;
      if (Cas == null) Cas = Stopwatch.StartNew();
      string s = string.Format("{0} / {1}  ", Misc.FormatBytes(bytesSent), Misc.FormatBytes(totalBytesToSend));
      if (bytesSent == 0) {
        s += "Vypočítávám zbývající čas";
      } else {
        // Elapsed time is scaled by remaining over sent bytes: 2000 ms with 25 of 100 bytes sent
        // gives 2000 * 75 / 25 = 6000 ms, shown as "zbývá 0:00:06".
        long ms = Cas.ElapsedMilliseconds * (totalBytesToSend - bytesSent) / bytesSent;
        TimeSpan zbyva = TimeSpan.FromMilliseconds(ms);
        s += string.Format("zbývá {0}:{1:D2}:{2:D2}", (int)zbyva.TotalHours, zbyva.Minutes, zbyva.Seconds);
      }
      Stav.Text = s;
    }

    private void BZavrit_Click(object sender, EventArgs e) {
      Close();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      Vystup = new TextBox();
      progressBar1 = new ProgressBar();
      Stav = new Label();
      BZavrit = new Button();
      SuspendLayout();
      //
      // Vystup
      //
      Vystup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      Vystup.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      Vystup.Location = new System.Drawing.Point(12, 12);
      Vystup.Multiline = true;
      Vystup.Name = "Vystup";
      Vystup.ReadOnly = true;
      Vystup.ScrollBars = ScrollBars.Both;
      Vystup.Size = new System.Drawing.Size(676, 346);
      Vystup.TabIndex = 1;
      Vystup.WordWrap = false;
      //
      // progressBar1
      //
      progressBar1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      progressBar1.Location = new System.Drawing.Point(12, 366);
      progressBar1.Name = "progressBar1";
      progressBar1.Size = new System.Drawing.Size(676, 20);
      progressBar1.TabIndex = 2;
      //
      // Stav
      //
      Stav.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      Stav.Location = new System.Drawing.Point(12, 394);
      Stav.Name = "Stav";
      Stav.Size = new System.Drawing.Size(580, 20);
      Stav.TabIndex = 3;
      //
      // BZavrit
      //
      BZavrit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      BZavrit.Location = new System.Drawing.Point(598, 412);
      BZavrit.Name = "BZavrit";
      BZavrit.Size = new System.Drawing.Size(90, 28);
      BZavrit.TabIndex = 0;
      BZavrit.Text = "&Zavřít";
      BZavrit.UseVisualStyleBackColor = true;
      BZavrit.Click += new EventHandler(BZavrit_Click);
      //
      // VytvorInstalForm
      //
      AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(700, 450);
      Controls.Add(BZavrit);
      Controls.Add(Stav);
      Controls.Add(progressBar1);
      Controls.Add(Vystup);
      Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      Name = "VytvorInstalForm";
      StartPosition = FormStartPosition.CenterScreen;
      Text = "Vytvoření instalace";
      ResumeLayout(false);
    }

  }
}
