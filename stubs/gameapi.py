"""Stand-in for the studio's games list server, which can't be had here: serves games.txt and images/
beside this file on 127.0.0.1.

python3 stubs/gameapi.py COMMAND...  serves on a free port, runs COMMAND with UNITY_WWW_BASE pointing
at this server, stops when it ends and exits with its code. With no command it serves until stopped."""
import os
import subprocess
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

HERE = os.path.dirname(os.path.abspath(__file__))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        name = url.path[len("/images/"):]
        if url.path == "/GameDevelopment/MoreGameApi/gameapi.php":
            # games.txt: one game a line, "device|name|store link|image link".
            device = parse_qs(url.query).get("device", [""])[0]
            with open(os.path.join(HERE, "games.txt")) as games:
                records = [line.strip().split("|", 1) for line in games if line.strip()]
            body = "#".join(record[1] for record in records if record[0] == device).encode()
        elif url.path.startswith("/images/") and "/" not in name and os.path.isfile(os.path.join(HERE, "images", name)):
            with open(os.path.join(HERE, "images", name), "rb") as f:
                body = f.read()
        else:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


server = ThreadingHTTPServer(("127.0.0.1", 0), Handler)
address = "http://127.0.0.1:%d" % server.server_port
if len(sys.argv) == 1:
    print("serving at " + address, flush=True)
    server.serve_forever()
threading.Thread(target=server.serve_forever, daemon=True).start()
code = subprocess.call(sys.argv[1:], env=dict(os.environ, UNITY_WWW_BASE=address))
server.shutdown()
sys.exit(code)
