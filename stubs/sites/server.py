#!/usr/bin/env python3
"""スタブ: YouTube、Google Video、ニコニコ動画 (そのサインインを含む) の代わりとなるサイトです。

http_proxy が指すローカルのプロキシとして動き、どのホスト名への要求にも答えます。ページと動画は
データファイル (videos.tsv) から作ります。動画ファイルが無ければ Debian の ffmpeg のテスト映像で作ります。
https (secure.nicovideo.jp) は CONNECT を受け、自前の CA で署名した証明書で TLS を話します。
サインインは簡易なもので、ニコニコ動画はコマンドラインで与えたアカウントだけを通します。
"""
import argparse
import html
import http.server
import os
import secrets
import ssl
import subprocess
import sys
import tempfile
import time
import urllib.parse

HERE = os.path.dirname(os.path.abspath(__file__))
NICO = "http://www.nicovideo.jp"
YOUTUBE = "http://www.youtube.com"
SECURE = "https://secure.nicovideo.jp"


def esc(s):
    return html.escape(s, quote=True).replace("&#x27;", "&#39;")


def page(title, body):
    return "<html><head><title>%s</title></head><body>\n%s\n</body></html>\n" % (esc(title), body)


def links(videos, site, href):
    return "<ul>\n" + "".join('<li><a href="%s">%s</a></li>\n' % (href % v["id"], esc(v["title"]))
                              for v in videos.values() if v["site"] == site) + "</ul>"


class Sites:
    def __init__(self, args):
        self.args = args
        self.videos = {}
        with open(args.data, encoding="utf-8") as f:
            for line in f:
                if line.startswith("#") or not line.strip():
                    continue
                site, vid, title, length, name, flags = (line.rstrip("\n").split("\t") + [""])[:6]
                self.videos[(site, vid)] = {"site": site, "id": vid, "title": title, "length": int(length),
                                            "file": os.path.join(args.state, name), "flags": flags.split(",")}
        self.account = tuple(args.account.split(":", 1)) if args.account else None
        self.youtube_sessions, self.nico_sessions = set(), set()
        for v in self.videos.values():
            if not os.path.exists(v["file"]):
                subprocess.run(["ffmpeg", "-v", "error", "-y", "-f", "lavfi", "-i",
                                "testsrc=size=320x240:rate=25:duration=%d" % v["length"], "-f", "lavfi", "-i",
                                "sine=frequency=440:duration=%d" % v["length"], "-c:v", "flv1", "-c:a", "libmp3lame",
                                "-ar", "44100", "-f", "flv", v["file"]], check=True)

    def video(self, site, vid):
        return self.videos.get((site, vid))

    def youtube(self, req, path, q):
        v = self.video("youtube", q.get("v", [""])[0])
        signed_in = req.cookie("LOGIN_INFO") in self.youtube_sessions
        if path == "/":
            return 200, page("YouTube", links(self.videos, "youtube", "/watch?v=%s")), {}
        if path == "/login":
            token = secrets.token_hex(8)
            self.youtube_sessions.add(token)
            return 200, page("YouTube", "ログインしました"), {"Set-Cookie": "LOGIN_INFO=%s; Path=/" % token}
        if path == "/verify_age":
            if not signed_in:
                return 403, page("YouTube", "ログインしてください"), {}
            return 302, "", {"Location": YOUTUBE + req.form().get("next_url", q.get("next_url", ["/"]))[0]}
        if v is None:
            return 404, page("YouTube", "動画がありません"), {}
        itags = ["5"] if "itag5" in v["flags"] else ["34", "5"]
        if path == "/videoplayback":
            return (200, v, {}) if q.get("itag", [""])[0] in itags else (404, page("YouTube", "404"), {})
        if path != "/watch":
            return 404, page("YouTube", "404"), {}
        if "mature" in v["flags"] and not signed_in:
            return 200, page("YouTube", "この動画は年齢制限があります。logging in して年齢を確認してください。"), {}
        fmt = ",".join("url=%s\\u0026type=video%%2Fx-flv\\u0026itag=%s" % (urllib.parse.quote(
            "%s/videoplayback?v=%s&itag=%s" % (YOUTUBE, v["id"], i), safe=""), i) for i in itags)
        return 200, ("<html><head><title>%s - YouTube</title></head><body>\n<h1>%s</h1>\n<script>\n"
                     'var swfArgs = {"length_seconds": %d,\n"url_encoded_fmt_stream_map": "%s"\n};\n</script>\n'
                     "</body></html>\n") % (esc(v["title"]), esc(v["title"]), v["length"], fmt), {}

    def google(self, req, path, q):
        v = self.video("google", q.get("docid", [""])[0])
        if path == "/":
            return 200, page("Google Video", links(self.videos, "google", "/videoplay?docid=%s")), {}
        if v is None:
            return 404, page("Google Video", "動画がありません"), {}
        if path == "/videofile":
            return 200, v, {}
        if path == "/videoplay":
            return 200, page(v["title"], "<h1>%s</h1>" % esc(v["title"])), {}
        if path != "/videohosted":
            return 404, page("Google Video", "404"), {}
        src = "rtmp://media/%s" % v["id"] if "external" in v["flags"] else \
            "http://video.google.com/videofile?docid=%s" % v["id"]
        return 200, ("<html><head><title>%s</title></head><body>\n<script>\nvar VP_videoDurationMs=%d;\n"
                     "var flashVars = 'videoUrl\\x3d%s\\x26thumbnailUrl\\x3dnone';\n</script>\n</body></html>\n") % (
            esc(v["title"]), v["length"] * 1000, urllib.parse.quote(src, safe="")), {}

    def niconico(self, req, path, q):
        signed_in = req.cookie("user_session") in self.nico_sessions
        headers = {"x-niconico-authflag": "1" if signed_in else "0"}
        if path == "/secure/login.php":
            form = req.form()
            ok = self.account == (form.get("mail", [""])[0], form.get("password", [""])[0])
            if not ok:
                return 302, "", dict(headers, Location=SECURE + "/secure/login_form?message=cant_login")
            token = secrets.token_hex(8)
            self.nico_sessions.add(token)
            target = form.get("next_url", [NICO + "/"])[0]
            return 302, "", dict(headers, Location=NICO + target if target.startswith("/") else target,
                                 **{"Set-Cookie": "user_session=%s; Domain=.nicovideo.jp; Path=/" % token})
        if path == "/secure/login_form":
            return 200, page("ログイン", "ログインできませんでした"), headers
        if path == "/":
            return 200, page("ニコニコ動画", ("ログイン中" if signed_in else "ログインしていません") +
                             links(self.videos, "niconico", "/watch/%s")), headers
        if path.startswith("/watch/") and self.video("niconico", path[7:]):
            v = self.video("niconico", path[7:])
            return 200, page(v["title"] + "‐ニコニコ動画", "<h1>%s</h1>%s" % (
                esc(v["title"]), "ログイン中" if signed_in else "ログインしていません")), headers
        v = self.video("niconico", q.get("v", [""])[0])
        if path == "/api/getflv" and v:
            if not signed_in:
                return 200, "closed=1&done=true", headers
            return 200, "thread_id=1&l=%d&url=%s&done=true" % (v["length"] * 1000, urllib.parse.quote(
                "%s/smile?v=%s" % (NICO, v["id"]), safe="")), headers
        if path == "/smile" and v:
            return 200, v, headers
        return 404, page("ニコニコ動画", "404"), headers


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    scheme_host = None      # CONNECT の後は ("https", ホスト名)

    def log_message(self, fmt, *a):
        if self.server.sites.args.verbose:
            sys.stderr.write("%s\n" % (fmt % a))

    def cookie(self, name):
        for part in (self.headers.get("Cookie") or "").split(";"):
            k, _, v = part.strip().partition("=")
            if k == name:
                return v
        return None

    def form(self):
        if not hasattr(self, "_form"):
            body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8", "replace")
            self._form = urllib.parse.parse_qs(body)
        return self._form

    def do_CONNECT(self):
        host = self.path.split(":")[0]
        self.send_response(200, "Connection Established")
        self.end_headers()
        self.connection = self.server.tls.wrap_socket(self.connection, server_side=True)
        self.rfile = self.connection.makefile("rb")
        self.wfile = self.connection.makefile("wb", buffering=0)
        self.scheme_host = ("https", host)
        self.close_connection = False
        while not self.close_connection:
            self.handle_one_request()

    def do_GET(self):
        self.__dict__.pop("_form", None)
        if self.scheme_host:
            host, path = self.scheme_host[1], self.path
        else:
            url = urllib.parse.urlsplit(self.path)
            host = url.hostname or (self.headers.get("Host") or "").split(":")[0]
            path = urllib.parse.urlunsplit(("", "", url.path, url.query, ""))
        url = urllib.parse.urlsplit(path)
        q = urllib.parse.parse_qs(url.query)
        sites = self.server.sites
        if host.endswith("youtube.com"):
            status, body, headers = sites.youtube(self, url.path, q)
        elif host.startswith("video.google."):
            status, body, headers = sites.google(self, url.path, q)
        elif host.endswith("nicovideo.jp"):
            status, body, headers = sites.niconico(self, url.path, q)
        else:
            status, body, headers = 502, page("502", "このホストはありません: " + esc(host)), {}
        if self.command == "POST":
            self.form()     # 読み残した本文を捨てる
        self.send_response(status)
        for k, v in headers.items():
            self.send_header(k, v)
        if isinstance(body, dict):
            self.send_video(body["file"])
            return
        data = body.encode("utf-8")
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    do_POST = do_GET

    def send_video(self, name):
        size, rate = os.path.getsize(name), self.server.sites.args.rate
        self.send_header("Content-Type", "video/x-flv")
        self.send_header("Content-Length", str(size))
        self.end_headers()
        with open(name, "rb") as f:
            while True:
                chunk = f.read(8192)
                if not chunk:
                    break
                self.wfile.write(chunk)
                if rate:
                    time.sleep(len(chunk) / rate)


def make_certs(state):
    """自前の CA と secure.nicovideo.jp の証明書を作る (既にあれば使う)"""
    ca, key, cert = (os.path.join(state, n) for n in ("ca.pem", "host.key", "host.pem"))
    if not os.path.exists(cert):
        run = lambda *a: subprocess.run(["openssl"] + list(a), check=True, capture_output=True)
        run("req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650", "-subj", "/CN=Video Sites Stand-in CA",
            "-keyout", os.path.join(state, "ca.key"), "-out", ca)
        run("req", "-newkey", "rsa:2048", "-nodes", "-subj", "/CN=secure.nicovideo.jp", "-keyout", key,
            "-out", os.path.join(state, "host.csr"))
        with tempfile.NamedTemporaryFile("w", suffix=".ext") as ext:
            ext.write("subjectAltName=DNS:secure.nicovideo.jp\n")
            ext.flush()
            run("x509", "-req", "-days", "3650", "-in", os.path.join(state, "host.csr"), "-CA", ca, "-CAkey",
                os.path.join(state, "ca.key"), "-CAcreateserial", "-extfile", ext.name, "-out", cert)
    tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    tls.load_cert_chain(cert, key)
    return tls


def main():
    p = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    p.add_argument("--port", type=int, default=8080)
    p.add_argument("--data", default=os.path.join(HERE, "videos.tsv"))
    p.add_argument("--state", default=os.path.join(HERE, ".state"), help="証明書と動画ファイルの置き場所")
    p.add_argument("--account", default="", help="ニコニコ動画のアカウント (メール:パスワード)")
    p.add_argument("--rate", type=int, default=0, help="動画の送信速度 (バイト/秒、0 は制限なし)")
    p.add_argument("--verbose", action="store_true")
    args = p.parse_args()
    os.makedirs(args.state, exist_ok=True)
    server = http.server.ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    server.tls = make_certs(args.state)
    server.sites = Sites(args)
    print("ready on 127.0.0.1:%d" % args.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
