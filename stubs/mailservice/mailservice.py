#!/usr/bin/env python3
# Stand-in for the SOAP mail web service at https://mailservice.example/WSMail/WSMail.svc
# (operation PosliEmail of IWSMail, called by src/Provis/Mail/XWSMailClient.cs), which
# cannot be had on this machine. Instead of sending mail it writes each e-mail to a text
# file in an outbox folder and answers with the empty PosliEmailResponse the client expects.
# Python 3 standard library only. Usage (normally via start.sh):
#   mailservice.py [--port 443] [--cert cert.pem] [--key key.pem] [--outbox DIR]
# (env: MAIL_PORT, MAIL_CERT, MAIL_KEY, MAIL_OUTBOX)
import argparse, itertools, os, ssl, sys, threading, time
import xml.etree.ElementTree as ET
from xml.sax.saxutils import escape
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
ENV_OPEN = '<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/"><s:Body>'
ENV_CLOSE = '</s:Body></s:Envelope>'
RESPONSE = ENV_OPEN + '<PosliEmailResponse xmlns="http://tempuri.org/"/>' + ENV_CLOSE
FAULT = ENV_OPEN + ('<s:Fault><faultcode>s:Client</faultcode><faultstring xml:lang="en">{}'
                    '</faultstring></s:Fault>') + ENV_CLOSE
counter, lock = itertools.count(1), threading.Lock()

def local(tag):
    return tag.rsplit('}', 1)[-1]

def child(elem, name):
    return next((c for c in elem if local(c.tag) == name), None) if elem is not None else None

def text(elem, name):
    c = child(elem, name)
    return (c.text or '') if c is not None else ''

class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'  # keep-alive; also answers "Expect: 100-continue"

    def reply(self, code, body, ctype='text/xml; charset=utf-8'):
        data = body.encode('utf-8')
        self.send_response(code)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def read_body(self):
        if 'chunked' in self.headers.get('Transfer-Encoding', '').lower():
            data = b''
            while True:
                size = int(self.rfile.readline().split(b';')[0].strip() or b'0', 16)
                if size == 0:
                    while self.rfile.readline() not in (b'\r\n', b'\n', b''):
                        pass
                    return data
                data += self.rfile.read(size)
                self.rfile.readline()
        return self.rfile.read(int(self.headers.get('Content-Length') or 0))

    def do_POST(self):
        body = self.read_body()
        try:
            root = ET.fromstring(body)
        except ET.ParseError as e:
            return self.reply(500, FAULT.format(escape('Malformed XML: %s' % e)))
        op = next((e for e in root.iter() if local(e.tag) == 'PosliEmail'), None)
        if op is None:
            return self.reply(500, FAULT.format('Only PosliEmail is supported by this stand-in'))
        email = child(child(op, 'pozadavek'), 'email')
        prilohy = child(email, 'prilohy')
        n_att = len(list(prilohy)) if prilohy is not None else 0
        with lock:
            n = next(counter)
        name = 'mail-%s-%d.txt' % (time.strftime('%Y%m%d-%H%M%S'), n)
        with open(os.path.join(self.server.outbox, name), 'w', encoding='utf-8') as f:
            f.write('From: %s\nTo: %s\nSubject: %s\nAttachments: %d\n\n%s' % (
                text(email, 'odesilatel'), text(email, 'adresat'), text(email, 'predmet'),
                n_att, text(email, 'obsah')))
        self.log_message('PosliEmail -> %s', name)
        self.reply(200, RESPONSE)

    def do_GET(self):
        self.reply(404, 'Not found\n', 'text/plain; charset=utf-8')

def main():
    p = argparse.ArgumentParser(description='HTTPS stand-in for the WSMail PosliEmail service')
    p.add_argument('--port', type=int, default=int(os.environ.get('MAIL_PORT', 443)))
    p.add_argument('--cert', default=os.environ.get('MAIL_CERT', os.path.join(HERE, 'cert.pem')))
    p.add_argument('--key', default=os.environ.get('MAIL_KEY', os.path.join(HERE, 'key.pem')))
    p.add_argument('--outbox', default=os.environ.get('MAIL_OUTBOX', os.path.join(HERE, 'outbox')))
    a = p.parse_args()
    os.makedirs(a.outbox, exist_ok=True)
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    ctx.load_cert_chain(a.cert, a.key)
    srv = ThreadingHTTPServer(('127.0.0.1', a.port), Handler)
    srv.outbox = os.path.abspath(a.outbox)
    # handshake is deferred to the handler thread so a stalled client can't block accept()
    srv.socket = ctx.wrap_socket(srv.socket, server_side=True, do_handshake_on_connect=False)
    print('mailservice stand-in on https://127.0.0.1:%d, outbox %s' % (a.port, srv.outbox), flush=True)
    srv.serve_forever()

if __name__ == '__main__':
    sys.exit(main())
