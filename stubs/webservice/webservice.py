#!/usr/bin/python3
"""A small stand-in for the maker's web service, which cannot be had here.

It answers the calls that RaldeNo.RalbeMex (RaldeNo/src/JaldeNo.cs) makes, in the form each
call reads, under the path prefix /WcfWebService.svc/v2, on 127.0.0.1 only. Standard library only;
run it with Debian's /usr/bin/python3:

    /usr/bin/python3 stubs/webservice/webservice.py --port 8731 --data /tmp/webservice-data \
        --account someone@example.com:secret

and set RalbeMex.web_service_uri = "http://127.0.0.1:8731/WcfWebService.svc/v2".

Options:
    --port N                 port to listen on (default 8731; 0 picks a free one)
    --data DIR               (required) where the records and the SQL database are kept; created
                             if missing
    --releases DIR           release files for CheckNewerVersions (default: releases beside this
                             script)
    --ads FILE               text for GetAds (default: ads.txt beside this script)
    --account EMAIL:PASSWORD the one account ExecSQL accepts (none given: ExecSQL refuses all)

Calls:
    POST CheckLicenseNew, CheckLicense, ActivateLicenseNew, FirstRun, GET GetUsagePeriod/{s}/{c}
        Always refused: "Fail:licence server stand-in: ..." (never "Suc", never a '^' part).
    GET CheckNewerVersions/{software}/{version}
        Computed from the releases folder. A release file is named VERSION.EXT, VERSION being the
        integer the client computes (major*10000 + minor*1000 + build*100 + revision), for example
        10100.zip or 20300.exe; other files are ignored. Every file with a VERSION above the asked
        one is listed, newest first; download_uri points back here, to /releases/FILE, which
        serves the file's bytes. actionResult's status is "Suc", or "Fail" for a version that is
        no number.
    GET GetAds/{software}
        The ads file's text (lines starting with # left out) as {"status":"Suc","msg":TEXT};
        {"status":"Fail",...} when the file is missing.
    POST AppAccessLog, AppAccessLog/detail, SaveUserAccessData, CreateTicket, GET gstest/{value}
        What comes in is appended to DATA/records/KIND.jsonl as one JSON line
        {"id": N, "received": ..., "client": ..., "request": {...}}; the answer is "Suc:N", N the
        new record's number (counted per kind from 1). A detail whose log_id names no AppAccessLog
        record is refused ("Fail:...").
    POST ExecSQL {"email","pwd","sql"}
        Runs the SQL (one or more statements, in one transaction) on DATA/execsql.sqlite for the
        --account only, and answers a JsonDataTable whose table text is a JsonDataTableDetail
        (tablestruct and tabledata, both JSON texts) with the rows of the last statement that
        returns rows. Errors and other accounts get {"status":"Fail","msg":...}.

Form of the answers: texts are sent as a JSON string ("Suc:3"), as a WCF service does; the
client strips the outer quotes. Objects are sent as plain JSON objects whose nested objects and
arrays are JSON texts (strings), since the client parses each of them again from its string.
"""

import argparse
import datetime
import http.server
import json
import os
import re
import sqlite3
import sys
import threading
import urllib.parse

PREFIX = "/WcfWebService.svc/v2"
CHUNK = 64 * 1024
RELEASE_NAME = re.compile(r"^([0-9]{1,9})\.([A-Za-z0-9]{1,10})$")
LICENCE_REFUSAL = "Fail:licence server stand-in: licence refused"
RECORD_KINDS = ("AppAccessLog", "AppAccessLogDetail", "SaveUserAccessData", "CreateTicket", "gstest")


class Store:
    """Records per kind (JSON lines) and the ExecSQL database, both in the data folder."""

    def __init__(self, data_dir, account):
        self.data_dir = os.path.abspath(data_dir)
        self.records_dir = os.path.join(self.data_dir, "records")
        os.makedirs(self.records_dir, exist_ok=True)
        self.sql_path = os.path.join(self.data_dir, "execsql.sqlite")
        self.account = account
        self.lock = threading.Lock()
        self.counts = {}
        for kind in RECORD_KINDS:
            self.counts[kind] = self._count_lines(self._record_path(kind))

    def _record_path(self, kind):
        return os.path.join(self.records_dir, kind + ".jsonl")

    @staticmethod
    def _count_lines(path):
        if not os.path.exists(path):
            return 0
        count = 0
        with open(path, "rb") as f:
            for line in f:
                if line.strip():
                    count += 1
        return count

    def add_record(self, kind, client, request):
        with self.lock:
            number = self.counts[kind] + 1
            line = json.dumps({
                "id": number,
                "received": datetime.datetime.now().isoformat(timespec="seconds"),
                "client": client,
                "request": request,
            }, ensure_ascii=False)
            with open(self._record_path(kind), "a", encoding="utf-8") as f:
                f.write(line + "\n")
            self.counts[kind] = number
            return number

    def has_record(self, kind, number):
        with self.lock:
            return 1 <= number <= self.counts[kind]

    def account_ok(self, email, pwd):
        if self.account is None:
            return False
        good_email, good_pwd = self.account
        return email.strip().lower() == good_email.lower() and pwd == good_pwd

    def exec_sql(self, sql):
        """Runs the statements in one transaction; returns (columns, rows) of the last statement
        that returned rows, or ([], []). Raises sqlite3.Error on failure (rolled back)."""
        statements = split_statements(sql)
        columns, rows = [], []
        with self.lock:
            conn = sqlite3.connect(self.sql_path, isolation_level=None)
            try:
                conn.execute("BEGIN")
                try:
                    for statement in statements:
                        cursor = conn.execute(statement)
                        if cursor.description is not None:
                            columns = [d[0] for d in cursor.description]
                            rows = cursor.fetchall()
                    conn.execute("COMMIT")
                except Exception:
                    if conn.in_transaction:
                        conn.execute("ROLLBACK")
                    raise
            finally:
                conn.close()
        return columns, rows


def split_statements(sql):
    """Splits SQL text into complete statements at ';' (semicolons inside quotes stay)."""
    statements = []
    pending = ""
    for piece in sql.split(";"):
        pending = pending + piece + ";"
        if sqlite3.complete_statement(pending):
            if pending.strip(" \t\r\n;"):
                statements.append(pending)
            pending = ""
    rest = pending[:-1]
    if rest.strip():
        statements.append(rest)
    return statements


def unique_names(names):
    """Column names as a DataTable takes them: no two alike (case ignored), none empty."""
    seen = set()
    result = []
    for i, name in enumerate(names):
        base = name if name else "Column%d" % (i + 1)
        candidate = base
        n = 1
        while candidate.lower() in seen:
            candidate = "%s%d" % (base, n)
            n += 1
        seen.add(candidate.lower())
        result.append(candidate)
    return result


def type_name(value):
    if isinstance(value, bool):
        return "System.Boolean"
    if isinstance(value, int):
        return "System.Int64"
    if isinstance(value, float):
        return "System.Double"
    if isinstance(value, bytes):
        return "System.Byte[]"
    return "System.String"


def json_value(value):
    if isinstance(value, bytes):
        return value.hex()
    return value


def table_answer(columns, rows):
    names = unique_names(columns)
    struct = []
    for i, name in enumerate(names):
        data_type = "System.String"
        for row in rows:
            if row[i] is not None:
                data_type = type_name(row[i])
                break
        struct.append({"ColumnName": name, "DataType": data_type})
    data = [{names[i]: json_value(row[i]) for i in range(len(names))} for row in rows]
    detail = {"tablestruct": json.dumps(struct), "tabledata": json.dumps(data)}
    return {"status": "Suc", "msg": "", "table": json.dumps(detail)}


def version_text(number):
    """The dotted form of a version integer, read back by the client's own rule."""
    return "%d.%d.%d.%d" % (number // 10000, number % 10000 // 1000, number % 1000 // 100, number % 100)


def list_releases(releases_dir):
    """(version, file name, full path) of every release file, newest first."""
    found = []
    if not os.path.isdir(releases_dir):
        return found
    for name in os.listdir(releases_dir):
        match = RELEASE_NAME.match(name)
        path = os.path.join(releases_dir, name)
        if match and os.path.isfile(path):
            found.append((int(match.group(1)), name, path))
    found.sort(key=lambda r: (-r[0], r[1]))
    return found


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    server_version = "WebServiceStandIn/1.0"
    timeout = 60

    def log_message(self, format, *args):
        pass

    # ---- answers

    def send_body(self, code, body, content_type):
        self.send_response(code)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def send_text(self, text):
        """A text answer, JSON-encoded as a string the way a WCF service sends it."""
        clean = re.sub(r'["\\\x00-\x1f]', " ", text)
        self.send_body(200, json.dumps(clean).encode("utf-8"), "application/json; charset=utf-8")

    def send_object(self, obj):
        self.send_body(200, json.dumps(obj).encode("utf-8"), "application/json; charset=utf-8")

    def send_error_text(self, code, text):
        self.send_body(code, (text + "\n").encode("utf-8"), "text/plain; charset=utf-8")

    # ---- requests

    def read_body(self):
        length = int(self.headers.get("Content-Length", "0"))
        return self.rfile.read(length) if length else b""

    def read_json(self):
        raw = self.read_body()
        try:
            value = json.loads(raw.decode("utf-8-sig")) if raw.strip() else None
        except (ValueError, UnicodeDecodeError):
            value = None
        if not isinstance(value, dict):
            self.send_error_text(400, "Bad Request: the body must be a JSON object")
            return None
        return value

    def do_GET(self):
        self.dispatch("GET")

    def do_POST(self):
        self.dispatch("POST")

    def dispatch(self, method):
        path = urllib.parse.urlsplit(self.path).path
        if method == "GET":
            self.read_body()
        if method == "GET" and path.startswith("/releases/"):
            self.serve_release(urllib.parse.unquote(path[len("/releases/"):]))
            return
        if not path.startswith(PREFIX + "/"):
            self.send_error_text(404, "Not Found")
            return
        parts = [urllib.parse.unquote(p) for p in path[len(PREFIX) + 1:].split("/")]
        route = ROUTES.get((parts[0], len(parts)))
        if route is None and parts[:2] == ["AppAccessLog", "detail"] and len(parts) == 2:
            route = ("POST", Handler.call_access_log_detail)
        if route is None:
            self.send_error_text(404, "Not Found")
            return
        if route[0] != method:
            self.send_error_text(405, "Method Not Allowed")
            return
        route[1](self, parts[1:])

    # ---- licence server: always refused

    def call_licence_post(self, args):
        if self.read_json() is not None:
            self.send_text(LICENCE_REFUSAL)

    def call_usage_period(self, args):
        self.send_text(LICENCE_REFUSAL + " (no usage period is kept)")

    # ---- updates

    def call_check_newer_versions(self, args):
        asked = args[1].strip()
        if not re.fullmatch(r"[0-9]{1,9}", asked):
            status = {"status": "Fail", "msg": "version must be a whole number, got: " + asked}
            self.send_object({"newUpdates": "[]", "totalRec": "0", "actionResult": json.dumps(status)})
            return
        asked_number = int(asked)
        host = self.headers.get("Host") or "%s:%d" % self.server.server_address[:2]
        updates = []
        for number, name, path in list_releases(self.server.releases_dir):
            if number <= asked_number:
                continue
            stat = os.stat(path)
            updates.append({
                "released_version": version_text(number),
                "newer_version": str(number),
                "download_uri": "http://%s/releases/%s" % (host, urllib.parse.quote(name)),
                "released_desc": "release %s (%d bytes)" % (name, stat.st_size),
                "released_date": datetime.date.fromtimestamp(stat.st_mtime).isoformat(),
            })
        if updates:
            status = {"status": "Suc", "msg": "%d newer release(s) than %s" % (len(updates), asked)}
        else:
            status = {"status": "Suc", "msg": "version %s is the latest" % asked}
        self.send_object({
            "newUpdates": json.dumps(updates),
            "totalRec": str(len(updates)),
            "actionResult": json.dumps(status),
        })

    def serve_release(self, name):
        match = RELEASE_NAME.match(name)
        path = os.path.join(self.server.releases_dir, name)
        if not match or not os.path.isfile(path):
            self.send_error_text(404, "Not Found")
            return
        size = os.path.getsize(path)
        self.send_response(200)
        self.send_header("Content-Type", "application/octet-stream")
        self.send_header("Content-Length", str(size))
        self.end_headers()
        left = size
        with open(path, "rb") as f:
            while left > 0:
                block = f.read(min(CHUNK, left))
                if not block:
                    break
                self.wfile.write(block)
                left -= len(block)

    # ---- ads

    def call_get_ads(self, args):
        try:
            with open(self.server.ads_file, encoding="utf-8") as f:
                lines = f.read(64 * 1024).splitlines()
            text = "\n".join(line for line in lines if not line.startswith("#")).strip()
        except OSError:
            self.send_object({"status": "Fail", "msg": "no ads are kept by this stand-in"})
            return
        self.send_object({"status": "Suc", "msg": text})

    # ---- records

    def record(self, kind, request):
        number = self.server.store.add_record(kind, self.client_address[0], request)
        self.send_text("Suc:%d" % number)

    def call_access_log(self, args):
        request = self.read_json()
        if request is not None:
            self.record("AppAccessLog", request)

    def call_access_log_detail(self, args):
        request = self.read_json()
        if request is None:
            return
        log_id = str(request.get("log_id", "")).strip()
        if not re.fullmatch(r"[0-9]{1,9}", log_id) or not self.server.store.has_record("AppAccessLog", int(log_id)):
            self.send_text("Fail:no AppAccessLog record numbered " + log_id[:20])
            return
        self.record("AppAccessLogDetail", request)

    def call_save_user_access(self, args):
        request = self.read_json()
        if request is not None:
            self.record("SaveUserAccessData", request)

    def call_create_ticket(self, args):
        request = self.read_json()
        if request is not None:
            self.record("CreateTicket", request)

    def call_gstest(self, args):
        self.record("gstest", {"value": args[0]})

    # ---- SQL

    def call_exec_sql(self, args):
        request = self.read_json()
        if request is None:
            return
        email = str(request.get("email") or "")
        pwd = str(request.get("pwd") or "")
        sql = str(request.get("sql") or "")
        if not self.server.store.account_ok(email, pwd):
            self.send_object({"status": "Fail", "msg": "account refused: wrong email or password", "table": ""})
            return
        if not sql.strip():
            self.send_object({"status": "Fail", "msg": "no SQL given", "table": ""})
            return
        try:
            columns, rows = self.server.store.exec_sql(sql)
        except (sqlite3.Error, ValueError) as e:
            self.send_object({"status": "Fail", "msg": str(e), "table": ""})
            return
        self.send_object(table_answer(columns, rows))


ROUTES = {
    ("CheckLicenseNew", 1): ("POST", Handler.call_licence_post),
    ("CheckLicense", 1): ("POST", Handler.call_licence_post),
    ("ActivateLicenseNew", 1): ("POST", Handler.call_licence_post),
    ("FirstRun", 1): ("POST", Handler.call_licence_post),
    ("GetUsagePeriod", 3): ("GET", Handler.call_usage_period),
    ("CheckNewerVersions", 3): ("GET", Handler.call_check_newer_versions),
    ("GetAds", 2): ("GET", Handler.call_get_ads),
    ("AppAccessLog", 1): ("POST", Handler.call_access_log),
    ("SaveUserAccessData", 1): ("POST", Handler.call_save_user_access),
    ("CreateTicket", 1): ("POST", Handler.call_create_ticket),
    ("gstest", 2): ("GET", Handler.call_gstest),
    ("ExecSQL", 1): ("POST", Handler.call_exec_sql),
}


class Server(http.server.ThreadingHTTPServer):
    daemon_threads = True


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    parser = argparse.ArgumentParser(description="Small stand-in for the maker's web service.")
    parser.add_argument("--port", type=int, default=8731)
    parser.add_argument("--data", required=True, help="folder for records and the SQL database")
    parser.add_argument("--releases", default=os.path.join(here, "releases"))
    parser.add_argument("--ads", default=os.path.join(here, "ads.txt"))
    parser.add_argument("--account", help="EMAIL:PASSWORD, the one account ExecSQL accepts")
    options = parser.parse_args()

    account = None
    if options.account:
        email, sep, pwd = options.account.partition(":")
        if not sep or not email:
            parser.error("--account must be EMAIL:PASSWORD")
        account = (email.strip(), pwd)

    server = Server(("127.0.0.1", options.port), Handler)
    server.store = Store(options.data, account)
    server.releases_dir = os.path.abspath(options.releases)
    server.ads_file = os.path.abspath(options.ads)
    port = server.server_address[1]
    print("web service stand-in listening on http://127.0.0.1:%d%s" % (port, PREFIX), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()
    return 0


if __name__ == "__main__":
    sys.exit(main())
