/*
 * Converts a System.Net.Mail message into the request type of a WCF mail service and sends it in
 * one call. Sender, recipients, subject and body are copied as text. Attachments, alternate views
 * and their linked resources are copied into byte arrays by Precti. The client runs over a basic
 * HTTP binding with transport security and is disposed by the using block after sending.
 */
using System.Collections.Generic;
using System.Net.Mail;
using Mivezo.ProvisInstalNet.WS;
using System.ServiceModel;

namespace Mivezo.Provis.Mail
{
    public class XWSMailClient
    {
        public XWSMailClient()
        {
        }

        public void Send(MailMessage mail)
        {
            EndpointAddress adr = new EndpointAddress("https://mailservice.example/WSMail/WSMail.svc");
            // Transport security mode needs an https endpoint address.
            System.ServiceModel.Channels.Binding bind = new BasicHttpBinding(BasicHttpSecurityMode.Transport);

            using (WSMailClient client = new WSMailClient(bind, adr))
            {
                PrihlasovaciUdaje udaje = new PrihlasovaciUdaje() { login = "<LOGIN>", heslo = "<PASSWORD>" };
                Email email = new Email();
                email.odesilatel = mail.From.ToString();
                // MailAddressCollection.ToString joins several recipients with commas into one
                // string.
                email.adresat = mail.To.ToString();
                email.obsah = mail.Body;
                email.predmet = mail.Subject;

                // With no attachments, email.prilohy stays null rather than an empty array.
                if(mail.Attachments.Count>0)
                {
                    List<Priloha> prilohy = new List<Priloha>();
                    foreach(System.Net.Mail.Attachment p in mail.Attachments)
                    {
                        Priloha at = new Priloha();
                        at.typ = p.ContentType.ToString();
                        // Sizing the buffer from Length requires a seekable content stream.
                        at.obsah = new byte[p.ContentStream.Length];
                        Precti(p.ContentStream, at.obsah);
                        prilohy.Add(at);
                    }
                    email.prilohy = prilohy.ToArray();
                }
                // x is the next free slot in html_pohledy, one per alternate view.
                int x=0;
                foreach(System.Net.Mail.AlternateView av in mail.AlternateViews)
                {
                // The array is created on the first view, so it stays null when there are none; it
                // is sized to the total count, for example 2 views fill slots 0 and 1.
                if (email.html_pohledy == null) email.html_pohledy = new HtmlPohled[mail.AlternateViews.Count];
                    HtmlPohled hp = new HtmlPohled();
                    hp.obsah = new byte[av.ContentStream.Length];
                    Precti(av.ContentStream, hp.obsah);
                    email.html_pohledy[x++] = hp;

                    int ii = 0;
                    foreach(System.Net.Mail.LinkedResource lr in av.LinkedResources)
                    {
                        // Same lazy allocation for the view's linked resources, with ii as the
                        // slot index.
                        if (hp.prilohy == null) hp.prilohy = new HtmlPriloha[av.LinkedResources.Count];

                        HtmlPriloha priloha = new HtmlPriloha();
                        priloha.data = new byte[lr.ContentStream.Length];
                        Precti(lr.ContentStream, priloha.data);
                        priloha.content_type = lr.ContentType.ToString();
                        priloha.content_id = lr.ContentId;
                        hp.prilohy[ii++] = priloha;
                    }
                }
                EmailovyPozadavek pozadavek = new EmailovyPozadavek() { prihlasovaci_udaje = udaje, email = email };
                client.PosliEmail(pozadavek);
            }
        }

        /// <summary>
        /// Fills data from the start of the stream; Read may return fewer bytes than asked for.
        /// </summary>
        static void Precti(System.IO.Stream s, byte[] data)
        {
            // The position is reset because the stream may already have been read, which also
            // requires it to be seekable.
            s.Position = 0;
            // r starts at 1 so the loop is entered; for a 10000-byte buffer, reads of 4096, 4096
            // and 1808 bring n to 10000 and stop, and a read returning 0 also stops it.
            for (int n = 0, r = 1; n < data.Length && r > 0; n += r)
                r = s.Read(data, n, data.Length - n);
        }
    }
}
