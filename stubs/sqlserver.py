# Stand-in for SQL Server: TDS on localhost:1433 over SQLite, an in-memory database named
# after each FILE.sql argument. Sign-in is not checked.
import os, re, socketserver, sqlite3, struct, sys
from datetime import datetime

databases = {}
for path in sys.argv[1:]:
    db = databases[os.path.basename(path)[:-4]] = sqlite3.connect(':memory:', check_same_thread=False)
    db.executescript(open(path).read())
TYPES = {'INT': (b'\x26\x04', '<i'), 'BIGINT': (b'\x26\x08', '<q'), 'FLOAT': (b'\x6d\x08', '<d'),
         'DATETIME': (b'\x6f\x08', '<iI'), 'BIT': (b'\x68\x01', '<?'), 'TINYINT': (b'\x26\x01', '<B')}


def value(decl, v):
    if v is None:
        return b'\0' if decl in TYPES else b'\xff\xff'
    if decl == 'DATETIME':  # days since 1900, 1/300 s of the day
        d = datetime.fromisoformat(v) - datetime(1900, 1, 1)
        v = d.days, round(d.seconds * 300 + d.microseconds * 3e-4)
    if decl in TYPES:
        return TYPES[decl][0][1:] + struct.pack(TYPES[decl][1], *(v if decl == 'DATETIME' else [v]))
    v = v.encode('utf-16-le')  # VARCHAR as NVARCHAR
    return struct.pack('<H', len(v)) + v


class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        m = b''
        while len(head := self.rfile.read(8)) == 8:
            m += self.rfile.read(int.from_bytes(head[2:4], 'big') - 8)
            if head[1] & 1:
                out, m = self.answer(head[0], m), b''
                for i in range(0, len(out), 8000):
                    self.wfile.write(struct.pack('>BBHI', 4, i + 8000 >= len(out), len(out[i:i + 8000]) + 8, 1) + out[i:i + 8000])

    def answer(self, kind, m):
        if kind == 0x12:  # PRELOGIN: no TLS
            return b'\0\0\x0b\0\x06\x01\0\x11\0\x01\xff\x10\0\0\0\0\0\x02'
        if kind == 0x10:  # LOGIN7
            offset, length = struct.unpack_from('<HH', m, 68)
            self.db = databases[m[offset:offset + 2 * length].decode('utf-16-le')]
            return b'\xad\x10\0\x01\x74\0\0\x04\x03S\0Q\0L\0\x10\0\0\0\xfd' + bytes(12)
        sql = re.sub(r'SET \w+ \w+;', '', m[struct.unpack_from('<I', m)[0]:].decode('utf-16-le'))
        rows = self.db.execute(re.sub(r'top (\d+)(.*)', r'\2 limit \1', sql, flags=re.S))
        types = dict(self.db.execute('select name, type from pragma_table_info(?)', re.findall(r'from (\w+)', sql)))
        names = [c[0] for c in rows.description]
        out = struct.pack('<BH', 0x81, len(names))
        for name in names:
            n = re.match(r'VARCHAR\((\d+)\)', types[name])
            info = struct.pack('<BH', 0xe7, 2 * int(n[1])) + b'\x09\x04\xd0\0\x34' if n else TYPES[types[name]][0]
            out += b'\0\0\0\0\x01\0' + info + bytes([len(name)]) + name.encode('utf-16-le')
        rows = [b'\xd1' + b''.join(value(types[n], v) for n, v in zip(names, row)) for row in rows]
        return out + b''.join(rows) + struct.pack('<BHHQ', 0xfd, 0x10, 0xc1, len(rows))


socketserver.ThreadingTCPServer(('localhost', 1433), Handler).serve_forever()
