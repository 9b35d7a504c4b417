/*
 * Only builds the controls; every one is public, so status text, progress and the Spustit choice
 * are set and read from outside this class.
 */
using System;
using System.Windows.Forms;

namespace Mivezo.ProvisInstalNet {
  /// <summary>
  /// Last wizard page: installation state, a detail line and the progress bar.
  /// </summary>
  public class Prubeh : UserControl {
    public Label label1;
    public Label label2;
    public ProgressBar progressBar1;
    public CheckBox Spustit;
    private System.ComponentModel.IContainer components = null;

    public Prubeh() {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// label1 and label2 have AutoSize off with a fixed 40-pixel height, so long text wraps inside
    /// them.
    /// </summary>
    private void InitializeComponent() {
      label1 = new Label();
      label2 = new Label();
      progressBar1 = new ProgressBar();
      Spustit = new CheckBox();
      SuspendLayout();
      //
      // label1
      //
      label1.Location = new System.Drawing.Point(16, 16);
      label1.Margin = new Padding(4, 0, 4, 0);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(353, 40);
      label1.TabIndex = 0;
      label1.Text = "Probíhá instalace…";
      //
      // label2
      //
      label2.Location = new System.Drawing.Point(16, 60);
      label2.Margin = new Padding(4, 0, 4, 0);
      label2.Name = "label2";
      label2.Size = new System.Drawing.Size(353, 40);
      label2.TabIndex = 1;
      //
      // progressBar1
      //
      progressBar1.Location = new System.Drawing.Point(19, 108);
      progressBar1.Name = "progressBar1";
      progressBar1.Size = new System.Drawing.Size(350, 23);
      progressBar1.TabIndex = 2;
      //
      // Spustit
      //
      Spustit.AutoSize = true;
      Spustit.Location = new System.Drawing.Point(19, 428);
      Spustit.Name = "Spustit";
      Spustit.Size = new System.Drawing.Size(145, 21);
      Spustit.TabIndex = 3;
      Spustit.Text = "Spustit ProMIVEZO";
      Spustit.UseVisualStyleBackColor = true;
      //
      // Prubeh
      //
      AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(Spustit);
      Controls.Add(progressBar1);
      Controls.Add(label2);
      Controls.Add(label1);
      Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      Margin = new Padding(4);
      Name = "Prubeh";
      Size = new System.Drawing.Size(388, 469);
      ResumeLayout(false);
      PerformLayout();
    }

  }
}
