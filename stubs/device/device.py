#!/usr/bin/python3
"""Stand-in for the PLC's web server that RdePocket edits (the device itself is not rebuilt).

HTTP on port 80: GET serves the device folder's wwwroot/, each part of a path matched without
regard to case; POST /ws/SymbolicXmlDa answers the SOAP 1.1 calls Read, Write and Browse over
the folder's symbols.txt (name, address, type) and a store of values kept by address.
FTP on port 21 (pyftpdlib), rooted at the device folder, with the login that Rde hands FileManager.

usage: device.py [--host ADDRESS] [--folder DIR] [command ...]
--host is the loopback address to serve on (127.0.0.1). Without --folder the device works on a
copy of the shipped folder/. With a command it serves while the command runs and exits with it.
"""
import argparse, os, shutil, signal, subprocess, sys, tempfile, threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

NS = 'http://www.zallanex-electric.com/ws/SymbolicXmlDa/'
SOAP = 'http://schemas.xmlsoap.org/soap/envelope/'
DT = {'BOOL': 1, 'INT': 4, 'UINT': 5, 'DINT': 6, 'UDINT': 7, 'EBOOL': 25}  # type codes of DT.cs
FTP_LOGIN, FTP_PASSWORD = '<FTP_LOGIN>', '<FTP_PASSWORD>'


def find(folder, path):
    """The file at path under folder, each part matched without regard to case, or None."""
    for part in filter(None, path.split('/')):
        names = {name.lower(): name for name in os.listdir(folder)} if os.path.isdir(folder) else {}
        if part.lower() not in names:
            return None
        folder = os.path.join(folder, names[part.lower()])
    return folder if os.path.isfile(folder) else None


def fields(tag, **values):
    return '<%s>%s</%s>' % (tag, ''.join('<%s>%s</%s>' % (k, escape(str(v)), k) for k, v in values.items()), tag)


class Device(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_GET(self):
        path = find(os.path.join(self.server.folder, 'wwwroot'), self.path.split('?')[0])
        if path is None:
            return self.reply(404, b'Not found', 'text/plain')
        with open(path, 'rb') as f:
            self.reply(200, f.read(), 'application/octet-stream')

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if self.path.lower() != '/ws/symbolicxmlda':
            return self.reply(404, b'Not found', 'text/plain')
        call = ET.fromstring(body).find('{%s}Body' % SOAP)[0]
        operation = call.tag.split('}')[1]
        result = getattr(self, 'soap_' + operation)(call)
        self.reply(200, ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>'
                         '<%sResponse xmlns="%s">%s</%sResponse></soap:Body></soap:Envelope>'
                         % (SOAP, operation, NS, result, operation)).encode(), 'text/xml; charset=utf-8')

    def address(self, name):
        """A symbol name stands for its address."""
        return self.server.symbols[name][0] if name in self.server.symbols else name.upper()

    def type_code(self, address):
        return next((DT[t] for a, t in self.server.symbols.values() if a == address), 0)

    def soap_Read(self, call):
        items = ''
        for name in call.iter('{%s}Name' % NS):
            address = self.address(name.text)
            items += fields('Items', Name=name.text, SymbolType=self.type_code(address),
                            IntValue=self.server.values.get(address, 0))
        return '<ReadResult>%s</ReadResult>' % items

    def soap_Write(self, call):
        for item in call.iter('{%s}Items' % NS):
            self.server.values[self.address(item.findtext('{%s}Name' % NS))] = int(item.findtext('{%s}IntValue' % NS))
        return ''

    def soap_Browse(self, call):
        return '<BrowseResult>%s</BrowseResult>' % ''.join(
            fields('Descriptions', Name=name, Address=address, SymbolType=DT[type_])
            for name, (address, type_) in self.server.symbols.items())

    def reply(self, code, data, content_type):
        self.send_response(code)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def serve(host, folder):
    http = ThreadingHTTPServer((host, 80), Device)
    http.folder, http.values, http.symbols = folder, {}, {}
    with open(os.path.join(folder, 'symbols.txt')) as f:
        for line in f:
            if line.strip() and not line.startswith('#'):
                name, address, type_ = line.split()
                http.symbols[name] = (address.upper(), type_)
    authorizer = DummyAuthorizer()
    authorizer.add_user(FTP_LOGIN, FTP_PASSWORD, folder, perm='elradfmw')
    handler = type('DeviceFTPHandler', (FTPHandler,), {'authorizer': authorizer})
    ftp = FTPServer((host, 21), handler)
    threading.Thread(target=http.serve_forever, daemon=True).start()
    threading.Thread(target=ftp.serve_forever, daemon=True).start()
    print('folder: ' + folder, flush=True)


def main():
    parser = argparse.ArgumentParser(description='Stand-in for the PLC web server that RdePocket edits.')
    parser.add_argument('--host', default='127.0.0.1')
    parser.add_argument('--folder')
    parser.add_argument('command', nargs=argparse.REMAINDER)
    args = parser.parse_args()
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))  # removes the copy
    with tempfile.TemporaryDirectory() as copy:
        folder = args.folder
        if folder is None:
            folder = os.path.join(copy, 'device')
            shutil.copytree(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'folder'), folder)
        serve(args.host, folder)
        if args.command:
            sys.exit(subprocess.call(args.command))
        threading.Event().wait()


if __name__ == '__main__':
    main()
