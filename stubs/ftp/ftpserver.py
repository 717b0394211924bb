#!/usr/bin/python3
"""FTP server for the program's FTP sync targets, for local runs and tests.

What it is: a real FTP server (pyftpdlib, Debian's python3-pyftpdlib, run with
/usr/bin/python3). Login, MKD, RMD, DELE, STOR, RETR, MDTM, passive mode and the
rest are pyftpdlib's own. The only change is the layout of the LIST lines.

Why: the program is meant to talk to Windows (IIS) FTP servers, which cannot be
had here. It reads LIST output by fixed character columns
(GlobalFunctions.ReadFileDirFromFtp / DecodeUnixFormat / DecodeWindowFormat),
and pyftpdlib's own "ls -l" lines do not put the fields in those columns. This
server writes the two IIS layouts instead:

  --listing unix  (IIS "Unix" style; first char 'd' marks a folder)
      cols  0-29  permissions, links, owner, group
      cols 30-44  size, right-aligned (0 for folders)
      cols 46-57  "Mon dd HH:MM" (last six months) or "Mon dd  yyyy" (older)
      cols 59-    name, then "\\r\\n"
  --listing dos   (IIS "MS-DOS" style; first char is a digit)
      cols  0-16  "MM-dd-yy  hh:mmAM"
      cols 18-38  size, right-aligned, or "<DIR>"
      cols 39-    name, then "\\r\\n"

Dates are the server's local time with English month names and AM/PM,
whatever the locale. Listens on 127.0.0.1 only.

Usage:
  /usr/bin/python3 stubs/ftp/ftpserver.py --port 2121 --passive-ports 30000-30009 \\
      --user U --password P --home DIR [--listing unix|dos]
"""

import argparse
import os
import stat
import sys
import time

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS, FilesystemError
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

MONTHS = ("Jan", "Feb", "Mar", "Apr", "May", "Jun",
          "Jul", "Aug", "Sep", "Oct", "Nov", "Dec")
SIX_MONTHS = 180 * 24 * 60 * 60


def unix_line(name, is_dir, size, mtime, now):
    """One IIS Unix-style line; columns as in the module docstring."""
    t = time.localtime(mtime)
    mon = MONTHS[t.tm_mon - 1]
    if now - mtime > SIX_MONTHS:
        date = "%s %02d  %04d" % (mon, t.tm_mday, t.tm_year)
    else:
        date = "%s %02d %02d:%02d" % (mon, t.tm_mday, t.tm_hour, t.tm_min)
    perms = "drwxrwxrwx" if is_dir else "-rwxrwxrwx"
    head = "%s   1 owner    group " % perms          # 30 chars: cols 0-29
    return "%s%15d %s %s\r\n" % (head, 0 if is_dir else size, date, name)


def dos_line(name, is_dir, size, mtime):
    """One IIS MS-DOS-style line; columns as in the module docstring."""
    t = time.localtime(mtime)
    hour12 = t.tm_hour % 12 or 12
    ampm = "AM" if t.tm_hour < 12 else "PM"
    date = "%02d-%02d-%02d  %02d:%02d%s" % (
        t.tm_mon, t.tm_mday, t.tm_year % 100, hour12, t.tm_min, ampm)
    if is_dir:
        return "%s       <DIR>          %s\r\n" % (date, name)
    return "%s %20d %s\r\n" % (date, size, name)


class IISListingFS(AbstractedFS):
    """pyftpdlib's file system view with IIS-style LIST lines."""

    listing_style = "unix"

    def format_list(self, basedir, listing, ignore_err=True):
        now = time.time()
        for basename in listing:
            path = os.path.join(basedir, basename)
            try:
                st = self.stat(path)   # follows links: a link lists as its target
            except (OSError, FilesystemError):
                if ignore_err:
                    continue
                raise
            is_dir = stat.S_ISDIR(st.st_mode)
            if self.listing_style == "dos":
                line = dos_line(basename, is_dir, st.st_size, st.st_mtime)
            else:
                line = unix_line(basename, is_dir, st.st_size, st.st_mtime, now)
            yield line.encode("utf8", self.cmd_channel.unicode_errors)


def parse_ports(text):
    first, _, last = text.partition("-")
    first = int(first)
    last = int(last) if last else first
    if not (0 < first <= last < 65536):
        raise argparse.ArgumentTypeError("bad port range: %s" % text)
    return list(range(first, last + 1))


def main(argv=None):
    ap = argparse.ArgumentParser(description="FTP server with IIS-style LIST lines")
    ap.add_argument("--port", type=int, default=2121)
    ap.add_argument("--passive-ports", type=parse_ports, default=parse_ports("30000-30009"))
    ap.add_argument("--user", required=True)
    ap.add_argument("--password", required=True)
    ap.add_argument("--home", required=True)
    ap.add_argument("--listing", choices=("unix", "dos"), default="unix")
    args = ap.parse_args(argv)

    home = os.path.abspath(args.home)
    if not os.path.isdir(home):
        ap.error("--home is not a folder: %s" % home)

    authorizer = DummyAuthorizer()
    authorizer.add_user(args.user, args.password, home, perm="elradfmwMT")

    IISListingFS.listing_style = args.listing
    class Handler(FTPHandler):
        pass

    handler = Handler
    handler.authorizer = authorizer
    handler.abstracted_fs = IISListingFS
    handler.passive_ports = args.passive_ports
    handler.banner = "FTP stand-in ready (%s listing)." % args.listing

    server = FTPServer(("127.0.0.1", args.port), handler)
    server.serve_forever()
    return 0


if __name__ == "__main__":
    sys.exit(main())
