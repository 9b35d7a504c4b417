/*
 * Runs a .sup script ending in SendMail through VytvorSup and looks for the delivered message as a
 * file in the outbox folder. With the fifth constructor argument false nothing arrives; with true
 * the $(TARGET) and $(CRLF) variables are expanded in subject and body and the space-separated
 * recipients become a comma-separated To header. The second test checks the error for a missing
 * MailTo.
 */
using System;
using System.IO;
using System.Linq;
using Mivezo.ProvisInstalNet.VytvorInstalaci;
using Xunit;

namespace ProvisInstalNet.Tests
{
    /// <summary>
    /// Potřebuje zástupce poštovní služby spuštěného přes stubs/mailservice/start.sh
    /// </summary>
    public class MailTests
    {
        /// <summary>
        /// Five folder levels up from the test assembly's folder, then stubs/mailservice/outbox.
        /// </summary>
        static readonly string Outbox = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(MailTests).Assembly.Location),
            "..", "..", "..", "..", "..", "stubs", "mailservice", "outbox"));

        static string Mail(string predmet) =>
            Directory.Exists(Outbox) ? Directory.GetFiles(Outbox).Select(File.ReadAllText).FirstOrDefault(m => m.Contains(predmet)) : null;

        [Fact]
        public void SendMailDoruciRozvinutyMail()
        {
            string dir = Pomoc.NovyAdresar();
            // A fresh GUID as subject lets Mail find this run's message among older files in the
            // outbox.
            string predmet = Guid.NewGuid().ToString("N");
            string sup = Pomoc.Skript(dir, "Mail.sup",
                "Target \"/srv/vydani\"",
                "MailFrom vydani@firma.example",
                "MailTo a@firma.example b@firma.example",
                "MailSubject \"" + predmet + " $(TARGET)\"",
                "MailBody \"Dobrý den,$(CRLF)verze je v $(TARGET).\"",
                "SendMail");

            new VytvorSup(sup, false, null, null, false, false).DoIt(new Vystup());
            Assert.Null(Mail(predmet));

            Vystup v = new Vystup();
            new VytvorSup(sup, false, null, null, true, false).DoIt(v);
            Assert.Contains("Mail vydani@firma.example -> a@firma.example b@firma.example", v.Text);
            // Line endings are unified to \n so the header and body checks hold whichever ending
            // the file uses.
            string mail = Mail(predmet).Replace("\r\n", "\n");
            Assert.Contains("From: vydani@firma.example\nTo: a@firma.example, b@firma.example\nSubject: " + predmet + " /srv/vydani\n", mail);
            Assert.EndsWith("\nDobrý den,\nverze je v /srv/vydani.", mail.TrimEnd());
        }

        [Fact]
        public void SendMailBezMailToJeChyba()
        {
            string dir = Pomoc.NovyAdresar();
            string sup = Pomoc.Skript(dir, "Mail.sup", "MailFrom vydani@firma.example", "SendMail");
            Exception ex = Assert.Throws<Exception>(() => new VytvorSup(sup, false, null, null, true, false).DoIt(new Vystup()));
            Assert.Equal("Není vyplněný MailTo", ex.Message);
        }
    }
}
