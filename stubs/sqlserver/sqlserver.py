#!/usr/bin/python3
"""A plain stand-in for SQL Server, which cannot be had here.

It speaks just enough TDS (the SQL Server wire protocol, TDS 7.4 as announced by
Mono's System.Data.SqlClient) to accept one login and answer the
BACKUP DATABASE statement only:

    BACKUP DATABASE @dbName TO DISK = @diskFile [WITH COMPRESSION]

sent as an RPC (sp_executesql with parameters) or as a plain SQL batch with
literal values. For a database it holds, it writes a small backup file at the
given path (Windows backslashes read as '/'); for any other name it answers
with SQL Server's error 911. Every other statement gets an error.

Usage: /usr/bin/python3 sqlserver.py [--port 14330] --user U --password P
           --databases a,b,c [--trace]
It listens on 127.0.0.1 only, one thread per connection, until killed.
"""
import argparse
import datetime
import re
import socket
import socketserver
import struct
import sys
import threading
import time

# Packet types (MS-TDS 2.2.3.1.1)
PT_BATCH, PT_RPC, PT_REPLY, PT_ATTENTION, PT_LOGIN7, PT_PRELOGIN = 0x01, 0x03, 0x04, 0x06, 0x10, 0x12
# DONE status bits
DONE_FINAL, DONE_MORE, DONE_ERROR, DONE_ATTN = 0x00, 0x01, 0x02, 0x20
SERVER_VERSION = (15, 0, 2000)   # reported as SQL Server 2019 RTM
TDS_VERSION = 0x74000004         # TDS 7.4
COLLATION = bytes.fromhex('0904d00034')  # SQL_Latin1_General_CP1_CI_AS
SERVER_NAME = socket.gethostname()

BACKUP_RE = re.compile(
    r"^\s*BACKUP\s+DATABASE\s+(@\w+|\[[^\]]+\]|\w+)\s+TO\s+DISK\s*=\s*(@\w+|N?'(?:[^']|'')*')"
    r"\s*(WITH\s+COMPRESSION\s*)?;?\s*$", re.I | re.S)

CONFIG = None
backup_counts = {}              # database -> backups written since start
counts_lock = threading.Lock()


class SqlError(Exception):
    """An error to report to the client as one or more ERROR tokens."""
    def __init__(self, *errors):  # each error: (number, class, message)
        super().__init__(errors[0][2])
        self.errors = errors


# ---- token builders (MS-TDS 2.2.7) ----
def us(s):   # US_VARCHAR: 2-byte character count + UCS-2
    return struct.pack('<H', len(s)) + s.encode('utf-16-le')

def bs(s):   # B_VARCHAR: 1-byte character count + UCS-2
    return struct.pack('<B', len(s)) + s.encode('utf-16-le')

def envchange(kind, new, old):
    body = struct.pack('<B', kind) + bs(new) + bs(old)
    return b'\xe3' + struct.pack('<H', len(body)) + body

def message(token, number, cls, text, state=1):
    body = struct.pack('<iBB', number, state, cls) + us(text) + bs(SERVER_NAME) + bs('') + struct.pack('<i', 1)
    return bytes([token]) + struct.pack('<H', len(body)) + body

def error(number, cls, text):
    return message(0xAA, number, cls, text)

def info(number, text):
    return message(0xAB, number, 0, text)

def done(token=0xFD, status=DONE_FINAL, count=0):
    return struct.pack('<BHHQ', token, status, 0, count)

def loginack():
    prog = 'SQL Server stand-in'
    body = struct.pack('>BI', 1, TDS_VERSION) + bs(prog) + struct.pack('>BBH', *SERVER_VERSION)
    return b'\xad' + struct.pack('<H', len(body)) + body


# ---- request parsing ----
class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, n):
        if n < 0 or self.pos + n > len(self.data):
            raise SqlError((8009, 16, 'The incoming TDS request is malformed.'))
        chunk = self.data[self.pos:self.pos + n]
        self.pos += n
        return chunk

    def unpack(self, fmt):
        return struct.unpack(fmt, self.take(struct.calcsize(fmt)))

    def bvarchar(self):
        return self.take(2 * self.unpack('<B')[0]).decode('utf-16-le')


def skip_all_headers(r):
    """Skips ALL_HEADERS (TDS 7.2+) at the start of a batch or RPC request."""
    total, = struct.unpack('<I', r.data[r.pos:r.pos + 4])
    if 4 <= total <= len(r.data) - r.pos:
        r.take(total)


def read_string_param(r):
    """Reads TYPE_INFO + value of one RPC parameter; only character types are known."""
    kind, = r.unpack('<B')
    if kind not in (0xE7, 0xEF, 0xA7, 0xAF):  # NVARCHAR, NCHAR, VARCHAR, CHAR
        raise SqlError((8016, 16, 'parameter type 0x%02X not supported by the SQL Server stand-in' % kind))
    maxlen, = r.unpack('<H')
    r.take(5)  # collation
    enc = 'utf-16-le' if kind in (0xE7, 0xEF) else 'cp1252'
    if maxlen == 0xFFFF:  # PLP value (nvarchar(max)): total length, then chunks up to a 0 chunk
        total, = r.unpack('<Q')
        if total == 0xFFFFFFFFFFFFFFFF:
            return None
        parts = []
        for _ in range(len(r.data)):  # bounded: each chunk takes at least 4 bytes
            n, = r.unpack('<I')
            if n == 0:
                break
            parts.append(r.take(n))
        return b''.join(parts).decode(enc)
    n, = r.unpack('<H')
    return None if n == 0xFFFF else r.take(n).decode(enc)


def parse_rpc(data):
    """Returns (statement, {name: value}) of an sp_executesql RPC request."""
    r = Reader(data)
    skip_all_headers(r)
    namelen, = r.unpack('<H')
    if namelen == 0xFFFF:
        proc = {10: 'sp_executesql'}.get(r.unpack('<H')[0], '?')
    else:
        proc = r.take(2 * namelen).decode('utf-16-le')
    r.unpack('<H')  # option flags
    if proc.lower() != 'sp_executesql':
        raise SqlError((2812, 16, "Could not find stored procedure '%s'." % proc))
    values = []
    while r.pos < len(r.data) and r.data[r.pos] not in (0x80, 0xFF):  # 0x80/0xFF separate batched RPCs
        name = r.bvarchar()
        r.unpack('<B')  # status flags
        values.append((name, read_string_param(r)))
    if not values:
        raise SqlError((8144, 16, 'sp_executesql expects a statement.'))
    # values[0] is the statement, values[1] the declarations, the rest the named parameters
    return values[0][1] or '', {n.lower(): v for n, v in values[2:]}


# ---- the one statement understood ----
def operand(text, params):
    """Value of @param, [name], name or N'literal' in the statement."""
    if text.startswith('@'):
        if text.lower() not in params:
            raise SqlError((137, 15, 'Must declare the scalar variable "%s".' % text))
        return params[text.lower()]
    if text.startswith('['):
        return text[1:-1]
    if text.endswith("'"):
        return text[text.index("'") + 1:-1].replace("''", "'")
    return text


def run_statement(sql, params):
    """Executes the statement; returns the tokens before the closing DONE, or raises SqlError."""
    m = BACKUP_RE.match(sql or '')
    if not m:
        raise SqlError((50000, 16, 'statement not supported by the SQL Server stand-in'))
    db, disk = operand(m.group(1), params), operand(m.group(2), params)
    abnormal = (3013, 16, 'BACKUP DATABASE is terminating abnormally.')
    held = {d.lower(): d for d in CONFIG.databases}
    if db is None or db.lower() not in held:
        raise SqlError((911, 16, "Database '%s' does not exist. Make sure that the name is entered correctly." % db),
                       abnormal)
    db = held[db.lower()]
    path = (disk or '').replace('\\', '/')
    started = time.time()
    with counts_lock:
        backup_counts[db] = backup_counts.get(db, 0) + 1
        seq = backup_counts[db]
    content = ('SQL Server stand-in backup\r\ndatabase: %s\r\ncreated: %s\r\nbackup number: %d\r\n'
               'compression: %s\r\n' % (db, datetime.datetime.now().isoformat(timespec='seconds'), seq,
                                        'yes' if m.group(3) else 'no')).encode('utf-8')
    content += bytes((i * 7 + len(db)) & 0xFF for i in range(256)) * 4  # stands for the data pages
    try:
        with open(path, 'wb') as f:
            f.write(content)
    except OSError as e:
        raise SqlError((3201, 16, "Cannot open backup device '%s'. Operating system error %d(%s)."
                        % (disk, e.errno or 0, e.strerror)), abnormal)
    pages = (len(content) + 8191) // 8192
    secs = max(time.time() - started, 0.001)
    return (info(4035, "Processed %d pages for database '%s', file '%s' on file 1." % (pages, db, db))
            + info(3014, 'BACKUP DATABASE successfully processed %d pages in %.3f seconds (%.3f MB/sec).'
                   % (pages, secs, len(content) / 1048576 / secs)))


# ---- connection handling ----
class Connection(socketserver.BaseRequestHandler):
    spid_lock, next_spid = threading.Lock(), 51

    def setup(self):
        self.packet_size = 4096
        self.logged_in = False
        with Connection.spid_lock:
            self.spid = Connection.next_spid
            Connection.next_spid += 1

    def trace(self, text):
        if CONFIG.trace:
            print('[spid %d] %s' % (self.spid, text), file=sys.stderr, flush=True)

    def recv_exact(self, n):
        buf = b''
        while len(buf) < n:
            chunk = self.request.recv(n - len(buf))
            if not chunk:
                raise ConnectionError('closed')
            buf += chunk
        return buf

    def read_message(self):
        """Reads packets up to end-of-message; returns (type, payload)."""
        payload = b''
        while True:
            kind, status, length = struct.unpack('>BBH', self.recv_exact(8)[:4])
            if length < 8:
                raise ConnectionError('bad packet length')
            payload += self.recv_exact(length - 8)
            if status & 0x01:
                return kind, payload

    def send(self, payload, kind=PT_REPLY):
        room = self.packet_size - 8
        chunks = [payload[i:i + room] for i in range(0, len(payload), room)] or [b'']
        for n, chunk in enumerate(chunks):
            last = 1 if n == len(chunks) - 1 else 0
            header = struct.pack('>BBHHBB', kind, last, len(chunk) + 8, self.spid, (n + 1) & 0xFF, 0)
            self.request.sendall(header + chunk)

    def handle(self):
        try:
            for _ in range(1000000):  # bounded; a connection ends when the client closes it
                kind, data = self.read_message()
                self.trace('request type 0x%02X, %d bytes' % (kind, len(data)))
                if kind == PT_PRELOGIN and not self.logged_in:
                    self.send(self.prelogin_reply())
                elif kind == PT_LOGIN7 and not self.logged_in:
                    self.send(self.login(data))
                elif not self.logged_in:
                    break
                elif kind == PT_ATTENTION:
                    self.send(done(status=DONE_ATTN))
                elif kind in (PT_BATCH, PT_RPC):
                    self.send(self.execute(kind, data))
                else:
                    self.send(error(50000, 16, 'request type 0x%02X not supported by the SQL Server stand-in'
                                    % kind) + done(status=DONE_ERROR))
        except (ConnectionError, OSError) as e:
            self.trace('connection ended: %s' % e)

    def prelogin_reply(self):
        # VERSION, ENCRYPTION (2 = not supported, so no TLS follows), INSTOPT, THREADID, MARS
        options = [(0, struct.pack('>BBHH', SERVER_VERSION[0], SERVER_VERSION[1], SERVER_VERSION[2], 0)),
                   (1, b'\x02'), (2, b'\x00'), (3, b''), (4, b'\x00')]
        offset, table, body = 5 * len(options) + 1, b'', b''
        for token, value in options:
            table += struct.pack('>BHH', token, offset + len(body), len(value))
            body += value
        return table + b'\xff' + body

    def login(self, data):
        r = Reader(data)
        _, _, packet_size = struct.unpack('<III', r.take(12))
        fields = {}
        for i, name in enumerate(('host', 'user', 'password', 'app', 'server', 'ext', 'library',
                                  'language', 'database')):
            off, count = struct.unpack('<HH', data[36 + 4 * i:40 + 4 * i])
            fields[name] = data[off:off + 2 * count]
        user = fields['user'].decode('utf-16-le')
        # password: each byte XOR 0xA5, then its nibbles swapped back
        password = bytes(((b ^ 0xA5) << 4 & 0xF0) | ((b ^ 0xA5) >> 4) for b in fields['password'])
        password = password.decode('utf-16-le', 'replace')
        database = fields['database'].decode('utf-16-le') or 'master'
        self.trace('login user=%r database=%r packet size=%d' % (user, database, packet_size))
        if user != CONFIG.user or password != CONFIG.password:
            return (error(18456, 14, "Login failed for user '%s'." % user)
                    + done(status=DONE_ERROR))
        if database.lower() != 'master' and database.lower() not in [d.lower() for d in CONFIG.databases]:
            return (error(4060, 11, 'Cannot open database "%s" requested by the login. The login failed.'
                          % database) + error(18456, 14, "Login failed for user '%s'." % user)
                    + done(status=DONE_ERROR))
        self.logged_in = True
        size = min(max(packet_size or 4096, 512), 32767)
        collation = b'\xe3' + struct.pack('<HBB', 3 + len(COLLATION), 7, len(COLLATION)) + COLLATION + b'\x00'
        reply = (envchange(1, database, 'master')
                 + info(5701, "Changed database context to '%s'." % database)
                 + collation
                 + envchange(2, 'us_english', '')
                 + info(5703, 'Changed language setting to us_english.')
                 + loginack()
                 + envchange(4, str(size), str(self.packet_size))
                 + done())
        self.packet_size = size
        return reply

    def execute(self, kind, data):
        rpc = kind == PT_RPC
        try:
            if rpc:
                sql, params = parse_rpc(data)
            else:
                r = Reader(data)
                skip_all_headers(r)
                sql, params = r.data[r.pos:].decode('utf-16-le', 'replace'), {}
            self.trace('statement %r params %r' % (sql, params))
            tokens = run_statement(sql, params)
            if rpc:  # inner statement, return status 0, end of procedure
                return tokens + done(0xFF, DONE_MORE) + b'\x79' + struct.pack('<i', 0) + done(0xFE)
            return tokens + done()
        except SqlError as e:
            self.trace('error: %s' % e)
            tokens = b''.join(error(n, c, t) for n, c, t in e.errors)
            if rpc:
                return tokens + done(0xFF, DONE_MORE | DONE_ERROR) + done(0xFE, DONE_ERROR)
            return tokens + done(status=DONE_ERROR)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    global CONFIG
    p = argparse.ArgumentParser(description='Plain stand-in for SQL Server: one login, BACKUP DATABASE only.')
    p.add_argument('--port', type=int, default=14330)
    p.add_argument('--user', required=True)
    p.add_argument('--password', required=True)
    p.add_argument('--databases', default='', help='comma-separated names of the databases it holds')
    p.add_argument('--trace', action='store_true', help='log requests to stderr')
    CONFIG = p.parse_args()
    CONFIG.databases = [d.strip() for d in CONFIG.databases.split(',') if d.strip()]
    with Server(('127.0.0.1', CONFIG.port), Connection) as server:
        print('SQL Server stand-in listening on 127.0.0.1:%d' % CONFIG.port, flush=True)
        try:
            server.serve_forever()
        except KeyboardInterrupt:
            pass


if __name__ == '__main__':
    main()
