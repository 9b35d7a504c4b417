/*
 * Performs one HTTP GET and hands its body back as a string, a byte array, a raw stream or a file
 * written with progress. Get must run first because it sets the Response field that every reader
 * and ResponseLength use. GetResponse, GetResponseBytes and SaveResponse each read the body and
 * close the response, so only one of them fits each Get. AddVariable and AddFile collect
 * name/value and file entries in a protected list for derived classes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Mivezo.ProvisInstalNet;

using System.Net;

namespace Mivezo.Provis.Knihovny
{

    public class ZHttpSimple
    {
        protected HttpWebResponse Response;
        protected WebRequest Request;
        protected List<PostAttachment> Attachments;


        public ZHttpSimple()
        {
            Attachments = new List<PostAttachment>();
        }


        public void Get(string url)
        {
            Request = System.Net.WebRequest.Create(url);
            // A null proxy sends the request straight to the server, ignoring any system proxy
            // settings.
            Request.Proxy = null;
            // The cast assumes an http or https URL; for error status codes HttpWebRequest throws
            // WebException here instead of returning.
            Response = (HttpWebResponse)Request.GetResponse();
        }

        public long ResponseLength
        {
            get
            {
                // Returns -1 when the server sent no Content-Length header.
                return Response.ContentLength;
            }
        }

        public string GetResponse(Encoding enc = null)
        {
            // Without an explicit encoding, the body is decoded as UTF-8.
            if (enc == null) enc = Encoding.UTF8;
            Stream receiveStream = Response.GetResponseStream();
            StreamReader readStream = new StreamReader(receiveStream, enc);
            string html = readStream.ReadToEnd();
            readStream.Close();
            receiveStream.Close();
            Response.Close();
            return html;
        }

        /// <summary>
        /// Buffers the entire body in memory and closes the response.
        /// </summary>
        public byte[] GetResponseBytes()
        {
            Stream receiveStream = Response.GetResponseStream();
            using (MemoryStream ms = new MemoryStream())
            {
                // CopyTo reads the network stream to its end before the array is taken.
                receiveStream.CopyTo(ms);
                byte[] bytes = ms.ToArray();
                receiveStream.Close();
                Response.Close();

                return bytes;
            }
        }

        public Stream GetResponseStream()
        {
            // The caller owns this stream and must close it; the response itself is not closed
            // here.
            return Response.GetResponseStream();
        }

        public void SaveResponse(Prubeh prubeh, string fileName)
        {
            // The body is copied in 4096-byte chunks, and the progress bar is updated after each
            // one.
            byte[] buffer = new byte[4096];
            using (Stream stream = Response.GetResponseStream())
            {
                // FileMode.Create truncates a file that already exists.
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    int rb, tb = 0;
                    while (true)
                    {
                        rb = stream.Read(buffer, 0, buffer.Length);
                        if (rb > 0)
                        {
                            fs.Write(buffer, 0, rb);
                            tb += rb;
                            // The maximum grows when the count passes it, for example from 100 to
                            // 4096 after the first chunk, so the Value assignment stays in range.
                            if (tb > prubeh.progressBar1.Maximum) prubeh.progressBar1.Maximum = tb;
                            prubeh.progressBar1.Value = tb;
                            MainFrame.MF.DoEvents();
                        }
                        else break;
                    }
                    fs.Close();
                    stream.Close();
                    Response.Close();
                }
            }
        }

        public void AddVariable(string name, string value)
        {
            PostAttachment pa = new PostAttachment();
            pa.Name = name;
            pa.Value = value;
            Attachments.Add(pa);
        }

        /// <summary>
        /// len is stored as given, separately from data.Length.
        /// </summary>
        public void AddFile(string name, string file, byte[] data, int len)
        {
            PostAttachment pa = new PostAttachment();
            pa.Name = name;
            pa.File = file;
            pa.Data = data;
            pa.Len = len;
            Attachments.Add(pa);
        }


    }

    /// <summary>
    /// One entry in the list: a variable uses Name and Value, and a file uses Name, File, Data and
    /// Len.
    /// </summary>
    public class PostAttachment
    {
        public string Name, Value, File;
        public byte[] Data;
        public int Len;
    }
}
